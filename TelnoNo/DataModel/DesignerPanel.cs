/*
 * A panel that turns on mouse-moved events when it is set up, and on each mouse move picks the
 * cursor by checking whether the pointer lies within the current document window's frame. The move
 * actions forward to the view the shared inspector controller reports as relevant, so the panel
 * relays keyboard movement to that 3D view.
 */
using TelnoNo.ControlLibrary;
using NextStep;
using NextStep.Definitions;

namespace TelnoNo.DataModel
{
	public class DesignerPanel : NSPanel
	{
		public override NSWindow initWithContentRect(NSRect contentRect, uint styleMask, NSBackingStoreType backingType, bool flag)
		{
			// Mouse-moved events are enabled only when the base initializer returns non-null, and
			// mouseMoved is not called without them.
			if ((base.initWithContentRect(contentRect, styleMask, backingType, flag) != null))
				this.setAcceptsMouseMovedEvents(true);
			return this; 
		}
		
		public override void mouseMoved(NSEvent @event)
		{
			DesignerDocumentData dcdata = DesignerInspectorController.sharedInspectorController().documentData();
			// With no document, or none of its windows current, these are nil as in Objective-C,
			// and the frame is empty.
			DesignerDocumentWindowController currentController = dcdata != null ? dcdata.currentController() : null;
			NSWindow myWindow = currentController != null ? currentController.window() : null;
			NSRect rect = myWindow != null ? myWindow.frame() : Constants_NS.NSZeroRect;
			// Mouse location and window frame are both in screen coordinates, so they compare
			// directly.
			NSPoint hitLocation = NSEvent.mouseLocation();
			
			// An empty frame never contains the point, so with no current window the arrow cursor
			// is set.
			if (Methods_NS.NSPointInRect(hitLocation, rect))
				DesignerInspectorController.sharedInspectorController().updateToolCursor(null);
			else
				NSCursor.arrowCursor().set();
		}
		
		public NSView relevantView()
		{
			return (NSView)DesignerInspectorController.sharedInspectorController().relevantView();
		}
		
		public void moveLeft(NSObject sender)
		{
			// Each move action expects the relevant view to be a Designer3DView; another type
			// throws at the cast, and null throws at the call.
			Designer3DView myView = (Designer3DView)relevantView();
			myView.moveLeft(sender);
		}
		
		public void moveRight(NSObject sender)
		{
			Designer3DView myView = (Designer3DView)relevantView();
			myView.moveRight(sender);
		}
		
		public void moveUp(NSObject sender)
		{
			Designer3DView myView = (Designer3DView)relevantView();
			myView.moveUp(sender);
		}
		
		public void moveDown(NSObject sender)
		{
			Designer3DView myView = (Designer3DView)relevantView();
			myView.moveDown(sender);
		}
	}
}
