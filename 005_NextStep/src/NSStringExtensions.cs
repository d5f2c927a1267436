using System;
using System.Collections;
using NextStep.Definitions;
using TelnoNo.DataModel;

namespace NextStep {
  public static class NSStringExtensions {
    public static NSString MakeGSString(this string s) => throw null;
  }
}
