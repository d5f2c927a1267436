/*
 * Marks a designer node as text and initialises it as the text node type.
 */
using NextStep;

namespace TelnoNo.DataModel
{
	public class DesignerText : DesignerNode
	{
		public override bool isText() { return true; }
		
		
		public NSObject initWithParent(DesignerNode parent) {
			return initAsType((int)eDesignerNodeType.DIDesignerTextType, parent);
		}
	}
}
