/*
 * Names the kinds of button behaviour, each with a fixed integer value.
 */
namespace NextStep {
    public enum NSButtonType { NSMomentaryLightButton = 0, NSPushOnPushOffButton = 1, NSToggleButton = 2, NSSwitchButton = 3, NSRadioButton = 4, NSMomentaryChangeButton = 5, NSOnOffButton = 6, NSMomentaryPushInButton = 7 }
}
