using System;
using System.Drawing;
using System.Windows.Forms;
using NextStep.Definitions;

namespace NextStep {
    /// <summary>
    /// A mouse or key event made from a WinForms event. locationInWindow is in the window's
    /// content coordinates (y up from the bottom of the form's client area). The Ctrl key sets
    /// both NSControlKeyMask and NSCommandKeyMask, since Windows has no Command key. keyCode() is
    /// the WinForms Keys code (46 is Delete).
    /// </summary>
    public class NSEvent : NSObject {
        private NSEventType _type;
        private NSPoint _locationInWindow;
        private int _modifierFlags;
        private int _clickCount;
        private NSString _characters;
        private NSWindow _window;
        private int _keyCode;

        public NSEvent(NSEventType type, NSPoint locationInWindow, uint modifierFlags, int clickCount, NSString characters, NSWindow window) {
            _type = type;
            _locationInWindow = locationInWindow;
            _modifierFlags = (int)modifierFlags;
            _clickCount = clickCount;
            _characters = characters;
            _window = window;
        }

        public NSEventType type() { return _type; }
        public NSPoint locationInWindow() { return _locationInWindow; }
        public int modifierFlags() { return _modifierFlags; }
        public int clickCount() { return _clickCount; }
        public NSString characters() { return _characters; }
        public NSString charactersIgnoringModifiers() { return _characters; }
        public NSWindow window() { return _window; }
        public int keyCode() { return _keyCode; }

        /// <summary>
        /// The mouse position on the screen, y up from the bottom of the primary screen.
        /// </summary>
        public static NSPoint mouseLocation() {
            Point p = Control.MousePosition;
            return Methods_NS.NSMakePoint(p.X, Screen.PrimaryScreen.Bounds.Height - p.Y);
        }

        /// <summary>
        /// The modifier keys held now, as Cocoa flags.
        /// </summary>
        public static uint CurrentModifierFlags() {
            Keys keys = Control.ModifierKeys;
            uint flags = 0;
            if ((keys & Keys.Shift) != 0) flags |= Constants_NS.NSShiftKeyMask;
            if ((keys & Keys.Control) != 0) flags |= Constants_NS.NSControlKeyMask | Constants_NS.NSCommandKeyMask;
            if ((keys & Keys.Alt) != 0) flags |= Constants_NS.NSAlternateKeyMask;
            return flags;
        }

        /// <summary>
        /// Converts a point of a control's client area to window coordinates.
        /// </summary>
        public static NSPoint WindowPointForControl(Control control, Point p) {
            Control top = control.FindForm() ?? control.TopLevelControl ?? control;
            Point q = top == control ? p : top.PointToClient(control.PointToScreen(p));
            return Methods_NS.NSMakePoint(q.X, top.ClientSize.Height - q.Y);
        }

        public static NSEvent FromMouse(MouseEventArgs e, NSView view, NSEventType type) {
            return new NSEvent(type, WindowPointForControl(view.winControl, e.Location), CurrentModifierFlags(), e.Clicks, (NSString)"", view.window());
        }

        public static NSEvent FromKey(KeyEventArgs e, NSView view, NSEventType type) {
            char c = (char)KeyChar(e.KeyCode);
            NSEvent ev = new NSEvent(type, WindowPointForControl(view.winControl, view.winControl.PointToClient(Control.MousePosition)), CurrentModifierFlags(), 0, (NSString)(c == 0 ? "" : c.ToString()), view.window());
            ev._keyCode = (int)e.KeyCode;
            return ev;
        }

        private static int KeyChar(Keys key) {
            if (key == Keys.Space) return ' ';
            if (key >= Keys.A && key <= Keys.Z) return 'a' + (key - Keys.A);
            if (key >= Keys.D0 && key <= Keys.D9) return '0' + (key - Keys.D0);
            if (key == Keys.Delete) return 0x7F;
            if (key == Keys.Back) return 8;
            if (key == Keys.Return) return '\r';
            return 0;
        }
    }
}
