/*
 * Runs the NewDocument nib's window as an application-modal dialog. userSelectedFile expands and
 * preselects the manager's items and blocks until Create stops or Cancel aborts the modal loop,
 * then hides the window and returns the selection or null.
 */
using NextStep;
using NextStep.Definitions;


namespace TelnoNo.DataModel
{
public class DesignerNewDocumentController:NSWindowController
{
	public
		DesignerNewDocumentManager newDocumentManager;


public override NSObject init()
{
	return initWithWindowNibName ("NewDocument");
}

public DesignerDocument userSelectedFile (NSString path)
{
	NSWindow win;
	int resultCode;
	win = window();
	newDocumentManager.expandAllItems();
	newDocumentManager.selectDefault();
	resultCode = NSApplication.NSApp.runModalForWindow (win);
	win.orderOut (this);
	// -1001 is the abort response that cancelButtonAction triggers.
	if (resultCode == -1001)
		return (DesignerDocument)null;
	else
		return newDocumentManager.selectedFile();
}

public override void windowDidUpdate (NSNotification notification)
{
	newDocumentManager.updateView();
}

public IBAction createButtonAction (NSObject sender)
{
	NSApplication.NSApp.stopModal ((NSWindowController)this);
	return null;
}

public IBAction cancelButtonAction (NSObject sender)
{
	NSApplication.NSApp.abortModal ((NSWindowController)this);
	return null;
}
}
}
