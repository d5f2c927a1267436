/*
 * Computes object snapping for a graphic that is being moved or resized. Each DesignerSnapLine
 * stands for the graphic's min, middle or max line in one orientation, and it owns three
 * DesignerSnap zones that cover the stretch before, across and after the graphic along that line.
 * set2DBounds fixes the line position and scaling from the current bounds and pushes them into the
 * zones. Each zone's didAdjustOffsetWithMargin then tests a stationary graphic and keeps the best
 * edge offset within the snap threshold, and applyThresholdDelta prunes zones whose offset exceeds
 * a given one. drawReferenceLine renders the line, or the matched knob marks, through either the
 * flat NSBezierPath path or the 3D description path.
 */
using System;
using NextStep;
using NextStep.Definitions;

namespace TelnoNo.DataModel
{
   /// <summary>
   /// One reference line of the moving graphic, horizontal or vertical. It holds its three zones in
   /// _snaps, and set2DBounds decides whether the line may snap at all.
   /// </summary>
   public class DesignerSnapLine : DesignerSnapLines
   {
      protected NSColor _objectSnapColor;
      protected double _snapThreshold;
      /// <summary>
      /// Coordinate of the line on the axis across it: Y for a horizontal line and X for a vertical
      /// one, taken from the min, mid or max of the bounds.
      /// </summary>
      protected double _linePosition;
      /// <summary>
      /// Ratio of the moving bounds' size to the line's distance from the opposing knob, and 1 for
      /// a plain move. Deltas are multiplied by it when tested and divided by it when the line is
      /// drawn.
      /// </summary>
      protected double _sensitivityBooster;
      protected bool _isEnabled;
      /// <summary>
      /// 0 is the min line, 1 the middle line and 2 the max line, as set2DBounds and bounds use it.
      /// </summary>
      protected int _whichLine;

      public virtual double minimumLineWidth() { return 0.6f; }
      public virtual double lineWidthInView(IDesignerRenderingProtocol view)
      {
         // Width is twice the view's margin but never below minimumLineWidth. For example, a
         // margin of 0.2 gives 0.4, which is raised to 0.6.
         double lineWidth = minimumLineWidth();
         double widthThroughView = view.marginAroundObjects() * 2;
         if (widthThroughView < lineWidth)
            widthThroughView = lineWidth;
         return widthThroughView;
      }
      public virtual void describeReferenceLineInView(IDesigner3DRenderingProtocol view)
      {
         NSBezierPath line = NSBezierPath.bezierPath();
         // The line is placed where it will be after snapping. _delta holds the boosted offset, so
         // dividing by _sensitivityBooster returns it to line units; for example, a delta of 4
         // with a booster of 2 shifts the line by 2.
         double at = _linePosition + (_delta / _sensitivityBooster);
         NSPoint pointa, pointb;
         float[] pointc = new float[3];
         float[] pointd = new float[3];
         float zoomFactor = (float)view.zoomFactor();

         if (_isHorizontal) {
            // Endpoints at plus and minus 10000, scaled by zoom, let the line run past the visible
            // area.
            pointa = Methods_NS.NSMakePoint((float)(10000.0f * zoomFactor), at * zoomFactor);
            pointb = Methods_NS.NSMakePoint((float)(-10000.0f * zoomFactor), at * zoomFactor);

         }
         else {
            pointa = Methods_NS.NSMakePoint(at * zoomFactor, (float)(10000.0f * zoomFactor));
            pointb = Methods_NS.NSMakePoint(at * zoomFactor, (float)(-10000.0f * zoomFactor));
         }
         // The depth test is turned off and the modelview matrix reset before the end points are
         // mapped and drawn.
         GLExtras.GLMonitor.Gl.glDisable((int)GLExtras.GL.GL_DEPTH_TEST);
         GLExtras.GLMonitor.Gl.glMatrixMode((int)GLExtras.GL.GL_MODELVIEW);
         GLExtras.GLMonitor.Gl.glLoadIdentity();
         // plotSelectedPlanePosition fills pointc and pointd from the two 2D end points.
         view.plotSelectedPlanePosition(pointa, (float)(view.zoomFactor() / 2.0f), pointc);
         view.plotSelectedPlanePosition(pointb, (float)(view.zoomFactor() / 2.0f), pointd);

         view.setFeatureSize((float)lineWidthInView(view));
         view.setFeatureColor(_objectSnapColor);
         view.setFeatureAlpha(0.75f);
         // The same segment is drawn at once and also added as a description under a cleared
         // transform, which popTransform then closes.
         view.describeImmediately(new Designer3DLineDescription().initWithPointA(pointc, pointd).autorelease() as Designer3DLineDescription);
         view.pushClearTransform();
         ((IDesignerDescriptionProtocol)view).describe(new Designer3DLineDescription().initWithPointA(pointc, pointd).autorelease() as Designer3DLineDescription);
         view.popTransform();
      }
      public virtual void drawReferenceLineInView(IDesignerRenderingProtocol view)
      {
         NSBezierPath line = NSBezierPath.bezierPath();
         double at = _linePosition + (_delta / _sensitivityBooster);

         if (_isHorizontal) {
            // Endpoints at plus and minus 1.0e20 let the stroke cross the whole view at any scale.
            line.moveToPoint(Methods_NS.NSMakePoint(-1.0e20f, at));
            line.lineToPoint(Methods_NS.NSMakePoint(1.0e20f, at));

         }
         else {
            line.moveToPoint(Methods_NS.NSMakePoint(at, -1.0e20f));
            line.lineToPoint(Methods_NS.NSMakePoint(at, 1.0e20f));
         }
         line.setLineWidth((float)lineWidthInView(view));
         _objectSnapColor.set();
         line.stroke();
      }
      public virtual void drawReferenceLine(bool doline, IDesignerRenderingProtocol view)
      {
         // Nothing is drawn until a snap has been found. doline picks the full line over the
         // per-zone knob marks.
         if (_isValid) {
            if (doline) {
               if (view.isOpenGLView())
                  describeReferenceLineInView(view as IDesigner3DRenderingProtocol);
               else
                  drawReferenceLineInView(view as IDesignerRenderingProtocol);
            }
            else {
               // Each zone draws its own marks, and a zone that is not valid draws nothing.
               int on = _snaps.count();
               while (on-- != 0) {
                  DesignerSnap one = _snaps.objectAtIndex(on) as DesignerSnap;
                  if (view.isOpenGLView())
                     one.describeReferenceCircleInView(view as IDesigner3DRenderingProtocol);
                  else
                     one.drawReferenceCircleInView(view as IDesignerRenderingProtocol);
               }
            }
         }
      }
      public virtual NSObject initForGraphic(DesignerGraphic graphic, bool isHorizontal, int whichLine)
      {
         // Three zones are added in the order 2, 1, 0, so index i of _snaps holds zone 2 - i.
         // Every zone shares the graphic, orientation and line index.
         if (init() != null) {
            int numberDesired = 3;
            int whichZone = numberDesired;
            _isValid = false;
            _hasOnlyOne = false;
            _isHorizontal = isHorizontal;
            _whichLine = whichLine;
            _offset = Constants_DI.DPZeroPoint;
            _owningGraphic = graphic;
            _snaps = NSMutableArray.arrayWithCapacity(numberDesired).retain() as NSMutableArray;
            for (; whichZone-- != 0; )
               _snaps.addObject((new DesignerSnap().initForGraphic(graphic, isHorizontal, whichLine, whichZone)).retain());

         }
         return this;
      }
      public override void reset()
      {
         // Threshold and color are reread from shared preferences on each reset, so bounds() uses
         // the current snap radius.
         base.reset();
         _snapThreshold = DesignerPreferences.sharedPreferences().objectSnapRadius();
         _objectSnapColor = DesignerPreferences.sharedPreferences().objectSnapColor();
      }
      public virtual bool bounds(DPRect bounds2D, DPRect root2DBounds)
      {
         // With an empty root rectangle there is nothing to compare against, and the result is
         // false.
         if (!Methods_di.DPIsEmptyRect(root2DBounds)) {
            // Jam the two bounds together
            double minx2b = Methods_di.DPMinX(bounds2D), minxr = Methods_di.DPMinX(root2DBounds);
            double midx2b = Methods_di.DPMidX(bounds2D), maxxr = Methods_di.DPMaxX(root2DBounds);
            double maxx2b = Methods_di.DPMaxX(bounds2D);
            double miny2b = Methods_di.DPMinY(bounds2D), minyr = Methods_di.DPMinY(root2DBounds);
            double midy2b = Methods_di.DPMidY(bounds2D), maxyr = Methods_di.DPMaxY(root2DBounds);
            double maxy2b = Methods_di.DPMaxY(bounds2D);
            // The test uses twice the snap radius. For example, with a radius of 5, this edge at y
            // 103 and the root min at y 100 gives 3 < 10, so the result is true.
            double threshold2 = _snapThreshold * 2;

            if (_isHorizontal) {
               switch (_whichLine) {
                  case 0: if ((threshold2 > Math.Abs(miny2b - minyr)) || (threshold2 > Math.Abs(miny2b - maxyr))) return true; break;
                  case 2: if ((threshold2 > Math.Abs(maxy2b - maxyr)) || (threshold2 > Math.Abs(maxy2b - minyr))) return true; break;
                  // For the middle line, a near-equal height also counts, as does a center near
                  // either root edge.
                  case 1: if ((threshold2 > Math.Abs(Methods_di.DPHeight(bounds2D) - Methods_di.DPHeight(root2DBounds))) || (threshold2 > Math.Abs(midy2b - minyr)) || (threshold2 > Math.Abs(midy2b - maxyr))) return true; break;
               }

            }
            else {
               switch (_whichLine) {
                  case 0: if ((threshold2 > Math.Abs(minx2b - minxr)) || (threshold2 > Math.Abs(minx2b - maxxr))) return true; break;
                  case 2: if ((threshold2 > Math.Abs(maxx2b - maxxr)) || (threshold2 > Math.Abs(maxx2b - minxr))) return true; break;
                  case 1: if ((threshold2 > Math.Abs(Methods_di.DPWidth(bounds2D) - Methods_di.DPWidth(root2DBounds))) || (threshold2 > Math.Abs(midx2b - minxr)) || (threshold2 > Math.Abs(midx2b - maxxr))) return true; break;
               }
            }
         }
         return false;
      }
      public override void set2DBounds(DPRect bounds2D, DPRect moving2DBounds, int movingKnob, DPRect root2DBounds)
      {
         // The count is taken here, and the loop at the end walks it down to zero.
         int whichZone = _snaps.count();

         switch (_whichLine) {
            case 0: _linePosition = _isHorizontal ? Methods_di.DPMinY(bounds2D) : Methods_di.DPMinX(bounds2D); break;
            case 1: _linePosition = _isHorizontal ? Methods_di.DPMidY(bounds2D) : Methods_di.DPMidX(bounds2D); break;
            case 2: _linePosition = _isHorizontal ? Methods_di.DPMaxY(bounds2D) : Methods_di.DPMaxX(bounds2D); break;
         }
         // These are the defaults for a plain move. Only a nonzero movingKnob, meaning a resize,
         // changes them.
         _sensitivityBooster = 1;
         _isEnabled = true;
         if (movingKnob != 0) {
            int opposingKnob = DesignerGraphic.opposingKnob(movingKnob);
            // The opposing knob is located in both rectangles. isSameWidth is true when the two
            // locations match across the line within 0.01.
            DPPoint mover = DesignerGraphic.locationOfKnob(opposingKnob, moving2DBounds);
            DPPoint mydot = DesignerGraphic.locationOfKnob(opposingKnob, bounds2D);
            bool isSameWidth = 0.01f > Math.Abs(_isHorizontal ? mover.y - mydot.y : mover.x - mydot.x);

            // In knobForLine's table, knobs 4 and 6 are the outer knobs of the horizontal middle
            // line, and 2 and 8 are those of the vertical middle line. Dragging one of them
            // switches off lines of that orientation.
            if (_isHorizontal) {
               switch (movingKnob) {
                  case 4: case 6: _isEnabled = false; break;
               }
            }
            else {
               switch (movingKnob) {
                  case 2: case 8: _isEnabled = false; break;
               }
            }
            if (_isEnabled) {
               // The user may has set the size of the moving object to be the same as the static one.
               // If the user also wants to line up along the x or y line, then there should be no snapping.
               if (isSameWidth && (_whichLine != 1)) {
                  if (_isHorizontal) {
                     if (_whichLine == 2) {
                        switch (movingKnob) {
                           case 7: case 8: case 9: _isEnabled = false; break;
                        }
                     }
                     else {
                        switch (movingKnob) {
                           case 1: case 2: case 3: _isEnabled = false; break;
                        }
                     }
                  }
                  else {
                     if (_whichLine == 2) {
                        switch (movingKnob) {
                           case 1: case 4: case 7: _isEnabled = false; break;
                        }
                     }
                     else {
                        switch (movingKnob) {
                           case 3: case 6: case 9: _isEnabled = false; break;
                        }
                     }
                  }
               }
            }
            // The booster is the moving size across the line divided by the line's distance from
            // the opposing knob. For example, with a height of 100 and the knob at y 50, the line
            // at 150 gets 1, while the middle line at 100 gets 2 because it moves half as far as
            // the dragged edge.
            _sensitivityBooster = _isHorizontal ? (double)(Methods_di.DPHeight(moving2DBounds) / Math.Abs(_linePosition - mover.y)) : (double)(Methods_di.DPWidth(moving2DBounds) / Math.Abs(_linePosition - mover.x));
         }
         if (_isEnabled) {
            // This is computed once per line and passed to every zone, which then skips the root
            // object when it is true.
            bool boundsTooCloseToRootBounds = bounds(bounds2D, root2DBounds);

            // Zones are only updated while the line is enabled; otherwise they keep their previous
            // bounds.
            while (whichZone-- != 0)
               (_snaps.objectAtIndex(whichZone) as DesignerSnap).set2DBounds(bounds2D, _linePosition, _sensitivityBooster, root2DBounds, boundsTooCloseToRootBounds);
         }
      }
      public override bool didAdjustOffsetWithMargin(bool hasMargin, DesignerGraphic sessileGraphic, DPRect sessile2DBounds)
      {
         // A disabled line reports no adjustment without consulting the base class.
         if (_isEnabled)
            return base.didAdjustOffsetWithMargin(hasMargin, sessileGraphic, sessile2DBounds);
         return false;
      }

   }

   /// <summary>
   /// One zone along a reference line: the stretch before the owning graphic's min, across it, or
   /// after its max. It tests overlapping stationary graphics and keeps the best offset and the
   /// pair of knobs to mark.
   /// </summary>
   public class DesignerSnap : DesignerSnapLine
   {
      protected DesignerGraphic _sessileGraphic;
      protected DPRect _root2DBounds;
      protected DPRect _bounds2D;
      protected double _objectSnapRadius;
      /// <summary>
      /// Distance along the line from _inLineReference to the matched sessile knob. It breaks ties
      /// between candidates in adjustDelta.
      /// </summary>
      protected double _inLineDelta;
      /// <summary>
      /// Along-line point of this zone used for that distance: min, mid or max of the owning
      /// bounds.
      /// </summary>
      protected double _inLineReference;
      /// <summary>
      /// _start and _end bound the zone along the line, and zoneIntersects tests against them.
      /// </summary>
      protected double _start;
      protected double _end;
      protected int _zone;
      protected bool _boundsTooCloseToRootBounds;
      /// <summary>
      /// The owning graphic's knob for this zone is fixed at init. The sessile knob below is set
      /// only when a candidate is accepted.
      /// </summary>
      protected int _knobOfGraphic;
      protected int _knobOfSessileGraphic;

      public virtual int knobForLine(int line, int zone)
      {
         int result = 0;

         if (_isHorizontal) {
            switch (line) {
               case 0: switch (zone) { case 0: result = 7; break; case 1: result = 8; break; case 2: result = 9; break; } break;
               case 1: switch (zone) { case 0: result = 4; break; case 1: result = 5; break; case 2: result = 6; break; } break;
               case 2: switch (zone) { case 0: result = 1; break; case 1: result = 2; break; case 2: result = 3; break; } break;
            }
         }
         else {
            switch (line) {
               case 0: switch (zone) { case 0: result = 7; break; case 1: result = 4; break; case 2: result = 1; break; } break;
               case 1: switch (zone) { case 0: result = 8; break; case 1: result = 5; break; case 2: result = 2; break; } break;
               case 2: switch (zone) { case 0: result = 9; break; case 1: result = 6; break; case 2: result = 3; break; } break;
            }
         }

         if (result == 0)
            Methods_NS.NSLog(new NSString("oops!"));
         return result;
      }
      public virtual NSObject initForGraphic(DesignerGraphic graphic, bool isHorizontal, int whichLine, int zone)
      {
         if (init() != null) {
            _owningGraphic = graphic;
            _isHorizontal = isHorizontal;
            _whichLine = whichLine;
            _zone = zone;
            _knobOfGraphic = knobForLine(_whichLine, _zone);
         }
         return this;
      }
      public override void reset()
      {
         // Radius and threshold come from the same preference. Clearing _delta, the sessile knob
         // and _isValid starts a fresh search, since adjustDelta accepts any in-threshold value
         // while the zone is not valid.
         _objectSnapRadius = DesignerPreferences.sharedPreferences().objectSnapRadius();
         _objectSnapColor = DesignerPreferences.sharedPreferences().objectSnapColor();
         _snapThreshold = DesignerPreferences.sharedPreferences().objectSnapRadius();
         _knobOfSessileGraphic = 0;
         _inLineDelta = _delta = 0;
         _sessileGraphic = null;
         _isValid = false;
      }
      public virtual void set2DBounds(DPRect bounds2D, double linePosition, double sensitivityBooster, DPRect root2DBounds, bool boundsTooCloseToRootBounds)
      {
         double minx2 = _isHorizontal ? Methods_di.DPMinX(bounds2D) : Methods_di.DPMinY(bounds2D);
         double midx2 = _isHorizontal ? Methods_di.DPMidX(bounds2D) : Methods_di.DPMidY(bounds2D);
         double maxx2 = _isHorizontal ? Methods_di.DPMaxX(bounds2D) : Methods_di.DPMaxY(bounds2D);

         // The along-line coordinate is X for a horizontal line and Y for a vertical one. For
         // example, bounds from 10 to 30 give zone 0 = (-1e20, 10] with reference 10, zone 1 =
         // [10, 30] with reference 20, and zone 2 = [30, 1e20) with reference 30.
         switch (_zone) {
            case 0: _start = -1.0e20f; _end = minx2; _inLineReference = minx2; break;
            case 1: _start = minx2; _end = maxx2; _inLineReference = midx2; break;
            case 2: _start = maxx2; _end = 1.0e20f; _inLineReference = maxx2; break;
         }

         _bounds2D = bounds2D;
         _root2DBounds = root2DBounds;
         // Line position and booster are copied from the owning line for use in
         // didAdjustOffsetWithMargin and adjustDelta.
         _linePosition = linePosition;
         _sensitivityBooster = sensitivityBooster;
         _boundsTooCloseToRootBounds = boundsTooCloseToRootBounds;
      }
      public virtual double radiusParallelWithHorizontal(bool isHorizontal)
      {
         // The full radius applies along the line's own direction and two thirds of it across, so
         // the mark is an ellipse. For example, a radius of 6 on a horizontal zone gives
         // half-widths of 6 by 4.
         return ((_isHorizontal == isHorizontal) ? _objectSnapRadius : (_objectSnapRadius / 1.5f));
      }
      /// <summary>
      /// Zones draw their knob marks with this thicker minimum.
      /// </summary>
      public override double minimumLineWidth() { return 0.9f; }
      public virtual void drawReferenceCircleAtPoint(DPPoint point, NSColor color, double width)
      {
         // The rectangle is centred on the point with those half-widths. The oval is stroked
         // first, then a bar through its middle along the line's direction at the caller's width.
         DPRect blot = Methods_di.DPMakeRect(point.x - radiusParallelWithHorizontal(true), point.y - radiusParallelWithHorizontal(false),
                                             radiusParallelWithHorizontal(true) * 2, radiusParallelWithHorizontal(false) * 2);
         NSBezierPath round = NSBezierPath.bezierPathWithOvalInRect(Methods_di.DPConvertDPToNSRect(blot));
         round.setLineWidth(0.6f);
         color.set();
         round.stroke();
         round = NSBezierPath.bezierPath();
         if (_isHorizontal) {
            round.moveToPoint(Methods_NS.NSMakePoint(Methods_di.DPMinX(blot), Methods_di.DPMidY(blot)));
            round.lineToPoint(Methods_NS.NSMakePoint(Methods_di.DPMaxX(blot), Methods_di.DPMidY(blot)));

         }
         else {
            round.moveToPoint(Methods_NS.NSMakePoint(Methods_di.DPMidX(blot), Methods_di.DPMinY(blot)));
            round.lineToPoint(Methods_NS.NSMakePoint(Methods_di.DPMidX(blot), Methods_di.DPMaxY(blot)));
         }
         round.setLineWidth((float)width);
         color.set();
         round.stroke();
      }
      public virtual NSColor colorForGraphic(DesignerGraphic graphic)
      {
         // A graphic that draws a stroke is marked in its own stroke color; otherwise the snap
         // color is used.
         if (graphic.drawsStroke())
            return graphic.strokeColor();
         return _objectSnapColor;
      }
      public virtual void drawReferenceCircleInView(IDesignerRenderingProtocol view)
      {
         // Only a zone that has matched draws. It marks the matched sessile knob and its own knob,
         // both on bounds grown by the view margin, then clears _isValid so each match is drawn
         // once.
         if (_isValid) {
            double lineWidth = minimumLineWidth();
            double inset = view.marginAroundObjects();
            DPRect inset2D = Methods_di.DPInsetRect(_sessileGraphic.bounds2DInView(view), -inset, -inset);
            DPRect mainset2D = Methods_di.DPInsetRect(_owningGraphic.bounds2DInView(view), -inset, -inset);
            DPPoint dot = DesignerGraphic.locationOfKnob(_knobOfSessileGraphic, inset2D);
            DPPoint mydot = DesignerGraphic.locationOfKnob(_knobOfGraphic, mainset2D);

            drawReferenceCircleAtPoint(dot, colorForGraphic(_sessileGraphic), lineWidth);
            drawReferenceCircleAtPoint(mydot, colorForGraphic(_owningGraphic), lineWidth);
            _isValid = false;
         }
      }
      public virtual void describeReferenceCircleAtPoint(DPPoint point, NSColor color, double width, IDesigner3DRenderingProtocol view, float planeDepth)
      {
         // This is the same ellipse as the 2D path, turned into a zoom-scaled translation and
         // scale so a cylinder about the Z axis lands on the selection plane.
         NSRect blot = Methods_NS.NSMakeRect(point.x - radiusParallelWithHorizontal(true), point.y - radiusParallelWithHorizontal(false),
                                             radiusParallelWithHorizontal(true) * 2, radiusParallelWithHorizontal(false) * 2);
         view.setAlpha(0.0f);
         view.setFeatureColor(color);
         view.setFeatureAlpha(0.8f);
         view.setFeatureSize((float)width);
         view.pushClearTransform();
         float[] translation = new float[3], scale = new float[3];
         FloatMath.ofLength_setVec(3, ref translation, Methods_NS.NSMinX(blot) * view.zoomFactor(), Methods_NS.NSMinY(blot) * view.zoomFactor(), 0.0);
         FloatMath.ofLength_setVec(3, ref scale, Methods_NS.NSWidth(blot) * view.zoomFactor(), Methods_NS.NSHeight(blot) * view.zoomFactor(), 0.0);
         ((Designer3DView)view).transformToSelectionPlane();
         view.translate(translation);
         view.scale(scale);
         GLExtras.GLMonitor.Gl.glDisable((int)GLExtras.GL.GL_DEPTH_TEST);
         GLExtras.GLMonitor.Gl.glMatrixMode((int)GLExtras.GL.GL_MODELVIEW);
         GLExtras.GLMonitor.Gl.glLoadIdentity();
         Designer3DCylinderDescription cylarr = new Designer3DCylinderDescription().initWithAxis(2 /* Z_AXIS_INDEX */, true).autorelease() as Designer3DCylinderDescription;
         // Each primitive of the cylinder is moved by the current transform and drawn at once.
         // popTransform pairs with the pushClearTransform above.
         NSArray cylinders = cylarr.asPrimitiveArrayInView(view);
         int count = cylinders.count();
         while (count-- > 0) {
            Designer3DDescription cyl = cylinders.objectAtIndex(count) as Designer3DDescription;
            cyl.transformed(view.currentTransform());
            view.describeImmediately(cyl);
         }
         view.popTransform();
      }
      public virtual void describeReferenceCircleInView(IDesigner3DRenderingProtocol view)
      {
         if (_isValid) {
            double lineWidth = minimumLineWidth();
            double inset = view.marginAroundObjects();
            DPRect inset2D = Methods_di.DPInsetRect(_sessileGraphic.bounds2DInView(view), -inset, -inset);
            DPRect mainset2D = Methods_di.DPInsetRect(_owningGraphic.bounds2DInView(view), -inset, -inset);
            DPPoint dot = DesignerGraphic.locationOfKnob(_knobOfSessileGraphic, inset2D);
            DPPoint mydot = DesignerGraphic.locationOfKnob(_knobOfGraphic, mainset2D);
            // Depth starts at 0 and takes the largest selection-plane depth of four points. Bit 2
            // of i picks the sessile graphic (i 2 and 3) or the owning one, and bit 1 picks the
            // origin or the (1,1,1) corner, each mapped through that graphic's description
            // transform.
            double depth = 0;
            for (int i = 0; i < 4; i++) {
               DesignerGraphic whichOne = ((i & 2) != 0) ? _sessileGraphic : _owningGraphic;
               float[] original = new float[3];

               if ((i & 1) != 0) {
                  original[0] = 0.0f;
                  original[1] = 0.0f;
                  original[2] = 0.0f;
               }
               else {
                  original[0] = 1.0f;
                  original[1] = 1.0f;
                  original[2] = 1.0f;
               }

               ((Designer3DView)view).pushTransformFor(whichOne);
               (whichOne as Designer3DGraphic).transformForDescriptionInView(view);
               // The point is transformed in place, then the pushed transform is popped before the
               // next graphic.
               view.currentTransform().applyTo(original);
               view.popTransform();

               float zdepth = ((Designer3DView)view).depthRelativeToSelectionPlaneOfPoint(original);
               if (zdepth > depth)
                  depth = zdepth;
            }
            describeReferenceCircleAtPoint(dot, colorForGraphic(_sessileGraphic), lineWidth, view, (float)depth);
            describeReferenceCircleAtPoint(mydot, colorForGraphic(_owningGraphic), lineWidth, view, (float)depth);
         }
      }
      public virtual bool adjustDelta(double delta, double inLineDelta)
      {
         if (Math.Abs(delta) < _snapThreshold)
            if ((!_isValid) || ((inLineDelta <= _inLineDelta) && (Math.Abs(delta) < Math.Abs(_delta) + 0.01f))) {
               _inLineDelta = inLineDelta;
               _delta = delta;
               return true;
            }
         return false;
      }
      public virtual bool adjustDelta(double delta, DPRect sessile2DBounds, int line)
      {
         int knobSessile = knobForLine(line, 2 - _zone);
         DPPoint knobLocSessile = DesignerGraphic.locationOfKnob(knobSessile, sessile2DBounds);
         double inLineDelta = Math.Abs(_inLineReference - (_isHorizontal ? knobLocSessile.x : knobLocSessile.y));
         bool didSucceed = adjustDelta(delta * _sensitivityBooster, inLineDelta);
         if (didSucceed)
            _knobOfSessileGraphic = knobSessile;
         return didSucceed;
      }
      public virtual bool zoneIntersects(DPRect sessile2DBounds)
      {
         // The sessile extent along the line overlaps the zone when either end lies inside it.
         // Zone 1 also counts an extent that spans it, for example zone [10, 30] with an extent
         // from 0 to 40.
         double minx = _isHorizontal ? Methods_di.DPMinX(sessile2DBounds) : Methods_di.DPMinY(sessile2DBounds);
         double maxx = _isHorizontal ? Methods_di.DPMaxX(sessile2DBounds) : Methods_di.DPMaxY(sessile2DBounds);
         bool result = (_start <= minx) && (minx <= _end) || (_start <= maxx) && (maxx <= _end);

         if (_zone == 1)
            result |= (minx <= _start) && (_end <= maxx);
         return result;
      }
      public override bool didAdjustOffsetWithMargin(bool hasMargin, DesignerGraphic sessileGraphic, DPRect sessile2DBounds)
      {
         // The center line is skipped when a margin is used. The root object is skipped when this
         // graphic lies within the bounds() distance of it.
         if ((!hasMargin) || (_whichLine != 1 /* LINE_CENTER */))
            if ((!_boundsTooCloseToRootBounds) || (sessileGraphic != _rootObject))
               if (zoneIntersects(sessile2DBounds)) {
                  bool didSucceed = false;

                  // Shifting the sessile origin by _linePosition turns its min, mid and max across
                  // the line into signed distances from this line. Mid is tried only without a
                  // margin, and a later candidate replaces an earlier one only under adjustDelta's
                  // rules.
                  if (_isHorizontal) {
                     (sessile2DBounds.origin).y -= _linePosition;
                     if (!hasMargin)
                        didSucceed |= adjustDelta(Methods_di.DPMidY(sessile2DBounds), sessile2DBounds, 1 /* LINE_CENTER */);
                     didSucceed |= adjustDelta(Methods_di.DPMinY(sessile2DBounds), sessile2DBounds, 0 /* LINE_MIN */);
                     didSucceed |= adjustDelta(Methods_di.DPMaxY(sessile2DBounds), sessile2DBounds, 2 /* LINE_MAX */);
                  }
                  else {
                     (sessile2DBounds.origin).x -= _linePosition;
                     if (!hasMargin)
                        didSucceed |= adjustDelta(Methods_di.DPMidX(sessile2DBounds), sessile2DBounds, 1 /* LINE_CENTER */);
                     didSucceed |= adjustDelta(Methods_di.DPMinX(sessile2DBounds), sessile2DBounds, 0 /* LINE_MIN */);
                     didSucceed |= adjustDelta(Methods_di.DPMaxX(sessile2DBounds), sessile2DBounds, 2 /* LINE_MAX */);
                  }
                  // The method returns _isValid, so a match from an earlier sessile graphic is
                  // still reported when this one fails.
                  if (didSucceed) {
                     _isValid = true;
                     _sessileGraphic = sessileGraphic;
                  }
               }
         return _isValid;
      }
      public override void applyThresholdDelta(double delta)
      {
         // The match is kept only if its own delta is no larger than the given one plus 0.01,
         // which drops zones that snap farther than the delta passed in.
         if (_isValid)
            _isValid = (Math.Abs(_delta) <= (Math.Abs(delta) + 0.01f));
      }
   }
}
