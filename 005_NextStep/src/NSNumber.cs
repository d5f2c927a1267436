using System;
using System.Collections;
using NextStep.Definitions;
using TelnoNo.DataModel;

namespace NextStep {
  public class NSNumber : NSValue {
    public NSNumber() { }
    public NSNumber(int v) { }
    public static NSNumber numberWithInt(int v) => throw null;
    public static NSNumber numberWithUnsignedInt(uint v) => throw null;
    public static NSNumber numberWithBool(bool v) => throw null;
    public static NSNumber numberWithFloat(float v) => throw null;
    public int intValue() => throw null;
    public uint unsignedIntValue() => throw null;
    public bool boolValue() => throw null;
    public float floatValue() => throw null;
  }
}
