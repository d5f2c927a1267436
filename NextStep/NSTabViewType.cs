namespace NextStep {
    /// <summary>
    /// Where an NSTabView puts its tabs (Cocoa's values).
    /// </summary>
    public enum NSTabViewType {
        NSLeftTabsBezelBorder = 1,
        NSRightTabsBezelBorder = 3
    }
}
