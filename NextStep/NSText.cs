/*
 * Neither handler calls the delegate itself: both send the EndEditing selector through
 * NSApplication's ProcessWindowsEvent, and EndEditing builds the notification there.
 */
using System.Windows.Forms;

namespace NextStep {
    /// <summary>
    /// A view that edits text in a WinForms text control. Enter or leaving the control ends the
    /// editing: the delegate gets textDidEndEditing:.
    /// </summary>
    public class NSText : NSView {
        private static NSString DidEndEditingNotification = NSObject.ns("NSTextDidEndEditingNotification");

        private NSObject _delegate;

        public NSText(Control control, NSWindow parentWindow) : base(control, parentWindow) {
            control.KeyPress += new KeyPressEventHandler(winControl_KeyPress);
            control.Leave += new System.EventHandler(winControl_Leave);
        }

        public override void setDelegate(NSObject anObject) { _delegate = anObject; }
        public override NSObject delegate_() { return _delegate; }

        public NSString string_() { return (NSString)winControl.Text; }

        private void winControl_KeyPress(object sender, KeyPressEventArgs e) {
            // Only a carriage return with a delegate set counts; marking it handled keeps the
            // control from taking the Enter character.
            if (e.KeyChar != '\r' || _delegate == null) return;
            e.Handled = true;
            NSApplication.NSApp.ProcessWindowsEvent(this, new SEL("EndEditing"));
        }

        private void winControl_Leave(object sender, System.EventArgs e) {
            // Without a delegate, leaving the control does nothing.
            if (_delegate != null) NSApplication.NSApp.ProcessWindowsEvent(this, new SEL("EndEditing"));
        }

        public void EndEditing() {
            SEL sel = new SEL("textDidEndEditing:");
            // The notification names this view as its object and has no user info; a delegate
            // without the selector is skipped.
            if (_delegate != null && _delegate.respondsToSelector(sel)) _delegate.call(sel, new NSNotification(DidEndEditingNotification, this, null));
        }
    }
}
