using System;
using System.Collections;
using NextStep.Definitions;
using TelnoNo.DataModel;

namespace NextStep {
  public class NSBundle : NSObject {
    public static NSBundle mainBundle() => throw null;
    public NSString bundlePath() => throw null;
    public NSString localizedStringForKey(NSString key, NSString value, NSString table) => throw null;
  }
}
