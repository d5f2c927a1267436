/*
 * Three button bezel styles, each pinned to a fixed integer value.
 */
namespace NextStep {
    public enum NSBezelStyle { NSRoundedBezelStyle = 1, NSRegularSquareBezelStyle = 2, NSShadowlessSquareBezelStyle = 6 }
}
