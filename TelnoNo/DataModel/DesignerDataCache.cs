/*
 * Caches three 2D rectangles for one object: its bounds, its drawing bounds and its label bounds.
 * Each rectangle is paired with a needs-updating flag. The cache also holds an identifier and the
 * last recorded name position. Each setter stores its value and clears its own flag, while
 * setNeedsUpdating sets or clears all three flags together.
 */
using NextStep;
using NextStep.Definitions;

namespace TelnoNo.DataModel
{
    public class DesignerDataCache : NSObject
    {
        protected DPRect _bounds2D;
        protected DPRect _drawing2DBounds;
        protected DPRect _label2DBounds;
        protected __cacheFlags _cacheFlags;
        protected NSPoint __lastRecordedNameLocation;
        
        public virtual NSObject initWithId(int identifier)
        {
            if (base.init() != null)
            {
                // All three flags start set, marking every cached rectangle as needing an update.
                _cacheFlags.bounds2DNeedUpdating = true;
                _cacheFlags.drawing2DBoundsNeedUpdating = true;
                _cacheFlags.label2DBoundsNeedUpdating = true;
                _cacheFlags.identifier = identifier;
                // Infinity on both coordinates keeps the stored location different from any finite
                // point until setLastRecordedNameLocation is first called.
                __lastRecordedNameLocation.x = __lastRecordedNameLocation.y = float.PositiveInfinity;
            }
            return this;
        }
        public int identifier() { return _cacheFlags.identifier;}
        public virtual bool setNeedsUpdating(bool needsUpdating)
        {
            // Reports whether at least one flag changes. With flags (false, true, false), a call
            // with true returns true; a second call with true returns false, since all three are
            // already true.
            bool machineState = (needsUpdating != _cacheFlags.bounds2DNeedUpdating) ||
                                (needsUpdating != _cacheFlags.drawing2DBoundsNeedUpdating) ||
                                (needsUpdating != _cacheFlags.label2DBoundsNeedUpdating);

            _cacheFlags.bounds2DNeedUpdating = needsUpdating;
            _cacheFlags.drawing2DBoundsNeedUpdating = needsUpdating;
            _cacheFlags.label2DBoundsNeedUpdating = needsUpdating;

            return machineState;
        }
        public bool bounds2DNeedUpdating() {return _cacheFlags.bounds2DNeedUpdating;}
        public DPRect bounds2D() { return _bounds2D;}
        public void set2DBounds(DPRect bounds2D)
        {
            _bounds2D = bounds2D;
            _cacheFlags.bounds2DNeedUpdating = false;
        }
        public bool drawing2DBoundsNeedUpdating() { return _cacheFlags.drawing2DBoundsNeedUpdating;}
        public DPRect drawing2DBounds() { return _drawing2DBounds;}
        public void setDrawing2DBounds(DPRect drawing2DBounds)
        {
            _drawing2DBounds = drawing2DBounds;
            _cacheFlags.drawing2DBoundsNeedUpdating = false;
        }
        public bool label2DBoundsNeedUpdating() { return _cacheFlags.label2DBoundsNeedUpdating;}
        public DPRect label2DBounds() { return _label2DBounds;}
        public void setLabel2DBounds(DPRect label2DBounds)
        {
            _label2DBounds = label2DBounds;
            _cacheFlags.label2DBoundsNeedUpdating = false;
        }
        public virtual NSPoint lastRecordedNameLocation() { return __lastRecordedNameLocation;}
        public virtual void setLastRecordedNameLocation(NSPoint loc) { __lastRecordedNameLocation = loc;}
    }
}
