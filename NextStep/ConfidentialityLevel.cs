namespace NextStep {
    /// <summary>How confidential a WindowsLog message is: high ones are not written.</summary>
    public enum ConfidentialityLevel { minimum, high }
}
