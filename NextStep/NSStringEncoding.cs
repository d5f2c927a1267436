/*
 * Names two string encodings, ASCII and UTF-8, by number.
 */
namespace NextStep {
    public enum NSStringEncoding { NSASCIIStringEncoding = 1, NSUTF8StringEncoding = 4 }
}
