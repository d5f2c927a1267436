using System;
using System.Collections;
using NextStep.Definitions;
using TelnoNo.DataModel;

namespace NextStep {
  public class NSUnarchiver : NSObject {
    public static NSObject unarchiveObjectWithData(NSData d) => throw null;
  }
}
