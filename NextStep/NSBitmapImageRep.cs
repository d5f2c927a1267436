using System;
using System.Drawing;
using System.Drawing.Imaging;
using NextStep.Definitions;

namespace NextStep {
    /// <summary>A bitmap image rep; pixels are 32 bits, with or without alpha.</summary>
    public class NSBitmapImageRep : NSImageRep {
        BitmapData _locked;

        /// <summary>Copies the rectangle out of the image that has the focus (NSImage.lockFocus).</summary>
        public NSBitmapImageRep initWithFocusedViewRect(NSRect rect) {
            NSGraphicsContext context = NSGraphicsContext.currentContext();
            context.winGraphics.Flush();
            winBitmap = context.winBitmap.Clone(Rectangle.Round(context.winRect(rect)), PixelFormat.Format32bppArgb);
            return this;
        }

        /// <summary>
        /// Makes an empty bitmap of the given pixel size. Rows are always four bytes a pixel
        /// (BGRA or BGR plus an unused byte), whatever bytesPerRow and bitsPerPixel say; the one
        /// caller has OpenGL write BGRA pixels into it.
        /// </summary>
        public NSBitmapImageRep initWithBitmapDataPlanes(IntPtr[] planes, int pixelsWide, int pixelsHigh, int bitsPerSample, int samplesPerPixel, bool hasAlpha, bool isPlanar, NSString colorSpaceName, int bytesPerRow, int bitsPerPixel) {
            winBitmap = new Bitmap(pixelsWide, pixelsHigh, hasAlpha ? PixelFormat.Format32bppArgb : PixelFormat.Format32bppRgb);
            return this;
        }

        /// <summary>3 for a bitmap without alpha, else 4.</summary>
        public int samplesPerPixel() {
            return Image.IsAlphaPixelFormat(winBitmap.PixelFormat) ? 4 : 3;
        }

        /// <summary>Locks the pixels for writing until unlockBitmapData.</summary>
        public IntPtr bitmapData() {
            _locked = winBitmap.LockBits(new Rectangle(0, 0, winBitmap.Width, winBitmap.Height), ImageLockMode.ReadWrite, winBitmap.PixelFormat);
            return _locked.Scan0;
        }

        /// <summary>
        /// Takes the rows written through bitmapData as bottom-up, the order OpenGL reads pixels
        /// in, and turns them into the top-down Bitmap.
        /// </summary>
        public void unlockBitmapData() {
            winBitmap.UnlockBits(_locked);
            _locked = null;
            winBitmap.RotateFlip(RotateFlipType.RotateNoneFlipY);
        }
    }
}
