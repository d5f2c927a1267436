using System;
using System.Windows.Forms;
using NextStep.Definitions;

namespace NextStep {
    /// <summary>
    /// Owner of a nib's window. initWithWindowNibName makes the form of class
    /// TelnoNo.DataModel.&lt;name&gt;Nib and calls its initialize(this), which fills the outlets,
    /// so they can be used right away. As in Cocoa, awakeFromNib (to the nib's freeze-dried
    /// objects and the owner) and windowDidLoad come with the first call of window().
    /// </summary>
    public class NSWindowController : NSResponder {
        private NSWindow _window;
        private NSDocument _document;
        private INibCodeSheet _nib;
        private bool _didLoadPending, _shouldCascadeWindows = true, _shouldCloseDocument, _shownOnce;
        private NSString _windowFrameAutosaveName;

        public override NSObject initWithWindowNibName(NSString nibName) {
            return loadNib(nibName.winString);
        }

        public NSObject initWithWindowNibName(string nibName) {
            return loadNib(nibName);
        }

        private NSObject loadNib(string nibName) {
            Type t = typeof(NSWindowController).Assembly.GetType("TelnoNo.DataModel." + nibName + "Nib");
            if (t == null) return null;
            _nib = (INibCodeSheet)Activator.CreateInstance(t);
            _nib.initialize(this);
            if (_window == null)
                _window = NSWindow.windowForForm((Form)_nib) ?? new NSWindow(_nib, this);
            if (_window.windowController() == null) _window.setWindowController(this);
            if (_window.delegate_() == null) _window.setDelegate(this);
            _didLoadPending = true;
            return this;
        }

        /// <summary>The window; its first call sends awakeFromNib and windowDidLoad.</summary>
        public virtual NSWindow window() {
            if (_didLoadPending) {
                _didLoadPending = false;
                if (_nib is INibCode nib)
                    foreach (object o in nib.GetAllFreezeDriedObjects())
                        if (o is NSObject obj && !ReferenceEquals(obj, this)) obj.awakeFromNib();
                awakeFromNib();
                if (_windowFrameAutosaveName != null && _window.setFrameUsingName(_windowFrameAutosaveName)) _shownOnce = true;
                windowDidLoad();
                synchronizeWindowTitleWithDocumentName();
            }
            return _window;
        }

        public void setWindow(NSWindow window) {
            _window = window;
            if (window != null && window.windowController() != this) window.setWindowController(this);
        }

        public bool isWindowLoaded() { return _window != null; }

        /// <summary>
        /// As Cocoa's: the window takes the frame saved under the name (an "NSWindow Frame name"
        /// default), at once if it has loaded, else when it loads; a restored frame is not cascaded.
        /// </summary>
        public void setWindowFrameAutosaveName(NSString name) {
            _windowFrameAutosaveName = name;
            if (!_didLoadPending && _window != null && _window.setFrameUsingName(name)) _shownOnce = true;
        }

        public virtual void windowDidLoad() { }

        // window delegate callbacks the program's controllers override
        public virtual void windowDidResize(NSNotification notification) { }
        public virtual void windowWillClose(NSNotification notification) { }
        public virtual void windowDidUpdate(NSNotification notification) { }

        public virtual void showWindow(NSObject sender) {
            NSWindow w = window();
            if (!_shownOnce && _shouldCascadeWindows && NSApplication.NSApp != null && NSApplication.NSApp.mainWindow() != null && NSApplication.NSApp.mainWindow() != w) {
                NSRect f = NSApplication.NSApp.mainWindow().frame();
                w.setFrameTopLeftPoint(Methods_NS.NSMakePoint(f.origin.x + 20, f.origin.y + f.size.height - 20));
            }
            _shownOnce = true;
            w.makeKeyAndOrderFront(sender);
        }

        public void close() { window().close(); }

        public virtual NSDocument document() { return _document; }

        public void setDocument(NSDocument document) {
            _document = document;
            if (_window != null && !_didLoadPending) synchronizeWindowTitleWithDocumentName();
        }

        public virtual NSString windowTitleForDocumentDisplayName(NSString displayName) { return displayName; }

        public virtual void synchronizeWindowTitleWithDocumentName() {
            if (_document == null || _window == null) return;
            _window.setTitle(windowTitleForDocumentDisplayName(_document.displayName()));
            _window.setDocumentEdited(_document.isDocumentEdited());
        }

        public virtual void setDocumentEdited(bool flag) {
            if (_window != null) _window.setDocumentEdited(flag);
        }

        public void setShouldCascadeWindows(bool flag) { _shouldCascadeWindows = flag; }
        public void setShouldCloseDocument(bool flag) { _shouldCloseDocument = flag; }
        public bool shouldCloseDocument() { return _shouldCloseDocument; }

        /// <summary>
        /// From NSWindow when the window closes: the document closes with its last window (or any
        /// window when shouldCloseDocument), otherwise it lets go of this controller.
        /// </summary>
        internal void windowWillCloseInternal() {
            NSDocument d = _document;
            if (d == null || !d.windowControllers().containsObject(this)) return;
            if (_shouldCloseDocument || d.windowControllers().count() <= 1)
                d.close();
            else
                d.removeWindowController(this);
        }
    }
}
