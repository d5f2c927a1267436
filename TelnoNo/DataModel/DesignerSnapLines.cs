/*
 * Snaps one axis of a dragged graphic. It owns three snap lines for the same axis and forwards
 * bounds and threshold changes to them. As its delta it keeps the smallest distance any line
 * reports, within a 0.01 tolerance. When the graphic's bounds are empty, only one line is
 * consulted.
 */
using System;
using NextStep;
using NextStep.Definitions;
using Math = System.Math;

namespace TelnoNo.DataModel
{
    public class DesignerSnapLines : DesignerSnapObject
    {
        /// <summary>
        /// Snap distance chosen for this axis; reset clears it.
        /// </summary>
        protected double _delta;
        protected bool _isHorizontal;
        /// <summary>
        /// True when the last bounds given were empty; limits the checks to the line at index 0.
        /// </summary>
        protected bool _hasOnlyOne;
        public virtual NSObject initForGraphic(DesignerGraphic graphic, bool isHorizontal)
        {
            if (base.init() != null)
            {
                var count = 3;
                _isValid = false;
                _isHorizontal = isHorizontal;
                _owningGraphic = graphic;
                _snaps = (NSMutableArray)NSMutableArray.arrayWithCapacity(count).retain();
                // Lines are created with numbers 2, 1 and 0 in turn, so index 0 holds the line
                // built with 2 and index 2 holds the one built with 0.
                while (count-- != 0)
                    _snaps.addObject(new DesignerSnapLine().initForGraphic(graphic, isHorizontal, count).retain());
            }
            return this;
        }
        public override void set2DBounds(DPRect bounds2D, DPRect moving2DBounds, int movingKnob, DPRect root2DBounds)
        {
            int count = _snaps.count();
            while (count-- != 0)
                ((DesignerSnapLine)_snaps.objectAtIndex(count)).set2DBounds(bounds2D, moving2DBounds, movingKnob, root2DBounds);
            _hasOnlyOne = Methods_di.DPIsEmptyRect(bounds2D);
        }
        public override void reset()
        {
            base.reset();
            _delta = 0.0;
        }
        public override void drawReferenceLines(bool dolines, IDesignerRenderingProtocol view)
        {
            if (_isValid)
            {
                int count = _snaps.count();
                while (count-- != 0)
                    ((DesignerSnapLine)_snaps.objectAtIndex(count)).drawReferenceLine(dolines, view);
            }
        }
        public virtual double delta() { return _delta; }
        /// <summary>
        /// Before any snap is valid, the first delta is taken as is. After that, a delta replaces
        /// the current one only if its magnitude is below the current magnitude plus 0.01; with
        /// current 5, 5.005 is accepted and 6 is rejected.
        /// </summary>
        public virtual bool adjustDelta(double delta)
        {
            if (!_isValid || Math.Abs(delta) < Math.Abs(_delta) + 0.01f)
            {
                _delta = delta;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Each line that snaps offers its delta. The flag is only turned on here, so it stays set
        /// from earlier calls until reset or applyThresholdDelta clears it.
        /// </summary>
        public override bool didAdjustOffsetWithMargin(bool hasMargin, DesignerGraphic sessileGraphic, DPRect sessile2DBounds)
        {
            int count = _snaps.count();
            if (_hasOnlyOne)
                count = 1;
            while (count-- != 0)
            {
                var snapLine = (DesignerSnapLine)_snaps.objectAtIndex(count);
                if (snapLine.didAdjustOffsetWithMargin(hasMargin, sessileGraphic, sessile2DBounds))
                {
                    if (adjustDelta(snapLine.delta()))
                        _isValid = true;
                }
            }
            return _isValid;
        }
        public virtual void applyThresholdDelta(double delta)
        {
            if (_isValid)
            {
                // Stays valid only if the chosen delta is within the threshold plus 0.01; a delta
                // of 3 with threshold 2.5 turns it off and skips the lines.
                _isValid = Math.Abs(_delta) <= Math.Abs(delta) + 0.01f;
                if (_isValid)
                {
                    int count = _snaps.count();
                    if (_hasOnlyOne)
                        count = 1;
                    while (count-- != 0)
                        ((DesignerSnapLine)_snaps.objectAtIndex(count)).applyThresholdDelta(delta);
                }
            }
        }
    }
}
