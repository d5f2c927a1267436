using System;
using System.Collections;
using NextStep.Definitions;
using TelnoNo.DataModel;

namespace NextStep {
  public class NSMutableData : NSData {
    public NSMutableData(NSData d) { }
    public static NSMutableData dataWithCapacity(int n) => throw null;
    public void appendBytes(byte[] b, int len) { }
    public void appendTLVString(NSString s, int tag) { }
    public void appendTLVData(NSData d, int tag) { }
    public void appendTLVInt(int v, int tag) { }
    public void appendTLVEnd() { }
  }
}
