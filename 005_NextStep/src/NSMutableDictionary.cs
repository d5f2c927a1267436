using System;
using System.Collections;
using NextStep.Definitions;
using TelnoNo.DataModel;

namespace NextStep {
  public class NSMutableDictionary : NSDictionary {
    public static NSMutableDictionary dictionary() => throw null;
    public void setObject(NSObject o, NSObject key) { }
    public void removeObjectForKey(NSObject key) { }
    public void removeAllObjects() { }
    public void removeObjectsForKeys(NSArray keys) { }
  }
}
