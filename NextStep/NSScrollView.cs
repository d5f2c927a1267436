using System.Windows.Forms;

namespace NextStep {
    /// <summary>
    /// A scrolling container over an auto-scrolling Panel; the document view is its only child,
    /// placed at the top left.
    /// </summary>
    public class NSScrollView : NSView {
        private NSView _documentView;

        public NSScrollView(Panel panel, NSWindow parentWindow) : base(panel, parentWindow) {
            panel.AutoScroll = true;
        }

        public NSView documentView() { return _documentView; }

        public void setDocumentView(NSView aView) {
            if (_documentView != null && _documentView != aView) _documentView.removeFromSuperview();
            _documentView = aView;
            if (aView == null) return;
            _winControl.Controls.Add(aView.winControl);
            aView.winControl.Location = new System.Drawing.Point(0, 0);
        }

        /// <summary>
        /// There are no ruler views: the rulers' redisplay redraws the scroll view itself.
        /// </summary>
        public NSView horizontalRulerView() { return this; }
        public NSView verticalRulerView() { return this; }

        public void setDocumentCursor(NSCursor anObject) { _winControl.Cursor = anObject.winCursor; }
    }
}
