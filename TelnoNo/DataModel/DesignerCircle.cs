/*
 * Declares a 2D graphic whose constructor always throws and whose bezierPathInView returns null.
 */
using System;
using NextStep;
using NextStep.Definitions;

namespace TelnoNo.DataModel
{
	public class DesignerCircle : Designer2DGraphic
	{
		public DesignerCircle()
		{
			throw new Exception("Class DesignerCircle is not implemeted J.D");
		}
		
		public NSBezierPath bezierPathInView(NSObject view, RenderingFlags flags)
		{
			return null;
		}
	}
}
