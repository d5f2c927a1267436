using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using NextStep.Definitions;

namespace NextStep {
    /// <summary>
    /// A path in Cocoa (y-up) coordinates over a GraphicsPath with the non-zero winding rule, so
    /// appended rectangles form a union for containsPoint. fill and stroke draw into the current
    /// graphics context in its colour.
    /// </summary>
    public class NSBezierPath : NSObject {
        readonly GraphicsPath _path = new GraphicsPath(FillMode.Winding);
        PointF _current;
        float _lineWidth = 1;

        public static NSBezierPath bezierPath() {
            return new NSBezierPath();
        }

        public static NSBezierPath bezierPathWithRect(NSRect rect) {
            var path = new NSBezierPath();
            path.appendBezierPathWithRect(rect);
            return path;
        }

        public static NSBezierPath bezierPathWithOvalInRect(NSRect rect) {
            var path = new NSBezierPath();
            path._path.AddEllipse((RectangleF)rect);
            return path;
        }

        /// <summary>Intersects the current context's clip with the rectangle.</summary>
        public static void clipRect(NSRect rect) {
            NSGraphicsContext context = NSGraphicsContext.currentContext();
            context.winGraphics.IntersectClip(context.winRect(rect));
        }

        /// <summary>
        /// Coordinates are kept within +-1e6, which is beyond any view; the code uses 1e20 for
        /// "across the whole view", which GDI+ cannot draw.
        /// </summary>
        static PointF Point(NSPoint p) {
            return new PointF(Math.Max(-1e6f, Math.Min(1e6f, p.x)), Math.Max(-1e6f, Math.Min(1e6f, p.y)));
        }

        public void moveToPoint(NSPoint point) {
            _path.StartFigure();
            _current = Point(point);
        }

        public void lineToPoint(NSPoint point) {
            PointF to = Point(point);
            _path.AddLine(_current, to);
            _current = to;
        }

        public void appendBezierPathWithRect(NSRect rect) {
            _path.AddRectangle((RectangleF)rect);
        }

        public bool containsPoint(NSPoint point) {
            return _path.IsVisible(point.x, point.y);
        }

        public NSRect bounds() {
            return _path.GetBounds();
        }

        public void setLineWidth(float width) {
            _lineWidth = width;
        }

        public void stroke() {
            NSGraphicsContext context = NSGraphicsContext.currentContext();
            using (var path = context.winPath(_path))
            using (var pen = new Pen(context.colour, _lineWidth))
                context.winGraphics.DrawPath(pen, path);
        }

        public void fill() {
            NSGraphicsContext context = NSGraphicsContext.currentContext();
            using (var path = context.winPath(_path))
            using (var brush = new SolidBrush(context.colour))
                context.winGraphics.FillPath(brush, path);
        }
    }
}
