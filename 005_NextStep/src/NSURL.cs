using System;
using System.Collections;
using NextStep.Definitions;
using TelnoNo.DataModel;

namespace NextStep {
  public class NSURL : NSObject {
    public static NSURL URLWithString(NSString s) => throw null;
    public NSString absoluteString() => throw null;
  }
}
