namespace NextStep {
    /// <summary>Memory zone of copyWithZone; always passed as null.</summary>
    public class NSZone { }
}
