namespace NextStep {
    /// <summary>Return type of action methods (they return null).</summary>
    public class IBAction { }
}
