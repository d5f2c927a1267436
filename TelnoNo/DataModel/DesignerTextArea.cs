/*
 * Declares a text-area graphic adding nothing to its two-dimensional base.
 */
using NextStep;

namespace TelnoNo.DataModel
{
	public class DesignerTextArea : Designer2DGraphic 
	{
	}
}
