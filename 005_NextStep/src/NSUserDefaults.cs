using System;
using System.Collections;
using NextStep.Definitions;
using TelnoNo.DataModel;

namespace NextStep {
  public class NSUserDefaults : NSObject {
    public static NSUserDefaults standardUserDefaults() => throw null;
    public void registerDefaults(NSDictionary d) { }
    public void removePersistentDomainForName(NSString n) { }
    public bool synchronize() => throw null;
    public NSObject objectForKey(NSString key) => throw null;
    public void setObject(NSObject o, NSString key) { }
    public void removeObjectForKey(NSString key) { }
    public bool boolForKey(NSString key) => throw null;
    public int integerForKey(NSString key) => throw null;
    public float floatForKey(NSString key) => throw null;
    public NSString stringForKey(NSString key) => throw null;
    public NSData dataForKey(NSString key) => throw null;
    public void setBool(bool v, NSString key) { }
    public void setInteger(int v, NSString key) { }
    public void setFloat(float v, NSString key) { }
  }
}
