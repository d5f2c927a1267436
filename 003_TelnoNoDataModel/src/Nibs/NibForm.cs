using System.Collections;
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

        public abstract void initialize(object parentController);
        public FormInfo formInfo { get { FormInfo info; info.IsAlwaysAlive = isAlwaysAlive; return info; } }
        public virtual void ShutDown() { freezeDried.Clear(); }
        public DialogResult DisplayModal() { return ShowDialog(); }
        public MainMenu GetMainMenu() { return mainMenu; }
        public ArrayList GetAllFreezeDriedObjects() { return freezeDried; }
    }
}
