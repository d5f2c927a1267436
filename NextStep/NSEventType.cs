namespace NextStep {
    /// <summary>
    /// Cocoa event types with their Cocoa values, so (1 &lt;&lt; type) is the event's mask bit in Constants_NS.
    /// </summary>
    public enum NSEventType {
        NSLeftMouseDown = 1, NSLeftMouseUp = 2, NSRightMouseDown = 3, NSRightMouseUp = 4, NSMouseMoved = 5,
        NSLeftMouseDragged = 6, NSRightMouseDragged = 7, NSKeyDown = 10, NSKeyUp = 11, NSFlagsChanged = 12,
        NSScrollWheel = 22
    }
}
