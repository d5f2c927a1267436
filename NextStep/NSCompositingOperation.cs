/*
 * Compositing operations; only source-over is defined, with the value 2.
 */
namespace NextStep {
    public enum NSCompositingOperation { NSCompositeSourceOver = 2 }
}
