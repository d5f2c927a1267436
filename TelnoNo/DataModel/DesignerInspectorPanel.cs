using System.Windows.Forms;
using System.Xml.Serialization;
using NextStep;
using NextStep.Controls;
using NextStep.Definitions;

namespace TelnoNo.DataModel
{
    public class DesignerInspectorPanel : DesignerPanel
    {

        /// <summary>
        /// First-time users always get the panel at x = 665; other callers keep the frame they
        /// pass.
        /// </summary>
        public override void setFrame(NSRect frameRect, bool flag)
        {
            if (DesignerPreferences.sharedPreferences().firstTimeUser())
                frameRect.origin.x = 665;
            base.setFrame(frameRect, flag);
        }

        public override void setTitle(NSString title)
        {
            base.setTitle(Constants_DI.NameOfInspectorsWindow);
        }

        public virtual NSString title()
        {
            return Constants_DI.NameOfInspectorsWindow;
        }

        /*
         * If the delete key is pressed while a document is open, the selected items
         * of the current object hierarchy are deleted. Other keys go to the base class.
         */
        public override void keyDown(NSEvent event_)
        {
            DesignerDocumentData data = DesignerInspectorController.sharedInspectorController().documentData();
            int keyCode = event_.keyCode();
            if (data != null && keyCode == 46)
            {
                data.currentController().objectHierarchyController().deleteSelectedItems();
            }
            else
            {
                base.keyDown(event_);
            }
        }
    }
}
