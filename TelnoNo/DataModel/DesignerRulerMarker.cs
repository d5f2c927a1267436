/*
 * Ruler marker that records an original and a new point and turns their difference along the
 * ruler's axis into a new location. trackMouse reports success without doing any tracking of its
 * own.
 */
using NextStep;
using NextStep.Definitions;

namespace TelnoNo.DataModel
{
    public class DesignerRulerMarker : NSRulerMarker
    {
        protected NSView _clientView;
        protected NextStep.Definitions.NSPoint _originalPoint;
        protected NextStep.Definitions.NSPoint _newPoint;
        protected double _originalLocation;
        protected double _newLocation;
        protected bool _rulerIsHorizontal;

        /// <summary>
        /// Only the coordinate along the ruler counts; for example, on a horizontal ruler with
        /// original location 100 and x moving from 20 to 35, the new location is 115.
        /// </summary>
        public void calculateNewLocation()
        {
            if (_rulerIsHorizontal)
                _newLocation = _originalLocation + _newPoint.x - _originalPoint.x;
            else
                _newLocation = _originalLocation + _newPoint.y - _originalPoint.y;
        }
        public override bool trackMouse(NSEvent event_, bool flag)
        {
            return true;
        }
    }
}
