/*
 * Declares one callback that receives a DesignerCache and an affected object.
 */
using NextStep;

namespace TelnoNo.DataModel
{
    public interface DesignerCacheDelegate
    {
        void designerCache_willExpireObjectValue(DesignerCache cache, object object_);
    }
}
