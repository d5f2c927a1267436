using System;
using System.Drawing;
using NextStep.Definitions;

namespace NextStep {
    /// <summary>
    /// Holds a value, state and attributes for a control or table column, and draws its text
    /// into the current graphics context.
    /// </summary>
    public class NSCell : NSObject {
        protected NSString _stringValue = (NSString)"";
        protected NSFormatter _formatter;
        protected NSView _controlView;
        protected int _state;
        protected int _tag;
        protected bool _enabled = true;
        protected bool _editable;
        protected NSFont _font;
        protected NSTextAlignment _alignment = NSTextAlignment.NSLeftTextAlignment;
        protected NSCellType _type = NSCellType.NSTextCellType;
        protected NSControlSize _controlSize;
        /// <summary>
        /// The Graphics a table view sets while it has the cell draw itself.
        /// </summary>
        public Graphics _currentContextForDrawing;

        public NSCell() { }

        public virtual NSString stringValue() { return _stringValue; }
        public virtual void setStringValue(NSString aString) { _stringValue = aString ?? (NSString)""; }
        public virtual NSString title() { return stringValue(); }
        public virtual void setTitle(NSString aString) { setStringValue(aString); }

        public NSFormatter formatter() { return _formatter; }
        public void setFormatter(NSFormatter newFormatter) { _formatter = newFormatter; }

        public NSView controlView() { return _controlView; }
        public void setControlView(NSView view) { _controlView = view; }

        public virtual void setState(eButtonStates value) { _state = (int)value; }
        public virtual int state() { return _state; }

        public int tag() { return _tag; }
        public void setTag(int anInt) { _tag = anInt; }

        public virtual void setEnabled(bool flag) { _enabled = flag; }
        public bool isEnabled() { return _enabled; }
        public void setEditable(bool flag) { _editable = flag; }
        public bool isEditable() { return _editable; }

        public NSFont font() { return _font; }
        public void setFont(NSFont fontObj) { _font = fontObj; }
        public void setAlignment(NSTextAlignment mode) { _alignment = mode; }
        public NSTextAlignment alignment() { return _alignment; }
        public void setType(NSCellType aType) { _type = aType; }
        public void setControlSize(NSControlSize size) { _controlSize = size; }

        /// <summary>
        /// The size of the cell's text in its font.
        /// </summary>
        public NSSize cellSize() {
            Font f = _font != null ? _font.winFont : System.Windows.Forms.Control.DefaultFont;
            Size s = System.Windows.Forms.TextRenderer.MeasureText((string)stringValue(), f);
            return Methods_NS.NSMakeSize(s.Width + 4, s.Height + 2);
        }

        /// <summary>
        /// Sends the action of the cell's control, as a click would.
        /// </summary>
        public virtual void performClick(NSObject sender) {
            if (_controlView is NSControl) ((NSControl)_controlView).callTargetAndAction();
        }

        /// <summary>
        /// Puts the field editor textObj over aRect of controlView with the cell's text, selected
        /// from selStart for selLength characters, and makes anObject its delegate.
        /// </summary>
        public void selectWithFrame(NSRect aRect, NSView controlView, NSText textObj, NSObject anObject, int selStart, int selLength) {
            _controlView = controlView;
            System.Windows.Forms.TextBoxBase box = (System.Windows.Forms.TextBoxBase)textObj.winControl;
            box.Text = (string)stringValue();
            if (_font != null) box.Font = _font.winFont;
            textObj.setDelegate(anObject);
            controlView.addSubview(textObj);
            textObj.setFrame(aRect);
            box.Visible = true;
            box.BringToFront();
            // In a window not shown yet (an overlay about to be ordered front) the editor takes
            // the focus once the window appears.
            System.Windows.Forms.Form form = box.FindForm();
            EventHandler focus = null;
            focus = (s, e) => { form.VisibleChanged -= focus; box.Focus(); };
            if (!box.Focus() && form != null) form.VisibleChanged += focus;
            box.Select(Math.Min(selStart, box.TextLength), Math.Max(0, Math.Min(selLength, box.TextLength - selStart)));
        }

        /// <summary>
        /// Takes the edited text back from the field editor and removes it.
        /// </summary>
        public void endEditing(NSText textObj) {
            setStringValue((NSString)textObj.winControl.Text);
            textObj.removeFromSuperview();
        }

        /// <summary>
        /// Draws the cell's text into aRect of the current graphics context.
        /// </summary>
        public virtual void drawWithFrame(NSRect cellFrame, NSView controlView) {
            _controlView = controlView;
            Graphics g = _currentContextForDrawing ?? NSGraphicsContext.currentContext().winGraphics;
            Font f = _font != null ? _font.winFont : System.Windows.Forms.Control.DefaultFont;
            RectangleF r = ControlRect(cellFrame, controlView);
            g.DrawString((string)stringValue(), f, _enabled ? Brushes.Black : Brushes.Gray, r);
        }

        /// <summary>
        /// Converts a rectangle in controlView's coordinates to its control's client pixels.
        /// </summary>
        protected static RectangleF ControlRect(NSRect r, NSView controlView) {
            if (controlView == null || controlView.isFlipped()) return r;
            float h = controlView.winControl.ClientSize.Height;
            return new RectangleF(r.origin.x, h - r.origin.y - r.size.height, r.size.width, r.size.height);
        }
    }
}
