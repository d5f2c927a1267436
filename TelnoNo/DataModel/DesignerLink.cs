/*
 * Declares DesignerLink as a DesignerNode subclass that adds only an empty public constructor.
 */
using System.Windows.Forms;
using System.Xml.Serialization;
using NextStep;
using NextStep.Controls;
using NextStep.Definitions;


namespace TelnoNo.DataModel
{
    public class DesignerLink : DesignerNode
    {
        public DesignerLink()
        {
        }
    }
}
