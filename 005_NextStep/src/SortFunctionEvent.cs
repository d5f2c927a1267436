using System;
using System.Collections;
using NextStep.Definitions;
using TelnoNo.DataModel;

namespace NextStep {
  public delegate int SortFunctionEvent(NSObject a, NSObject b, object context);
}
