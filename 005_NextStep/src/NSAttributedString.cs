using System;
using System.Collections;
using NextStep.Definitions;
using TelnoNo.DataModel;

namespace NextStep {
  public class NSAttributedString : NSObject {
    public NSAttributedString initWithString(NSString s, NSDictionary attrs) => throw null;
    public NSSize size() => throw null;
    public void drawAtPoint(NSPoint p) { }
    public uint hash() => throw null;
  }
}
