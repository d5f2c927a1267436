/*
 * Models a designer graphic whose geometry is a single 2D rectangle. The rectangle is stored
 * without the view's origin, and every view-facing query adds that origin. Bounds changes go
 * through set2DBounds_andInvalidateInView, which invalidates the graphic before the change and
 * reports it afterwards. During an interactive drag, start2DBoundsManipulationInView snapshots the
 * bounds and silences those notifications. stop2DBoundsManipulationInView then replays the whole
 * change as one notified edit. The bounds are saved to and restored from a property-list
 * dictionary.
 */
using NextStep;
using TelnoNo;
using TelnoNo.DataModel;
using TelnoNo.LicensingDistribution;
using TelnoNoUnmanagedLicenses3;
using NextStep.Definitions;
using NextStep.eMethods;
using NextStep.eNSGraphics;
using NextStep.eNSHighLevel;
using NextStep.eNSLowLevel;
using NextStep.eNSScriptsData;
using NextStep.eOthers;
using System.Windows.Forms;

namespace TelnoNo.DataModel
{
    public class Designer2DGraphic : DesignerGraphic
    {
        /// <summary>
        /// Snapshot of the in-view bounds taken when a manipulation starts;
        /// stop2DBoundsManipulationInView compares it with the final bounds to decide whether
        /// anything changed.
        /// </summary>
        private DPRect _unmanipulated2DBounds;
        /// <summary>
        /// Stored relative to the view geometry's origin; bounds2DInView is the way to get the
        /// rectangle in view coordinates.
        /// </summary>
        private DPRect _bounds2D;

        public override NSObject init()
        {
            base.init();
            _unmanipulated2DBounds = Constants_DI.DPZeroRect;
            _graphicFlags.manipulating2DBounds = false;
            // A new graphic starts as the unit rectangle at (0,0), so it never has empty bounds
            // before the caller sets real ones.
            this.set2DBounds(Methods_di.DPMakeRect(0.0, 0.0, 1.0, 1.0));
            return this;
        }

        public override void copyCommonBitsTo(NSObject newObject)
        {
            // The target must be a Designer2DGraphic; any other NSObject makes this cast throw
            // InvalidCastException.
            Designer2DGraphic newGraphic = (Designer2DGraphic)newObject;
            base.copyCommonBitsTo(newGraphic);
            newGraphic.set2DBounds(this.bounds2D());
        }
        #region proplists
        public override NSMutableDictionary propertyListRepresentation()
        {
            NSMutableDictionary dict = base.propertyListRepresentation();
            dict.setObject(this.propertyListRepresentationOfDPRect(bounds2D()), Constants_DI.Designer2DBoundsKey);
            return dict;
        }

        public override NSObject initFromPropertyListRepresentation(NSMutableDictionary dict, DesignerDocument document)
        {
            NSObject drDict;
            base.initFromPropertyListRepresentation(dict, document);
            // When the dictionary has no bounds entry, the bounds set before this call are kept
            // unchanged.
            if ((drDict = dict.objectForKey(Constants_DI.Designer2DBoundsKey)) != null)
                set2DBounds(this.DPRectFromPropertyListRepresentation((NSDictionary)drDict));
            return this;
        }
        #endregion
        #region accessors
        public override bool is2DGraphic()
        {
            return true;
        }

        public DPRect bounds2D()
        {
            return _bounds2D;
        }
        #endregion accessors

        public override DPRect bounds2DInView(IDesignerRenderingProtocol view)
        {
            return view.geometry().addOriginTo(_bounds2D);
        }

        public override void set2DBounds(DPRect bounds2D)
        {
            _bounds2D = bounds2D;
        }

        public override void moveBy2D(DPPoint vector, IDesignerRenderingProtocol view)
        {
            // Offsets the in-view rectangle, so a vector of (5,-2) moves the origin by 5 in x and
            // -2 in y, and then goes through the invalidating setter so the move is redrawn.
            set2DBounds_andInvalidateInView(Methods_di.DPOffsetRect(bounds2DInView(view), vector.x, vector.y), view);
        }

        public override void set2DBounds_andInvalidateInView(DPRect bounds2D, IDesignerRenderingProtocol view)
        {
            // Skipping equal rectangles avoids a redundant invalidate and change notification.
            if (!Methods_di.DPEqualRects(bounds2D, _bounds2D))
            {
                // Invalidating before the change marks the old area for redraw; didChange
                // afterwards covers the new state. Both are skipped during a manipulation or when
                // there is no view.
                if (!_graphicFlags.manipulating2DBounds && view != null)
                    invalidate();
                set2DBounds_inView(bounds2D, view);
                if (!_graphicFlags.manipulating2DBounds && view != null)
                    didChange();
            }
        }

        public override void start2DBoundsManipulationInView(IDesignerRenderingProtocol view)
        {
            _graphicFlags.manipulating2DBounds = true;
            _unmanipulated2DBounds = bounds2DInView(view);
        }

        public override void stop2DBoundsManipulationInView(IDesignerRenderingProtocol view)
        {
            // Only a manipulation begun by start2DBoundsManipulationInView is finished; a stray
            // stop call does nothing.
            if (_graphicFlags.manipulating2DBounds)
            {
                DPRect bounds2D = bounds2DInView(view);
                // The flag is cleared first so the two setter calls below do invalidate and
                // notify.
                _graphicFlags.manipulating2DBounds = false;
                if (!Methods_di.DPEqualRects(_unmanipulated2DBounds, bounds2D))
                {
                    // Going back to the snapshot and then forward to the final rectangle makes
                    // each call invalidate the area it leaves, so both the old and new regions get
                    // redrawn.
                    set2DBounds_andInvalidateInView(_unmanipulated2DBounds, view);
                    set2DBounds_andInvalidateInView(bounds2D, view);
                    updateDimensionsInNonGraphicsViews();
                }
            }
        }

        public override DPRect drawing2DBoundsInView(IDesignerRenderingProtocol view)
        {
            // Example: with a stroke width of 10, tmp is 6, the inset becomes -6, then -7, so the
            // rectangle grows 7 units per side. With a width of 2, -2 is not below -3.5, giving
            // -4.5.
            double insetAmount = -3.5;
            if (drawsStroke())
            {
                double tmp = strokeLineWidth() / 2.0 + 1.0;
                if (-tmp < insetAmount)
                    insetAmount = -tmp;
            }
            insetAmount += -1.0;
            return Methods_di.DPInsetRect(bounds2DInView(view), insetAmount, insetAmount);
        }
    }
}
