using System;
using System.Collections;
using NextStep.Definitions;
using TelnoNo.DataModel;

namespace NextStep {
  public class NSArray : NSObject, IEnumerable {
    public NSArray() { }
    public ArrayList winArray { get => throw null; set { } }
    IEnumerator IEnumerable.GetEnumerator() => throw null;
    public static NSArray array() => throw null;
    public static NSArray arrayWithObject(object o) => throw null;
    public static NSArray arrayWithObjects(params NSObject[] o) => throw null;
    public static NSArray arrayWithArray(NSArray a) => throw null;
    public NSArray initWithObjects_count(NSObject[] objs, int count) => throw null;
    public int count() => throw null;
    public NSObject objectAtIndex(int i) => throw null;
    public NSObject lastObject() => throw null;
    public bool containsObject(NSObject o) => throw null;
    public int indexOfObject(NSObject o) => throw null;
    public int indexOfObjectIdenticalTo(NSObject o) => throw null;
    public NSObject firstObjectCommonWithArray(NSArray a) => throw null;
    public NSArray subarrayWithRange(NSRange r) => throw null;
    public NSString componentsJoinedByString(NSString s) => throw null;
    public NSEnumerator objectEnumerator() => throw null;
    public NSEnumerator reverseObjectEnumerator() => throw null;
    public NSArray sortedArrayUsingFunction(SortFunctionEvent f, object context) => throw null;
    public NSArray sortedArrayUsingSelector(SEL s) => throw null;
    public void makeObjectsPerformSelector(SEL s) { }
    public void makeObjectsPerformSelector(SEL s, object arg) { }
    public void addObject(NSObject o) { }
    public void removeObject(NSObject o) { }
    public void removeObjectAtIndex(int i) { }
  }
}
