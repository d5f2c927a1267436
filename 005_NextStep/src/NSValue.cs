using System;
using System.Collections;
using NextStep.Definitions;
using TelnoNo.DataModel;

namespace NextStep {
  public class NSValue : NSObject {
    public static NSValue value(object o, Type t) => throw null;
    public static NSValue valueWithPointer(object o) => throw null;
    public NSValue initWithBytes(object o, Type encoding) => throw null;
    public object getValue() => throw null;
    public NSObject nonretainedObjectValue() => throw null;
  }
}
