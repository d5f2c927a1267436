using System.Drawing;
using System.Windows.Forms;
using NextStep;

namespace TelnoNo.DataModel
{
    /// <summary>
    /// The NewVersion nib: a header and a note about the new version, OK and a button that opens
    /// the beta-test page. The controller reuses the window, so it is only hidden when closed.
    /// </summary>
    public class NewVersionNib : NibForm
    {
        public override void initialize(object parentController)
        {
            DesignerNewVersionController owner = (DesignerNewVersionController)parentController;
            NibLayout layout = new NibLayout(this, 420);
            Text = "New Version";
            isAlwaysAlive = true;
            new NSWindow(this, owner);
            owner.headerTextField = layout.label("");
            owner.contentTextField = new NSTextField(layout.place(new TextBox { ReadOnly = true, Multiline = true, ScrollBars = ScrollBars.Vertical }, null, 120), null);
            layout.button("Launch Browser", owner, owner.launchBrowserButtonAction);
            layout.button("OK", owner, owner.okayButtonAction);
            ClientSize = new Size(420, layout.y + NibLayout.Margin);
        }
    }
}
