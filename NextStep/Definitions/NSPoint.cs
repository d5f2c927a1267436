/*
 * A float point; ToString prints x 3, y 4 as {3, 4}.
 */
namespace NextStep.Definitions {
    public struct NSPoint {
        public float x, y;

        public override string ToString() { return "{" + x + ", " + y + "}"; }
    }
}
