using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Windows.Forms;
using NextStep.Definitions;

namespace NextStep {
    /// <summary>
    /// The drawing target of Cocoa-style drawing: a System.Drawing Graphics plus the height that
    /// turns y-up Cocoa coordinates into y-down ones (y_win = height - y), unless the target is
    /// flipped. NSView paint, cell drawing, printing and NSImage.lockFocus push one; the bottom
    /// context has no Graphics and only serves InvalidateControl.
    /// </summary>
    public class NSGraphicsContext : NSObject {
        static readonly Stack<NSGraphicsContext> _stack = new Stack<NSGraphicsContext>(new[] { new NSGraphicsContext(null, 0, false) });

        public Graphics winGraphics;
        public float height;
        public bool flipped;
        /// <summary>The bitmap drawn into while an NSImage has the focus, else null.</summary>
        public Bitmap winBitmap;
        /// <summary>The fill and stroke colour, set by NSColor.set().</summary>
        public Color colour = Color.Black;
        readonly Stack<KeyValuePair<GraphicsState, Color>> _saved = new Stack<KeyValuePair<GraphicsState, Color>>();

        NSGraphicsContext(Graphics g, float height, bool flipped) {
            winGraphics = g;
            this.height = height;
            this.flipped = flipped;
        }

        public static NSGraphicsContext currentContext() {
            return _stack.Peek();
        }

        public static void PushGraphics(Graphics g, float height) {
            PushGraphics(g, height, false);
        }

        /// <summary>With flipped set, Cocoa coordinates are already y-down and are used as they are.</summary>
        public static void PushGraphics(Graphics g, float height, bool flipped) {
            g.SmoothingMode = SmoothingMode.AntiAlias;
            _stack.Push(new NSGraphicsContext(g, height, flipped));
        }

        public static void PopGraphics() {
            _stack.Pop();
        }

        /// <summary>Saves the clip, the transform and the colour.</summary>
        public void saveGraphicsState() {
            _saved.Push(new KeyValuePair<GraphicsState, Color>(winGraphics.Save(), colour));
        }

        public void restoreGraphicsState() {
            var state = _saved.Pop();
            winGraphics.Restore(state.Key);
            colour = state.Value;
        }

        public void InvalidateControl(Control control) {
            control.Invalidate();
        }

        /// <summary>Mirrors a rectangle between y-up and y-down inside an area of the given size.</summary>
        public static NSRect FlipY_Rect(RectangleF rect, Size size) {
            return new RectangleF(rect.X, size.Height - rect.Y - rect.Height, rect.Width, rect.Height);
        }

        public PointF winPoint(NSPoint p) {
            return new PointF(p.x, flipped ? p.y : height - p.y);
        }

        public RectangleF winRect(NSRect r) {
            return new RectangleF(r.origin.x, flipped ? r.origin.y : height - r.origin.y - r.size.height, r.size.width, r.size.height);
        }

        /// <summary>A copy of a path built in Cocoa coordinates, in the Graphics' coordinates.</summary>
        public GraphicsPath winPath(GraphicsPath path) {
            var copy = (GraphicsPath)path.Clone();
            if (!flipped) copy.Transform(new Matrix(1, 0, 0, -1, 0, height));
            return copy;
        }
    }
}
