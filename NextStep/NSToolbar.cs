/*
 * Builds a WinForms ToolBar from a delegate's identifiers and puts it on a window's form, moving
 * the form's undocked controls down to make room. Each button carries its NSToolbarItem in its
 * Tag, and a click sends that item performClick through the application. updateImage appends an
 * item's bitmap to the bar's shared ImageList and stores the index on the button. The display mode
 * only changes button text, through each item's showLabelOrImage.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NextStep.Definitions;

namespace NextStep {
    /// <summary>
    /// A toolbar over a WinForms ToolBar at the top of its window. Its items come from the
    /// delegate: toolbarDefaultItemIdentifiers: gives the identifiers and
    /// toolbar:itemForItemIdentifier:willBeInsertedIntoToolbar: makes each item (the print,
    /// separator and space items are built in). Items are validated while the application is idle.
    /// </summary>
    public class NSToolbar : NSObject {
        /// <summary>
        /// Toolbar images are 24 by 24 at 32-bit depth.
        /// </summary>
        public readonly ToolBar winToolBar = new ToolBar { Appearance = ToolBarAppearance.Flat, Dock = DockStyle.Top, ShowToolTips = true, ImageList = new ImageList { ImageSize = new Size(24, 24), ColorDepth = ColorDepth.Depth32Bit } };
        private readonly List<NSToolbarItem> _items = new List<NSToolbarItem>();
        private NSString _identifier;
        private NSToolbarDisplayMode _displayMode;

        public NSToolbar() {
            // The button's Tag is set by initWithItemIdentifier to the NSToolbarItem that receives
            // performClick.
            winToolBar.ButtonClick += (s, e) => NSApplication.NSApp.ProcessWindowsEvent(e.Button.Tag, new SEL("performClick"));
            Application.Idle += (s, e) => {
                // Validation is skipped while the bar is hidden.
                if (winToolBar.Visible)
                    foreach (NSToolbarItem item in _items) item.validate();
            };
        }

        public NSToolbar initWithIdentifier(NSString identifier) {
            _identifier = identifier;
            return this;
        }

        public NSToolbarDisplayMode displayMode() { return _displayMode; }

        public void setDisplayMode(NSToolbarDisplayMode mode) {
            _displayMode = mode;
            // Every mode puts text under the image; the mode only decides, per item, whether the
            // label is shown.
            winToolBar.TextAlign = ToolBarTextAlign.Underneath;
            foreach (NSToolbarItem item in _items) item.showLabelOrImage();
        }

        /// <summary>The toolbar has no customization sheet, so its layout is always the default one.</summary>
        public void setAllowsUserCustomization(bool flag) { }
        /// <summary>
        /// Nothing is saved.
        /// </summary>
        public void setAutosavesConfiguration(bool flag) { }

        /// <summary>
        /// A new array on each call, in attach order; separators have no item, so they are not in
        /// it.
        /// </summary>
        public NSArray items() {
            NSMutableArray a = new NSMutableArray();
            foreach (NSToolbarItem item in _items) a.addObject(item);
            return a;
        }

        /// <summary>Builds the items from the delegate and puts the ToolBar on the window's form.</summary>
        internal void attachToWindow(NSWindow window) {
            // Rebuilding starts empty, so attaching again replaces the buttons rather than adding
            // a second set.
            winToolBar.Buttons.Clear();
            _items.Clear();
            // The delegate is called without a null check, so it has to be set before attaching.
            NSArray ids = (NSArray)_delegate.call(new SEL("toolbarDefaultItemIdentifiers:"), this);
            foreach (object o in ids.winArray) {
                NSString id = o as NSString;
                if (id == null) continue;
                // All three spacer kinds become the same separator button and no item.
                if (id.isEqualToString(Constants_NS.NSToolbarSeparatorItemIdentifier) || id.isEqualToString(Constants_NS.NSToolbarSpaceItemIdentifier) || id.isEqualToString(Constants_NS.NSToolbarFlexibleSpaceItemIdentifier)) {
                    winToolBar.Buttons.Add(new ToolBarButton { Style = ToolBarButtonStyle.Separator });
                    continue;
                }
                NSToolbarItem item;
                // The print item has no target, so printDocument: goes along the responder chain;
                // the customize item is dropped, since there is no customization sheet.
                if (id.isEqualToString(Constants_NS.NSToolbarPrintItemIdentifier)) {
                    item = new NSToolbarItem().initWithItemIdentifier(id);
                    item.setLabel(ns("Print"));
                    item.setToolTip(ns("Print"));
                    item.setAction(new SEL("printDocument:"));
                } else if (id.isEqualToString(Constants_NS.NSToolbarCustomizeToolbarItemIdentifier))
                    continue;
                else
                    item = (NSToolbarItem)_delegate.call(new SEL("toolbar:itemForItemIdentifier:willBeInsertedIntoToolbar:"), this, id, true);
                // A delegate answering null skips that identifier.
                if (item == null) continue;
                // Set before updateImage and showLabelOrImage, so the item reads this toolbar's
                // display mode and later setImage calls reach updateImage.
                item.toolbar = this;
                _items.Add(item);
                updateImage(item);
                item.showLabelOrImage();
                winToolBar.Buttons.Add(item.winButton);
            }
            Form f = window.winForm;
            // Resizing and moving happen only when the bar first joins the form; docked controls
            // are left to their docking. Example: a 400-high client area with a 30-high bar
            // becomes 430, and a control at Top 10 moves to 40.
            if (winToolBar.Parent != f) {
                f.Controls.Add(winToolBar);
                f.ClientSize = new Size(f.ClientSize.Width, f.ClientSize.Height + winToolBar.Height);
                foreach (Control c in f.Controls)
                    if (c != winToolBar && c.Dock == DockStyle.None) c.Top += winToolBar.Height;
            }
        }

        internal void updateImage(NSToolbarItem item) {
            // An item with no image, or an image without a bitmap, gets index -1, meaning no
            // image.
            if (item.image() == null || item.image().winBitmap == null) {
                item.winButton.ImageIndex = -1;
                return;
            }
            // The new bitmap is the last entry: with three images already in the list, its index
            // is 3.
            winToolBar.ImageList.Images.Add(item.image().winBitmap);
            item.winButton.ImageIndex = winToolBar.ImageList.Images.Count - 1;
        }
    }
}
