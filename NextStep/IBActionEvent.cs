namespace NextStep {
    /// <summary>
    /// An action method bound as a delegate, for NSControl.setAction.
    /// </summary>
    public delegate IBAction IBActionEvent(NSObject sender);
}
