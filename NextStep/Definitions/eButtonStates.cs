namespace NextStep.Definitions {
    /// <summary>
    /// Button states with Cocoa's values; the eButtonState* and On/Off names are aliases.
    /// </summary>
    public enum eButtonStates {
        NSMixedState = -1, NSOffState = 0, NSOnState = 1,
        eButtonStateOff = 0, eButtonStateOn = 1, Off = 0, On = 1
    }
}
