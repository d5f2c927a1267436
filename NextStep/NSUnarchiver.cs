using System.Drawing;
using System.IO;
using System.Text;

namespace NextStep {
    /// <summary>Reads what NSArchiver writes: PNG bytes give an NSImage, other bytes are parsed as a property list.</summary>
    public class NSUnarchiver : NSObject {
        public static NSObject unarchiveObjectWithData(NSData d) {
            byte[] bytes = d.bytes();
            if (d.length() == 0) return null;
            if (d.length() < 4 || bytes[0] != 0x89 || bytes[1] != (byte)'P' || bytes[2] != (byte)'N' || bytes[3] != (byte)'G')
                return NSString.ParsePropertyList(Encoding.UTF8.GetString(bytes, 0, d.length()));
            // A Bitmap read from a stream needs the stream for its lifetime, so it is copied.
            using (var stream = new MemoryStream(bytes, 0, d.length()))
            using (var decoded = new Bitmap(stream)) {
                NSImage image = new NSImage().initWithSize(Methods_NS.NSMakeSize(decoded.Width, decoded.Height));
                image.addRepresentation(new NSBitmapImageRep { winBitmap = new Bitmap(decoded) });
                return image;
            }
        }
    }
}
