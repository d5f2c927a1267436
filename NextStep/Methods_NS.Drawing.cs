using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using NextStep.Definitions;

namespace NextStep {
    /// <summary>The Cocoa rectangle drawing functions, drawing into the current graphics context.</summary>
    public static partial class Methods_NS {
        /// <summary>Fills with the current colour, replacing what is there (so clearColor clears).</summary>
        public static void NSRectFill(NSRect rect) {
            NSGraphicsContext context = NSGraphicsContext.currentContext();
            Graphics g = context.winGraphics;
            CompositingMode mode = g.CompositingMode;
            g.CompositingMode = CompositingMode.SourceCopy;
            using (var brush = new SolidBrush(context.colour)) g.FillRectangle(brush, context.winRect(rect));
            g.CompositingMode = mode;
        }

        /// <summary>Draws a one-unit frame just inside the rectangle in the current colour.</summary>
        public static void NSFrameRect(NSRect rect) {
            float x = rect.origin.x, y = rect.origin.y, w = rect.size.width, h = rect.size.height;
            NSRectFill(new RectangleF(x, y, w, 1));
            NSRectFill(new RectangleF(x, y + h - 1, w, 1));
            NSRectFill(new RectangleF(x, y, 1, h));
            NSRectFill(new RectangleF(x + w - 1, y, 1, h));
        }

        /// <summary>A white area with a sunken border, drawn within clipRect.</summary>
        public static void NSDrawWhiteBezel(NSRect rect, NSRect clipRect) {
            NSGraphicsContext context = NSGraphicsContext.currentContext();
            Graphics g = context.winGraphics;
            GraphicsState state = g.Save();
            g.IntersectClip(context.winRect(clipRect));
            Rectangle r = Rectangle.Round(context.winRect(rect));
            g.FillRectangle(Brushes.White, r);
            ControlPaint.DrawBorder3D(g, r, Border3DStyle.Sunken);
            g.Restore(state);
        }
    }
}
