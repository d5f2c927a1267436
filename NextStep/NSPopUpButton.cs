/*
 * Wraps a ComboBox set to drop-down-list style, so only existing entries can be picked, and maps
 * the pop-up button's item calls onto its Items list and SelectedIndex. A choice the user commits
 * goes through the application's event processing to send the button's target and action.
 */
using System;
using System.Windows.Forms;
using NextStep.Definitions;

namespace NextStep {
    /// <summary>
    /// A pop-up list over a drop-down-list ComboBox whose entries are the item titles. Choosing an
    /// entry sends the action.
    /// </summary>
    public class NSPopUpButton : NSButton {
        public NSPopUpButton(ComboBox comboBox, NSWindow parentWindow) : base(comboBox, parentWindow) {
            comboBox.DropDownStyle = ComboBoxStyle.DropDownList;
            comboBox.SelectionChangeCommitted += new EventHandler(comboBox_SelectionChangeCommitted);
        }

        public ComboBox comboBox { get { return (ComboBox)_winControl; } }

        private void comboBox_SelectionChangeCommitted(object sender, EventArgs e) {
            // SelectionChangeCommitted is raised only by user choices, so selecting an item from
            // code sends no action.
            NSApplication.NSApp.ProcessWindowsEvent(this, new SEL("callTargetAndAction"), e);
        }

        public void _SetItemAtIndex(int index, string title) { comboBox.Items[index] = title; }

        public void addItemWithTitle(NSString title) { comboBox.Items.Add((string)title); }

        public void addItemsWithTitles(NSArray itemTitles) {
            foreach (object title in itemTitles.winArray) comboBox.Items.Add(title.ToString());
        }

        public void removeAllItems() { comboBox.Items.Clear(); }
        public int numberOfItems() { return comboBox.Items.Count; }
        public void selectItemAtIndex(int index) { comboBox.SelectedIndex = index; }
        public int indexOfSelectedItem() { return comboBox.SelectedIndex; }

        public NSString titleOfSelectedItem() {
            // SelectedIndex is -1 with nothing selected, which gives null here.
            return comboBox.SelectedIndex < 0 ? null : (NSString)comboBox.Items[comboBox.SelectedIndex].ToString();
        }

        public int indexOfItemWithTitle(NSString title) { return comboBox.Items.IndexOf((string)title); }
        /// <summary>
        /// An unknown title makes IndexOf return -1, which clears the selection.
        /// </summary>
        public void selectItemWithTitle(NSString title) { comboBox.SelectedIndex = indexOfItemWithTitle(title); }

        /// <summary>
        /// A menu item carrying the entry's title, or null when index is out of range.
        /// </summary>
        public NSMenuItem itemAtIndex(int index) {
            // A new menu item is built on each call, so two calls for the same index return
            // different objects.
            return index < 0 || index >= comboBox.Items.Count ? null : new NSMenuItem(new MenuItem(comboBox.Items[index].ToString()));
        }

        public NSMenuItem selectedItem() { return itemAtIndex(comboBox.SelectedIndex); }

        public override NSString stringValue() { return titleOfSelectedItem(); }
        /// <summary>
        /// The selected index, or -1 with no selection.
        /// </summary>
        public override int intValue() { return indexOfSelectedItem(); }
        public override void setEnabled(bool flag) { comboBox.Enabled = flag; }
    }
}
