/*
 * An outline view that lists a file manager's files and turns mouse clicks into actions. A
 * double-click on a file asks the application delegate to open it, and shows the standard alert if
 * it fails. A single click starts a file drag, unless the delegate is a DesignerStationeryManager.
 * In that case a click in the first column toggles the file's checkbox. Clicks on folders or empty
 * space go straight to the base view.
 */
using NextStep;
using NextStep.Definitions;
using TelnoNo.DataModel;

using System.Windows.Forms;

namespace TelnoNo.DataModel
{
	public class DesignerFileView : NSOutlineView {
		public DesignerFileManager fileManager;
		
        public DesignerFileView(DataGrid control, NSWindow parentWindow) :
		    base(control, parentWindow)
        {
        }

		public override NSView initWithFrame(NSRect frame) {
			if((bool) base.initWithFrame(frame))
				base.setIndentationPerLevel(3.0f);
			return this;
		}

		public NSImage imageForDrag() {
			return NSImage.imageNamed((NSString) "hof");
		}

		public void drag(NSEvent event_) {
			NSPasteboard pboard = NSPasteboard.pasteboardWithName(Constants_NS.NSDragPboard);
			NSPoint mouseLoc = this.convertPoint_fromView(event_.locationInWindow(), null);
			// The drag image sits 10 units from the pointer on each axis and has zero size.
			NSRect imageLocation = NextStep.Methods_NS.NSMakeRect(mouseLoc.x - 10.0f, mouseLoc.y + 10.0f, 0.0, 0.0);
			int row = base.rowAtPoint(mouseLoc);
			// The row under the pointer is expected to hold a file wrapper, since its path is read
			// at once.
			DesignerFileWrapper wrapper = base.itemAtRow(row) as DesignerFileWrapper;
			NSString source = wrapper.path();
			pboard.declareTypes(NSArray.arrayWithObject(Constants_DI.HOFDocumentType), this);
			base.dragFile(source, imageLocation, true, event_);
		}

		public int draggingSourceOperationMaskForLocal(bool flag) {
			return Constants_NS.NSDragOperationCopy;
		}

		public bool acceptsFirstMouse(NSEvent event_) {
			return true;
		}

		/// <summary>
		/// Fills the pasteboard for the requested type: TIFF data from the "hof" image, or PDF data
		/// of the whole view.
		/// </summary>
		public void pasteboard(NSPasteboard sender, NSString type) {
			if(type.compare(Constants_NS.NSTIFFPboardType) == NSComparisonResult.NSOrderedSame) {
				sender.setData(this.imageForDrag().TIFFRepresentation(), Constants_NS.NSTIFFPboardType);
			}
			else if(type.compare(Constants_NS.NSPDFPboardType) == NSComparisonResult.NSOrderedSame) {
				sender.setData(base.dataWithPDFInsideRect(base.bounds()), Constants_NS.NSPDFPboardType);
			}
		}

		public override void mouseDown(NSEvent event_) {
			NSPoint mouseLoc = this.convertPoint_fromView(event_.locationInWindow(), null);
			int row = base.rowAtPoint(mouseLoc);
			DesignerFileWrapper wrapper = (DesignerFileWrapper) base.itemAtRow(row);
			if(wrapper && (!wrapper.isDirectory())) {
				// With a stationery manager as delegate, single clicks toggle checkboxes instead
				// of dragging.
				bool i = this.delegate_().isMemberOfClass(typeof(DesignerStationeryManager));
				if(event_.clickCount() > 1) {
					// A file that can't be opened gets the alert that the Open panel gives.
					bool opened = false;
					try { opened = ((NSObject) NSApplication.NSApp).delegate_().application_openFile(NSApplication.NSApp, wrapper.path()); } catch (System.Exception) { }
					if (!opened) NSDocumentController.alertCouldNotOpen(wrapper.path().winString);
				}
				else {
					if(!i) {
					    // Returning here skips base.mouseDown, so a drag does not go on to the
					    // default click handling.
					    drag(event_);
                        return;
                    }
					if(base.columnAtPoint(mouseLoc) == 0) {
						NSButton checkbox = wrapper.checkbox();
						if(checkbox) {
							checkbox.cell().performClick(this);
						}
					}
				}
			}
			base.mouseDown(event_);
		}
	}
}
