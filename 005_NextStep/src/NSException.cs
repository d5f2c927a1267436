using System;
using System.Collections;
using NextStep.Definitions;
using TelnoNo.DataModel;

namespace NextStep {
  public class NSException : NSObject {
    public static void raise(NSString name, string fmt, params object[] args) { }
    public void printStackTrace() { }
  }
}
