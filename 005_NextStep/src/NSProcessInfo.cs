using System;
using System.Collections;
using NextStep.Definitions;
using TelnoNo.DataModel;

namespace NextStep {
  public class NSProcessInfo : NSObject {
    public static NSProcessInfo processInfo() => throw null;
    public NSString operatingSystemVersionString() => throw null;
  }
}
