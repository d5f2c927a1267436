namespace NextStep.Definitions {
    /// <summary>In NextStep.Definitions because the program names it Definitions.NSToolbarDisplayMode.</summary>
    public enum NSToolbarDisplayMode {
        NSToolbarDisplayModeDefault = 0, NSToolbarDisplayModeIconAndLabel = 1, NSToolbarDisplayModeIconOnly = 2, NSToolbarDisplayModeLabelOnly = 3
    }
}
