using System;
using System.Windows.Forms;
using NextStep.Definitions;

namespace NextStep {
    /// <summary>
    /// A view with target/action, a tag, a value and a cell. The value lives in the cell when
    /// there is one. Clicks on button and grid controls send the action.
    /// </summary>
    public class NSControl : NSView {
        private static Type _cellClass;

        protected NSObject _target;
        protected SEL _action;
        protected IBActionEvent _actionEvent;
        protected NSObject _delegate;
        protected NSCell _cell;
        protected int _mouseClickCount;
        private NSString _value = (NSString)"";

        public NSControl(Control control, NSWindow parentWindow) : base(control, parentWindow) {
            if (control is ButtonBase || control is DataGrid)
                control.Click += new EventHandler(_winControl_MouseClick);
        }

        /// <summary>
        /// Counts the click and sends the action.
        /// </summary>
        protected virtual void _winControl_MouseClick(object sender, EventArgs e) {
            _mouseClickCount++;
            NSApplication.NSApp.ProcessWindowsEvent(this, new SEL("callTargetAndAction"), e);
        }

        #region Target and action
        public void setTarget(NSObject anObject) { _target = anObject; }
        public NSObject target() { return _target; }

        public void setAction(IBActionEvent anAction) {
            _actionEvent = anAction;
            _action = null;
        }

        public void setAction(SEL aSelector) {
            _action = aSelector;
            _actionEvent = null;
        }

        public SEL action() { return _actionEvent != null ? new SEL(_actionEvent.Method.Name + ":") : _action; }

        /// <summary>
        /// Calls the action delegate, or sends the action selector to the target; with no target,
        /// to the first responder along this view's responder chain that responds to it.
        /// </summary>
        public void callTargetAndAction() {
            if (_actionEvent != null) {
                _actionEvent(this);
                return;
            }
            if (_action == null) return;
            if (_target != null) {
                _target.call(_action, this);
                return;
            }
            for (NSResponder r = nextResponder(); r != null; r = r.nextResponder()) {
                if (r.respondsToSelector(_action)) {
                    r.call(_action, this);
                    return;
                }
            }
        }
        #endregion

        #region Delegate and cell
        public override void setDelegate(NSObject anObject) { _delegate = anObject; }
        public override NSObject delegate_() { return _delegate; }

        /// <summary>
        /// The cell class initWithFrame uses to make a control's cell.
        /// </summary>
        public static void setCellClass(Type cellClass) { _cellClass = cellClass; }
        public static Type cellClass() { return _cellClass; }

        public NSCell cell() { return _cell; }

        public void setCell(NSCell aCell) {
            _cell = aCell;
            if (aCell != null) aCell.setControlView(this);
        }

        public virtual NSCell selectedCell() { return _cell; }

        public override NSView initWithFrame(NSRect frame) {
            base.initWithFrame(frame);
            if (_cellClass != null) setCell((NSCell)((NSCell)Activator.CreateInstance(_cellClass)).init());
            return this;
        }

        public NSFormatter formatter() { return _cell != null ? _cell.formatter() : null; }
        public void setFormatter(NSFormatter newFormatter) { if (_cell != null) _cell.setFormatter(newFormatter); }
        #endregion

        #region State and values
        /// <summary>
        /// The control's Tag as an integer, 0 when it is not one.
        /// </summary>
        public virtual int tag() {
            int t;
            return _winControl.Tag != null && int.TryParse(_winControl.Tag.ToString(), out t) ? t : 0;
        }

        public void setTag(int anInt) { _winControl.Tag = anInt; }

        public virtual void setEnabled(bool flag) { _winControl.Enabled = flag; }
        public virtual bool isEnabled() { return _winControl.Enabled; }

        public virtual NSString stringValue() { return _cell != null ? _cell.stringValue() : _value; }

        public virtual void setStringValue(string aString) {
            if (_cell != null) _cell.setStringValue((NSString)aString);
            else _value = (NSString)aString;
        }

        public virtual int intValue() { return (int)doubleValue(); }
        public virtual void setIntValue(int anInt) { setStringValue(anInt.ToString()); }
        public virtual float floatValue() { return (float)doubleValue(); }

        public virtual double doubleValue() {
            double d;
            return double.TryParse((string)stringValue(), out d) ? d : 0;
        }

        public virtual void setDoubleValue(double aDouble) { setStringValue(aDouble.ToString()); }

        /// <summary>
        /// Resizes the control to its preferred size.
        /// </summary>
        public virtual void sizeToFit() { _winControl.Size = _winControl.PreferredSize; }

        /// <summary>
        /// Ends a table view's cell edit; other controls have no editor to end.
        /// </summary>
        public bool abortEditing() {
            NSTableView table = this as NSTableView;
            if (table == null || !table._editingMode) return false;
            foreach (DataGridTextStyle style in table.winControl.TableStyles[0].GridColumnStyles)
                style.EndEdit();
            table._editingMode = false;
            return true;
        }
        #endregion
    }
}
