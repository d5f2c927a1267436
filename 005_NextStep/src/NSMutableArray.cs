using System;
using System.Collections;
using NextStep.Definitions;
using TelnoNo.DataModel;

namespace NextStep {
  public class NSMutableArray : NSArray {
    public NSMutableArray() { }
    public NSMutableArray(int capacity) { }
    public new static NSMutableArray array() => throw null;
    public static NSMutableArray arrayWithCapacity(int n) => throw null;
    public NSMutableArray initWithCapacity(int n) => throw null;
    public NSMutableArray initWithCapacity(uint n) => throw null;
    public void insertObject(NSObject o, int i) { }
    public void replaceObjectAtIndex(int i, NSObject o) { }
    public void removeAllObjects() { }
    public void addObjectsFromArray(NSArray a) { }
    public void exchangeObjectAtIndex(int a, int b) { }
    public void sortUsingFunction(SortFunctionEvent f, object context) { }
    public void sortUsingSelector(SEL s) { }
    public void push(NSObject o) { }
    public NSObject pop() => throw null;
    public NSObject top() => throw null;
  }
}
