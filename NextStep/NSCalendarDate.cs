using System;
using System.Globalization;

namespace NextStep {
    /// <summary>
    /// A date with calendar formatting. description() is Cocoa's default form
    /// "yyyy-MM-dd HH:mm:ss +hhmm", which new NSCalendarDate(string) reads back.
    /// </summary>
    public class NSCalendarDate : NSDate {
        private const string DescriptionFormat = "yyyy-MM-dd HH:mm:ss zzz";

        public NSCalendarDate() { }

        /// <summary>Reads the description form; text that is not one gives the distant past.</summary>
        public NSCalendarDate(string s) {
            DateTimeOffset date;
            if (s != null && s.Length > 4 && s[s.Length - 3] != ':') s = s.Insert(s.Length - 2, ":");
            winDate = DateTimeOffset.TryParseExact(s, DescriptionFormat, CultureInfo.InvariantCulture, DateTimeStyles.None, out date)
                ? date.LocalDateTime : DateTime.MinValue;
        }

        public static NSCalendarDate calendarDate() { return new NSCalendarDate(); }

        /// <summary>fmt is a .NET date pattern (e.g. "yyyy"), formatted in the invariant culture.</summary>
        public NSString descriptionWithCalendarFormat(string fmt) { return ns(winDate.ToString(fmt, CultureInfo.InvariantCulture)); }

        public override NSString description() {
            string s = new DateTimeOffset(winDate).ToString(DescriptionFormat, CultureInfo.InvariantCulture);
            return ns(s.Remove(s.Length - 3, 1));
        }
    }
}
