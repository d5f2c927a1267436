using System;
using System.Windows.Forms;
using NextStep.Controls;
using NextStep.Definitions;

namespace NextStep {
    /// <summary>
    /// A button over a WinForms ButtonBase or the LockButton control; its NSButtonCell holds
    /// state, title and images. A click toggles toggle-type buttons, then sends the action.
    /// </summary>
    public class NSButton : NSControl {
        protected bool _ignoresMultiClick;

        public NSButton(Control control, NSWindow parentWindow) : base(control, parentWindow) {
            if (control is LockButton) {
                setCell(new NSButtonCell(((LockButton)control).innerButton, parentWindow));
                ((LockButton)control).LockButtonClick += new EventHandler(_winControl_MouseClick);
            } else if (control is ButtonBase)
                setCell(new NSButtonCell((ButtonBase)control, parentWindow));
        }

        protected override void _winControl_MouseClick(object sender, EventArgs e) {
            if (_cell is NSButtonCell) ((NSButtonCell)_cell).toggleStateIfToggleType();
            base._winControl_MouseClick(sender, e);
        }

        public virtual void setState(eButtonStates value) { _cell.setState(value); }
        public void setState(bool flag) { setState(flag ? eButtonStates.NSOnState : eButtonStates.NSOffState); }
        public eButtonStates state() { return (eButtonStates)_cell.state(); }

        public void setTitle(NSString aString) { _cell.setTitle(aString); }
        public NSString title() { return _cell.title(); }

        public void setImage(NSImage image) { ((NSButtonCell)_cell).setImage(image); }
        public NSImage image() { return ((NSButtonCell)_cell).image(); }
        public void setAlternateImage(NSImage image) { ((NSButtonCell)_cell).setAlternateImage(image); }
        public void setButtonType(NSButtonType aType) { ((NSButtonCell)_cell).setButtonType(aType); }

        /// <summary>
        /// Recorded only: WinForms buttons already raise one Click per double-click.
        /// </summary>
        public void setIgnoresMultiClick(bool flag) { _ignoresMultiClick = flag; }
    }
}
