using System;
using System.Collections;
using NextStep.Definitions;
using TelnoNo.DataModel;

namespace NextStep {
  public class NSMutableSet : NSSet {
    public static NSMutableSet set() => throw null;
    public void addObject(NSObject o) { }
    public void removeAllObjects() { }
  }
}
