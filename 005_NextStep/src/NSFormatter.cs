using System;
using System.Collections;
using NextStep.Definitions;
using TelnoNo.DataModel;

namespace NextStep {
  public class NSFormatter : NSObject {
    public virtual NSString stringForObjectValue(NSObject obj) => throw null;
    public virtual bool getObjectValue(ref NSObject obj, NSString string_, NSString error) => throw null;
    public virtual bool isPartialStringValid(NSString partialStringPtr, ref NSRange proposedSelRangePtr, NSString origString, NSRange origSelRange, NSString error) => throw null;
  }
}
