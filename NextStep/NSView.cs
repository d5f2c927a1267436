using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Printing;
using System.Windows.Forms;
using NextStep.Definitions;

namespace NextStep {
    /// <summary>
    /// Wraps a WinForms control. frame() is in the superview's Cocoa coordinates (y up unless the
    /// superview isFlipped); the control's mouse and key events become NSEvents sent through
    /// NSApp.ProcessWindowsEvent to mouseDown: etc., and Paint calls drawRect when the class
    /// implements it.
    /// </summary>
    public class NSView : NSResponder {
        private static Dictionary<Control, NSView> _views = new Dictionary<Control, NSView>();

        protected Control _winControl;
        protected NSWindow _window;
        public bool _needsDisplay;
        /// <summary>
        /// True when the class overrides drawRect; then Paint calls it.
        /// </summary>
        public bool implementsDrawRect;
        /// <summary>
        /// The Graphics that drawing into this view uses: the Paint Graphics during drawRect, or
        /// one swapped in from outside (DataGridTextStyle); lockFocus draws into it when set.
        /// </summary>
        public Graphics _backBufferContext;
        private Graphics _focusGraphics;
        private bool _handlesKeyboardEvents;
        private NSArray _draggedTypes;
        private bool _dragWanted;
        private int _dragOperation;

        public NSView(Control control, NSWindow parentWindow) {
            _winControl = control;
            _window = parentWindow;
            _views[control] = this;
            control.Disposed += (s, e) => _views.Remove(control);
            implementsDrawRect = GetType().GetMethod("drawRect", new Type[] { typeof(NSRect) }).DeclaringType != typeof(NSView);
            _handlesKeyboardEvents = control is TextBoxBase || control is ComboBox || control is UpDownBase;
            control.Paint += new PaintEventHandler(_winControl_Paint);
            control.MouseDown += new MouseEventHandler(_winControl_MouseDown);
            control.MouseMove += new MouseEventHandler(_winControl_MouseMove);
            control.MouseUp += new MouseEventHandler(_winControl_MouseUp);
            control.KeyDown += new KeyEventHandler(_winControl_KeyDown);
            control.KeyUp += new KeyEventHandler(_winControl_KeyUp);
            // As in Cocoa, keys reach the keyDown: of a view that accepts first responder; the arrows and Tab move no WinForms focus.
            control.PreviewKeyDown += (s, e) => { if (!HandlesKeyboardEvents && acceptsFirstResponder()) e.IsInputKey = true; };
            control.DragEnter += new DragEventHandler(_winControl_DragEnter);
            control.DragOver += new DragEventHandler(_winControl_DragOver);
            control.DragDrop += new DragEventHandler(_winControl_DragDrop);
        }

        public NSView() : this(CreatePanel(), null) {
        }

        public static Panel CreatePanel() { return new Panel(); }

        public Control winControl { get { return _winControl; } }

        /// <summary>
        /// The view wrapping c, or null.
        /// </summary>
        public static NSView viewForControl(Control c) {
            NSView view;
            return c != null && _views.TryGetValue(c, out view) ? view : null;
        }

        /// <summary>As Cocoa's, places the view without sending setFrame: (subclasses are not set up yet).</summary>
        public virtual NSView initWithFrame(NSRect frame) {
            placeControl(frame);
            return this;
        }

        /// <summary>
        /// By default keys go to the keyDown: chain; text and list controls handle their own.
        /// </summary>
        public virtual bool HandlesKeyboardEvents {
            get { return _handlesKeyboardEvents; }
            set { _handlesKeyboardEvents = value; }
        }

        #region Hierarchy
        public NSWindow window() {
            Form form = _winControl.FindForm();
            NSWindow w = form != null ? NSWindow.windowForForm(form) : null;
            return w ?? _window;
        }

        /// <summary>
        /// The nearest wrapped ancestor control's view.
        /// </summary>
        public NSView superview() {
            for (Control c = _winControl.Parent; c != null; c = c.Parent) {
                NSView v = viewForControl(c);
                if (v != null) return v;
            }
            return null;
        }

        public override NSResponder nextResponder() {
            if (_nextResponder != null) return _nextResponder;
            NSView sv = superview();
            return sv != null ? (NSResponder)sv : window();
        }

        /// <summary>
        /// Re-parents the view's control; its frame keeps its numbers in the new superview.
        /// </summary>
        public virtual void addSubview(NSView aView) {
            NSRect f = aView.frame();
            _winControl.Controls.Add(aView._winControl);
            aView.setFrame(f);
        }

        public NSArray subviews() {
            NSArray result = new NSArray();
            foreach (Control c in _winControl.Controls) {
                NSView v = viewForControl(c);
                if (v != null) result.addObject(v);
            }
            return result;
        }

        public void removeFromSuperview() {
            if (_winControl.Parent != null) _winControl.Parent.Controls.Remove(_winControl);
        }

        public void removeFromSuperviewWithoutNeedingDisplay() { removeFromSuperview(); }

        public bool isDescendantOf(NSView aView) {
            for (Control c = _winControl; c != null; c = c.Parent)
                if (c == aView._winControl) return true;
            return false;
        }

        public NSScrollView enclosingScrollView() {
            for (NSView v = superview(); v != null; v = v.superview())
                if (v is NSScrollView) return (NSScrollView)v;
            return null;
        }
        #endregion

        #region Geometry
        public virtual bool isFlipped() { return false; }

        private bool superviewIsFlipped() {
            NSView sv = viewForControl(_winControl.Parent);
            return sv != null && sv.isFlipped();
        }

        public NSRect frame() {
            Rectangle b = _winControl.Bounds;
            float y = _winControl.Parent == null || superviewIsFlipped() ? b.Top : _winControl.Parent.ClientSize.Height - b.Bottom;
            return Methods_NS.NSMakeRect(b.Left, y, b.Width, b.Height);
        }

        public virtual void setFrame(NSRect frameRect) { placeControl(frameRect); }

        private void placeControl(NSRect frameRect) {
            int h = (int)Math.Round(frameRect.size.height);
            int y = _winControl.Parent == null || superviewIsFlipped() ? (int)Math.Round(frameRect.origin.y) : _winControl.Parent.ClientSize.Height - (int)Math.Round(frameRect.origin.y) - h;
            _winControl.Bounds = new Rectangle((int)Math.Round(frameRect.origin.x), y, (int)Math.Round(frameRect.size.width), h);
        }

        public void setFrameOrigin(NSPoint newOrigin) {
            NSRect f = frame();
            f.origin = newOrigin;
            setFrame(f);
        }

        public NSRect bounds() {
            return Methods_NS.NSMakeRect(0, 0, _winControl.ClientSize.Width, _winControl.ClientSize.Height);
        }

        /// <summary>
        /// The part of bounds() not clipped by the parent's client area.
        /// </summary>
        public NSRect visibleRect() {
            Rectangle r = new Rectangle(Point.Empty, _winControl.ClientSize);
            if (_winControl.Parent != null) {
                Rectangle p = _winControl.Parent.ClientRectangle;
                p.Offset(-_winControl.Left, -_winControl.Top);
                r.Intersect(p);
            }
            return ViewRectFromClient(r);
        }

        /// <summary>
        /// Cocoa's mouse:inRect: (NSMouseInRect with this view's flippedness).
        /// </summary>
        public bool mouse(NSPoint aPoint, NSRect aRect) {
            float minY = aRect.origin.y, maxY = aRect.origin.y + aRect.size.height;
            bool inY = isFlipped() ? aPoint.y >= minY && aPoint.y < maxY : aPoint.y > minY && aPoint.y <= maxY;
            return inY && aPoint.x >= aRect.origin.x && aPoint.x < aRect.origin.x + aRect.size.width;
        }

        public NSRect centerScanRect(NSRect aRect) {
            double x = Math.Floor(aRect.origin.x), y = Math.Floor(aRect.origin.y);
            return Methods_NS.NSMakeRect(x, y, Math.Ceiling(aRect.origin.x + aRect.size.width) - x, Math.Ceiling(aRect.origin.y + aRect.size.height) - y);
        }

        /// <summary>
        /// Offset of the window's client origin in this control's client coordinates.
        /// </summary>
        private Point windowOffset() {
            Control top = _winControl.FindForm() ?? _winControl.TopLevelControl ?? _winControl;
            return top == _winControl ? Point.Empty : _winControl.PointToClient(top.PointToScreen(Point.Empty));
        }

        private float windowHeight() {
            Control top = _winControl.FindForm() ?? _winControl.TopLevelControl ?? _winControl;
            return top.ClientSize.Height;
        }

        private NSPoint fromWindow(NSPoint p) {
            Point off = windowOffset();
            float cy = windowHeight() - p.y + off.Y;
            return Methods_NS.NSMakePoint(p.x + off.X, isFlipped() ? cy : _winControl.ClientSize.Height - cy);
        }

        private NSPoint toWindow(NSPoint p) {
            Point off = windowOffset();
            float cy = isFlipped() ? p.y : _winControl.ClientSize.Height - p.y;
            return Methods_NS.NSMakePoint(p.x - off.X, windowHeight() - (cy - off.Y));
        }

        /// <summary>
        /// aView null means window coordinates.
        /// </summary>
        public NSPoint convertPoint_fromView(NSPoint aPoint, NSView aView) {
            return fromWindow(aView == null ? aPoint : aView.toWindow(aPoint));
        }

        public NSPoint convertPoint_toView(NSPoint aPoint, NSView aView) {
            NSPoint w = toWindow(aPoint);
            return aView == null ? w : aView.fromWindow(w);
        }

        public NSRect convertRect_fromView(NSRect aRect, NSView aView) {
            NSPoint a = convertPoint_fromView(aRect.origin, aView);
            NSPoint b = convertPoint_fromView(Methods_NS.NSMakePoint(aRect.origin.x + aRect.size.width, aRect.origin.y + aRect.size.height), aView);
            return RectFromCorners(a, b);
        }

        public NSRect convertRect_toView(NSRect aRect, NSView aView) {
            NSPoint a = convertPoint_toView(aRect.origin, aView);
            NSPoint b = convertPoint_toView(Methods_NS.NSMakePoint(aRect.origin.x + aRect.size.width, aRect.origin.y + aRect.size.height), aView);
            return RectFromCorners(a, b);
        }

        private static NSRect RectFromCorners(NSPoint a, NSPoint b) {
            return Methods_NS.NSMakeRect(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Abs(b.x - a.x), Math.Abs(b.y - a.y));
        }

        /// <summary>
        /// Converts a rectangle of the control's client area (y down) to view coordinates.
        /// </summary>
        protected NSRect ViewRectFromClient(Rectangle r) {
            float y = isFlipped() ? r.Top : _winControl.ClientSize.Height - r.Bottom;
            return Methods_NS.NSMakeRect(r.Left, y, r.Width, r.Height);
        }

        protected Rectangle ClientRectFromView(NSRect r) {
            float y = isFlipped() ? r.origin.y : _winControl.ClientSize.Height - r.origin.y - r.size.height;
            return Rectangle.FromLTRB((int)Math.Floor(r.origin.x), (int)Math.Floor(y), (int)Math.Ceiling(r.origin.x + r.size.width), (int)Math.Ceiling(y + r.size.height));
        }
        #endregion

        #region Drawing
        public virtual void drawRect(NSRect rect) { }

        public virtual void setNeedsDisplay(bool flag) {
            _needsDisplay = flag;
            if (flag) _winControl.Invalidate();
        }

        public void setNeedsDisplayInRect(NSRect invalidRect) {
            _needsDisplay = true;
            _winControl.Invalidate(ClientRectFromView(invalidRect));
        }

        /// <summary>
        /// Redraws now.
        /// </summary>
        public void display() {
            _needsDisplay = true;
            _winControl.Refresh();
        }

        
        private void _winControl_Paint(object sender, PaintEventArgs e) {
            if (!implementsDrawRect) return;
            Graphics old = _backBufferContext;
            _backBufferContext = e.Graphics;
            NSGraphicsContext.PushGraphics(e.Graphics, _winControl.ClientSize.Height, isFlipped());
            try {
                drawRect(ViewRectFromClient(e.ClipRectangle));
            } finally {
                NSGraphicsContext.PopGraphics();
                _backBufferContext = old;
                _needsDisplay = false;
            }
        }

        /// <summary>
        /// Makes this view's Graphics the current drawing context until unlockFocus.
        /// </summary>
        public void lockFocus() {
            Graphics g = _backBufferContext;
            if (g == null) g = _focusGraphics = _winControl.CreateGraphics();
            NSGraphicsContext.PushGraphics(g, _winControl.ClientSize.Height, isFlipped());
        }

        public void unlockFocus() {
            NSGraphicsContext.PopGraphics();
            if (_focusGraphics != null) {
                _focusGraphics.Dispose();
                _focusGraphics = null;
            }
        }

        /// <summary>
        /// Prints the view by drawing it at the page's margins; one page.
        /// </summary>
        public virtual PrintResults PrintRect(NSRect rect, NSPrintInfo info, PrintPageEventArgs e, Graphics g, int pageNumber) {
            System.Drawing.Drawing2D.GraphicsState state = g.Save();
            g.TranslateTransform(e.MarginBounds.Left, e.MarginBounds.Top);
            NSGraphicsContext.PushGraphics(g, rect.size.height, isFlipped());
            try {
                drawRect(rect);
            } finally {
                NSGraphicsContext.PopGraphics();
                g.Restore(state);
            }
            PrintResults results = new PrintResults();
            results.hasMorePages = false;
            return results;
        }
        #endregion

        /// <summary>
        /// Records the pasteboard types the view accepts in drags.
        /// </summary>
        public void registerForDraggedTypes(NSArray newTypes) {
            _draggedTypes = newTypes;
            _winControl.AllowDrop = true;
        }

        public NSArray registeredDraggedTypes() { return _draggedTypes; }

        /// <summary>
        /// The drag as Cocoa's destination sees it: the dropped data and the mouse in window
        /// coordinates (the dragged image is taken to be at the mouse).
        /// </summary>
        private NSDraggingInfo DraggingInfo(DragEventArgs e) {
            Point c = _winControl.PointToClient(new Point(e.X, e.Y));
            NSPoint p = toWindow(Methods_NS.NSMakePoint(c.X, isFlipped() ? c.Y : _winControl.ClientSize.Height - c.Y));
            return new NSDraggingInfo(NSPasteboard.pasteboardWithDataObject(e.Data), p, p);
        }

        /// <summary>
        /// Sends a drag-destination selector when the view implements it; otherwise returns otherwise.
        /// </summary>
        private object SendDrag(string selector, NSDraggingInfo info, object otherwise) {
            SEL sel = new SEL(selector);
            return respondsToSelector(sel) ? NSApplication.NSApp.ProcessWindowsEvent(this, sel, info) : otherwise;
        }

        /// <summary>
        /// The WinForms effect for an NSDragOperation (copy 1, link 2, generic 4, move 16); generic
        /// takes whatever the source allows.
        /// </summary>
        private static DragDropEffects WinEffect(int operation, DragDropEffects allowed) {
            DragDropEffects e = ((operation & 1) != 0 ? DragDropEffects.Copy : 0) | ((operation & 2) != 0 ? DragDropEffects.Link : 0)
                | ((operation & 16) != 0 ? DragDropEffects.Move : 0) | ((operation & 4) != 0 ? allowed : 0);
            e &= allowed;
            return (e & DragDropEffects.Copy) != 0 ? DragDropEffects.Copy : (e & DragDropEffects.Move) != 0 ? DragDropEffects.Move : e & DragDropEffects.Link;
        }

        /// <summary>
        /// draggingEntered: is sent only when the data has one of the registered types.
        /// </summary>
        private void _winControl_DragEnter(object sender, DragEventArgs e) {
            NSDraggingInfo info = DraggingInfo(e);
            _dragWanted = _draggedTypes != null && info.draggingPasteboard().availableTypeFromArray(_draggedTypes) != null;
            _dragOperation = _dragWanted ? (int)SendDrag("draggingEntered:", info, Constants_NS.NSDragOperationNone) : Constants_NS.NSDragOperationNone;
            e.Effect = WinEffect(_dragOperation, e.AllowedEffect);
        }

        /// <summary>
        /// draggingUpdated: when implemented, else the answer of draggingEntered: stands.
        /// </summary>
        private void _winControl_DragOver(object sender, DragEventArgs e) {
            if (_dragWanted)
                _dragOperation = (int)SendDrag("draggingUpdated:", DraggingInfo(e), _dragOperation);
            e.Effect = WinEffect(_dragOperation, e.AllowedEffect);
        }

        private void _winControl_DragDrop(object sender, DragEventArgs e) {
            NSDraggingInfo info = DraggingInfo(e);
            if ((bool)SendDrag("prepareForDragOperation:", info, true) && (bool)SendDrag("performDragOperation:", info, true))
                SendDrag("concludeDragOperation:", info, null);
            else
                e.Effect = DragDropEffects.None;
        }

        #region Event processing
        private void _winControl_MouseDown(object sender, MouseEventArgs e) {
            // As in Cocoa, a click makes its window key (and main) before the view has the event, and
            // makes a view that accepts first responder the first responder.
            if (window() != null && NSApplication.NSApp.keyWindow() != window()) NSApplication.NSApp.windowActivated(window(), true);
            if (acceptsFirstResponder() && window() != null) window().makeFirstResponder(this);
            if (e.Button == MouseButtons.Right)
                NSApplication.NSApp.ProcessWindowsEvent(this, new SEL("rightMouseDown:"), NSEvent.FromMouse(e, this, NSEventType.NSRightMouseDown));
            else if (e.Button == MouseButtons.Left)
                NSApplication.NSApp.ProcessWindowsEvent(this, new SEL("mouseDown:"), NSEvent.FromMouse(e, this, NSEventType.NSLeftMouseDown));
        }

        private void _winControl_MouseMove(object sender, MouseEventArgs e) {
            if ((e.Button & MouseButtons.Left) != 0)
                NSApplication.NSApp.ProcessWindowsEvent(this, new SEL("mouseDragged:"), NSEvent.FromMouse(e, this, NSEventType.NSLeftMouseDragged));
            else if (e.Button == MouseButtons.None)
                NSApplication.NSApp.ProcessWindowsEvent(this, new SEL("mouseMoved:"), NSEvent.FromMouse(e, this, NSEventType.NSMouseMoved));
        }

        private void _winControl_MouseUp(object sender, MouseEventArgs e) {
            if (e.Button == MouseButtons.Right)
                NSApplication.NSApp.ProcessWindowsEvent(this, new SEL("rightMouseUp:"), NSEvent.FromMouse(e, this, NSEventType.NSRightMouseUp));
            else if (e.Button == MouseButtons.Left)
                NSApplication.NSApp.ProcessWindowsEvent(this, new SEL("mouseUp:"), NSEvent.FromMouse(e, this, NSEventType.NSLeftMouseUp));
        }

        private static bool IsModifierKey(Keys k) {
            return k == Keys.ShiftKey || k == Keys.ControlKey || k == Keys.Menu;
        }

        private void _winControl_KeyDown(object sender, KeyEventArgs e) {
            if (HandlesKeyboardEvents) return;
            if (IsModifierKey(e.KeyCode))
                NSApplication.NSApp.ProcessWindowsEvent(this, new SEL("flagsChanged:"), NSEvent.FromKey(e, this, NSEventType.NSFlagsChanged));
            else
                NSApplication.NSApp.ProcessWindowsEvent(this, new SEL("keyDown:"), NSEvent.FromKey(e, this, NSEventType.NSKeyDown));
        }

        private void _winControl_KeyUp(object sender, KeyEventArgs e) {
            if (HandlesKeyboardEvents) return;
            if (IsModifierKey(e.KeyCode))
                NSApplication.NSApp.ProcessWindowsEvent(this, new SEL("flagsChanged:"), NSEvent.FromKey(e, this, NSEventType.NSFlagsChanged));
            else
                NSApplication.NSApp.ProcessWindowsEvent(this, new SEL("keyUp:"), NSEvent.FromKey(e, this, NSEventType.NSKeyUp));
        }
        #endregion
    }
}
