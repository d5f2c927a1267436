/*
 * A view that draws a white bezel and, inside it, the document's grid layers and axes, using the
 * controller's viewing data and geometry.
 */
using System.Timers;
using System.Xml.Serialization;
using Microsoft.VisualC;
using Microsoft.Win32;
using System.Management;
using System.Windows.Forms;
using NextStep;

namespace TelnoNo.DataModel
{
	public class DesignerGridView : NSView
	{
		private DesignerDocumentWindowController controller;

		public DesignerGridView(Control control, NSWindow parentWindow) : base(control, parentWindow)
		{
		}

		public DesignerGridView()
		{
		}

		public override void drawRect(NextStep.Definitions.NSRect rect)
		{
			DesignerViewingData viewingData = controller.viewingData();
			DesignerDocumentData documentData = controller.documentData();
			Methods_NS.NSDrawWhiteBezel(base.bounds(), rect);
			// Clips the redraw area to the bounds inset by 2, so the grid stays off the bezel. The
			// origin is fixed at (10,10), and passing true for noTesting draws every layer.
			rect = Methods_NS.NSIntersectionRect(Methods_NS.NSInsetRect(base.bounds(), 2, 2), rect);
			if ((bool) (NSObject) viewingData)
				documentData.gridRect().drawRect(rect, Methods_di.DPMakePoint(10, 10), viewingData, controller.geometry(), true);
		}

		public override bool isFlipped()
		{
			return false;
		}

		public new bool isOpaque()
		{
			return true;
		}

	}
}
