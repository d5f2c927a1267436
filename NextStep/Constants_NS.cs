/*
 * Cocoa's named global values kept as static fields: notification, pasteboard, attribute, toolbar
 * and exception names as NSString objects made through NSObject.ns, plus zero geometry, bit masks
 * and a few numeric constants. Each NSString field is one shared object created when the class is
 * first initialised, and callers pass these fields instead of writing the strings again.
 */
using NextStep.Definitions;

namespace NextStep {
    /// <summary>Cocoa's global constants (string values as Cocoa defines them).</summary>
    public static partial class Constants_NS {
        /// <summary>The shared empty string that wrappers return for missing values.</summary>
        public static NSString EmptyString = NSObject.ns("");
        /// <summary>
        /// Exception names, kept as strings so that code can tell exceptions apart by name.
        /// </summary>
        public static NSString NSRangeException = NSObject.ns("NSRangeException");
        public static NSString NSOperationNotSupportedForKeyException = NSObject.ns("NSOperationNotSupportedForKeyException");
        public static NSString NSFilenamesPboardType = NSObject.ns("NSFilenamesPboardType");
        /// <summary>
        /// From here to NSDragPboard each value is a longer type string rather than the field's own
        /// name, so anything that looks a type up must use the field's value.
        /// </summary>
        public static NSString NSColorPboardType = NSObject.ns("NSColor pasteboard type");
        public static NSString NSTIFFPboardType = NSObject.ns("NeXT TIFF v4.0 pasteboard type");
        public static NSString NSPDFPboardType = NSObject.ns("Apple PDF pasteboard type");
        public static NSString NSDragPboard = NSObject.ns("Apple CFPasteboard drag");
        public static NSString NSFontAttributeName = NSObject.ns("NSFont");
        public static NSString NSForegroundColorAttributeName = NSObject.ns("NSColor");
        public static NSString NSDeviceRGBColorSpace = NSObject.ns("NSDeviceRGBColorSpace");
        public static NSString NSCalibratedRGBColorSpace = NSObject.ns("NSCalibratedRGBColorSpace");
        public static NSString NSWindowDidBecomeMainNotification = NSObject.ns("NSWindowDidBecomeMainNotification");
        public static NSString NSWindowDidResignMainNotification = NSObject.ns("NSWindowDidResignMainNotification");
        public static NSString NSWindowDidResizeNotification = NSObject.ns("NSWindowDidResizeNotification");
        public static NSString NSWindowDidResignKeyNotification = NSObject.ns("NSWindowDidResignKeyNotification");
        public static NSString NSWindowDidMoveNotification = NSObject.ns("NSWindowDidMoveNotification");
        public static NSString NSWindowDidEndSheetNotification = NSObject.ns("NSWindowDidEndSheetNotification");
        public static NSString NSTableViewSelectionDidChangeNotification = NSObject.ns("NSTableViewSelectionDidChangeNotification");
        public static NSString NSControlTextDidChangeNotification = NSObject.ns("NSControlTextDidChangeNotification");
        /// <summary>
        /// The field name is used as written; the string it holds spells the notification name in
        /// full.
        /// </summary>
        public static NSString NSOutlineViewItemDidExpandNotication = NSObject.ns("NSOutlineViewItemDidExpandNotification");
        public static NSString NSToolbarPrintItemIdentifier = NSObject.ns("NSToolbarPrintItem");
        public static NSString NSToolbarSeparatorItemIdentifier = NSObject.ns("NSToolbarSeparatorItem");
        public static NSString NSToolbarFlexibleSpaceItemIdentifier = NSObject.ns("NSToolbarFlexibleSpaceItem");
        public static NSString NSToolbarCustomizeToolbarItemIdentifier = NSObject.ns("NSToolbarCustomizeToolbarItem");
        public static NSString NSToolbarSpaceItemIdentifier = NSObject.ns("NSToolbarSpaceItem");
        /// <summary>
        /// Holds the Core Foundation name of the default mode rather than the field's own name.
        /// </summary>
        public static NSString NSDefaultRunLoopMode = NSObject.ns("kCFRunLoopDefaultMode");
        public static NSString NSDefaultOpenDirectory = NSObject.ns("NSDefaultOpenDirectory");
        /// <summary>
        /// These three are never assigned, so they keep the struct default of all zeros;
        /// NSIntersectionRect returns NSZeroRect when two rectangles do not overlap.
        /// </summary>
        public static NSRect NSZeroRect;
        public static NSPoint NSZeroPoint;
        public static NSSize NSZeroSize;
        /// <summary>
        /// Modifier bits 17 to 20, so NSShiftKeyMask is 131072; ProcessWindowsEvent tests a flag
        /// with (modifierFlags() &amp; mask) != 0.
        /// </summary>
        public const uint NSShiftKeyMask = 1 << 17, NSControlKeyMask = 1 << 18, NSAlternateKeyMask = 1 << 19, NSCommandKeyMask = 1 << 20;
        /// <summary>
        /// Single bits (4, 64 and 4096) that can be OR-ed into one event mask.
        /// </summary>
        public const uint NSLeftMouseUpMask = 1 << 2, NSLeftMouseDraggedMask = 1 << 6, NSFlagsChangedMask = 1 << 12;
        /// <summary>
        /// Zero sets no style bits.
        /// </summary>
        public const uint NSBorderlessWindowMask = 0;
        /// <summary>
        /// Copy (1) and Generic (4) are separate bits that can be combined; None (0) sets no bit.
        /// </summary>
        public const int NSDragOperationNone = 0, NSDragOperationCopy = 1, NSDragOperationGeneric = 4;
        /// <summary>
        /// The gap between 1.0f and the next float, 2 to the power -23.
        /// </summary>
        public const float FLT_EPSILON = 1.1920929E-7f;
        /// <summary>
        /// The value OpenGL gives its line-segment primitive.
        /// </summary>
        public const int GL_LINES = 1;
    }
}
