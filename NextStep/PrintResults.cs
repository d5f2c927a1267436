namespace NextStep {
    /// <summary>What a view's PrintRect reports back for one printed page.</summary>
    public class PrintResults {
        public bool hasMorePages;
    }
}
