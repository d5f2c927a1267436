using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using NextStep.Definitions;

namespace NextStep {
    /// <summary>
    /// An image over one System.Drawing Bitmap. size() is the drawing size in points, which is
    /// the bitmap's pixel size unless a representation of another size was added.
    /// </summary>
    public class NSImage : NSObject {
        static readonly Dictionary<string, NSImage> _named = new Dictionary<string, NSImage>();
        static readonly string[] _extensions = { "", ".png", ".tif", ".tiff", ".gif", ".bmp", ".ico" };
        public Bitmap winBitmap;
        NSSize _size;
        bool _flipped, _scalesWhenResized;
        Graphics _focus;
        /// <summary>True for the blank stand-in that imageNamed gives when the art is missing.</summary>
        public bool isPlaceholder;

        /// <summary>
        /// Loads Contents/Resources/name(.png, .tif, .tiff, .gif, .bmp or .ico) next to the program, once;
        /// where the art is missing the image is a blank 16 by 16 placeholder.
        /// </summary>
        public static NSImage imageNamed(NSString name) {
            NSImage image;
            if (_named.TryGetValue(name.winString, out image)) return image;
            string stem = Path.Combine(Path.Combine(ExtraMethods.GetAppFolder(), "Contents/Resources"), name.winString);
            foreach (string extension in _extensions) {
                if (File.Exists(stem + extension) && (image = new NSImage().initWithContentsOfFile(stem + extension)) != null) break;
            }
            if (image == null) {
                image = new NSImage().initWithSize(new NSSize { width = 16, height = 16 });
                image.isPlaceholder = true;
            }
            return _named[name.winString] = image;
        }

        public static NSArray imagePasteboardTypes() {
            return NSArray.arrayWithObjects(Constants_NS.NSTIFFPboardType, Constants_NS.NSFilenamesPboardType);
        }

        /// <summary>The file extensions initWithContentsOfFile reads, without the dot.</summary>
        public static NSArray imageFileTypes() {
            return NSArray.arrayWithObjects(new NSString("png"), new NSString("tif"), new NSString("tiff"), new NSString("gif"), new NSString("bmp"), new NSString("ico"), new NSString("jpg"), new NSString("jpeg"));
        }

        /// <summary>A transparent image of the given size.</summary>
        public NSImage initWithSize(NSSize size) {
            _size = size;
            winBitmap = new Bitmap(Math.Max(1, (int)Math.Ceiling(size.width)), Math.Max(1, (int)Math.Ceiling(size.height)), PixelFormat.Format32bppArgb);
            return this;
        }

        /// <summary>Returns null, as Cocoa returns nil, when the file cannot be read as an image.</summary>
        public NSImage initWithContentsOfFile(NSString path) {
            try {
                using (var loaded = new Bitmap(path.winString)) return withBitmap(new Bitmap(loaded));
            } catch (Exception) {
                return null;
            }
        }

        /// <summary>Reads TIFF (or any bitmap format) data from the pasteboard; null when there is none.</summary>
        public NSImage initWithPasteboard(NSPasteboard pasteboard) {
            NSData data = pasteboard.dataForType(Constants_NS.NSTIFFPboardType);
            if (data == null) return null;
            using (var stream = new MemoryStream(data.bytes()))
            using (var loaded = new Bitmap(stream)) return withBitmap(new Bitmap(loaded));
        }

        NSImage withBitmap(Bitmap bitmap) {
            winBitmap = bitmap;
            _size = new NSSize { width = bitmap.Width, height = bitmap.Height };
            return this;
        }

        public NSSize size() {
            return _size;
        }

        /// <summary>Resizes the bitmap, scaling what it holds, so later drawing has the new size.</summary>
        public void setSize(NSSize size) {
            Bitmap old = winBitmap;
            initWithSize(size);
            using (Graphics g = Graphics.FromImage(winBitmap)) g.DrawImage(old, 0, 0, winBitmap.Width, winBitmap.Height);
            old.Dispose();
        }

        /// <summary>A flipped image is drawn into y-down, with (0,0) at its top left.</summary>
        public void setFlipped(bool flag) {
            _flipped = flag;
        }

        /// <summary>With it set, compositing draws the bitmap at size(); else at its pixel size.</summary>
        public void setScalesWhenResized(bool flag) {
            _scalesWhenResized = flag;
        }

        /// <summary>Makes the image the current graphics context, in point coordinates.</summary>
        public void lockFocus() {
            _focus = Graphics.FromImage(winBitmap);
            _focus.ScaleTransform(winBitmap.Width / _size.width, winBitmap.Height / _size.height);
            NSGraphicsContext.PushGraphics(_focus, _size.height, _flipped);
            NSGraphicsContext.currentContext().winBitmap = winBitmap;
        }

        public void unlockFocus() {
            NSGraphicsContext.PopGraphics();
            _focus.Dispose();
            _focus = null;
        }

        public void addRepresentation(NSImageRep rep) {
            winBitmap = rep.winBitmap;
        }

        public NSImageRep bestRepresentationForDevice(NSDictionary deviceDescription) {
            return new NSBitmapImageRep { winBitmap = winBitmap };
        }

        public NSData TIFFRepresentation() {
            using (var stream = new MemoryStream()) {
                winBitmap.Save(stream, ImageFormat.Tiff);
                return new NSData(stream.ToArray());
            }
        }

        /// <summary>Draws the image with its bottom left at the point of the current context, over what is there.</summary>
        public void compositeToPoint(NSPoint point, NSCompositingOperation operation) {
            NSGraphicsContext context = NSGraphicsContext.currentContext();
            NSSize drawn = _scalesWhenResized ? _size : new NSSize { width = winBitmap.Width, height = winBitmap.Height };
            InterpolationMode mode = context.winGraphics.InterpolationMode;
            // A scaled-down image is averaged, not sampled, so its thin lines stay.
            context.winGraphics.InterpolationMode = InterpolationMode.HighQualityBicubic;
            context.winGraphics.DrawImage(winBitmap, context.winRect(new NSRect { origin = point, size = drawn }));
            context.winGraphics.InterpolationMode = mode;
        }
    }
}
