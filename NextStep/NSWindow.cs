using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.Threading;
using System.Windows.Forms;
using NextStep.Definitions;

namespace NextStep {
    /// <summary>
    /// A window over a Form. Frames are in Cocoa screen coordinates: the origin is the bottom-left
    /// corner and y grows upwards from the bottom of the primary screen. The window sends its
    /// delegate the Cocoa window callbacks and posts the window notifications.
    /// </summary>
    public class NSWindow : NSResponder {
        internal static readonly List<NSWindow> allWindows = new List<NSWindow>();
        private static readonly Dictionary<Form, NSWindow> _windows = new Dictionary<Form, NSWindow>();

        public Form winForm;
        internal INibCodeSheet nibCode;
        private NSWindowController _windowController;
        private NSWindow _parentWindow;
        private readonly List<NSWindow> _childWindows = new List<NSWindow>();
        private NSView _contentView;
        private NSResponder _firstResponder;
        private NSToolbar _toolbar;
        private NSText _fieldEditor;
        private string _title = "";
        private bool _documentEdited, _closing, _movingChildren;
        private Point _lastLocation;

        private static bool _updatePending;

        /// <summary>
        /// Windows update after each pass of the loop that handled something other than painting
        /// (or a modal loop's idle note), as Cocoa updates after each event: a delegate that
        /// redisplays in windowDidUpdate: would otherwise be sent it again after every paint.
        /// </summary>
        private class UpdateFilter : IMessageFilter {
            public bool PreFilterMessage(ref Message m) {
                if (m.Msg != 0x000F && m.Msg != 0x0014 && m.Msg != 0x0121) _updatePending = true;
                return false;
            }
        }

        static NSWindow() {
            Application.AddMessageFilter(new UpdateFilter());
            Application.Idle += (s, e) => {
                if (!_updatePending) return;
                _updatePending = false;
                SEL update = new SEL("windowDidUpdate:");
                foreach (NSWindow w in allWindows.ToArray())
                    if (w.isVisible() && w._delegate != null && w._delegate.respondsToSelector(update))
                        w._delegate.call(update, new NSNotification((NSString)"NSWindowDidUpdateNotification", w, null));
            };
        }

        public NSWindow() { }

        public NSWindow(INibCodeSheet nibCode, NSWindowController controller) {
            initWithNibCode(nibCode, controller);
        }

        /// <summary>
        /// Makes this window the one of a nib's form (nibCode is the Form) owned by controller.
        /// Nibs whose window class has only a parameterless constructor call it in initialize.
        /// </summary>
        public NSWindow initWithNibCode(INibCodeSheet nibCode, NSWindowController controller) {
            this.nibCode = nibCode;
            attach((Form)nibCode);
            _windowController = controller;
            if (controller != null) controller.setWindow(this);
            return this;
        }

        public virtual NSWindow initWithContentRect(NSRect contentRect, uint styleMask, NSBackingStoreType backingType, bool flag) {
            Form f = new Form { StartPosition = FormStartPosition.Manual };
            if (styleMask == Constants_NS.NSBorderlessWindowMask) {
                f.FormBorderStyle = FormBorderStyle.None;
                f.ShowInTaskbar = false;
            }
            attach(f);
            setFrame(contentRect, false);
            return this;
        }

        private void attach(Form f) {
            winForm = f;
            _windows[f] = this;
            allWindows.Add(this);
            _title = f.Text;
            _lastLocation = f.Location;
            f.StartPosition = FormStartPosition.Manual;
            f.Activated += (s, e) => {
                if (NSApplication.NSApp != null) NSApplication.NSApp.windowActivated(this, true);
            };
            f.Move += (s, e) => {
                moveChildren();
                notify("windowDidMove:", Constants_NS.NSWindowDidMoveNotification);
            };
            f.Resize += (s, e) => notify("windowDidResize:", Constants_NS.NSWindowDidResizeNotification);
            f.FormClosing += (s, e) => {
                if (!_closing && e.CloseReason == CloseReason.UserClosing && !f.Modal) {
                    e.Cancel = true;
                    performClose(null);
                }
            };
            hookFocus(f);
        }

        private void hookFocus(Control c) {
            c.Enter += (s, e) => {
                NSView v = NSView.viewForControl(c);
                if (v != null && NSApplication.NSApp != null) NSApplication.NSApp.ControlDidGetFocus(v);
            };
            c.ControlAdded += (s, e) => hookFocus(e.Control);
            foreach (Control child in c.Controls) hookFocus(child);
        }

        /// <summary>The window whose form is f, or null.</summary>
        public static NSWindow windowForForm(Form f) {
            NSWindow w;
            return f != null && _windows.TryGetValue(f, out w) ? w : null;
        }

        private void notify(string selector, NSString notificationName) {
            NSNotification n = new NSNotification(notificationName, this, null);
            SEL sel = new SEL(selector);
            if (_delegate != null && _delegate.respondsToSelector(sel)) _delegate.call(sel, n);
            NSNotificationCenter.defaultCenter().postNotificationName(notificationName, this);
        }

        public NSWindowController windowController() { return _windowController; }
        public void setWindowController(NSWindowController c) { _windowController = c; }

        public override NSUndoManager undoManager() {
            if (_delegate != null && _delegate.respondsToSelector(new SEL("windowWillReturnUndoManager:")))
                return (NSUndoManager)_delegate.call(new SEL("windowWillReturnUndoManager:"), this);
            return _windowController != null ? _windowController.undoManager() : null;
        }

        /// <summary>Edit menu's Undo and Redo: the window's undo manager (its document's) undoes or redoes its last step.</summary>
        public IBAction undo(NSObject sender) { undoManager().undo(); return null; }
        public IBAction redo(NSObject sender) { undoManager().redo(); return null; }

        /// <summary>Undo and Redo are enabled when there is a step, and titled with its action name.</summary>
        public override bool validateMenuItem(NSMenuItem item) {
            NSUndoManager manager = undoManager();
            if (item.action() == new SEL("undo:")) {
                item.setTitle(ns(("Undo " + (manager != null ? manager.undoActionName().winString : "")).Trim()));
                return manager != null && manager.canUndo();
            }
            if (item.action() == new SEL("redo:")) {
                item.setTitle(ns(("Redo " + (manager != null ? manager.redoActionName().winString : "")).Trim()));
                return manager != null && manager.canRedo();
            }
            return true;
        }

        public override NSResponder nextResponder() {
            return _nextResponder ?? _windowController;
        }

        // ---- frame

        private static int screenHeight() { return Screen.PrimaryScreen.Bounds.Height; }

        public NSRect frame() {
            Rectangle b = winForm.Bounds;
            return Methods_NS.NSMakeRect(b.X, screenHeight() - b.Y - b.Height, b.Width, b.Height);
        }

        public virtual void setFrame(NSRect frameRect, bool display) {
            winForm.Bounds = new Rectangle((int)Math.Round(frameRect.origin.x), (int)Math.Round(screenHeight() - frameRect.origin.y - frameRect.size.height),
                (int)Math.Round(frameRect.size.width), (int)Math.Round(frameRect.size.height));
            if (display) winForm.Refresh();
        }

        public void setFrameOrigin(NSPoint p) {
            NSRect f = frame();
            f.origin = p;
            setFrame(f, false);
        }

        public void setFrameTopLeftPoint(NSPoint p) {
            NSRect f = frame();
            f.origin.x = p.x;
            f.origin.y = p.y - f.size.height;
            setFrame(f, false);
        }

        public void setContentSize(NSSize size) {
            winForm.ClientSize = new Size((int)size.width, (int)size.height);
        }

        public void center() {
            Rectangle s = Screen.PrimaryScreen.WorkingArea;
            winForm.Location = new Point(s.X + (s.Width - winForm.Width) / 2, s.Y + (s.Height - winForm.Height) / 3);
        }

        /// <summary>A point of the window's content (y up from its bottom) on the screen.</summary>
        public NSPoint convertBaseToScreen(NSPoint p) {
            Point q = winForm.PointToScreen(new Point((int)p.x, winForm.ClientSize.Height - (int)p.y));
            return Methods_NS.NSMakePoint(q.X, screenHeight() - q.Y);
        }

        // ---- frame autosave (frames kept in NSUserDefaults)

        private static NSString frameKey(NSString name) { return (NSString)("NSWindow Frame " + (string)name); }

        public NSString stringWithSavedFrame() {
            NSRect f = frame();
            return (NSString)string.Format(CultureInfo.InvariantCulture, "{0} {1} {2} {3}", f.origin.x, f.origin.y, f.size.width, f.size.height);
        }

        public void setFrameFromString(NSString s) {
            string[] p = ((string)s).Split(' ');
            setFrame(Methods_NS.NSMakeRect(float.Parse(p[0], CultureInfo.InvariantCulture), float.Parse(p[1], CultureInfo.InvariantCulture),
                float.Parse(p[2], CultureInfo.InvariantCulture), float.Parse(p[3], CultureInfo.InvariantCulture)), true);
        }

        public void saveFrameUsingName(NSString name) {
            if (name == null) return;
            NSUserDefaults.standardUserDefaults().setObject(stringWithSavedFrame(), frameKey(name));
        }

        public bool setFrameUsingName(NSString name) {
            NSString s = name == null ? null : NSUserDefaults.standardUserDefaults().stringForKey(frameKey(name));
            if (s == null) return false;
            setFrameFromString(s);
            return true;
        }

        /// <summary>Setting it applies the frame saved under that name.</summary>
        public string frameUsingName {
            set { setFrameUsingName((NSString)value); }
        }

        // ---- title

        public virtual void setTitle(NSString title) {
            _title = title == null ? "" : (string)title;
            winForm.Text = _title + (_documentEdited ? " *" : "");
        }

        public NSString title() { return (NSString)_title; }

        public string winTitle {
            get { return _title; }
            set { setTitle((NSString)value); }
        }

        public void setDocumentEdited(bool flag) {
            _documentEdited = flag;
            setTitle((NSString)_title);
        }

        // ---- ordering, key and main

        public void makeKeyAndOrderFront(NSObject sender) {
            show();
            winForm.Activate();
            if (NSApplication.NSApp != null) NSApplication.NSApp.windowActivated(this, true);
        }

        /// <summary>
        /// Raises the window without making it key. Mono's BringToFront of a form also asks the
        /// window manager to activate it, so its plain raise (XplatUI.SetZOrder on top) is used.
        /// </summary>
        public void orderFront(NSObject sender) {
            show();
            System.Reflection.MethodInfo raise = Type.GetType("System.Windows.Forms.XplatUI, System.Windows.Forms")?.GetMethod("SetZOrder", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
            if (raise != null) raise.Invoke(null, new object[] { winForm.Handle, IntPtr.Zero, true, false });
            else winForm.BringToFront();
        }

        /// <summary>Shows the form without a modal loop.</summary>
        public void show() {
            if (!winForm.Visible) {
                // X draws no colour key, so a clear window (setBackgroundColor) shows, as in Cocoa,
                // what lies under it: the screen there when it appears, at least as large as the
                // smallest window the window manager allows.
                if (!winForm.TransparencyKey.IsEmpty) {
                    Rectangle r = winForm.Bounds;
                    Bitmap under = new Bitmap(Math.Max(r.Width, SystemInformation.MinimumWindowSize.Width), Math.Max(r.Height, SystemInformation.MinimumWindowSize.Height));
                    using (Graphics g = Graphics.FromImage(under)) g.CopyFromScreen(r.Location, Point.Empty, under.Size);
                    if (winForm.BackgroundImage != null) winForm.BackgroundImage.Dispose();
                    winForm.BackgroundImage = under;
                    winForm.BackgroundImageLayout = ImageLayout.None;
                }
                winForm.Show();
            }
            if (winForm.WindowState == FormWindowState.Minimized) winForm.WindowState = FormWindowState.Normal;
        }

        public void orderOut(NSObject sender) {
            if (winForm.Modal && winForm.Visible)
                winForm.DialogResult = DialogResult.Cancel;
            else
                winForm.Hide();
            if (NSApplication.NSApp != null && NSApplication.NSApp.keyWindow() == this) NSApplication.NSApp.windowActivated(this, false);
        }

        public bool isVisible() { return winForm != null && winForm.Visible && winForm.WindowState != FormWindowState.Minimized; }
        public virtual bool canBecomeKeyWindow() { return true; }
        public virtual bool canBecomeMainWindow() { return true; }

        internal void becomeMain() { notify("windowDidBecomeMain:", Constants_NS.NSWindowDidBecomeMainNotification); }
        internal void resignMain() { notify("windowDidResignMain:", Constants_NS.NSWindowDidResignMainNotification); }
        /// <summary>
        /// Also marks the form inactive: Mono sends no deactivation to a form that a modal dialog has
        /// disabled, nor to one whose activation another follows at once, and such a form's
        /// Activated event stays silent at the next click on it.
        /// </summary>
        internal void resignKey() {
            typeof(Form).GetProperty("IsActive", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance)?.SetValue(winForm, false);
            notify("windowDidResignKey:", Constants_NS.NSWindowDidResignKeyNotification);
        }

        public virtual void miniaturize(NSObject sender) {
            winForm.WindowState = FormWindowState.Minimized;
            notify("windowDidMiniaturize:", (NSString)"NSWindowDidMiniaturizeNotification");
        }

        public virtual void deminiaturize(NSObject sender) {
            winForm.WindowState = FormWindowState.Normal;
            notify("windowDidDeminiaturize:", (NSString)"NSWindowDidDeminiaturizeNotification");
        }

        public bool isMinimized() { return winForm.WindowState == FormWindowState.Minimized; }
        public void Normalize() { deminiaturize(null); }

        // ---- closing

        /// <summary>Asks the delegate (windowShouldClose:), and the document when this is its last window, then closes.</summary>
        public void performClose(NSObject sender) {
            SEL should = new SEL("windowShouldClose:");
            if (_delegate != null && _delegate.respondsToSelector(should) && !(bool)_delegate.call(should, this))
                return;
            NSDocument d = _windowController != null ? _windowController.document() : null;
            if (d != null && (_windowController.shouldCloseDocument() || d.windowControllers().count() <= 1) && !d.canCloseDocument())
                return;
            close();
        }

        /// <summary>Hides FormInfo.IsAlwaysAlive windows; disposes the others after ShutDown().</summary>
        public void close() {
            closePermanently(nibCode != null && !nibCode.formInfo.IsAlwaysAlive);
        }

        public void closePermanently(bool permanently) {
            if (_closing) return;
            _closing = true;
            notify("windowWillClose:", (NSString)"NSWindowWillCloseNotification");
            if (_windowController != null) _windowController.windowWillCloseInternal();
            if (_parentWindow != null) _parentWindow.removeChildWindow(this);
            if (!permanently) {
                orderOut(null);
                _closing = false;
                return;
            }
            if (NSApplication.NSApp != null) NSApplication.NSApp.windowActivated(this, false);
            allWindows.Remove(this);
            _windows.Remove(winForm);
            if (nibCode is INibCode nib) nib.ShutDown();
            winForm.Close();
        }

        // ---- child windows

        public void addChildWindow(NSWindow child, NSWindowOrderingMode place) {
            if (child == null || _childWindows.Contains(child)) return;
            if (child._parentWindow != null) child._parentWindow.removeChildWindow(child);
            _childWindows.Add(child);
            child._parentWindow = this;
            _lastLocation = winForm.Location;
            if (place == NSWindowOrderingMode.NSWindowAbove && child.isVisible()) child.winForm.BringToFront();
        }

        public void removeChildWindow(NSWindow child) {
            if (child == null) return;
            _childWindows.Remove(child);
            if (child._parentWindow == this) child._parentWindow = null;
        }

        public NSArray childWindows() {
            NSMutableArray a = new NSMutableArray();
            foreach (NSWindow w in _childWindows) a.addObject(w);
            return a;
        }

        private void moveChildren() {
            Point now = winForm.Location;
            int dx = now.X - _lastLocation.X, dy = now.Y - _lastLocation.Y;
            _lastLocation = now;
            if (_movingChildren || (dx == 0 && dy == 0)) return;
            _movingChildren = true;
            foreach (NSWindow c in _childWindows.ToArray())
                c.winForm.Location = new Point(c.winForm.Left + dx, c.winForm.Top + dy);
            _movingChildren = false;
        }

        // ---- content, toolbar, responders

        /// <summary>The view over the form's client area, or the view given to setContentView.</summary>
        public NSView contentView() {
            if (_contentView == null)
                _contentView = NSView.viewForControl(winForm) ?? new NSView(winForm, this);
            return _contentView;
        }

        /// <summary>Fills the client area with the view's control; the form's other top-level controls are hidden.</summary>
        public void setContentView(NSView view) {
            Control c = view.winControl;
            foreach (Control other in winForm.Controls)
                if (other != c && !(other is ToolBar)) other.Visible = false;
            if (c.Parent != winForm) {
                if (c.Parent != null) c.Parent.Controls.Remove(c);
                winForm.Controls.Add(c);
            }
            int top = _toolbar != null ? _toolbar.winToolBar.Height : 0;
            winForm.ClientSize = new Size(c.Width, c.Height + top);
            c.Location = new Point(0, top);
            c.Visible = true;
            _contentView = view;
        }

        public void setToolbar(NSToolbar toolbar) {
            _toolbar = toolbar;
            toolbar.attachToWindow(this);
        }

        public NSToolbar toolbar() { return _toolbar; }

        /// <summary>The responder set by makeFirstResponder while shown, else the view of the focused control, else the window.</summary>
        public NSResponder firstResponder() {
            if (_firstResponder != null && !(_firstResponder is NSView view && !view.winControl.Visible)) return _firstResponder;
            Control c = winForm.ActiveControl;
            while (c is ContainerControl cc && cc.ActiveControl != null) c = cc.ActiveControl;
            for (; c != null && c != winForm; c = c.Parent) {
                NSView v = NSView.viewForControl(c);
                if (v != null) return v;
            }
            return this;
        }

        public bool makeFirstResponder(NSResponder responder) {
            NSResponder old = _firstResponder;
            if (old != null && old != responder && !old.resignFirstResponder()) return false;
            _firstResponder = responder;
            if (responder is NSView v && v.winControl.CanFocus) v.winControl.Focus();
            return responder == null || responder.becomeFirstResponder();
        }

        /// <summary>The window's shared text editor (made on first use when createFlag).</summary>
        public NSText fieldEditor(bool createFlag, object anObject) {
            if (_fieldEditor == null && createFlag)
                _fieldEditor = new NSTextView(new TextBox { Multiline = true, BorderStyle = BorderStyle.None }, this);
            return _fieldEditor;
        }

        /// <summary>Ends editing in the focused control so its value is committed.</summary>
        public void endEditingFor(object anObject) {
            if (winForm.ActiveControl != null) {
                winForm.Validate();
                winForm.ActiveControl = null;
            }
        }

        public void setAcceptsMouseMovedEvents(bool flag) { _acceptsMouseMovedEvents = flag; }
        public bool acceptsMouseMovedEvents() { return _acceptsMouseMovedEvents; }
        private bool _acceptsMouseMovedEvents;

        /// <summary>Forms move by their title bar only; the program only ever turns this off.</summary>
        public void setMovableByWindowBackground(bool flag) { }

        public void setBackgroundColor(NSColor color) {
            winForm.BackColor = color.winColour.A == 0 ? Color.Magenta : color.winColour;
            if (color.winColour.A == 0) winForm.TransparencyKey = Color.Magenta;
        }

        public void setOpaque(bool flag) {
            if (flag) winForm.TransparencyKey = Color.Empty;
        }

        /// <summary>
        /// Runs the message loop until the mouse or the modifier keys change in a way the mask asks
        /// for, and returns that change as an event (used by mouse-tracking loops).
        /// </summary>
        public NSEvent nextEventMatchingMask(uint mask) {
            return nextEventMatchingMask(mask, null, null, false);
        }

        /// <summary>With a distant-past date it only looks once and returns null when nothing matches.</summary>
        public NSEvent nextEventMatchingMask(uint mask, NSDate expiration, NSString mode, bool dequeue) {
            bool once = expiration != null;
            // A drag is a mouse away from the last press or drag the loop was given, so moves that
            // arrive while the view draws between two looks are not lost.
            NSEvent last = NSApplication.NSApp != null ? NSApplication.NSApp.currentEvent() : null;
            Point lastPos = last != null && last.window() == this && (last.type() == NSEventType.NSLeftMouseDown || last.type() == NSEventType.NSLeftMouseDragged)
                ? winForm.PointToScreen(new Point((int)last.locationInWindow().x, winForm.ClientSize.Height - (int)last.locationInWindow().y)) : Control.MousePosition;
            uint lastFlags = NSEvent.CurrentModifierFlags();
            do {
                Application.DoEvents();
                Point pos = Control.MousePosition;
                uint flags = NSEvent.CurrentModifierFlags();
                bool left = (Control.MouseButtons & MouseButtons.Left) != 0;
                NSEventType? type = null;
                // A move and the release can arrive in one pass of events; the move is reported
                // first, as a drag, and the release on the next call.
                if (pos != lastPos && (mask & Constants_NS.NSLeftMouseDraggedMask) != 0 && (left || (mask & Constants_NS.NSLeftMouseUpMask) != 0)) type = NSEventType.NSLeftMouseDragged;
                else if (!left && (mask & Constants_NS.NSLeftMouseUpMask) != 0) type = NSEventType.NSLeftMouseUp;
                else if (flags != lastFlags && (mask & Constants_NS.NSFlagsChangedMask) != 0) type = NSEventType.NSFlagsChanged;
                if (type != null) {
                    Point q = winForm.PointToClient(pos);
                    NSEvent ev = new NSEvent(type.Value, Methods_NS.NSMakePoint(q.X, winForm.ClientSize.Height - q.Y), flags, 1, (NSString)"", this);
                    if (NSApplication.NSApp != null) NSApplication.NSApp.noteCurrentEvent(ev);
                    return ev;
                }
                if (!once) Thread.Sleep(10);
            } while (!once && winForm.Visible);
            return null;
        }
    }
}
