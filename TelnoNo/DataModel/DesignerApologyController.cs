/*
 * Window controller whose OK button passes its window to the delegate's apologyIsOkayCallback:
 * selector; the delegate must be set beforehand.
 */
using NextStep;
using NextStep.Definitions;


namespace TelnoNo.DataModel
{
	public class DesignerApologyController : NSWindowController
	{
		protected NSObject _delegate;
		
		public NSObject delegate_
		{
			set {_delegate = value;}
		}

		public DesignerApologyController() : base()
		{
		}
		
		public void apologyIsOkButtonAction()
		{
			_delegate.call(new NextStep.SEL("apologyIsOkayCallback:"), window());
		}
	}
}
