using System;
using System.Collections;
using NextStep.Definitions;
using TelnoNo.DataModel;

namespace NextStep {
  public class NSDate : NSObject {
    public static NSDate distantPast() => throw null;
  }
}
