using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using NextStep;

namespace TelnoNo.DataModel
{
    /// <summary>
    /// The MainMenu nib: the program's main form, a small window at the top of the screen that
    /// carries the menu bar (NSApplication.run runs the message loop on it; closing it quits).
    /// It is no NSWindow, so choosing from the menu leaves the key window as it was. The
    /// application controller's actions target it; the standard actions have no target and go
    /// along the key window's responder chain. Menu shortcuts work from every window, as the Mac
    /// menu bar's do: they are validated like a menu being opened, then performed.
    /// </summary>
    public class MainMenuNib : NibForm, IMessageFilter
    {
        private const int WM_KEYDOWN = 0x100, WM_SYSKEYDOWN = 0x104;
        private static readonly Keys[] textKeys = { Keys.Control | Keys.Z, Keys.Control | Keys.Y, Keys.Control | Keys.X, Keys.Control | Keys.C, Keys.Control | Keys.V, Keys.Control | Keys.A };
        private readonly List<MenuItem> _shortcutItems = new List<MenuItem>();
        private DesignerApplicationController _owner;
        private bool _keysGoBack;

        public override void initialize(object parentController)
        {
            _owner = (DesignerApplicationController)parentController;
            Text = "Designer";
            FormBorderStyle = FormBorderStyle.FixedSingle;
            MaximizeBox = false;
            StartPosition = FormStartPosition.Manual;
            Location = Point.Empty;
            menuBar = this;
            mainMenu = new MainMenu();
            // Opening a menu activates this form; as the Mac's menu bar never becomes key, the key
            // window takes the keys back once the menus are closed: after a collapse that no item's
            // selection follows (moving to another menu collapses the last one first). An item's
            // selection can also come first; a key window that its action's modal dialog disabled
            // is left alone, as activating it would raise it over the dialog.
            mainMenu.Collapse += (s, e) => {
                _keysGoBack = true;
                BeginInvoke(new MethodInvoker(() => {
                    NSWindow key = NSApplication.NSApp.keyWindow();
                    if (_keysGoBack && key != null && key.isVisible() && key.winForm.Enabled) key.winForm.Activate();
                    _keysGoBack = false;
                }));
            };
            MenuItem app = menu(mainMenu, "Designer");
            item(app, "About Designer", "orderFrontStandardAboutPanel:", _owner);
            MenuItem preferences = menu(app, "Preferences");
            foreach (string tab in new[] { "Preferences", "Registration", "Templates" })
                item(preferences, tab, "preferencesTabMenuItemAction:", _owner);
            separator(app);
            item(app, "Quit Designer", "terminate:", null, Shortcut.CtrlQ);

            MenuItem file = menu(mainMenu, "File");
            item(file, "New", "newDocumentAction:", _owner, Shortcut.CtrlN);
            item(file, "Open...", "openDocument:", null, Shortcut.CtrlO);
            separator(file);
            item(file, "Close", "performClose:", null, Shortcut.CtrlW);
            item(file, "Close Design", "closeDesignMenuAction:", _owner, Shortcut.CtrlShiftW);
            item(file, "Save", "saveDocument:", _owner, Shortcut.CtrlS);
            item(file, "Save As...", "saveDocumentAs:", null, Shortcut.CtrlShiftS);
            item(file, "Save To...", "saveDocumentTo:", null);
            item(file, "Save All", "saveAllDocuments:", null);
            item(file, "Save as Stationery...", "saveAsStationeryAction:", _owner);
            item(file, "Save in Smart Objects Library...", "saveInSmartObjectsLibraryAction:", _owner);
            item(file, "Revert to Saved", "revertDocumentToSaved:", null);
            separator(file);
            item(file, "Page Setup...", "runPageLayout:", null, Shortcut.CtrlShiftP);
            item(file, "Print...", "printDocument:", null, Shortcut.CtrlP);

            MenuItem edit = menu(mainMenu, "Edit");
            item(edit, "Undo", "undo:", null, Shortcut.CtrlZ);
            item(edit, "Redo", "redo:", null, Shortcut.CtrlY);
            separator(edit);
            item(edit, "Cut", "cut:", null, Shortcut.CtrlX);
            item(edit, "Copy", "copy:", null, Shortcut.CtrlC);
            item(edit, "Paste", "paste:", null, Shortcut.CtrlV);
            item(edit, "Delete", "delete:", null);
            item(edit, "Duplicate", "duplicate:", null, Shortcut.CtrlD);
            separator(edit);
            item(edit, "Select All", "selectAll:", null, Shortcut.CtrlA);
            item(edit, "Deselect All", "deselectAll:", null, Shortcut.CtrlShiftA);

            MenuItem objects = menu(mainMenu, "Object");
            item(objects, "Group", "groupObjectsAction:", _owner, Shortcut.CtrlG);
            item(objects, "Ungroup", "ungroupObjectsAction:", _owner, Shortcut.CtrlShiftG);
            MenuItem repeat = menu(objects, "Repeat");
            foreach (string title in new[] { "Create Row", "Create Column", "Create Tiles", "Create Stairs" })
                item(repeat, title, "repeaterCreateMenuAction:", _owner);
            item(repeat, "Restore Original", "repeaterRestoreMenuAction:", _owner);

            MenuItem view = menu(mainMenu, "View");
            Shortcut[] modeKeys = { Shortcut.Ctrl1, Shortcut.Ctrl2, Shortcut.Ctrl3, Shortcut.Ctrl4 };
            string[] modes = { "2D", "3D", "Materials", "Details" };
            for (int i = 0; i < modes.Length; i++)
                item(view, modes[i], "selectRenderingModeMenuAction:", _owner, modeKeys[i]);
            MenuItem orientation = menu(view, "Orientation");
            foreach (string title in new[] { "Front", "Back", "Left", "Right", "Top", "Bottom" })
                item(orientation, title, "changeViewMenuItemAction:", _owner);
            separator(view);
            item(view, "Zoom In", "zoomInMenuAction:", _owner);
            item(view, "Zoom Out", "zoomOutMenuAction:", _owner);
            item(view, "Fit Selected Objects", "fitSelectedObjectsMenuAction:", null);
            item(view, "Center Selected Objects", "centerSelectedObjectsMenuAction:", null);
            separator(view);
            item(view, "Show Names", "showsNamesCheckboxAction:", _owner);
            item(view, "Show Dimensions", "showsAllDimensionsCheckboxAction:", _owner);
            item(view, "Show Fine Grid", "showsFineGridMenuAction:", _owner);
            item(view, "Show Coarse Grid", "showsCoarseGridMenuAction:", _owner);
            item(view, "Show Origin", "showsOriginMenuAction:", _owner);

            MenuItem inspector = menu(mainMenu, "Inspector");
            item(inspector, "Object Inspector", "openObjectInspector:", _owner, Shortcut.CtrlI);
            item(inspector, "Attribute Inspector", "openAttributeInspector:", _owner, Shortcut.CtrlShiftI);
            separator(inspector);
            foreach (string tab in new[] { "Object", "Attribute", "Layout", "Repeat", "Library", "Colors" })
                item(inspector, tab, "inspectorTabMenuItemAction:", _owner);

            MenuItem controls = menu(mainMenu, "Controls");
            item(controls, "Show Controls", "showWindow:", null);
            separator(controls);
            item(controls, "Views Palette", "toggleViewsPalette:", null);
            item(controls, "Scale Palette", "toggleScalePalette:", null);
            item(controls, "Grid Palette", "toggleGridPalette:", null);
            item(controls, "Units Palette", "toggleUnitsPalette:", null);
            controls.Popup += (s, e) => {
                foreach (MenuItem each in controls.MenuItems)
                    NSMenuItem.itemForMenuItem(each).setTarget(DesignerBannersController.sharedBannersController());
            };

            MenuItem window = menu(mainMenu, "Window");
            item(window, "Minimize", "miniaturize:", null, Shortcut.CtrlM);
            item(window, "Close Window", "closeWindowMenuAction:", _owner);
            item(window, "New Window on Design", "sameDocument:", null);
            item(window, "Bring All to Front", "arrangeInFront:", null);
            separator(window);

            MenuItem help = menu(mainMenu, "Help");
            item(help, "Designer Help", "showHelp:", _owner, Shortcut.F1);
            item(help, "Special Keys", "showHelpForSpecialKeysAction:", _owner);
            item(help, "Context Help", "activateContextHelpMode:", _owner, Shortcut.ShiftF1);

            Menu = mainMenu;
            ClientSize = new Size(640, 0);
            Application.AddMessageFilter(this);
        }

        private MenuItem menu(Menu parent, string title)
        {
            MenuItem menu = parent.MenuItems.Add(title);
            menu.Select += (s, e) => _keysGoBack = false;
            // The window manager does not activate this form at every click on a title (after an
            // item was chosen), so an opened menu activates it; else its keys (Escape) go elsewhere.
            menu.Popup += (s, e) => { if (ActiveForm != this) Activate(); };
            return menu;
        }

        private static void separator(MenuItem parent)
        {
            parent.MenuItems.Add("-");
        }

        /// <summary>An item sending action to target, or to the first responder when target is null.</summary>
        private void item(MenuItem parent, string title, string action, NSObject target, Shortcut shortcut = Shortcut.None)
        {
            NSMenuItem menuItem = new NSMenuItem(new MenuItem(title) { Shortcut = shortcut });
            menuItem.winMenuItem.Select += (s, e) => _keysGoBack = false;
            menuItem.setAction(new SEL(action));
            menuItem.setTarget(target);
            parent.MenuItems.Add(menuItem.winMenuItem);
            if (shortcut != Shortcut.None)
                _shortcutItems.Add(menuItem.winMenuItem);
        }

        /// <summary>
        /// Performs the menu item of a pressed shortcut when it validates. Modal dialogs keep their
        /// keys, and text fields keep their own editing keys, as the field editor has them in Cocoa.
        /// </summary>
        public bool PreFilterMessage(ref Message m)
        {
            if (m.Msg != WM_KEYDOWN && m.Msg != WM_SYSKEYDOWN)
                return false;
            Keys keys = ((Keys)(int)(long)m.WParam & Keys.KeyCode) | ModifierKeys;
            MenuItem found = _shortcutItems.Find(each => (Keys)each.Shortcut == keys);
            Form active = ActiveForm;
            if (found == null || (active != null && active.Modal) || (FromHandle(m.HWnd) is TextBoxBase && System.Array.IndexOf(textKeys, keys) >= 0))
                return false;
            NSMenuItem.itemForMenuItem(found).validate();
            if (found.Enabled)
                found.PerformClick();
            return true;
        }
    }
}
