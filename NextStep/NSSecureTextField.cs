/*
 * Text field whose wrapped TextBox masks each typed character with an asterisk.
 */
using System.Windows.Forms;
namespace NextStep {
    public class NSSecureTextField : NSTextField {
        public NSSecureTextField(System.Windows.Forms.TextBox textbox, NSWindow parent) : base(textbox, parent) {
            textbox.PasswordChar = '*';
        }
    }
}
