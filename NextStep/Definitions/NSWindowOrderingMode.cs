namespace NextStep.Definitions {
    /// <summary>In NextStep.Definitions because the program names it Definitions.NSWindowOrderingMode.</summary>
    public enum NSWindowOrderingMode {
        NSWindowBelow = -1, NSWindowOut = 0, NSWindowAbove = 1
    }
}
