namespace NextStep.Definitions {
    /// <summary>
    /// The handle of a GL context as Cocoa's CGL names it; the program only keeps and clears one.
    /// </summary>
    public class CGLContextObj {
    }
}
