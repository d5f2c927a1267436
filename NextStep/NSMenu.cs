using System.Collections.Generic;
using System.Windows.Forms;

namespace NextStep {
    /// <summary>
    /// A menu over a WinForms Menu (MainMenu, ContextMenu or a MenuItem with children). Before a
    /// submenu opens, each of its items is validated (NSMenuItem.validate).
    /// </summary>
    public class NSMenu : NSObject {
        private static readonly HashSet<MenuItem> _hooked = new HashSet<MenuItem>();
        public readonly Menu winMenu;

        public NSMenu(Menu menu) {
            winMenu = menu;
            foreach (MenuItem item in menu.MenuItems) wrap(item);
        }

        private static void wrap(MenuItem item) {
            NSMenuItem.itemForMenuItem(item);
            if (!item.IsParent || !_hooked.Add(item)) return;
            item.Popup += (s, e) => {
                foreach (MenuItem child in item.MenuItems) NSMenuItem.itemForMenuItem(child).validate();
            };
            foreach (MenuItem child in item.MenuItems) wrap(child);
        }
    }
}
