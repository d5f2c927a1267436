using System.Windows.Forms;

namespace NextStep {
    /// <summary>
    /// Wraps a TextBox.
    /// </summary>
    public class NSTextView : NSText {
        public NSTextView(TextBox textBox, NSWindow parentWindow) : base(textBox, parentWindow) {
        }

        public NSTextView() : this(new TextBox(), null) {
        }

        public TextBox textBox { get { return (TextBox)winControl; } }

        /// <summary>
        /// The NSTextField that wraps this text box hands itself in here: it stays where it is
        /// and becomes the text view's next responder, so events in the box reach the field.
        /// Any other view is placed inside the text box.
        /// </summary>
        public override void addSubview(NSView aView) {
            NSTextField field = aView as NSTextField;
            if (field != null && field.textBox == textBox) setNextResponder(field);
            else base.addSubview(aView);
        }
    }
}
