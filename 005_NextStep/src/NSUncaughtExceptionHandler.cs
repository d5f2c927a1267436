using System;
using System.Collections;
using NextStep.Definitions;
using TelnoNo.DataModel;

namespace NextStep {
  public delegate void NSUncaughtExceptionHandler(NSException e);
}
