/*
 * Builds character sets as membership tests: each factory wraps a test in a new instance, and
 * characterIsMember just calls it.
 */
using System;
using System.Linq;

namespace NextStep {
    /// <summary>A set of characters given by a membership test.</summary>
    public class NSCharacterSet : NSObject {
        /// <summary>
        /// The default test matches nothing, so a set made by plain construction is empty.
        /// </summary>
        protected Func<char, bool> _contains = c => false;

        static NSCharacterSet With(Func<char, bool> test) => new NSCharacterSet { _contains = test };

        public static NSCharacterSet characterSetWithCharactersInString(NSString s) {
            var chars = s.winString.ToCharArray();
            // Membership is a linear search of the copied characters, and duplicates make no
            // difference.
            return With(chars.Contains);
        }

        public static NSCharacterSet decimalDigitCharacterSet() => With(char.IsDigit);
        public static NSCharacterSet letterCharacterSet() => With(char.IsLetter);
        public static NSCharacterSet whitespaceCharacterSet() => With(c => c == ' ' || c == '\t');
        public static NSCharacterSet alphanumericCharacterSet() => With(char.IsLetterOrDigit);

        public bool characterIsMember(char c) => _contains(c);
    }
}
