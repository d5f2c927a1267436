namespace NextStep {
    /// <summary>A sort comparison: negative, zero or positive as a sorts before, with or after b.</summary>
    public delegate int SortFunctionEvent(NSObject a, NSObject b, object context);
}
