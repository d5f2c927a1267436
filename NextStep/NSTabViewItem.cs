using System.Windows.Forms;

namespace NextStep {
    /// <summary>
    /// One tab of an NSTabView: a TabPage and the identifier the program looks tabs up by.
    /// </summary>
    public class NSTabViewItem : NSObject {
        private TabPage _tabPage;
        private NSObject _identifier;

        public NSTabViewItem(TabPage page, NSObject identifier) {
            _tabPage = page;
            _identifier = identifier;
        }

        public TabPage tabPage { get { return _tabPage; } }

        public NSObject identifier() { return _identifier; }

        public void setColor(NSColor aColor) { _tabPage.BackColor = aColor.winColour; }
    }
}
