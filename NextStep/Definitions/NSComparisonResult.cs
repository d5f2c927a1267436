namespace NextStep.Definitions {
    /// <summary>Comparison result; the code uses both the NSOrdered* and the Ordered* names.</summary>
    public enum NSComparisonResult { NSOrderedAscending = -1, NSOrderedSame = 0, NSOrderedDescending = 1, OrderedAscending = -1, OrderedSame = 0, OrderedDescending = 1 }
}
