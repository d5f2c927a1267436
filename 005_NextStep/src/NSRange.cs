using System;
using System.Collections;
using NextStep.Definitions;
using TelnoNo.DataModel;

namespace NextStep {
  public struct NSRange {
    public int location; public int length;
    public NSRange(int loc, int len) { location = loc; length = len; }
  }
}
