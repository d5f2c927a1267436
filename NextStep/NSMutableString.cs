/*
 * Holds NSString text that setString replaces and appendString extends on the same object, so
 * every holder of it sees the change.
 */
using System.Globalization;

namespace NextStep {
    /// <summary>An NSString whose text the set/append methods change in place.</summary>
    public class NSMutableString : NSString {
        public NSMutableString() { }
        public NSMutableString(string s) : base(s) { }

        /// <summary>
        /// The capacity n is ignored.
        /// </summary>
        public static NSMutableString stringWithCapacity(int n) => new NSMutableString();
        /// <summary>
        /// Formats in the invariant culture, so 1.5 prints as "1.5" in any locale.
        /// </summary>
        public new static NSMutableString stringWithFormat(string fmt, params object[] args) => new NSMutableString(string.Format(CultureInfo.InvariantCulture, fmt, args));
        public void setString(NSString s) { _string = s.winString; }
        public void appendString(NSString s) { _string += s.winString; }
    }
}
