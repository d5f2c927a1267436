namespace NextStep {
    /// <summary>A run of characters or elements; location is int.MaxValue (NSNotFound) when nothing was found.</summary>
    public struct NSRange {
        public int location;
        public int length;

        public NSRange(int loc, int len) { location = loc; length = len; }
    }
}
