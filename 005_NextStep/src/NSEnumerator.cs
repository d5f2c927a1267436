using System;
using System.Collections;
using NextStep.Definitions;
using TelnoNo.DataModel;

namespace NextStep {
  public class NSEnumerator : NSObject {
    public NSEnumerator(ICollection c) { }
    public NSObject nextObject() => throw null;
  }
}
