namespace NextStep {
    /// <summary>Called with exceptions nothing else caught (see Methods_NS.NSSetUncaughtExceptionHandler).</summary>
    public delegate void NSUncaughtExceptionHandler(NSException e);
}
