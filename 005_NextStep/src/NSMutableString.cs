using System;
using System.Collections;
using NextStep.Definitions;
using TelnoNo.DataModel;

namespace NextStep {
  public class NSMutableString : NSString {
    public NSMutableString() { }
    public static NSMutableString stringWithCapacity(int n) => throw null;
    public new static NSMutableString stringWithFormat(string fmt, params object[] args) => throw null;
    public void setString(NSString s) { }
    public void appendString(NSString s) { }
  }
}
