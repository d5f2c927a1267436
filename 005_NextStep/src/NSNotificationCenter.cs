using System;
using System.Collections;
using NextStep.Definitions;
using TelnoNo.DataModel;

namespace NextStep {
  public class NSNotificationCenter : NSObject {
    public static NSNotificationCenter defaultCenter() => throw null;
    public void addObserver(NSObject observer, NotificationEvent handler, NSString name, NSObject obj) { }
    public void removeObserver(NSObject observer) { }
    public void postNotificationName(NSString name, NSObject obj) { }
  }
}
