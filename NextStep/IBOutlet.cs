namespace NextStep {
    /// <summary>Marks outlets; only named by a using alias.</summary>
    public class IBOutlet { }
}
