using System.Drawing;
using NextStep.Definitions;

namespace NextStep {
    /// <summary>One rendition of an image: a System.Drawing Bitmap.</summary>
    public class NSImageRep : NSObject {
        public Bitmap winBitmap;

        /// <summary>The size in pixels.</summary>
        public NSSize size() {
            return new NSSize { width = winBitmap.Width, height = winBitmap.Height };
        }

        /// <summary>Draws the bitmap scaled into the rectangle of the current graphics context.</summary>
        public bool drawInRect(NSRect rect) {
            NSGraphicsContext context = NSGraphicsContext.currentContext();
            context.winGraphics.DrawImage(winBitmap, context.winRect(rect));
            return true;
        }
    }
}
