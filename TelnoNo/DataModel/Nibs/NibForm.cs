using System.Collections;
using System.Drawing;
using System.Windows.Forms;
using NextStep;
using NextStep.Definitions;

namespace TelnoNo.DataModel
{
    /// <summary>
    /// What every nib's form shares: the INibCode plumbing. A nib fills its owner's outlets in
    /// initialize and lists its top-level objects in freezeDried, which get awakeFromNib.
    /// </summary>
    public abstract class NibForm : Form, INibCode
    {
        protected ArrayList freezeDried = new ArrayList();
        protected bool isAlwaysAlive;
        protected MainMenu mainMenu;
        /// <summary>The MainMenu nib's form, which the other nibs' default places keep clear of.</summary>
        protected static Form menuBar;

        public abstract void initialize(object parentController);
        public FormInfo formInfo { get { FormInfo info; info.IsAlwaysAlive = isAlwaysAlive; return info; } }
        public virtual void ShutDown() { freezeDried.Clear(); }
        public DialogResult DisplayModal() { return ShowDialog(); }
        public MainMenu GetMainMenu() { return mainMenu; }
        public ArrayList GetAllFreezeDriedObjects() { return freezeDried; }

        /// <summary>
        /// A nib's default place, as the Mac's nibs keep theirs below the menu bar: the form's top
        /// at the menu bar form's bottom, its left at x. A frame saved under the window's name
        /// still replaces it.
        /// </summary>
        protected void placeBelowMenuBar(int x)
        {
            Location = new Point(x, menuBar.Bottom);
        }
    }
}
