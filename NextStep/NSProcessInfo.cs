/*
 * Hands out one shared instance, created on first call, that reports the operating system's
 * version string.
 */
using System;

namespace NextStep {
    public class NSProcessInfo : NSObject {
        private static NSProcessInfo processInfo_;

        public static NSProcessInfo processInfo() { return processInfo_ ?? (processInfo_ = new NSProcessInfo()); }
        public NSString operatingSystemVersionString() { return ns(Environment.OSVersion.VersionString); }
    }
}
