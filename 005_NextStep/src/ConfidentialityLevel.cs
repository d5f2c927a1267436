using System;
using System.Collections;
using NextStep.Definitions;
using TelnoNo.DataModel;

namespace NextStep {
  public enum ConfidentialityLevel { minimum, high }
}
