using System;
using System.Collections;
using NextStep.Definitions;
using TelnoNo.DataModel;

namespace NextStep {
  public class NSFileManager : NSObject {
    public static NSFileManager defaultManager() => throw null;
    public bool fileExistsAtPath(NSString path, ref bool isDir) => throw null;
    public bool createDirectoryAtPath(NSString path, NSDictionary attrs) => throw null;
    public bool removeFileAtPath(NSString path, NSObject handler) => throw null;
    public bool copyPath(NSString src, NSString dst, NSObject handler) => throw null;
    public NSArray directoryContentsAtPath(NSString path) => throw null;
  }
}
