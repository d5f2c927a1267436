using System.Drawing.Imaging;
using System.IO;
using System.Text;

namespace NextStep {
    /// <summary>
    /// Archives an NSImage as its PNG bytes and any other object as its property-list text
    /// (description()) in UTF-8; nil archives as empty data. NSUnarchiver reverses this.
    /// </summary>
    public class NSArchiver : NSObject {
        public static NSData archivedDataWithRootObject(NSObject o) {
            if (o == null) return new NSData();
            if (!(o is NSImage image)) return new NSData(Encoding.UTF8.GetBytes(o.description().winString));
            using (var stream = new MemoryStream()) {
                image.winBitmap.Save(stream, ImageFormat.Png);
                return new NSData(stream.ToArray());
            }
        }
    }
}
