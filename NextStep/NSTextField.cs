/*
 * Wraps a WinForms TextBox as a text field: an NSTextView owns the TextBox, this control sits on a
 * Panel placed over the TextBox's bounds, and the value accessors read and write the TextBox's
 * Text. TextBox events go through NSApp.ProcessWindowsEvent. Each text change reaches the delegate
 * and the notification center, while Enter, or leaving when a formatter is set, runs
 * CheckAndCallTargetAndAction. With an NSNumberFormatter, that method clamps the text into the
 * formatter's range, reformats it and fires the action, or else restores the text saved when the
 * box was entered.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel;
namespace NextStep{
    public class NSTextField : NSControl{
		#region Constructors
		/// <summary>
		/// The TextBox must already have a Parent, since CreatePanel adds the panel to that
		/// parent's controls. Only this constructor installs an NSTextFieldCell.
		/// </summary>
		public NSTextField(System.Windows.Forms.TextBox textbox, NSWindow parentWindow)
			: base(CreatePanel(textbox), parentWindow) {
            _TextView = new NSTextView(textbox, parentWindow);
            _TextView.addSubview (this);
			setCell((NSTextFieldCell)new NSTextFieldCell((NSString)"").init());
			addEventHandlers();
		}
        
		public System.Windows.Forms.TextBox textBox {
			get { return _TextView.textBox; }
		}

		/// <summary>
		/// Builds a fresh TextBox with no parent window; no cell is set here.
		/// </summary>
		public NSTextField()
			: base(NSView.CreatePanel(), null) {
            _TextView = new NSTextView(CreateTextField(),null);
            addEventHandlers();
		}

		private void addEventHandlers() {
			textBox.TextChanged += new System.EventHandler(textBox_TextChanged);
			textBox.KeyPress += new System.Windows.Forms.KeyPressEventHandler(textBox_KeyPress);
			textBox.Leave += new EventHandler(textBox_Leave);
			textBox.Enter += new EventHandler(textBox_Enter);
		}

		#endregion
        private NSTextView _TextView;
        
        #region Miscellaneous
		/// <summary>
		/// Always reports true; the setter only reaches the base property.
		/// </summary>
		public override bool HandlesKeyboardEvents {
			get { return true; }
			set { base.HandlesKeyboardEvents = value; }
		}

		public void setEditable(bool value) { ((TextBoxBase)_TextView.winControl).ReadOnly = !value; }

		/// <summary>
		/// Last accepted text, used to restore rejected input. It is set on entering the box, by
		/// the setters, and after an in-range check.
		/// </summary>
		private NSString _value;

		public override void setEnabled(bool flag) { _TextView.winControl.Enabled = flag; }
		public override bool isEnabled() { return _TextView.winControl.Enabled; }

		protected static System.Windows.Forms.TextBox CreateTextField() { return new System.Windows.Forms.TextBox(); }

		protected static System.Windows.Forms.Panel CreatePanel(System.Windows.Forms.TextBox toWrapTextBox) {
			System.Windows.Forms.Panel panel = new System.Windows.Forms.Panel();
			toWrapTextBox.Parent.Controls.Add(panel);

			panel.Top = toWrapTextBox.Top;
			panel.Left = toWrapTextBox.Left;
			panel.Width = toWrapTextBox.Width;
			panel.Height = toWrapTextBox.Height;

			return panel;
		}

		/// <summary>
		/// A non-numeric Tag yields 0.
		/// </summary>
		public override int tag() {
			int tag = 0;
			try {
				tag = System.Convert.ToInt32(System.Convert.ToString(_TextView.winControl.Tag));
			} catch (FormatException) { tag = 0; }
			return tag;
		}

		/// <summary>
		/// Tries an integer parse, then a double parse truncated toward zero, otherwise 0: "3.7"
		/// gives 3, "abc" gives 0, and an integer too large for int gives 0.
		/// </summary>
		public override int intValue() {
			int value = 0;
			try {
				value = System.Convert.ToInt32(_TextView.winControl.Text.ToString());
			} 
            catch (FormatException) {
				try {
					value = (int)System.Convert.ToDouble(_TextView.winControl.Text.ToString());
				}
				catch (FormatException) { value = 0; }
			}
			catch (OverflowException) { value = 0; }
			return value;
		}
        public override void setStringValue(string value)
        {
            _value = (NSString)value;
            _TextView.winControl.Text = (string)_value; 
        }
        public override void setIntValue(int value)
        {
            _value = (NSString)value.ToString();
            _TextView.winControl.Text = (string)_value;
        }

        public override NSString stringValue()
        {
            return new NSString(_TextView.winControl.Text);
        }

		public void setTextColor(NSColor aColor) {
            _TextView.winControl.ForeColor = aColor.winColour;
		}
		public override void setDoubleValue(double value)
		{
			_value = (NSString)value.ToString();
			_TextView.winControl.Text = (string)_value;
		}
		/// <summary>
		/// Text that Visual Basic's IsNumeric rejects yields 0 without an exception being raised.
		/// </summary>
		public override double doubleValue()
		{
			double value = 0;
			try
			{
                string s = _TextView.winControl.Text.ToString();
                if (Microsoft.VisualBasic.Information.IsNumeric(s)){
					value = System.Convert.ToDouble(_TextView.winControl.Text.ToString());
                }
			}
			catch (FormatException)
			{ value = 0; }
			return value;
		}

		/// <summary>
		/// valueOk is false when the text is not a number, so callers can tell a real 0 from bad
		/// input.
		/// </summary>
		public virtual double doubleValue(out bool valueOk) {
			double value = 0;
			try {
                string s = _TextView.winControl.Text.ToString();
				value = System.Convert.ToDouble(_TextView.winControl.Text.ToString());
				valueOk = true;
			}
			catch (FormatException) {
				value = 0;
				valueOk = false;
			}
			return value;
		}
		#endregion

		#region Event Processing
		private void textBox_TextChanged(object sender, System.EventArgs e) {
            NSApplication.NSApp.ProcessWindowsEvent(this, new SEL("TextChanged"), new object[] { });
		}
		
		/// <summary>
		/// Sends controlTextDidChange: to the delegate only if it implements it, then posts
		/// NSControlTextDidChangeNotification for other observers.
		/// </summary>
		public void TextChanged() {
			NSNotification TextChanged = new NSNotification(Constants_NS.NSControlTextDidChangeNotification, this, null);
			SEL textChangedEvent = new SEL("controlTextDidChange:");
			if ((_delegate != null) && (_delegate.respondsToSelector(textChangedEvent)))
				_delegate.call(textChangedEvent, new object[] { TextChanged });

			NSNotificationCenter.defaultCenter().postNotificationName(Constants_NS.NSControlTextDidChangeNotification, this);
		}
        
        /// <summary>
        /// With an NSNumberFormatter, a number within [minimum, maximum] is formatted, the action
        /// fires and the text becomes the new _value. A number outside that range is replaced by
        /// the nearer bound and formatted, and the action fires. Non-numeric text, or a value such
        /// as NaN that fails every comparison, is replaced by _value without firing. Without a
        /// number formatter, the action simply fires.
        /// </summary>
        public virtual void CheckAndCallTargetAndAction() {
            if (_cell.formatter() is NSNumberFormatter) {
                bool ValueIsNumber;
                double Min = ((NSNumberFormatter)_cell.formatter()).minimum;
                double Max = ((NSNumberFormatter)_cell.formatter()).maximum;
                double CurrentValue = doubleValue(out ValueIsNumber);
                if (ValueIsNumber) {
                    if (CurrentValue >= Min && CurrentValue <= Max) {
                        FormatText();
                        callTargetAndAction();
                        _value = (NSString)this.textBox.Text;
                    } else
                        if (CurrentValue < Min) {
                            this.textBox.Text = Min.ToString();
                            FormatText();
                            callTargetAndAction();
                        } else 
                            if (CurrentValue > Max) {
                                this.textBox.Text = Max.ToString();
                                FormatText();
                                callTargetAndAction();
                            }
                        else
                            this.textBox.Text = (string)_value;
                }
                else
                    this.textBox.Text = (string)_value;
            } else {
                callTargetAndAction();
            }
        }

        /// <summary>
        /// Decimal places come from the characters after the first '.' in positiveFormat: "0.00"
        /// gives 2, so 3.14159 shows as 3.14. With no '.', intValue is shown, so 3.7 becomes 3;
        /// three or more places fall back to the default double ToString.
        /// </summary>
        private void FormatText() {
            string Y; 
            string X;
            X = this.textBox.Text;
            Y = (string)((NSNumberFormatter)_cell.formatter()).positiveFormat;
            int DoublePrecision; int i = Y.IndexOf('.');
            if (i == -1) { 
                DoublePrecision = 0;
                this.textBox.Text = intValue().ToString();
            } else{
                DoublePrecision = Y.Length - i - 1;
                if (DoublePrecision == 1)
                    this.textBox.Text = string.Format("{0:f1}", doubleValue());
                else if (DoublePrecision == 2) 
                    this.textBox.Text = string.Format("{0:f2}", doubleValue());  
                else
                    this.textBox.Text = doubleValue().ToString();
            }
        }
        /// <summary>
        /// Setting Handled keeps the TextBox from processing the Enter key itself before the check
        /// runs.
        /// </summary>
        private void textBox_KeyPress(object sender, System.Windows.Forms.KeyPressEventArgs e){
			if (e.KeyChar == '\r'){
                e.Handled = true;
                NSApplication.NSApp.ProcessWindowsEvent(this, new SEL("CheckAndCallTargetAndAction"), new object[] { });
			}
		}
        /// <summary>
        /// Leaving runs the check only when a formatter exists, whereas Enter always runs it.
        /// </summary>
        private void textBox_Leave(object sender, System.EventArgs e) {
            if (_cell.formatter() != null) {
                NSApplication.NSApp.ProcessWindowsEvent(this, new SEL("CheckAndCallTargetAndAction"), new object[] { });
            }
		}
		/// <summary>
		/// Saves the text on entry as the value to restore if the edit is rejected.
		/// </summary>
		private void textBox_Enter(object sender, System.EventArgs e) {
			_value = (NSString)this.textBox.Text;
		}
		#endregion
	
    }
}
