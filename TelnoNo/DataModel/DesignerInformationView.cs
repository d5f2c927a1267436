using System.Windows.Forms;
using NextStep;

namespace	TelnoNo.DataModel {
	
	// to help add information to a window without specifying all the little things in the window
	// window controller class.  Makes it easier to write more specialized information around
	// the main drawing area.
	public class DesignerInformationView : NSView
	{
		public DesignerInformationView(Control control, NSWindow parentWindow) :
			base(control, parentWindow) {
					// Panels built on a control always start hidden.
					setIsVisible(false);
				}//end constructor

		public DesignerInformationView() {
		}

		private bool _isVisible;
		/// <summary>
		/// Place among the information views; it is stored here and only read through order().
		/// </summary>
		private int _order;

		// accessor functions
		public int order() {
			return _order;
		}//end order


		public void setOrder(int order) {
			_order = order;
		}//end setOrder


		public bool setIsVisible(bool isVisible) {
			// Returns true only when the visibility actually changed; the control is still updated
			// on every call.
			bool isAlsoChanging = !(_isVisible == isVisible);

			_isVisible = isVisible;

			// Toggle the Winform visibility
			_winControl.Visible = _isVisible;

			return isAlsoChanging;
		}//end setIsVisible


		// accessor functions
		public bool isVisible() {
			return _isVisible;
		}//end isVisible


		public void toggleVisibility() {
			setIsVisible(!_isVisible);
		}//end toggleVisibility
	}//end DesignerInformationView
}//end namespace
