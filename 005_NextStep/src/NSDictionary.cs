using System;
using System.Collections;
using NextStep.Definitions;
using TelnoNo.DataModel;

namespace NextStep {
  public class NSDictionary : NSObject {
    public Hashtable winHashtable { get => throw null; set { } }
    public static NSDictionary dictionaryWithObject(NSObject o, NSObject key) => throw null;
    public static NSDictionary dictionaryWithObjectsAndKeys(params object[] objsAndKeys) => throw null;
    public NSDictionary initWithObjectsAndKeys(params object[] objsAndKeys) => throw null;
    public NSObject objectForKey(NSObject key) => throw null;
    public int count() => throw null;
    public NSArray allKeys() => throw null;
    public NSArray allValues() => throw null;
    public NSArray allKeysForObject(NSObject o) => throw null;
    public NSEnumerator keyEnumerator() => throw null;
    public NSEnumerator objectEnumerator() => throw null;
    public NSArray keysSortedByValueUsingSelector(SEL s) => throw null;
  }
}
