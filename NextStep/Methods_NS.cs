using System;
using System.Windows.Forms;
using NextStep.Definitions;

namespace NextStep {
    /// <summary>Cocoa's C functions: geometry, localisation, logging. The drawing ones are in Methods_NS.Drawing.cs.</summary>
    public static partial class Methods_NS {
        static Methods_NS() {
            KeyMap.StartTracking();
        }

        /// <summary>The key's entry in the string table Contents/Resources/&lt;table&gt;.strings, else the key itself.</summary>
        public static NSString NSLocalizedStringFromTable(NSString key, NSString table, NSString comment) {
            return NSBundle.mainBundle().localizedStringForKey(key, null, table);
        }

        public static NSString NSLocalizedStringFromTable(NSString key, NSString table) { return NSLocalizedStringFromTable(key, table, null); }

        public static NSPoint NSMakePoint(double x, double y) {
            NSPoint p;
            p.x = (float)x;
            p.y = (float)y;
            return p;
        }

        public static NSSize NSMakeSize(double w, double h) {
            NSSize s;
            s.width = (float)w;
            s.height = (float)h;
            return s;
        }

        public static NSRect NSMakeRect(double x, double y, double w, double h) {
            NSRect r;
            r.origin = NSMakePoint(x, y);
            r.size = NSMakeSize(w, h);
            return r;
        }

        public static NSRange NSMakeRange(int loc, int len) { return new NSRange(loc, len); }
        public static float NSMinX(NSRect r) { return r.origin.x; }
        public static float NSMinY(NSRect r) { return r.origin.y; }
        public static float NSMaxX(NSRect r) { return r.origin.x + r.size.width; }
        public static float NSMaxY(NSRect r) { return r.origin.y + r.size.height; }
        public static float NSMidX(NSRect r) { return r.origin.x + r.size.width / 2; }
        public static float NSMidY(NSRect r) { return r.origin.y + r.size.height / 2; }
        public static float NSWidth(NSRect r) { return r.size.width; }
        public static float NSHeight(NSRect r) { return r.size.height; }

        public static NSRect NSInsetRect(NSRect r, double dx, double dy) {
            return NSMakeRect(r.origin.x + dx, r.origin.y + dy, r.size.width - 2 * dx, r.size.height - 2 * dy);
        }

        public static NSRect NSOffsetRect(NSRect r, double dx, double dy) {
            return NSMakeRect(r.origin.x + dx, r.origin.y + dy, r.size.width, r.size.height);
        }

        /// <summary>The overlap of a and b, or NSZeroRect when they do not overlap.</summary>
        public static NSRect NSIntersectionRect(NSRect a, NSRect b) {
            if (!NSIntersectsRect(a, b)) return Constants_NS.NSZeroRect;
            float x = Math.Max(NSMinX(a), NSMinX(b)), y = Math.Max(NSMinY(a), NSMinY(b));
            return NSMakeRect(x, y, Math.Min(NSMaxX(a), NSMaxX(b)) - x, Math.Min(NSMaxY(a), NSMaxY(b)) - y);
        }

        public static bool NSIntersectsRect(NSRect a, NSRect b) {
            return !NSIsEmptyRect(a) && !NSIsEmptyRect(b)
                && NSMinX(a) < NSMaxX(b) && NSMinX(b) < NSMaxX(a) && NSMinY(a) < NSMaxY(b) && NSMinY(b) < NSMaxY(a);
        }

        public static bool NSEqualRects(NSRect a, NSRect b) {
            return a.origin.x == b.origin.x && a.origin.y == b.origin.y && a.size.width == b.size.width && a.size.height == b.size.height;
        }

        public static bool NSIsEmptyRect(NSRect a) { return !(a.size.width > 0 && a.size.height > 0); }

        /// <summary>Cocoa's rule: the minimum edges are inside, the maximum edges are not.</summary>
        public static bool NSPointInRect(NSPoint p, NSRect r) {
            return p.x >= NSMinX(r) && p.x < NSMaxX(r) && p.y >= NSMinY(r) && p.y < NSMaxY(r);
        }

        /// <summary>Writes a time-stamped line to standard error; fmt is a .NET composite format.</summary>
        public static void NSLog(string fmt, params object[] args) {
            string text = args == null || args.Length == 0 ? fmt : string.Format(fmt, args);
            Console.Error.WriteLine(DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss.fff") + " Designer: " + text);
        }

        public static NSString NSStringFromClass(Type t) { return NSObject.ns(t.Name); }

        /// <summary>
        /// Exceptions that reach the Windows Forms event loop or escape a thread go to h, wrapped
        /// in an NSException; the event loop then carries on, as Cocoa's does.
        /// </summary>
        public static void NSSetUncaughtExceptionHandler(NSUncaughtExceptionHandler h) {
            Application.ThreadException += (sender, e) => h(NSException.exceptionWithException(e.Exception));
            AppDomain.CurrentDomain.UnhandledException += (sender, e) => h(NSException.exceptionWithException(e.ExceptionObject as Exception));
        }

        /// <summary>Copies the first n floats of src into dst and returns dst.</summary>
        public static float[] memcpy(float[] dst, float[] src, int n) {
            Array.Copy(src, dst, n);
            return dst;
        }

        /// <summary>Copies src row by row into dst's existing rows.</summary>
        public static void memcpy(float[][] dst, float[][] src) {
            for (int i = 0; i < src.Length; i++) Array.Copy(src[i], dst[i], src[i].Length);
        }

        /// <summary>The keyboard state as Carbon's GetKeys gives it (see KeyMap).</summary>
        public static void GetKeys(out KeyMap keys) { keys = KeyMap.Current(); }
    }
}
