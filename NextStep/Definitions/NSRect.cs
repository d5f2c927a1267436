using System.Drawing;

namespace NextStep.Definitions {
    /// <summary>
    /// A rectangle in float coordinates. Conversions to and from System.Drawing copy the numbers
    /// as they are (no flipping: that is the view's business).
    /// </summary>
    public struct NSRect {
        public NSPoint origin;
        public NSSize size;

        public static explicit operator Rectangle(NSRect r) {
            return new Rectangle((int)r.origin.x, (int)r.origin.y, (int)r.size.width, (int)r.size.height);
        }

        public static explicit operator NSRect(Rectangle r) { return Methods_NS.NSMakeRect(r.X, r.Y, r.Width, r.Height); }
        public static implicit operator RectangleF(NSRect r) { return new RectangleF(r.origin.x, r.origin.y, r.size.width, r.size.height); }
        public static implicit operator NSRect(RectangleF r) { return Methods_NS.NSMakeRect(r.X, r.Y, r.Width, r.Height); }

        public override string ToString() { return "{" + origin + ", " + size + "}"; }
    }
}
