using System;
using System.Collections;
using NextStep.Definitions;
using TelnoNo.DataModel;

namespace NextStep.Definitions {
  public struct NSRect { public NSPoint origin; public NSSize size;
    public static explicit operator System.Drawing.Rectangle(NSRect r) => throw null;
    public static explicit operator NSRect(System.Drawing.Rectangle r) => throw null;
    public static implicit operator System.Drawing.RectangleF(NSRect r) => throw null;
    public static implicit operator NSRect(System.Drawing.RectangleF r) => throw null;
  }
}
