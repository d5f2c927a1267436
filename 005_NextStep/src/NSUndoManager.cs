using System;
using System.Collections;
using NextStep.Definitions;
using TelnoNo.DataModel;

namespace NextStep {
  public class NSUndoManager : NSObject {
    public void setActionName(NSString s) { }
    public void prepareWithInvocationTarget(NSObject target, params object[] args) { }
    public void prepareWithInvocationTarget_Manual(NSObject target, SEL sel, params object[] args) { }
    public void removeAllActions() { }
  }
}
