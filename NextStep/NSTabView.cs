using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using NextStep.Definitions;

namespace NextStep {
    /// <summary>
    /// Wraps a TabControl. Each TabPage present at construction becomes an NSTabViewItem whose
    /// identifier is the page's Name. Selecting a tab, by the user or by the program, asks the
    /// delegate tabView:shouldSelectTabViewItem:, then sends tabView:willSelectTabViewItem: and
    /// tabView:didSelectTabViewItem:.
    /// </summary>
    public class NSTabView : NSView {
        private ArrayList _items = new ArrayList();
        private NSObject _delegate;
        private bool _selecting;

        public NSTabView(TabControl control, NSWindow parentWindow) : base(control, parentWindow) {
            foreach (TabPage page in control.TabPages)
                _items.Add(new NSTabViewItem(page, NSObject.ns(page.Name)));
            control.Selecting += new TabControlCancelEventHandler(winControl_Selecting);
            control.SelectedIndexChanged += new System.EventHandler(winControl_SelectedIndexChanged);
            control.MouseDown += (s, e) => passKeysOn();
        }

        public new TabControl winControl { get { return (TabControl)base.winControl; } }

        public override void setDelegate(NSObject anObject) { _delegate = anObject; }
        public override NSObject delegate_() { return _delegate; }

        public int numberOfTabViewItems() { return _items.Count; }
        public NSTabViewItem tabViewItemAtIndex(int index) { return (NSTabViewItem)_items[index]; }

        public void addTabViewItem(NSTabViewItem tabViewItem) {
            _items.Add(tabViewItem);
            winControl.TabPages.Add(tabViewItem.tabPage);
        }

        public void removeTabViewItem(NSTabViewItem tabViewItem) {
            _items.Remove(tabViewItem);
            winControl.TabPages.Remove(tabViewItem.tabPage);
        }

        /// <summary>
        /// int.MaxValue (Cocoa's NSNotFound) when no tab has the identifier.
        /// </summary>
        public int indexOfTabViewItemWithIdentifier(NSObject identifier) {
            for (int i = 0; i < _items.Count; i++)
                if (((NSTabViewItem)_items[i]).identifier().isEqual(identifier)) return i;
            return int.MaxValue;
        }

        public NSTabViewItem selectedTabViewItem() { return itemForPage(winControl.SelectedTab); }

        public void selectTabViewItemAtIndex(int index) {
            NSTabViewItem item = (NSTabViewItem)_items[index];
            if (!shouldSelect(item)) return;
            tell("tabView:willSelectTabViewItem:", item);
            // Mono's TabControl takes the keyboard focus when its tab changes, even in a window that
            // is not key; as in Cocoa, the control that had the keys keeps them while it is shown.
            Control focused = Form.ActiveForm?.ActiveControl;
            _selecting = true;
            try {
                winControl.SelectedTab = item.tabPage;
            } finally {
                _selecting = false;
            }
            if (focused != null && focused != winControl && focused.CanFocus) focused.Focus();
            passKeysOn();
            tell("tabView:didSelectTabViewItem:", item);
        }

        /// <summary>
        /// The area the tab pages fill, in the pages' own coordinates (the views placed in a
        /// page are its children, so the origin is 0,0).
        /// </summary>
        public NSRect contentRect() {
            Rectangle r = winControl.DisplayRectangle;
            return Methods_NS.NSMakeRect(0, 0, r.Width, r.Height);
        }

        public void setTabViewType(NSTabViewType tabViewType) {
            winControl.Multiline = true;
            winControl.Alignment = tabViewType == NSTabViewType.NSLeftTabsBezelBorder ? TabAlignment.Left : TabAlignment.Right;
        }

        private NSTabViewItem itemForPage(TabPage page) {
            foreach (NSTabViewItem item in _items)
                if (item.tabPage == page) return item;
            return null;
        }

        private bool shouldSelect(NSTabViewItem item) {
            SEL sel = new SEL("tabView:shouldSelectTabViewItem:");
            return _delegate == null || !_delegate.respondsToSelector(sel) || (bool)_delegate.call(sel, this, item);
        }

        private void tell(string selector, NSTabViewItem item) {
            SEL sel = new SEL(selector);
            if (_delegate != null && _delegate.respondsToSelector(sel)) _delegate.call(sel, this, item);
        }

        private void winControl_Selecting(object sender, TabControlCancelEventArgs e) {
            if (_selecting || e.TabPage == null) return;
            Point p = winControl.PointToClient(Control.MousePosition);
            NSEvent ev = NSEvent.FromMouse(new MouseEventArgs(MouseButtons.Left, 1, p.X, p.Y, 0), this, NSEventType.NSLeftMouseDown);
            NSApplication.NSApp.ProcessWindowsEvent(this, new SEL("HandleTabSelecting:"), ev, e);
        }

        /// <summary>
        /// A user's tab click: the delegate may refuse it, else it is told the tab will change.
        /// </summary>
        public void HandleTabSelecting(NSEvent theEvent, TabControlCancelEventArgs e) {
            NSTabViewItem item = itemForPage(e.TabPage);
            if (!shouldSelect(item)) e.Cancel = true;
            else tell("tabView:willSelectTabViewItem:", item);
        }

        private void winControl_SelectedIndexChanged(object sender, System.EventArgs e) {
            if (_selecting || winControl.SelectedTab == null) return;
            NSApplication.NSApp.ProcessWindowsEvent(this, new SEL("HandleTabSelected"));
        }

        public void HandleTabSelected() { tell("tabView:didSelectTabViewItem:", selectedTabViewItem()); }

        /// <summary>
        /// Mono's TabControl takes the keys on a click, or when the view that had them is hidden
        /// with its tab; as in Cocoa, a tab view does not keep them: they go to the first shown
        /// view of the selected tab that accepts first responder.
        /// </summary>
        private void passKeysOn() {
            NSView view = winControl.Focused && winControl.SelectedTab != null ? firstResponderIn(winControl.SelectedTab) : null;
            if (view != null && window() != null) window().makeFirstResponder(view);
        }

        private static NSView firstResponderIn(Control control) {
            foreach (Control child in control.Controls) {
                NSView view = NSView.viewForControl(child);
                if (view == null || !view.acceptsFirstResponder() || !child.CanFocus) view = firstResponderIn(child);
                if (view != null) return view;
            }
            return null;
        }
    }
}
