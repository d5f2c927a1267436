namespace NextStep {
    /// <summary>
    /// The bounds and format that NSTextField applies to numeric text: values are clamped to
    /// minimum..maximum, and positiveFormat's digits after '.' give the decimals shown.
    /// </summary>
    public class NSNumberFormatter : NSFormatter {
        public double minimum = double.MinValue;
        public double maximum = double.MaxValue;
        public NSString positiveFormat = ns("#");
    }
}
