namespace NextStep.Definitions
{
    /// <summary>
    /// The stream events of Core Foundation, with its values (kNetworkEvents = 27 is all four);
    /// ServerTransaction dispatches on them.
    /// </summary>
    public enum CFStreamEventType
    {
        OpenCompleted = 1,
        HasBytesAvailable = 2,
        ErrorOccurred = 8,
        EndEncountered = 16
    }
}
