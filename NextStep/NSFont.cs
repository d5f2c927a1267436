using System.Drawing;
using NextStep.Definitions;

namespace NextStep {
    /// <summary>
    /// A font over System.Drawing.Font. Sizes are in pixels, as a Cocoa point is one unit of the
    /// y-up drawing coordinates.
    /// </summary>
    public class NSFont : NSObject {
        static readonly Graphics _measure = Graphics.FromImage(new Bitmap(1, 1));
        public Font winFont;

        public NSFont(Font font) {
            winFont = font;
        }

        /// <summary>A size of 0 or less gives the standard size, 13.</summary>
        public static NSFont systemFontOfSize(float size) {
            return new NSFont(new Font(SystemFonts.MessageBoxFont.FontFamily, size > 0 ? size : 13, GraphicsUnit.Pixel));
        }

        public static NSFont fontWithName(NSString name, float size) {
            return new NSFont(new Font(name.winString, size > 0 ? size : 13, GraphicsUnit.Pixel));
        }

        public NSString fontName() {
            return new NSString(winFont.Name);
        }

        public float pointSize() {
            return winFont.Size;
        }

        public float widthOfString(NSString text) {
            lock (_measure) return _measure.MeasureString(text.winString, winFont, PointF.Empty, StringFormat.GenericTypographic).Width;
        }

        public float defaultLineHeightForFont() {
            lock (_measure) return winFont.GetHeight(_measure);
        }
    }
}
