namespace NextStep {
    public static class NSStringExtensions {
        /// <summary>Wraps a .NET string as an NSString.</summary>
        public static NSString MakeGSString(this string s) => new NSString(s);
    }
}
