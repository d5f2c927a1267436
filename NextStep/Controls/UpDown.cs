/*
 * Two stacked buttons whose clicks are passed on as upClick and downClick, with the UpDown itself
 * as the sender. OnResize splits the client area between the buttons by height, and the
 * constructor calls it once so that the first layout matches the starting size.
 */
using System;
using System.Windows.Forms;

namespace NextStep.Controls {
    /// <summary>
    /// Two stacked arrow buttons that only report clicks, for NSStepper.
    /// </summary>
    public class UpDown : UserControl {
        public delegate void UpClickEvent(object sender);
        public delegate void DownClickEvent(object sender);
        public event UpClickEvent upClick;
        public event DownClickEvent downClick;
        private Button _up = new Button(), _down = new Button();

        public UpDown() {
            _up.Text = "\u25B2";
            _down.Text = "\u25BC";
            foreach (Button b in new Button[] { _up, _down }) {
                // A 5-point font keeps the arrow inside a button of about 11 pixels high.
                b.Font = new System.Drawing.Font(Font.FontFamily, 5);
                Controls.Add(b);
            }
            // Nothing happens when no handler is attached.
            _up.Click += (s, e) => { if (upClick != null) upClick(this); };
            _down.Click += (s, e) => { if (downClick != null) downClick(this); };
            Size = new System.Drawing.Size(15, 22);
            // Lays out the buttons for the 15 by 22 starting size.
            OnResize(EventArgs.Empty);
        }

        protected override void OnResize(EventArgs e) {
            base.OnResize(e);
            // Integer halving gives the odd pixel to the lower button: a height of 21 gives 10 and
            // 11.
            int h = ClientSize.Height / 2;
            _up.Bounds = new System.Drawing.Rectangle(0, 0, ClientSize.Width, h);
            _down.Bounds = new System.Drawing.Rectangle(0, h, ClientSize.Width, ClientSize.Height - h);
        }
    }
}
