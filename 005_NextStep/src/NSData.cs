using System;
using System.Collections;
using NextStep.Definitions;
using TelnoNo.DataModel;

namespace NextStep {
  public class NSData : NSObject {
    public NSData() { }
    public NSData(byte[] bytes) { }
    public static NSData data() => throw null;
    public static NSData dataWithBytes(byte[] b, int len) => throw null;
    public static NSData dataWithBytesNoCopy(byte[] b, int len, bool free) => throw null;
    public int length() => throw null;
    public byte[] bytes() => throw null;
    public NSString TLVConvertToString() => throw null;
    public int TLVConvertToInt() => throw null;
    public NSString FormatForSerialization() => throw null; // only used as a log-format argument
  }
}
