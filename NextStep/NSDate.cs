using System;

namespace NextStep {
    /// <summary>A point in time, held as a local DateTime.</summary>
    public class NSDate : NSObject {
        public DateTime winDate;

        public NSDate() { winDate = DateTime.Now; }
        public NSDate(DateTime date) { winDate = date; }

        public static NSDate distantPast() { return new NSDate(DateTime.MinValue); }
    }
}
