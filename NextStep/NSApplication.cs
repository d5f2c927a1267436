using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using System.Windows.Forms;
using NextStep.Definitions;

namespace NextStep {
    /// <summary>
    /// The application object. Making one sets NSApp. WinForms events re-enter through
    /// ProcessWindowsEvent; run(mainForm) sends the launch callbacks to the delegate and runs the
    /// message loop on the form of the MainMenu nib, whose GetMainMenu() is the menu bar.
    /// </summary>
    public class NSApplication : NSResponder {
        public const int NSRunStoppedResponse = -1000, NSRunAbortedResponse = -1001, NSRunContinuesResponse = -1002;

        public static NSApplication NSApp;

        public delegate void ControlGotFocusEventHandler(NSObject sender);
        public delegate void RunloopCallback(object info);

        /// <summary>Keys and mouse buttons held at the last dispatched event.</summary>
        public class KeyState {
            public bool ctrlIsDown, shiftIsDown, leftMouseIsDown, rightMouseIsDown;
        }

        public event ControlGotFocusEventHandler controlGotFocus;
        public readonly KeyState currentKeyState = new KeyState();

        private NSEvent _currentEvent;
        private readonly Queue<KeyValuePair<RunloopCallback, object>> _afterRunloop = new Queue<KeyValuePair<RunloopCallback, object>>();
        private readonly List<NSWindow> _modalWindows = new List<NSWindow>();
        private readonly Dictionary<NSWindow, object[]> _sheets = new Dictionary<NSWindow, object[]>();
        private int? _modalCode;
        private NSWindow _keyWindow, _mainWindow;
        private NSPanel _aboutPanel;
        private NSMenu _mainMenu;
        internal Form menuBarForm;
        private bool _terminating;

        public NSApplication() {
            NSApp = this;
            Application.Idle += (s, e) => drainAfterRunloop();
        }

        /// <summary>The event being handled; between events (a menu click, the launch) one made from the keyboard's modifier state.</summary>
        public NSEvent currentEvent() {
            return _currentEvent ?? new NSEvent(NSEventType.NSFlagsChanged, Constants_NS.NSZeroPoint, NSEvent.CurrentModifierFlags(), 0, Constants_NS.EmptyString, _keyWindow);
        }
        internal void noteCurrentEvent(NSEvent ev) { _currentEvent = ev; }

        /// <summary>
        /// Calls target's method named by the selector (':' to '_', trailing ':' dropped, else the
        /// first keyword alone), passing as many of args as it takes. Records the current event
        /// and key state first and runs the after-run-loop callbacks afterwards.
        /// </summary>
        public object ProcessWindowsEvent(object target, SEL sel, params object[] args) {
            args = args ?? new object[0];
            Keys keys = Control.ModifierKeys;
            MouseButtons buttons = Control.MouseButtons;
            currentKeyState.ctrlIsDown = (keys & Keys.Control) != 0;
            currentKeyState.shiftIsDown = (keys & Keys.Shift) != 0;
            currentKeyState.leftMouseIsDown = (buttons & MouseButtons.Left) != 0;
            currentKeyState.rightMouseIsDown = (buttons & MouseButtons.Right) != 0;
            NSEvent previous = _currentEvent;
            _currentEvent = null;
            foreach (object a in args) {
                if (a is NSEvent ev) {
                    _currentEvent = ev;
                    currentKeyState.ctrlIsDown = (ev.modifierFlags() & Constants_NS.NSControlKeyMask) != 0;
                    currentKeyState.shiftIsDown = (ev.modifierFlags() & Constants_NS.NSShiftKeyMask) != 0;
                } else if (a is MouseEventArgs me && me.Button != MouseButtons.None) {
                    currentKeyState.leftMouseIsDown |= me.Button == MouseButtons.Left;
                    currentKeyState.rightMouseIsDown |= me.Button == MouseButtons.Right;
                } else if (a is KeyEventArgs ke) {
                    currentKeyState.ctrlIsDown = ke.Control;
                    currentKeyState.shiftIsDown = ke.Shift;
                }
            }
            try {
                return InvokeSelector(target, sel, args);
            } finally {
                _currentEvent = previous;
                drainAfterRunloop();
            }
        }

        /// <summary>Reflection dispatch used by ProcessWindowsEvent; works on any object.</summary>
        public static object InvokeSelector(object target, SEL sel, object[] args) {
            string name = sel.name.TrimEnd(':').Replace(':', '_');
            MethodInfo m = FindMethod(target.GetType(), name, args.Length) ?? FindMethod(target.GetType(), name.Split('_')[0], args.Length);
            if (m == null)
                throw new MissingMethodException(target.GetType().Name, name);
            try {
                return m.Invoke(target, args.Take(m.GetParameters().Length).ToArray());
            } catch (TargetInvocationException e) {
                ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                throw;
            }
        }

        private static MethodInfo FindMethod(Type t, string name, int maxArgs) {
            return t.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance)
                .Where(m => m.Name == name && m.GetParameters().Length <= maxArgs)
                .OrderByDescending(m => m.GetParameters().Length).FirstOrDefault();
        }

        public void RegisterMethodForCallbackAfterRunloop(RunloopCallback callback, object info) {
            _afterRunloop.Enqueue(new KeyValuePair<RunloopCallback, object>(callback, info));
        }

        private void drainAfterRunloop() {
            while (_afterRunloop.Count > 0) {
                var c = _afterRunloop.Dequeue();
                c.Key(c.Value);
            }
        }

        /// <summary>Raises controlGotFocus; NSWindow calls it when a control of its form gets the focus.</summary>
        public void ControlDidGetFocus(NSObject sender) {
            controlGotFocus?.Invoke(sender);
        }

        /// <summary>
        /// The receiver of an action sent to the first responder: the key window's responder chain,
        /// its delegate and document, then the main window's, then NSApp, its delegate and the
        /// shared document controller.
        /// </summary>
        public NSObject targetForAction(SEL action) {
            foreach (NSWindow w in new[] { _keyWindow, _mainWindow }) {
                if (w == null) continue;
                for (NSResponder r = w.firstResponder(); r != null; r = r.nextResponder())
                    if (r.respondsToSelector(action)) return r;
                NSDocument d = w.windowController() != null ? w.windowController().document() : null;
                foreach (NSObject o in new[] { w.delegate_(), d })
                    if (o != null && o.respondsToSelector(action)) return o;
            }
            foreach (NSObject o in new NSObject[] { this, _delegate, NSDocumentController.sharedDocumentController() })
                if (o != null && o.respondsToSelector(action)) return o;
            return null;
        }

        // ---- launching and terminating

        /// <summary>
        /// Puts the main menu on mainForm, then, once the loop runs, sends the delegate
        /// applicationWillFinishLaunching:, application:openFile: (when path is given) or
        /// applicationOpenUntitledFile:, and applicationDidFinishLaunching:. Returns when the loop ends.
        /// </summary>
        public void run(Form mainForm, string path = null) {
            if (_delegate == null) _delegate = NSDocumentController.sharedDocumentController();
            if (mainForm is INibCode nib && nib.GetMainMenu() != null) {
                _mainMenu = new NSMenu(nib.GetMainMenu());
                mainForm.Menu = nib.GetMainMenu();
                menuBarForm = mainForm;
            }
            mainForm.FormClosing += (s, e) => {
                if (e.CloseReason == CloseReason.UserClosing && !_terminating) {
                    e.Cancel = true;
                    terminate(this);
                }
            };
            bool launched = false;
            mainForm.Shown += (s, e) => {
                if (launched) return;
                launched = true;
                finishLaunching(path);
            };
            Application.Run(mainForm);
        }

        private void finishLaunching(string path) {
            sendToDelegate("applicationWillFinishLaunching:", new NSNotification("NSApplicationWillFinishLaunchingNotification", this, null));
            if (path != null) {
                object opened = null;
                try { opened = sendToDelegate("application:openFile:", this, (NSString)path); } catch (Exception) { }
                if (!(opened is bool ok && ok)) NSDocumentController.alertCouldNotOpen(path);
            } else
                sendToDelegate("applicationOpenUntitledFile:", this);
            sendToDelegate("applicationDidFinishLaunching:", new NSNotification("NSApplicationDidFinishLaunchingNotification", this, null));
        }

        private object sendToDelegate(string selector, params object[] args) {
            SEL sel = new SEL(selector);
            return _delegate != null && _delegate.respondsToSelector(sel) ? _delegate.call(sel, args) : null;
        }

        /// <summary>
        /// Asks the delegate (applicationShouldTerminate:) and the edited documents, sends
        /// applicationWillTerminate:, writes the user defaults and ends the loop.
        /// </summary>
        public void terminate(NSObject sender) {
            if (sendToDelegate("applicationShouldTerminate:", this) is bool ok && !ok)
                return;
            NSDocumentController documents = NSDocumentController.sharedDocumentController();
            if (documents != null && !documents.reviewUnsavedDocuments())
                return;
            sendToDelegate("applicationWillTerminate:", new NSNotification("NSApplicationWillTerminateNotification", this, null));
            NSUserDefaults.standardUserDefaults().synchronize();
            _terminating = true;
            Application.Exit();
        }

        /// <summary>Ends the innermost modal session, or the application's loop when there is none.</summary>
        public void stop() {
            if (_modalWindows.Count > 0)
                stopModalWithCode(NSRunStoppedResponse);
            else {
                _terminating = true;
                Application.Exit();
            }
        }

        // ---- windows

        public NSArray windows() {
            NSMutableArray a = new NSMutableArray();
            foreach (NSWindow w in NSWindow.allWindows)
                a.addObject(w);
            return a;
        }

        public NSWindow keyWindow() { return _keyWindow; }
        public NSWindow mainWindow() { return _mainWindow; }

        /// <summary>Called by NSWindow when its form is activated or its window closes.</summary>
        internal void windowActivated(NSWindow w, bool active) {
            if (active) {
                if (_keyWindow != null && _keyWindow != w) _keyWindow.resignKey();
                _keyWindow = w;
                if (w.canBecomeMainWindow() && _mainWindow != w) {
                    if (_mainWindow != null) _mainWindow.resignMain();
                    _mainWindow = w;
                    w.becomeMain();
                }
            } else {
                if (_keyWindow == w) _keyWindow = null;
                if (_mainWindow == w) _mainWindow = null;
            }
        }

        /// <summary>
        /// Raises the visible windows without activating any, as Cocoa's only orders them front: the
        /// main window above the other design windows, the panels above it. The key window stays key.
        /// </summary>
        public void arrangeInFront(NSObject sender) {
            foreach (NSWindow w in NSWindow.allWindows.OrderBy(x => x == _mainWindow ? 1 : x.canBecomeMainWindow() ? 0 : 2).ToList())
                if (w.isVisible()) w.orderFront(sender);
        }

        /// <summary>Adds or renames the window's entry in the main menu's "Window" menu.</summary>
        public void addWindowsItem(NSWindow window, NSString title, bool isFilename) {
            MenuItem windowsMenu = _mainMenu?.winMenu.MenuItems.Cast<MenuItem>().FirstOrDefault(m => m.Text.Replace("&", "") == "Window");
            if (windowsMenu == null || window == null) return;
            string text = title == null ? window.winTitle : (string)title;
            MenuItem item = windowsMenu.MenuItems.Cast<MenuItem>().FirstOrDefault(m => m.Tag == window);
            if (item == null) {
                item = new MenuItem(text, (s, e) => window.makeKeyAndOrderFront(null)) { Tag = window };
                windowsMenu.MenuItems.Add(item);
            } else
                item.Text = text;
        }

        /// <summary>Shows the help cursor until the mouse moves; Windows Forms has no context help mode to enter.</summary>
        public void activateContextHelpMode(NSObject sender) {
            Cursor.Current = Cursors.Help;
        }

        /// <summary>Shows a small panel (made once) with the product name and version.</summary>
        public void orderFrontStandardAboutPanel(NSObject sender) {
            if (_aboutPanel == null) {
                _aboutPanel = new NSPanel();
                _aboutPanel.initWithContentRect(Methods_NS.NSMakeRect(0, 0, 300, 110), 1, NSBackingStoreType.NSBackingStoreBuffered, false);
                Form f = _aboutPanel.winForm;
                f.FormBorderStyle = FormBorderStyle.FixedDialog;
                f.MaximizeBox = f.MinimizeBox = f.ShowInTaskbar = false;
                f.Controls.Add(new Label { Text = Application.ProductName + "\nVersion " + Application.ProductVersion, Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
                _aboutPanel.setTitle((NSString)("About " + Application.ProductName));
                _aboutPanel.center();
            }
            _aboutPanel.makeKeyAndOrderFront(sender);
        }

        // ---- modal sessions and sheets

        /// <summary>
        /// Shows the window's form modally (INibCode.DisplayModal when the nib has one) and returns
        /// the code given to stopModalWithCode, NSRunStoppedResponse or NSRunAbortedResponse.
        /// </summary>
        public int runModalForWindow(NSWindow window) {
            int? outer = _modalCode;
            _modalCode = null;
            _modalWindows.Add(window);
            DialogResult r;
            try {
                r = window.nibCode is INibCode nib ? nib.DisplayModal() : window.winForm.ShowDialog();
            } finally {
                _modalWindows.Remove(window);
            }
            int code = _modalCode ?? (r == DialogResult.OK ? NSRunStoppedResponse : NSRunAbortedResponse);
            _modalCode = outer;
            return code;
        }

        public void stopModal(NSObject sender) { stopModalWithCode(NSRunStoppedResponse); }
        public void abortModal(NSObject sender) { stopModalWithCode(NSRunAbortedResponse); }

        public void stopModalWithCode(int code) {
            if (_modalWindows.Count == 0) return;
            _modalCode = code;
            _modalWindows[_modalWindows.Count - 1].winForm.DialogResult = code == NSRunAbortedResponse ? DialogResult.Cancel : DialogResult.OK;
        }

        /// <summary>
        /// Shows the sheet's form modally over docWindow. endSheet sends didEndSelector
        /// (sheet, returnCode, contextInfo) to modalDelegate.
        /// </summary>
        public void beginSheet(NSWindow sheet, NSWindow docWindow, NSObject modalDelegate, SEL didEndSelector, object contextInfo) {
            _sheets[sheet] = new object[] { modalDelegate, didEndSelector, contextInfo, docWindow };
            if (docWindow != null && docWindow.isVisible()) {
                NSRect f = docWindow.frame(), s = sheet.frame();
                sheet.setFrameTopLeftPoint(Methods_NS.NSMakePoint(f.origin.x + (f.size.width - s.size.width) / 2, f.origin.y + f.size.height - 24));
            }
            sheet.winForm.ShowDialog(docWindow != null && docWindow.isVisible() ? docWindow.winForm : null);
        }

        public void endSheet(NSWindow sheet) { endSheet(sheet, 0); }

        public void endSheet(NSWindow sheet, int returnCode) {
            if (!_sheets.TryGetValue(sheet, out object[] s)) return;
            _sheets.Remove(sheet);
            if (s[0] != null && s[1] != null)
                ((NSObject)s[0]).call((SEL)s[1], sheet, returnCode, s[2]);
            if (sheet.winForm.Modal && sheet.winForm.Visible)
                sheet.winForm.DialogResult = DialogResult.Cancel;
            NSNotificationCenter.defaultCenter().postNotificationName(Constants_NS.NSWindowDidEndSheetNotification, (NSWindow)s[3]);
        }
    }
}
