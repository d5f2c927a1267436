using System.Collections;
using System.Windows.Forms;

namespace NextStep.Definitions
{
	/// <summary>
	/// IsAlwaysAlive defaults to false when the struct is not set.
	/// </summary>
	public struct FormInfo
	{
		public bool IsAlwaysAlive;
	}

	/// <summary>
	/// Summary description for INibCode.
	/// </summary>
	public interface INibCode: INibCodeSheet
	{  
		/// <summary>
		/// Must be called before the form is closed.
		/// </summary>
		void ShutDown(); //called before the form is closed
		DialogResult DisplayModal();
		MainMenu GetMainMenu();
		ArrayList GetAllFreezeDriedObjects();
	}

	public interface INibCodeSheet
	{
		/// <summary>
		/// Takes the parent controller as an untyped object.
		/// </summary>
		void initialize(object parentController);
		FormInfo formInfo{get;}
	}
}
