using NextStep.Definitions;

namespace NextStep {
    /// <summary>A secondary window: it becomes key but never main.</summary>
    public class NSPanel : NSWindow {
        public NSPanel() { }

        public NSPanel(INibCodeSheet nibCode, NSWindowController controller) : base(nibCode, controller) { }

        public override bool canBecomeMainWindow() { return false; }
    }
}
