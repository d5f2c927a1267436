namespace NextStep {
    public class NSURL : NSObject {
        private NSString _string;

        /// <summary>The URL for the text, or null when it is not an absolute URL.</summary>
        public static NSURL URLWithString(NSString s) {
            System.Uri uri;
            if (s == null || !System.Uri.TryCreate(s.winString, System.UriKind.Absolute, out uri)) return null;
            return new NSURL { _string = s };
        }

        public NSString absoluteString() { return _string; }
        public override NSString description() { return _string; }
    }
}
