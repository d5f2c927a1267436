using System.Diagnostics;

namespace NextStep {
    /// <summary>Opens URLs and files with the programs the system chooses.</summary>
    public class NSWorkspace : NSObject {
        private static readonly NSWorkspace _shared = new NSWorkspace();

        public static NSWorkspace sharedWorkspace() { return _shared; }

        /// <summary>
        /// Mono's shell execute finds no program for a URL on Linux, so there xdg-open hands it to
        /// the desktop's browser.
        /// </summary>
        public bool openURL(NSURL url) {
            if (url == null) return false;
            string address = url.absoluteString().winString;
            Process.Start(System.Environment.OSVersion.Platform == System.PlatformID.Unix ? new ProcessStartInfo("xdg-open", address) { UseShellExecute = false } : new ProcessStartInfo(address) { UseShellExecute = true });
            return true;
        }
    }
}
