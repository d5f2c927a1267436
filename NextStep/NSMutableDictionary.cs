namespace NextStep {
    public class NSMutableDictionary : NSDictionary {
        public static NSMutableDictionary dictionary() => new NSMutableDictionary();

        /// <summary>A mutable string key is copied, so later changes to it cannot break the lookup.</summary>
        public void setObject(NSObject o, NSObject key) { _table[key is NSMutableString m ? new NSString(m.winString) : key] = o; }
        public void removeObjectForKey(NSObject key) { _table.Remove(key); }
        public void removeAllObjects() { _table.Clear(); }

        public void removeObjectsForKeys(NSArray keys) {
            foreach (object key in keys) _table.Remove(key);
        }
    }
}
