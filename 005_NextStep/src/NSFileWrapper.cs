using System;
using System.Collections;
using NextStep.Definitions;
using TelnoNo.DataModel;

namespace NextStep {
  public class NSFileWrapper : NSObject {
    public NSFileWrapper initWithPath(NSString path) => throw null;
    public NSString fileName() => throw null;
    public bool isDirectory() => throw null;
  }
}
