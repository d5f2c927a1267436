/*
 * Declares a DesignerGraphic subclass holding one private ThreeDPoint field.
 */
using NextStep;
using NextStep.Definitions;
using TelnoNo;

namespace TelnoNo.DataModel {
	public class DesignerVertex : DesignerGraphic {
		private ThreeDPoint _point;
	}
}
