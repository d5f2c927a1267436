using System;
using System.Windows.Forms;
using NextStep.Definitions;

namespace NextStep {
    /// <summary>
    /// A colour swatch over a button. Clicking it (or activate) makes it the active well and opens
    /// a ColorDialog; a chosen colour is set and the action sent. Only one well is active at a time,
    /// and only while its dialog is open. A drag from the well drags its colour.
    /// </summary>
    public class NSColorWell : NSControl {
        private static NSColorWell _activeWell;
        private NSColor _color;

        public NSColorWell(Control control, NSWindow parentWindow) : base(control, parentWindow) {
            _color = (NSColor)control.BackColor;
            if (!(control is ButtonBase)) control.Click += new EventHandler(_winControl_MouseClick);
        }

        protected override void _winControl_MouseClick(object sender, EventArgs e) {
            _mouseClickCount++;
            activate(true);
        }

        public NSColor color() { return _color; }

        public void setColor(NSColor color) {
            _color = color;
            _winControl.BackColor = color.winColour;
        }

        public bool isActive() { return _activeWell == this; }

        public void activate(bool exclusive) {
            if (_activeWell != null && _activeWell != this) _activeWell.deactivate();
            _activeWell = this;
            using (ColorDialog dialog = new ColorDialog()) {
                dialog.Color = _color.winColour;
                dialog.FullOpen = true;
                bool chosen = dialog.ShowDialog() == DialogResult.OK;
                // The dialog is the colour panel; as in Cocoa, the well is no longer active once
                // its panel is done, so the action below does not open it again.
                deactivate();
                if (chosen) {
                    setColor((NSColor)dialog.Color);
                    NSApplication.NSApp.ProcessWindowsEvent(this, new SEL("callTargetAndAction"));
                }
            }
        }

        /// <summary>
        /// As in Cocoa, a drag from the well drags its colour: the colour goes on the drag
        /// pasteboard as NSColorPboardType and the drag runs until it is dropped.
        /// </summary>
        public override void mouseDragged(NSEvent theEvent) {
            NSPasteboard pboard = NSPasteboard.pasteboardWithName(Constants_NS.NSDragPboard);
            pboard.declareTypes(NSArray.arrayWithObject(Constants_NS.NSColorPboardType), this);
            _color.writeToPasteboard(pboard);
            _winControl.DoDragDrop(pboard.winDataObject(), DragDropEffects.Copy);
        }

        public void deactivate() {
            if (_activeWell == this) _activeWell = null;
        }
    }
}
