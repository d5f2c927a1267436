namespace NextStep.Definitions {
    /// <summary>An observer's handler for a notification (NSNotificationCenter.addObserver).</summary>
    public delegate void NotificationEvent(NSNotification n);
}
