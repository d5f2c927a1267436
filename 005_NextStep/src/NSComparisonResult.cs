using System;
using System.Collections;
using NextStep.Definitions;
using TelnoNo.DataModel;

namespace NextStep.Definitions {
  public enum NSComparisonResult { NSOrderedAscending = -1, NSOrderedSame = 0, NSOrderedDescending = 1, OrderedAscending = -1, OrderedSame = 0, OrderedDescending = 1 }
}
