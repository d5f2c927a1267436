using System;
using System.Collections;
using NextStep.Definitions;
using TelnoNo.DataModel;

namespace NextStep {
  public class NSTimer : NSObject {
    public static NSTimer scheduledTimerWithTimeInterval(NSTimeInterval t, NSObject target, SEL sel, NSObject userInfo, bool repeats) => throw null;
    public void invalidate() { }
  }
}
