using System.Collections.Generic;
using System.Windows.Forms;

namespace NextStep {
    /// <summary>
    /// A menu item over a WinForms MenuItem. The action is the selector in the MenuItem's Tag (a
    /// SEL or its text, e.g. "saveDocument:") unless setAction gives one. A click sends the action
    /// to the target, or along the responder chain when there is no target.
    /// </summary>
    public class NSMenuItem : NSObject {
        private static readonly Dictionary<MenuItem, NSMenuItem> _items = new Dictionary<MenuItem, NSMenuItem>();

        public readonly MenuItem winMenuItem;
        private SEL _action;
        private NSObject _target;

        public NSMenuItem(MenuItem item) {
            winMenuItem = item;
            _items[item] = this;
            if (item.Tag is SEL sel) _action = sel;
            else if (item.Tag is string s) _action = new SEL(s);
            item.Click += (o, e) => NSApplication.NSApp.ProcessWindowsEvent(this, new SEL("performClick:"), this);
        }

        public NSMenuItem() : this(new MenuItem()) { }

        /// <summary>The NSMenuItem of a WinForms item, made on first use.</summary>
        public static NSMenuItem itemForMenuItem(MenuItem item) {
            NSMenuItem m;
            return _items.TryGetValue(item, out m) ? m : new NSMenuItem(item);
        }

        public NSString title() { return (NSString)winMenuItem.Text.Replace("&", ""); }
        public void setTitle(NSString title) { winMenuItem.Text = (string)title; }
        public SEL action() { return _action; }
        public void setAction(SEL action) { _action = action; }
        public void setTarget(NSObject target) { _target = target; }
        public int state() { return winMenuItem.Checked ? 1 : 0; }
        public void setState(int state) { winMenuItem.Checked = state != 0; }

        /// <summary>Sends the action to the target or the first responder that handles it.</summary>
        public void performClick(NSObject sender) {
            if (_action == null) return;
            NSObject target = _target ?? NSApplication.NSApp.targetForAction(_action);
            if (target != null) target.call(_action, this);
        }

        /// <summary>Enables the item when its action has a receiver and that receiver's validateMenuItem agrees.</summary>
        public void validate() {
            if (_action == null) return;
            NSObject target = _target ?? NSApplication.NSApp.targetForAction(_action);
            winMenuItem.Enabled = target != null && target.validateMenuItem(this);
        }
    }
}
