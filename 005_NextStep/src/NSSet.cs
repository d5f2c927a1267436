using System;
using System.Collections;
using NextStep.Definitions;
using TelnoNo.DataModel;

namespace NextStep {
  public class NSSet : NSObject {
    public bool containsObject(NSObject o) => throw null;
    public int count() => throw null;
    public NSEnumerator objectEnumerator() => throw null;
    public NSObject member(NSObject o) => throw null;
  }
}
