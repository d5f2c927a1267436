/*
 * Keeps the window's place among the shared banners controller's child windows in step with
 * minimizing. The window is removed from that controller before it miniaturizes and added back
 * before it deminiaturizes. Both steps are taken only when the window's controller is a
 * DesignerDocumentWindowController.
 */
#region

using System;
using System.Windows.Forms;
using NextStep;
using NextStep.Definitions;
using NextStep.MarshalObjects;
using TelnoNo.Constructors;
using NSObjectsPlugIn.Definitions;
using NSObjectsPlugIn.NetworkRequests;

#endregion


namespace TelnoNo.DataModel
{
    public class DesignerDocumentWindow : NSWindow
    {
        public DesignerDocumentWindow(INibCode window, NSWindowController controller)
            : base((INibCodeSheet) window, controller)
        {
        }

        public override void miniaturize(NSObject sender)
        {
            // The cast result serves only as a check, so windows with any other controller, or
            // none, skip the banner bookkeeping.
            var documentController = windowController() as DesignerDocumentWindowController;
            if (documentController != null)
                DesignerBannersController.sharedBannersController().removeChildWindow(this);
            base.miniaturize(sender);
        }

        public override void deminiaturize(NSObject sender)
        {
            var documentController = windowController() as DesignerDocumentWindowController;
            if (documentController != null)
                DesignerBannersController.sharedBannersController().addChildWindow(this);
            base.deminiaturize(sender);
        }
    }
}
