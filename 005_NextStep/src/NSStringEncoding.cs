using System;
using System.Collections;
using NextStep.Definitions;
using TelnoNo.DataModel;

namespace NextStep {
  public enum NSStringEncoding { NSASCIIStringEncoding = 1, NSUTF8StringEncoding = 4 }
}
