using System.Drawing;
using System.Windows.Forms;
using NextStep.Definitions;

namespace NextStep {
    /// <summary>A display, with frames in Cocoa screen coordinates (y up from the bottom of the primary screen).</summary>
    public class NSScreen : NSObject {
        private readonly Screen _screen;

        private NSScreen(Screen screen) { _screen = screen; }

        public static NSScreen mainScreen() { return new NSScreen(Screen.PrimaryScreen); }

        public static NSArray screens() {
            NSMutableArray a = new NSMutableArray();
            a.addObject(mainScreen());
            foreach (Screen s in Screen.AllScreens)
                if (!s.Primary) a.addObject(new NSScreen(s));
            return a;
        }

        private static NSRect toCocoa(Rectangle r) {
            return Methods_NS.NSMakeRect(r.X, Screen.PrimaryScreen.Bounds.Height - r.Y - r.Height, r.Width, r.Height);
        }

        public NSRect frame() { return toCocoa(_screen.Bounds); }
        /// <summary>As Cocoa's, the screen less the menu bar: the main menu's form takes its height off the top of the primary screen.</summary>
        public NSRect visibleFrame() {
            Rectangle r = _screen.WorkingArea;
            Form bar = NSApplication.NSApp != null ? NSApplication.NSApp.menuBarForm : null;
            if (_screen.Primary && bar != null) { r.Y += bar.Height; r.Height -= bar.Height; }
            return toCocoa(r);
        }
    }
}
