/*
 * Page orientation codes: portrait is 0 and landscape is 1.
 */
namespace NextStep {
    public enum NSPrintingOrientation {
        NSPortraitOrientation = 0, NSLandscapeOrientation = 1
    }
}
