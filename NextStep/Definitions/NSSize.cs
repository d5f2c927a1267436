/*
 * A float size; ToString prints width 3, height 4 as {3, 4}.
 */
namespace NextStep.Definitions {
    public struct NSSize {
        public float width, height;

        public override string ToString() { return "{" + width + ", " + height + "}"; }
    }
}
