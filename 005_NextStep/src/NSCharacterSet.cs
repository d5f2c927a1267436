using System;
using System.Collections;
using NextStep.Definitions;
using TelnoNo.DataModel;

namespace NextStep {
  public class NSCharacterSet : NSObject {
    public static NSCharacterSet characterSetWithCharactersInString(NSString s) => throw null;
    public static NSCharacterSet decimalDigitCharacterSet() => throw null;
    public static NSCharacterSet letterCharacterSet() => throw null;
    public static NSCharacterSet whitespaceCharacterSet() => throw null;
    public static NSCharacterSet alphanumericCharacterSet() => throw null;
    public bool characterIsMember(char c) => throw null;
  }
}
