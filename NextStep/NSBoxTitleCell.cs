using System.Windows.Forms;

namespace NextStep {
    /// <summary>
    /// The title cell of an NSBox: its text and colour are the box control's.
    /// </summary>
    public class NSBoxTitleCell : NSCell {
        private Control _box;

        public NSBoxTitleCell(Control box) { _box = box; }

        public override NSString stringValue() { return (NSString)_box.Text; }
        public override void setStringValue(NSString aString) { _box.Text = (string)aString; }
        public void setTextColor(NSColor aColor) { _box.ForeColor = aColor.winColour; }
    }
}
