namespace NextStep {
    /// <summary>A character set that grows by union; new NSMutableCharacterSet() starts empty.</summary>
    public class NSMutableCharacterSet : NSCharacterSet {
        public void formUnionWithCharacterSet(NSCharacterSet s) {
            var before = _contains;
            _contains = c => before(c) || s.characterIsMember(c);
        }

        public void addCharactersInString(NSString s) {
            var before = _contains;
            string chars = s.winString;
            _contains = c => before(c) || chars.IndexOf(c) >= 0;
        }
    }
}
