using System;

namespace NextStep {
    /// <summary>
    /// Sends a selector to a target after an interval (repeatedly if asked), from a Windows Forms
    /// timer on the UI thread. The selector gets the timer as its argument.
    /// </summary>
    public class NSTimer : NSObject {
        private System.Windows.Forms.Timer _timer;
        private NSObject _userInfo;

        public static NSTimer scheduledTimerWithTimeInterval(NSTimeInterval t, NSObject target, SEL sel, NSObject userInfo, bool repeats) {
            NSTimer timer = new NSTimer();
            timer._userInfo = userInfo;
            timer._timer = new System.Windows.Forms.Timer();
            timer._timer.Interval = Math.Max(1, (int)(t.winValue * 1000));
            timer._timer.Tick += delegate {
                if (!repeats) timer.invalidate();
                target.call(sel, timer);
            };
            timer._timer.Start();
            return timer;
        }

        public NSObject userInfo() { return _userInfo; }

        public bool isValid() { return _timer != null; }

        public void invalidate() {
            if (_timer == null) return;
            _timer.Stop();
            _timer.Dispose();
            _timer = null;
        }
    }
}
