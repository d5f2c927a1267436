using System;
using System.Collections;
using NextStep.Definitions;
using TelnoNo.DataModel;

namespace NextStep {
  public class SEL {
    public SEL(string name) { }
    public static bool operator ==(SEL x, SEL y) => throw null;   // 76 uses: action == new SEL("x")
    public static bool operator !=(SEL x, SEL y) => throw null;
    public override bool Equals(object o) => throw null; public override int GetHashCode() => throw null;
    public static implicit operator SEL(string s) => throw null;
  }
}
