using System;
using System.Collections;
using NextStep.Definitions;
using TelnoNo.DataModel;

namespace NextStep {
  public class BaseNSObject {
    public virtual bool isRepeater() => throw null;
    public virtual NSMutableDictionary propertyListRepresentation() => throw null;
  }
}
