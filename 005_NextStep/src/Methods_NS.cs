using System;
using System.Collections;
using NextStep.Definitions;
using TelnoNo.DataModel;

namespace NextStep {
  public static partial class Methods_NS {
    public static NSString NSLocalizedStringFromTable(NSString key, NSString table, NSString comment) => throw null;
    public static NSString NSLocalizedStringFromTable(NSString key, NSString table) => throw null;
    public static NSPoint NSMakePoint(double x, double y) => throw null;
    public static NSSize NSMakeSize(double w, double h) => throw null;
    public static NSRect NSMakeRect(double x, double y, double w, double h) => throw null;
    public static NSRange NSMakeRange(int loc, int len) => throw null;
    public static float NSMinX(NSRect r) => throw null;
    public static float NSMinY(NSRect r) => throw null;
    public static float NSMaxX(NSRect r) => throw null;
    public static float NSMaxY(NSRect r) => throw null;
    public static float NSMidX(NSRect r) => throw null;
    public static float NSMidY(NSRect r) => throw null;
    public static float NSWidth(NSRect r) => throw null;
    public static float NSHeight(NSRect r) => throw null;
    public static NSRect NSInsetRect(NSRect r, double dx, double dy) => throw null;
    public static NSRect NSOffsetRect(NSRect r, double dx, double dy) => throw null;
    public static NSRect NSIntersectionRect(NSRect a, NSRect b) => throw null;
    public static bool NSIntersectsRect(NSRect a, NSRect b) => throw null;
    public static bool NSEqualRects(NSRect a, NSRect b) => throw null;
    public static bool NSIsEmptyRect(NSRect a) => throw null;
    public static bool NSPointInRect(NSPoint p, NSRect r) => throw null;
    public static void NSRectFill(NSRect r) { }
    public static void NSFrameRect(NSRect r) { }
    public static void NSDrawWhiteBezel(NSRect a, NSRect b) { }
    public static void NSLog(string fmt, params object[] args) { }
    public static NSString NSStringFromClass(Type t) => throw null;
    public static void NSSetUncaughtExceptionHandler(NSUncaughtExceptionHandler h) { }
    public static float[] memcpy(float[] dst, float[] src, int n) => throw null;
    public static void memcpy(float[][] dst, float[][] src) { }
    public static void GetKeys(out KeyMap keys) { keys = null; }
  }
}
