namespace NextStep.Definitions
{
    /// <summary>
    /// A Core Foundation read stream, only named by the unused Methods_di.StreamCallback: the
    /// transfers run on HttpWebRequest streams.
    /// </summary>
    public class CFReadStreamRef
    {
    }
}
