/*
 * Presents a WinForms TrackBar as a slider with fractional values by storing each value,
 * multiplied by ValueMultiplier (1000 unless changed), as the TrackBar's integer position. Setters
 * scale the value and clamp it to Minimum and Maximum, and getters divide it back. A Scroll on the
 * TrackBar is dispatched as HandleScroll, which fires the control's target and action.
 */
using System;
using System.Windows.Forms;

namespace NextStep{
	public class NSSlider : NSControl{
		#region Construction
		public NSSlider(System.Windows.Forms.TrackBar trackBar, NSWindow parentWindow) : base(trackBar, parentWindow){
			winTrackBar.Scroll += new EventHandler(winTrackBar_Scroll);
        }

        /// <summary>
        /// This parameterless form builds its own TrackBar and has no parent window.
        /// </summary>
        public NSSlider() : base(CreateSlider(), null) {
            winTrackBar.Scroll += new EventHandler(winTrackBar_Scroll);
        }

        protected static System.Windows.Forms.TrackBar CreateSlider() {
            return new System.Windows.Forms.TrackBar();
        }
        
        #endregion
        
        #region Event processing
        /// <summary>
        /// User drags are routed through NSApp.ProcessWindowsEvent to HandleScroll instead of
        /// calling the action directly.
        /// </summary>
        private void winTrackBar_Scroll(object sender, EventArgs e){
			NSApplication.NSApp.ProcessWindowsEvent(this, new SEL("HandleScroll"), new object[] { });
		}
		
		public virtual void HandleScroll() {
			callTargetAndAction();
		}
		#endregion
        

        /// <summary>
        /// Scale between the double values callers use and the TrackBar's int positions; with 1000,
        /// 0.25 is position 250. Change it before setting the range, because setMinValue and
        /// setMaxValue scale once, at call time.
        /// </summary>
        private int Coca_Windows_ValueMultiplier = 1000;
		public int ValueMultiplier {
			get {return Coca_Windows_ValueMultiplier;}
			set {Coca_Windows_ValueMultiplier = value;}
		}
		
		#region Helper Methods
        public TrackBar winTrackBar {
			get { return (TrackBar)base._winControl; }
		}

		/// <summary>
		/// Finds the first tick above the scaled value and picks between it and the tick before it,
		/// with ties going to the lower tick. With multiplier 1000, Minimum 0 and TickFrequency
		/// 500, the value 0.7 is 700, which is 300 from 1000 and 200 from 500, so it returns 0.5.
		/// If no tick lies above the value, Maximum/multiplier is returned.
		/// </summary>
		public double closestTickMarkValueToValue(double value)
		{
			// The cast truncates toward zero, so 0.7009 becomes 700 with multiplier 1000.
			int lassoWinValue = (int)(value * Coca_Windows_ValueMultiplier);
			double closestValue = ((double)winTrackBar.Maximum / Coca_Windows_ValueMultiplier);

			int tickFreq = winTrackBar.TickFrequency;
			int maxValue = winTrackBar.Maximum; int minValue = winTrackBar.Minimum;
			for (int i = minValue; i <= maxValue; i += tickFreq)
			{
				if (lassoWinValue < i)
				{
					int ticInt1 = i;
					int dif11 = System.Math.Abs(i - lassoWinValue);

					int ticInt2 = i - tickFreq;
					int dif12 = System.Math.Abs((i - tickFreq) - lassoWinValue);

					int closestInt;
					if (dif11 < dif12)
						closestInt = ticInt1;
					else
						closestInt = ticInt2;
					closestValue = ((double)closestInt / Coca_Windows_ValueMultiplier);
					break;
				}
			}
			return closestValue;


		}
		#endregion

        #region Data Methods
        /// <summary>
        /// Spreads the marks over the range: with Minimum 0, Maximum 1000 and 5 marks, the
        /// frequency is 1000/4 = 250. One mark or fewer leaves TickFrequency unchanged, and integer
        /// division drops any remainder.
        /// </summary>
        public void setNumberOfTickMarks(int value) {
            int RangeValue = winTrackBar.Maximum - winTrackBar.Minimum;
            int RealNumOfTickMarksRepresented = value - 1;
            if (RealNumOfTickMarksRepresented > 0) 
                winTrackBar.TickFrequency = RangeValue / RealNumOfTickMarksRepresented;
        }

		public void setMinValue(double value) {winTrackBar.Minimum = (int)(value * Coca_Windows_ValueMultiplier);}
        public void setMaxValue(double value) { winTrackBar.Maximum = (int)(value * Coca_Windows_ValueMultiplier); }

        /// <summary>
        /// Integer division drops the fraction: position 1500 with multiplier 1000 reads as 1, and
        /// intValue does the same.
        /// </summary>
        public int value {
            get { return winTrackBar.Value / Coca_Windows_ValueMultiplier; }
        }

        public override int intValue() { return (winTrackBar.Value / Coca_Windows_ValueMultiplier); }

        /// <summary>
        /// Out-of-range values are clamped to Minimum or Maximum rather than passed to
        /// TrackBar.Value, which rejects them.
        /// </summary>
        public override void setIntValue(int value) {
            int MultipliedValue;
            MultipliedValue = value * Coca_Windows_ValueMultiplier;
            if (MultipliedValue <= winTrackBar.Maximum && MultipliedValue >= winTrackBar.Minimum)
                winTrackBar.Value = value * Coca_Windows_ValueMultiplier;
            else if (MultipliedValue < winTrackBar.Minimum)
                winTrackBar.Value = winTrackBar.Minimum;
            else if (MultipliedValue > winTrackBar.Maximum)
                winTrackBar.Value = winTrackBar.Maximum;
        }
        public override void setDoubleValue(double value) {
            int MultipliedValue;
            // Truncating cast: 0.0015 at multiplier 1000 becomes position 1.
            MultipliedValue = (int)(value * Coca_Windows_ValueMultiplier);
            if (MultipliedValue <= winTrackBar.Maximum && MultipliedValue >= winTrackBar.Minimum)
                winTrackBar.Value = MultipliedValue;
            else if (MultipliedValue < winTrackBar.Minimum)
                winTrackBar.Value = winTrackBar.Minimum;
            else if (MultipliedValue > winTrackBar.Maximum)
                winTrackBar.Value = winTrackBar.Maximum;
        }

        public void setFloatValue(float value) {
            int MultipliedValue;
            MultipliedValue = (int)(value * Coca_Windows_ValueMultiplier);
            if (MultipliedValue <= winTrackBar.Maximum && MultipliedValue >= winTrackBar.Minimum)
                winTrackBar.Value = MultipliedValue;
            else if (MultipliedValue < winTrackBar.Minimum)
                winTrackBar.Value = winTrackBar.Minimum;
            else if (MultipliedValue > winTrackBar.Maximum)
                winTrackBar.Value = winTrackBar.Maximum;
        }

        /// <summary>
        /// Snaps the position down to a multiple of SmallChange and writes it back before reading:
        /// with SmallChange 100, position 1250 becomes 1200 and the result is 1.2. Reading can
        /// therefore move the slider.
        /// </summary>
        public override float floatValue() {
            winTrackBar.Value = (winTrackBar.Value / winTrackBar.SmallChange) * winTrackBar.SmallChange;
            
            return (float)winTrackBar.Value / (float)Coca_Windows_ValueMultiplier;
        }

        /// <summary>
        /// Same snapping and write-back as floatValue, returning a double.
        /// </summary>
        public override double doubleValue() {
            winTrackBar.Value = (winTrackBar.Value / winTrackBar.SmallChange) * winTrackBar.SmallChange;
            return (double)winTrackBar.Value / (double)Coca_Windows_ValueMultiplier;
        }
        #endregion
	}
}
