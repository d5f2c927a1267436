using System;
using System.Collections;
using NextStep.Definitions;
using TelnoNo.DataModel;

namespace NextStep.Definitions {
  public static class NSGeometryExtensions {
    public static float NSMinX(this NSRect r) => throw null;
    public static float NSMinY(this NSRect r) => throw null;
    public static float NSMaxX(this NSRect r) => throw null;
    public static float NSMaxY(this NSRect r) => throw null;
    public static float NSMidX(this NSRect r) => throw null;
    public static float NSMidY(this NSRect r) => throw null;
    public static float NSWidth(this NSRect r) => throw null;
    public static float NSHeight(this NSRect r) => throw null;
    public static DPRect ToDPRect(this NSRect r) => throw null;
    public static NSRect ToNSRect(this DPRect r) => throw null;
  }
}
