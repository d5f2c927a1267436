using System.Windows.Forms;

namespace NextStep.Definitions
{
	/// <summary>
	/// the class can do simple wrapping to a UI object, and export it as a simple UI control
	/// </summary>
	public class UIControlWrapper
	{
		/// <summary>
		/// Holds the caller's array as given.
		/// </summary>
		Control [] _controls;
		bool _visible;
		public UIControlWrapper(params Control[] controls)
		{
			// Wrapped controls count as visible until set otherwise; nothing here applies the
			// flag.
			_visible = true;
			_controls = controls;
		}
		public Control[] controls{ get{return _controls;} }
		public bool visible
		{
			get{ return _visible; }
			set{ _visible = value;}
		}
	}
}
