using System;
using System.Collections;
using NextStep.Definitions;
using TelnoNo.DataModel;

namespace NextStep.Definitions {
  public struct BOOL {
    public static implicit operator bool(BOOL b) => throw null;
    public static implicit operator BOOL(bool b) => throw null;
    public static explicit operator BOOL(int b) => throw null;
    public static explicit operator int(BOOL b) => throw null;
  }
}
