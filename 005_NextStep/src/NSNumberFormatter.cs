using System;
using System.Collections;
using NextStep.Definitions;
using TelnoNo.DataModel;

namespace NextStep {
  public class NSNumberFormatter : NSFormatter {
    public double minimum; public double maximum; public NSString positiveFormat;
  }
}
