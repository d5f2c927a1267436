using System.Windows.Forms;

namespace NextStep {
    /// <summary>
    /// A titled box over a GroupBox (or any container).
    /// </summary>
    public class NSBox : NSView {
        private NSBoxTitleCell _titleCell;

        public NSBox(Control box, NSWindow parentWindow) : base(box, parentWindow) {
            _titleCell = new NSBoxTitleCell(box);
        }

        public NSCell titleCell() { return _titleCell; }
    }
}
