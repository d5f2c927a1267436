using System.Diagnostics;

namespace NextStep {
    /// <summary>Opens URLs and files with the programs the system chooses.</summary>
    public class NSWorkspace : NSObject {
        private static readonly NSWorkspace _shared = new NSWorkspace();

        public static NSWorkspace sharedWorkspace() { return _shared; }

        public bool openURL(NSURL url) {
            if (url == null) return false;
            Process.Start(new ProcessStartInfo(url.absoluteString().winString) { UseShellExecute = true });
            return true;
        }
    }
}
