/*
 * Evaluates the stored number through the parent graphic, which must be a DesignerRepeater; the
 * cast throws otherwise.
 */
using NextStep;

namespace TelnoNo.DataModel
{
	public class DesignerPseudoConstant : DesignerAttribute
	{
		public override double evaluateUsing(DesignerOperand contextualOperand)
		{
			DesignerRepeater repeater = (DesignerRepeater)parentGraphic();
			double pseudoConstant = doubleValue();
			return repeater.applyContextualOperand(contextualOperand, pseudoConstant);
		}
	}
}
