/*
 * Control sizes from regular to mini, with fixed integer values 0 to 2.
 */
namespace NextStep {
    public enum NSControlSize { NSRegularControlSize = 0, NSSmallControlSize = 1, NSMiniControlSize = 2 }
}
