/*
 * Draws grid lines at a given spacing over a rectangle, and crosshair axes through an origin
 * point. The settings-driven drawRect takes the zoom factor, gets fine and coarse spacings from
 * the units manager, and calls the spacing-based drawRect once per layer. It draws the crosshairs
 * last, so they sit on top.
 */
using System;
using System.Timers;
using System.Xml.Serialization;
using Microsoft.VisualC;
using Microsoft.Win32;
using System.Management;
using System.Windows.Forms;
using NextStep;

namespace TelnoNo.DataModel
{
	public class DesignerGridRect : NSObject
	{
		public void drawCrosshairsInRect(NextStep.Definitions.NSRect rect, NextStep.Definitions.DPPoint origin, NSColor horizontalAxisColor, NSColor verticalAxisColor)
		{
			// Each axis is stroked twice: first in white with alpha ignored, then in its own
			// colour, so a translucent axis colour blends with white rather than with the grid
			// beneath. The caller's ignoresAlpha setting is restored after each white stroke.
			NSBezierPath path = NSBezierPath.bezierPath();
			bool ignoreAlpha = NSColor.ignoresAlpha();
			path.moveToPoint(Methods_NS.NSMakePoint(Methods_NS.NSMinX(rect), origin.y));
			path.lineToPoint(Methods_NS.NSMakePoint(Methods_NS.NSMaxX(rect), origin.y));
			path.setLineWidth(0.5f);
			NSColor.setIgnoresAlpha(true);
			NSColor.whiteColor().set();
			path.stroke();
			NSColor.setIgnoresAlpha(ignoreAlpha);
			horizontalAxisColor.set();
			path.stroke();
			path = NSBezierPath.bezierPath();
			path.moveToPoint(Methods_NS.NSMakePoint(origin.x, Methods_NS.NSMinY(rect)));
			path.lineToPoint(Methods_NS.NSMakePoint(origin.x, Methods_NS.NSMaxY(rect)));
			path.setLineWidth(0.5f);
			NSColor.setIgnoresAlpha(true);
			NSColor.whiteColor().set();
			path.stroke();
			NSColor.setIgnoresAlpha(ignoreAlpha);
			verticalAxisColor.set();
			path.stroke();
		}

		public void drawRect(NextStep.Definitions.NSRect rect, NextStep.Definitions.DPPoint origin, double spacing, NSColor color, bool clearFirst)
		{
			int first, last;
			NSBezierPath path = NSBezierPath.bezierPath();			
			clearFirst = false;
			// Finds the range of line indices inside the rect, counted from the origin. With minX
			// 25, maxX 62, origin.x 10 and spacing 10, first is ceil(1.5)=2 and last is
			// floor(5.2)=5, giving lines at x = 30, 40, 50 and 60.
			first = (int) Math.Ceiling((Methods_NS.NSMinX(rect) - origin.x) / spacing);
			last = (int) Math.Floor((Methods_NS.NSMaxX(rect) - origin.x) / spacing);
			for (; first <= last; first++) {
				path.moveToPoint(Methods_NS.NSMakePoint(first * spacing + origin.x, Methods_NS.NSMinY(rect)));
				path.lineToPoint(Methods_NS.NSMakePoint(first * spacing + origin.x, Methods_NS.NSMaxY(rect)));
			}
			// Same index calculation along y; all lines share one path and one stroke.
			first = (int) Math.Ceiling((Methods_NS.NSMinY(rect) - origin.y) / spacing);
			last = (int) Math.Floor((Methods_NS.NSMaxY(rect) - origin.y) / spacing);
			for (; first <= last; first++) {
				path.moveToPoint(Methods_NS.NSMakePoint(Methods_NS.NSMinX(rect), first * spacing + origin.y));
				path.lineToPoint(Methods_NS.NSMakePoint(Methods_NS.NSMaxX(rect), first * spacing + origin.y));
			}
			path.setLineWidth(0.5f);
			if (clearFirst) {
				NSColor.whiteColor().set();
				path.stroke();
			}
			color.set();
			path.stroke();
		}

		public void drawRect(NextStep.Definitions.NSRect rect, NextStep.Definitions.DPPoint origin, DesignerViewingData viewingData, DesignerGeometry geometry, bool noTesting)
		{
			double zoomFactor = geometry.zoomFactor();
			
			// When noTesting is true every layer is drawn whatever the viewing flags say. Coarse
			// lines are stroked after fine ones, and axes last.
			if (noTesting || viewingData.showsFineGrid())
				drawRect(rect, origin, geometry.unitsManager().computeZoomedFineGridSpacing(zoomFactor, 9), viewingData.fineGridColor(), false);
			if (noTesting || viewingData.showsCoarseGrid())
				drawRect(rect, origin, geometry.unitsManager().computeZoomedCoarseGridSpacing(zoomFactor, 9), viewingData.coarseGridColor(), viewingData.showsFineGrid());
			if (noTesting || viewingData.showsOrigin())
				drawCrosshairsInRect(rect, origin, viewingData.colorForAxis(geometry.horizontalAxisForOrientation()), viewingData.colorForAxis(geometry.verticalAxisForOrientation()));
			return;
		}

	}
}
