/*
 * Carries a posted notification's name, the object it concerns and a user-info dictionary, all
 * fixed at construction; postNotificationName passes null userInfo.
 */
namespace NextStep {
    public class NSNotification : NSObject {
        private readonly NSString _name;
        private readonly NSObject _object;
        private readonly NSDictionary _userInfo;

        public NSNotification(NSString name, NSObject obj, NSDictionary userInfo) {
            _name = name;
            _object = obj;
            _userInfo = userInfo;
        }

        public NSString name() { return _name; }
        public NSObject object_() { return _object; }
        public NSDictionary userInfo() { return _userInfo; }
    }
}
