/*
 * Constructing one always throws, so no instance is created. bezierPathInView returns null.
 */
using System;
using NextStep;
using NextStep.Definitions;

namespace TelnoNo.DataModel
{
	public class DesignerRectangle : Designer2DGraphic
	{
		public DesignerRectangle()
		{
			throw new Exception("Class DesignerRectangle is not supposed to be used. Not implemented  J.D.");
		}

		public NSBezierPath bezierPathInView(NSObject view, RenderingFlags renderWith)
		{
			return null;
		}
	}
}
