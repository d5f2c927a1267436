using System;
using System.Collections;
using NextStep.Definitions;
using TelnoNo.DataModel;

namespace NextStep.Definitions {
  public struct NSSize { public float width, height; }
}
