using System;
using System.Collections;
using NextStep.Definitions;
using TelnoNo.DataModel;

namespace NextStep {
  public static partial class Constants_NS {
    public static NSString EmptyString;
    public static NSString NSRangeException, NSOperationNotSupportedForKeyException;
    public static NSString NSFilenamesPboardType, NSColorPboardType, NSTIFFPboardType, NSPDFPboardType, NSDragPboard;
    public static NSString NSFontAttributeName, NSForegroundColorAttributeName;
    public static NSString NSDeviceRGBColorSpace, NSCalibratedRGBColorSpace;
    public static NSString NSWindowDidBecomeMainNotification, NSWindowDidResignMainNotification, NSWindowDidResizeNotification, NSWindowDidResignKeyNotification, NSWindowDidMoveNotification, NSWindowDidEndSheetNotification, NSTableViewSelectionDidChangeNotification, NSControlTextDidChangeNotification, NSOutlineViewItemDidExpandNotication;
    public static NSString NSToolbarPrintItemIdentifier, NSToolbarSeparatorItemIdentifier, NSToolbarFlexibleSpaceItemIdentifier, NSToolbarCustomizeToolbarItemIdentifier, NSToolbarSpaceItemIdentifier;
    public static NSString NSDefaultRunLoopMode;
    public static NSRect NSZeroRect; public static NSPoint NSZeroPoint; public static NSSize NSZeroSize;
    public const uint NSShiftKeyMask = 1 << 17, NSControlKeyMask = 1 << 18, NSAlternateKeyMask = 1 << 19, NSCommandKeyMask = 1 << 20;
    public const uint NSLeftMouseUpMask = 1 << 2, NSLeftMouseDraggedMask = 1 << 6, NSFlagsChangedMask = 1 << 12;
    public const uint NSBorderlessWindowMask = 0;
    public const int NSDragOperationNone = 0, NSDragOperationCopy = 1, NSDragOperationGeneric = 4;
    public const float FLT_EPSILON = 1.1920929E-7f;
    public const int GL_LINES = 1;
  }
}
