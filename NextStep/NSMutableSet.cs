namespace NextStep {
    public class NSMutableSet : NSSet {
        public static NSMutableSet set() => new NSMutableSet();

        /// <summary>An object equal to a member already present is not added.</summary>
        public void addObject(NSObject o) {
            if (!_set.ContainsKey(o)) _set[o] = o;
        }

        public void removeAllObjects() { _set.Clear(); }
    }
}
