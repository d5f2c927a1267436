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
        public NSRect visibleFrame() { return toCocoa(_screen.WorkingArea); }
    }
}
