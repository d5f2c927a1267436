/*
 * Declares a graphic subclass for edges that holds a single ThreeDLine and adds no behavior.
 */
using NextStep;
using NextStep.Definitions;
using static NextStep.Constants_NS;
using static NextStep.Constants_DI;
using static NextStep.Methods_NS;

namespace TelnoNo.DataModel
{
    public class DesignerEdge : DesignerGraphic
    {
        ThreeDLine _line;
        
    }
}
