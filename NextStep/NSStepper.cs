/*
 * Turns clicks on an UpDown control into a stored double value that moves by a set increment, then
 * fires the control's target and action through NSApp.ProcessWindowsEvent. The value lives only in
 * _currentStepperValue. maxValue and minValue are stored for callers, but the up and down handlers
 * do not consult them.
 */
using System;
using System.Data.SqlTypes;
using System.Windows.Forms;
using NextStep.Controls;
namespace NextStep {
    public class NSStepper : NSControl {

        /// <summary>
        /// Defaults: range 0 to 59, step 1.
        /// </summary>
        protected const double maxValueDefault = 59;
        protected const double minValueDefault = 0;
        protected const double incrementDefault = 1;

        public double _currentStepperValue = 0;
        protected double _maxValue = maxValueDefault;
        protected double _minValue = minValueDefault;
        protected double _currentIncrement = incrementDefault;
        /// <summary>
        /// When true, setIntValue wraps out-of-range values into 0..255 instead of dropping them.
        /// </summary>
        protected bool autorepeats = true;

        public NSStepper(UpDown upDownButton, NSWindow parentWindow) : base(upDownButton, parentWindow) {
            winControl.upClick += new UpDown.UpClickEvent(winControl_upClick);
            winControl.downClick += new UpDown.DownClickEvent(winControl_downClick);
        }

        public double currentValue {
            get { return _currentStepperValue; }
            set { _currentStepperValue = value; }
        }

        public NSStepper() : base(CreateStepper(), null) {
            winControl.upClick += new UpDown.UpClickEvent(winControl_upClick);
            winControl.downClick += new UpDown.DownClickEvent(winControl_downClick);
        }

        protected static UpDown CreateStepper() {
            return new UpDown();
        }

        new public UpDown winControl {
            get { return (UpDown)base.winControl; }
        }

        public double increment() { return _currentIncrement; }
        public double maxValue() { return _maxValue; }
        public double minValue() { return _minValue; }
        public void setIncrement(double increment) { _currentIncrement = increment; }
        public void setMaxValue(double maxValue) { _maxValue = maxValue; }
        public void setMinValue(double minValue) { _minValue = minValue; }

        public override int intValue() {
            return Convert.ToInt32(currentValue);
        }

        /// <summary>
        /// Values from _minValue up to 255 are stored as they are, without firing the action.
        /// Otherwise, with autorepeats on, the value wraps modulo 256 and the action fires: 300
        /// becomes 44, and -3, whose SqlInt32 remainder is -3, becomes 253. With autorepeats off,
        /// such a value is dropped.
        /// </summary>
        public override void setIntValue(int value) {
            if (value >= _minValue && value <= 255) {
                // if the value is too big or small, we still should set it to OK number if autorepeat is on
                currentValue = value;
            } else {
                if (autorepeats) {
                    SqlInt32 sqlTempMod = SqlInt32.Mod(value, 256);
                    int tempMod = sqlTempMod.Value;
                    if (tempMod >= 0) {
                        currentValue = tempMod;
                    } else {
                        int absValue = Math.Abs(tempMod);
                        currentValue = 256 - absValue;
                    }
                    this.processEvent();
                }
            }
        }

        /// <summary>
        /// Fires the target and action by dispatching the selector callTargetAndAction through
        /// NSApp.
        /// </summary>
        public void processEvent() {
            NSApplication.NSApp.ProcessWindowsEvent(
                this,
                new SEL("callTargetAndAction"),
                new object[] { });

        }

        public void SetValue() {
            callTargetAndAction();
        }

        public override double doubleValue() {
            return currentValue;
        }

        /// <summary>
        /// Each click moves the value by _currentIncrement with no bounds check, then fires the
        /// action.
        /// </summary>
        private void winControl_upClick(object sender) {
            currentValue += _currentIncrement;
            this.processEvent();
            
        }

        private void winControl_downClick(object sender) {
            currentValue -= _currentIncrement;
            this.processEvent();
        }
    }
}
