/*
 * Places and draws the small square knobs around a parent graphic's 2D bounds. Each handle stores
 * a position number laid out like a numeric keypad, with 5 (the centre) unused.
 * pointForDrawingInView turns that number into a corner or edge midpoint of the parent's bounds in
 * a given view. drawInView paints a two-colour knob there, but only when the parent's knob mask
 * enables that handle.
 */
using NextStep;

namespace TelnoNo.DataModel
{
    public class DesignerResizeHandle : DesignerGraphic
    {
        /// <summary>
        /// Position code in keypad order: 1, 2 and 3 sit on the max-Y edge, 4 and 6 on the vertical
        /// midline, and 7, 8 and 9 on the min-Y edge.
        /// </summary>
        protected int _handleNumber;

        /// <summary>
        /// Base init runs before the number is stored, and returning this lets newForHandleNumber
        /// chain construction in one expression.
        /// </summary>
        public NSObject initForHandleNumber(int handleNumber)
        {
            base.init();
            _handleNumber = handleNumber;
            return this;
        }
        public static NSObject newForHandleNumber(int handleNumber)
        {
            return new DesignerResizeHandle().initForHandleNumber(handleNumber);
        }
        public int handleNumber() { return _handleNumber; }
        public override bool isResizeHandle() { return true; }
        public NextStep.Definitions.DPPoint pointForDrawingInView(IDesignerRenderingProtocol view)
        {
            NextStep.Definitions.DPRect myRect = parentGraphic().bounds2DInView(view);
            // Numbers 5, 0 or anything outside 1 to 9 fall through to the default and get a
            // default-constructed point.
            switch (_handleNumber)
            {
                case 1:
                    return Methods_di.DPMakePoint(Methods_di.DPMinX(myRect), Methods_di.DPMaxY(myRect));
                case 2:
                    return Methods_di.DPMakePoint(Methods_di.DPMidX(myRect), Methods_di.DPMaxY(myRect));
                case 3:
                    return Methods_di.DPMakePoint(Methods_di.DPMaxX(myRect), Methods_di.DPMaxY(myRect));
                case 4:
                    return Methods_di.DPMakePoint(Methods_di.DPMinX(myRect), Methods_di.DPMidY(myRect));
                case 6:
                    return Methods_di.DPMakePoint(Methods_di.DPMaxX(myRect), Methods_di.DPMidY(myRect));
                case 7:
                    return Methods_di.DPMakePoint(Methods_di.DPMinX(myRect), Methods_di.DPMinY(myRect));
                case 8:
                    return Methods_di.DPMakePoint(Methods_di.DPMidX(myRect), Methods_di.DPMinY(myRect));
                case 9:
                    return Methods_di.DPMakePoint(Methods_di.DPMaxX(myRect), Methods_di.DPMinY(myRect));
                default:
                    break;
            }
            return new NextStep.Definitions.DPPoint();
        }
        public override void drawInView(IDesignerRenderingProtocol view, NextStep.Definitions.RenderingFlags renderWith)
        {
            // Bit n of the parent's knob mask enables handle n; for example, handle 3 tests 1 << 3
            // = 8.
            if ((parentGraphic().knobMask() & (1 << _handleNumber)) != 0)
            {
                var pointForRect = pointForDrawingInView(view);
                var rect = new NextStep.Definitions.NSRect();
                // The 6 by 6 square starts at px − 2.5 and py − 3.5, so it sits roughly centred on
                // the handle point, shifted one unit in x.
                rect.origin.x = (float)pointForRect.x - 3.5f + 1;
                rect.origin.y = (float)pointForRect.y - 3.5f;
                rect.size.width = 6f;
                rect.size.height = 6f;
                // The view must be an NSView here, or the cast throws.
                rect = ((NSView)view).centerScanRect(rect);
                NSColor.controlDarkShadowColor().set();
                Methods_NS.NSRectFill(rect);
                // The knob-colour square is drawn offset by −1 in x and +1 in y over the shadow
                // square, leaving the shadow visible along two edges.
                rect = Methods_NS.NSOffsetRect(rect, -1, 1);
                NSColor.knobColor().set();
                Methods_NS.NSRectFill(rect);
            }
        }
    }
}
