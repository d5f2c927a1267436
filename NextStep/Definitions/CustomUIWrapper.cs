namespace NextStep.Definitions
{
	/// <summary>
	/// Summary description for CustomUIWrapper.
	/// this class is used to wrap user controls via a reflective approach without 
	/// reentrance of modification to the controls of the related class objects
	/// </summary>
	public class CustomUIWrapper : System.Windows.Forms.Control
	{
		/// <summary>
		/// Visibility is held in the wrapper only and does not touch this control's Visible.
		/// </summary>
		UIControlWrapper _uiControl;
		public CustomUIWrapper(params System.Windows.Forms.Control [] controls)
		{
			_uiControl = new UIControlWrapper(controls);			
		}

		public bool visible 
		{
			get{
				return _uiControl.visible;
			}
			set{
				_uiControl.visible= value;
			}
		}

	}
}
