/*
 * Wraps a WinForms ButtonBase as a cell. Title, enabled flag and background go straight to the
 * control, while state lives in a CheckBox's CheckState, a RadioButton's Checked, or the _state
 * field for other buttons. Setting the state or either image calls showImageForState, so the
 * control's Image follows the on state. drawWithFrame paints the same image and title itself for
 * table cells.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using NextStep.Definitions;

namespace NextStep {
    /// <summary>
    /// A button cell over a WinForms button: state follows a CheckBox or RadioButton, title its
    /// Text. It draws its image (the alternate one when on) and title for table columns.
    /// </summary>
    public class NSButtonCell : NSCell {
        protected ButtonBase _button;
        protected NSString _alternateTitle = (NSString)"";
        protected NSImage _image, _alternateImage;
        protected NSButtonType _buttonType;
        protected NSBezelStyle _bezelStyle;
        protected NSCellImagePosition _imagePosition;
        /// <summary>
        /// Mixed state is refused by default, and setState turns it into on until
        /// setAllowsMixedState(true) is called.
        /// </summary>
        protected bool _allowsMixedState, _bordered = true;

        public NSButtonCell(ButtonBase button, NSWindow parentWindow) {
            _button = button;
            _stringValue = (NSString)button.Text;
            int t;
            // The tag is read from the control's Tag in this order: a char as is, then anything
            // whose text parses as an int, then a one-character string's character. So a Tag of
            // "5" gives 5, not '5', and any other Tag leaves _tag unset.
            if (button.Tag is char) _tag = (char)button.Tag;
            else if (button.Tag != null && int.TryParse(button.Tag.ToString(), out t)) _tag = t;
            else if (button.Tag is string && ((string)button.Tag).Length == 1) _tag = ((string)button.Tag)[0];
        }

        public ButtonBase button { get { return _button; } }

        public override void setState(eButtonStates value) {
            // Example: with _allowsMixedState false, NSMixedState is stored and shown as
            // NSOnState.
            if (value == eButtonStates.NSMixedState && !_allowsMixedState) value = eButtonStates.NSOnState;
            _state = (int)value;
            if (_button is CheckBox)
                ((CheckBox)_button).CheckState = value == eButtonStates.NSOnState ? CheckState.Checked : value == eButtonStates.NSOffState ? CheckState.Unchecked : CheckState.Indeterminate;
            else if (_button is RadioButton)
                ((RadioButton)_button).Checked = value == eButtonStates.NSOnState;
            // Runs after the control is updated, because imageForState reads the state back
            // through state().
            showImageForState();
        }

        public override int state() {
            if (_button is CheckBox) {
                CheckState s = ((CheckBox)_button).CheckState;
                // Reads the live control rather than _state, so clicks the control handles itself
                // are seen; an indeterminate box reports -1.
                return s == CheckState.Checked ? 1 : s == CheckState.Unchecked ? 0 : -1;
            }
            if (_button is RadioButton) return ((RadioButton)_button).Checked ? 1 : 0;
            return _state;
        }

        public override void setTitle(NSString aString) {
            base.setTitle(aString);
            _button.Text = (string)aString;
        }

        public void setAlternateTitle(NSString aString) { _alternateTitle = aString; }
        public NSString alternateTitle() { return _alternateTitle; }

        public override void setEnabled(bool flag) {
            base.setEnabled(flag);
            _button.Enabled = flag;
        }

        public void setImage(NSImage image) { _image = image; showImageForState(); }
        public NSImage image() { return _image; }
        public void setAlternateImage(NSImage image) { _alternateImage = image; showImageForState(); }
        public NSImage alternateImage() { return _alternateImage; }

        private NSImage imageForState() {
            // Example: on (1) with no alternate image falls back to _image; off or -1 always gives
            // _image.
            return state() == 1 && _alternateImage != null ? _alternateImage : _image;
        }

        private void showImageForState() {
            NSImage image = imageForState();
            // A null image leaves the button's current Image as it is.
            if (image != null) _button.Image = image.winBitmap;
        }

        public void setButtonType(NSButtonType aType) { _buttonType = aType; }
        public NSButtonType buttonType() { return _buttonType; }
        public void setBezelStyle(NSBezelStyle style) { _bezelStyle = style; }
        public void setImagePosition(NSCellImagePosition aPosition) { _imagePosition = aPosition; }
        public void setAllowsMixedState(bool flag) { _allowsMixedState = flag; }

        public void setBordered(bool flag) {
            _bordered = flag;
            // Only plain Button controls change look; for check boxes and radio buttons the flag
            // is just recorded.
            if (_button is Button) ((Button)_button).FlatStyle = flag ? FlatStyle.Standard : FlatStyle.Flat;
        }

        public virtual void setBackgroundColor(NSColor color) { _button.BackColor = color.winColour; }

        /// <summary>
        /// Toggle and on/off buttons flip between on and off.
        /// </summary>
        public void toggleStateIfToggleType() {
            if (_buttonType == NSButtonType.NSToggleButton || _buttonType == NSButtonType.NSPushOnPushOffButton || _buttonType == NSButtonType.NSOnOffButton)
                setState(state() == 1 ? eButtonStates.NSOffState : eButtonStates.NSOnState);
        }

        /// <summary>
        /// Draws the image for the current state centred in the frame and, unless the position is
        /// image-only, the title (the alternate title when on). A cell of a button keeps the
        /// button as its control view when a table draws it, so a click in the table still sends
        /// the button's action.
        /// </summary>
        public override void drawWithFrame(NSRect cellFrame, NSView controlView) {
            if (_controlView == null) _controlView = controlView;
            // A graphics object set on the cell for drawing takes precedence over the current
            // context's.
            Graphics g = _currentContextForDrawing ?? NSGraphicsContext.currentContext().winGraphics;
            RectangleF r = ControlRect(cellFrame, controlView);
            NSImage image = imageForState();
            if (image != null && image.winBitmap != null) {
                Bitmap b = image.winBitmap;
                // The bitmap keeps its own size and is centred: a 20-pixel-wide image in a
                // 100-wide rectangle starts 40 pixels in.
                g.DrawImage(b, r.X + (r.Width - b.Width) / 2, r.Y + (r.Height - b.Height) / 2, b.Width, b.Height);
            }
            if (_imagePosition == NSCellImagePosition.NSImageOnly) return;
            // An empty alternate title falls back to the normal title even when on.
            NSString text = state() == 1 && _alternateTitle.length() > 0 ? _alternateTitle : title();
            Font f = _font != null ? _font.winFont : Control.DefaultFont;
            // The title is drawn in grey when disabled and black when enabled, laid out within the
            // rectangle.
            g.DrawString((string)text, f, _enabled ? Brushes.Black : Brushes.Gray, r);
        }
    }
}
