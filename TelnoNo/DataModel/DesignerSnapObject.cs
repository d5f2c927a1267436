/*
 * Combines two per-axis snap sets into a 2D snap offset for a graphic being moved or resized.
 * Bounds, reset, root-object and drawing calls are forwarded to both sets.
 * didAdjustOffsetWithMargin collects their deltas into _offset, keeping the smaller magnitude per
 * axis. applyThresholdOffset drops the snap when neither axis stays within its threshold, and
 * reset clears the offset and validity.
 */
using System;
using NextStep;
using NextStep.Definitions;
using Math = System.Math;

namespace TelnoNo.DataModel
{
    public class DesignerSnapObject : NSObject
    {
        protected DesignerGroup _rootObject;
        protected DesignerGraphic _owningGraphic;
        protected NSMutableArray _snaps;
        /// <summary>
        /// x comes from the set at index 1 and y from the set at index 0.
        /// </summary>
        protected DPPoint _offset;
        protected bool _isValid;
        public virtual void markAsInvalid() { _isValid = false; }
        public virtual bool isValid() { return _isValid; }
        public virtual DPPoint offset() { return _offset; }
        public virtual NSObject initForGraphic(DesignerGraphic graphic)
        {
            if (base.init() != null)
            {
                // The first pass creates the set with isHorizontal true at index 0, and the second
                // creates it with false at index 1. So index 0 feeds offset.y and index 1 feeds
                // offset.x.
                var count = 2;
                _owningGraphic = graphic;
                _snaps = (NSMutableArray)NSMutableArray.arrayWithCapacity(count).retain();
                while (count-- != 0)
                {
                    var snapLine = new DesignerSnapLines();
                    var snapLine2 = (DesignerSnapLines)snapLine.initForGraphic(graphic, count != 0).retain();
                    _snaps.addObject(snapLine2);
                }
            }
            return this;
        }
        public virtual void reset()
        {
            int count = _snaps.count();
            while (count-- != 0)
                ((DesignerSnapLines)_snaps.objectAtIndex(count)).reset();
            _offset = Constants_DI.DPZeroPoint;
            _isValid = false;
        }
        public virtual void recursivelySetRootObject(DesignerGroup rootObject)
        {
            // Tolerates a null _snaps but still sets the root on this object.
            int count = (bool)_snaps ? _snaps.count() : 0;
            while (count-- != 0)
                ((DesignerSnapLines)_snaps.objectAtIndex(count)).recursivelySetRootObject(rootObject);
            setRootObject(rootObject);
        }
        public virtual void setRootObject(DesignerGroup rootObject)
        {
            _rootObject = rootObject;
        }
        public virtual void set2DBounds(DPRect bounds2D, DPRect moving2DBounds, int movingKnob, DPRect root2DBounds)
        {
            int count = _snaps.count();
            while (count-- != 0)
                ((DesignerSnapLines)_snaps.objectAtIndex(count)).set2DBounds(bounds2D, moving2DBounds, movingKnob, root2DBounds);
        }
        public virtual void drawReferenceLines(bool dolines, IDesignerRenderingProtocol view)
        {
            if (_isValid)
            {
                int count = _snaps.count();
                while (count-- != 0)
                    ((DesignerSnapLines)_snaps.objectAtIndex(count)).drawReferenceLines(dolines, view);
            }
        }
        /// <summary>
        /// An offset of exactly 0 counts as not yet set, so any current value replaces it.
        /// Otherwise current wins when its magnitude is below the stored magnitude plus 0.01; for
        /// example, stored −4 is replaced by 3.995.
        /// </summary>
        public virtual bool adjustOffset(ref double offset, double current)
        {
            if (offset == 0.0 || Math.Abs(current) < Math.Abs(offset) + 0.01f)
            {
                offset = current;
                return true;
            }
            return false;
        }
        public virtual bool didAdjustOffsetWithMargin(bool hasMargin, DesignerGraphic sessileGraphic, DPRect sessile2DBounds)
        {
            // Starts from the existing flag, so a valid snap stays valid until reset or
            // applyThresholdOffset clears it.
            bool isValid = _isValid;
            int count = _snaps.count();
            while (0 < count--)
            {
                var designerSnapLine = (DesignerSnapLines)_snaps.objectAtIndex(count);
                if (designerSnapLine.didAdjustOffsetWithMargin(hasMargin, sessileGraphic, sessile2DBounds))
                {
                    double num = designerSnapLine.delta();
                    if (count == 0)
                        isValid |= adjustOffset(ref _offset.y, num);
                    else
                        isValid |= adjustOffset(ref _offset.x, num);
                }
            }
            _isValid = isValid;
            return _isValid;
        }
        /// <summary>
        /// Stays valid if either axis's stored offset is within that axis's threshold plus 0.01,
        /// and each set also gets its own component to check. For example, offset (5, 1) with
        /// threshold (2, 2) fails on x and passes on y, so it stays valid.
        /// </summary>
        public virtual void applyThresholdOffset(DPPoint offset)
        {
            if (_isValid)
            {
                int count = _snaps.count();
                bool isValid = false;
                while (count-- != 0)
                {
                    isValid |= ((count == 0) ? (Math.Abs(_offset.y) <= Math.Abs(offset.y) + 0.01f) : (Math.Abs(_offset.x) <= Math.Abs(offset.x) + 0.01f));
                    ((DesignerSnapLines)_snaps.objectAtIndex(count)).applyThresholdDelta((count == 0) ? offset.y : offset.x);
                }
                _isValid = isValid;
            }
        }
    }
}
