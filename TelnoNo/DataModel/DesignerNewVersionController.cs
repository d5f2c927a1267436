/*
 * Shows one shared window, loaded from the "NewVersion" nib on the first call to instance(), with
 * a header and body text and a stored URL. Callers set the texts and URL on that instance. Either
 * button closes the window, and one opens the URL in the workspace first.
 */
using NextStep;

namespace TelnoNo.DataModel
{
public class DesignerNewVersionController : NSWindowController
{
	private static DesignerNewVersionController result = null;
	/* IBOutlets */
	public NSTextField headerTextField;
	public NSTextField contentTextField;
	/* __ivars */
	protected NSURL __betaTestURL;

	public static DesignerNewVersionController instance()
	{
		if (result == null)
		{
			result  = new DesignerNewVersionController();
			result.initWithWindowNibName("NewVersion");
		}
		return result;
	}

	public override void dealloc()
	{
		if (__betaTestURL != null)
			__betaTestURL.release();
		base.dealloc();
	}

	public void setHeader(NSString header)
	{
		headerTextField.setStringValue(header);
	}

	public void setContent(NSString content)
	{
		contentTextField.setStringValue(content);
	}

	public virtual void setBetaTestURL(NSURL url)
	{
		if (__betaTestURL != null)
			__betaTestURL.autorelease();
		// Keeps a private copy of the URL and autoreleases the previous copy, so the controller
		// owns exactly one copy until dealloc releases it.
		__betaTestURL = (NSURL)url.copy();
	}


	/* IBActions */
	public virtual IBAction okayButtonAction(NSObject sender)
	{

		window().close();
		return null;
	}

	public virtual IBAction launchBrowserButtonAction(NSObject sender)
	{
		NSWorkspace.sharedWorkspace().openURL(__betaTestURL);
		window().close();
		return null;
	}

};
}
