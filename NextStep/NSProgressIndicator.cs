using System.Windows.Forms;

namespace NextStep {
    /// <summary>
    /// An indeterminate progress bar over a ProgressBar: it runs in marquee style while animating.
    /// </summary>
    public class NSProgressIndicator : NSView {
        public NSProgressIndicator(ProgressBar bar, NSWindow parentWindow) : base(bar, parentWindow) {
        }

        private ProgressBar bar { get { return (ProgressBar)_winControl; } }

        public void startAnimation(NSObject sender) {
            bar.Style = ProgressBarStyle.Marquee;
            bar.MarqueeAnimationSpeed = 50;
        }

        public void stopAnimation(NSObject sender) {
            bar.Style = ProgressBarStyle.Blocks;
            bar.Value = bar.Minimum;
        }
    }
}
