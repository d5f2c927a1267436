/*
 * Holds one shared window manager that, when initialized, picks up the shared inspector and
 * banners controllers.
 */
using NextStep;
namespace TelnoNo.DataModel {
    public class DesignerWindowManager : NSObject
    {
        public static NSObject sharedWindowManager() {
            // Creates and retains the instance only when the stored reference's bool conversion is
            // false; later calls return the same object.
            if(!(bool)_sharedWindowManager)
                _sharedWindowManager = (DesignerWindowManager)new DesignerWindowManager().init().retain();
            return _sharedWindowManager;
        }
        private static DesignerWindowManager _sharedWindowManager = null;
        protected DesignerInspectorController _inspector;
        protected DesignerBannersController _banners;

        public override NSObject init() {
            if(base.init() != null)
            {
                _inspector = DesignerInspectorController.sharedInspectorController();
                _banners = DesignerBannersController.sharedBannersController();
            }
            return this;
        }
    }
}
