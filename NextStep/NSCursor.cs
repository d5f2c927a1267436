using System.Drawing;
using System.IO;
using System.Windows.Forms;
using NextStep.Definitions;

namespace NextStep {
    /// <summary>A mouse cursor over a Windows Forms Cursor.</summary>
    public class NSCursor : NSObject {
        static readonly NSCursor _arrow = new NSCursor { winCursor = Cursors.Arrow };
        static NSCursor _current = _arrow;
        public Cursor winCursor;

        public static NSCursor arrowCursor() {
            return _arrow;
        }

        /// <summary>The cursor last set.</summary>
        public static NSCursor currentCursor() {
            return _current;
        }

        /// <summary>
        /// The hot spot is in pixels from the image's top left. A placeholder image (missing art)
        /// gives the system crosshair rather than an invisible cursor.
        /// </summary>
        public NSCursor initWithImage(NSImage image, NSPoint hotSpot) {
            winCursor = image.isPlaceholder ? Cursors.Cross : FromBitmap(image.winBitmap, (int)hotSpot.x, (int)hotSpot.y);
            return this;
        }

        /// <summary>Builds a 32-bit .cur file in memory, the form Cursor(Stream) reads on Mono and Windows.</summary>
        static Cursor FromBitmap(Bitmap bitmap, int hotX, int hotY) {
            int w = bitmap.Width, h = bitmap.Height, maskRow = (w + 31) / 32 * 4;
            var stream = new MemoryStream();
            var o = new BinaryWriter(stream);
            o.Write((short)0); o.Write((short)2); o.Write((short)1);
            o.Write((byte)w); o.Write((byte)h); o.Write((short)0);
            o.Write((short)hotX); o.Write((short)hotY); o.Write(40 + (w * 4 + maskRow) * h); o.Write(22);
            o.Write(40); o.Write(w); o.Write(h * 2); o.Write((short)1); o.Write((short)32);
            o.Write(0); o.Write((w * 4 + maskRow) * h); o.Write(0); o.Write(0); o.Write(0); o.Write(0);
            for (int y = h - 1; y >= 0; y--)
                for (int x = 0; x < w; x++) o.Write(bitmap.GetPixel(x, y).ToArgb());
            for (int y = h - 1; y >= 0; y--) {
                var row = new byte[maskRow];
                for (int x = 0; x < w; x++)
                    if (bitmap.GetPixel(x, y).A < 128) row[x / 8] |= (byte)(0x80 >> (x % 8));
                o.Write(row);
            }
            stream.Position = 0;
            return new Cursor(stream);
        }

        /// <summary>Shows this cursor now and makes it the current cursor.</summary>
        public void set() {
            _current = this;
            Cursor.Current = winCursor;
        }
    }
}
