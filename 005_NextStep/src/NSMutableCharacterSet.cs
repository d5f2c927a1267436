using System;
using System.Collections;
using NextStep.Definitions;
using TelnoNo.DataModel;

namespace NextStep {
  public class NSMutableCharacterSet : NSCharacterSet {
    public void formUnionWithCharacterSet(NSCharacterSet s) { }
    public void addCharactersInString(NSString s) { }
  }
}
