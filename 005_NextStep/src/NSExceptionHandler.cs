using System;
using System.Collections;
using NextStep.Definitions;
using TelnoNo.DataModel;

namespace NextStep {
  public class NSExceptionHandler : NSObject {
    public static NSExceptionHandler defaultExceptionHandler() => throw null;
    public void setExceptionHandlingMask(int mask) { }
  }
}
