using System;
using System.Collections;
using NextStep.Definitions;
using TelnoNo.DataModel;

namespace NextStep {
  public class NSNotification : NSObject {
    public NSNotification(NSString name, NSObject obj, NSDictionary userInfo) { }
    public NSString name() => throw null;
    public NSObject object_() => throw null;
  }
}
