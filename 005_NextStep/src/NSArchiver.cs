using System;
using System.Collections;
using NextStep.Definitions;
using TelnoNo.DataModel;

namespace NextStep {
  public class NSArchiver : NSObject {
    public static NSData archivedDataWithRootObject(NSObject o) => throw null;
  }
}
