/*
 * Holds a private copy of the transform passed to init, so later changes to the caller's transform
 * don't reach it; dealloc releases the copy.
 */
using NextStep;

namespace TelnoNo.DataModel
{
    public class ObjectContext: NSObject
    {
        protected Designer3DTransform _transform;

        public virtual ObjectContext initWithTransform(Designer3DTransform transform)
        {
            base.init();
            _transform = transform.copy();

            return this;
        }

        public override void dealloc() {
            _transform.release(); 
            base.dealloc();
        }

        public virtual Designer3DTransform transform() => _transform;
    }
}
