using System.Drawing;
using NextStep;

namespace TelnoNo.DataModel
{
    /// <summary>
    /// The Apology nib: a note that this system is too old, and OK.
    /// </summary>
    public class ApologyNib : NibForm
    {
        public override void initialize(object parentController)
        {
            DesignerApologyController owner = (DesignerApologyController)parentController;
            NibLayout layout = new NibLayout(this, 360);
            Text = "Designer";
            new NSWindow(this, owner);
            layout.label("Designer can't run on this version of the system.");
            layout.button("OK", owner, sender => { owner.apologyIsOkButtonAction(); return null; });
            ClientSize = new Size(360, layout.y + NibLayout.Margin);
        }
    }
}
