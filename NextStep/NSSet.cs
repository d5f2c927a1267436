using System.Collections;

namespace NextStep {
    /// <summary>An unordered set whose members compare by value (isEqual through Equals/GetHashCode).</summary>
    public class NSSet : NSObject {
        /// <summary>Each member maps to itself, so member() returns the stored object.</summary>
        protected Hashtable _set = new Hashtable();

        public bool containsObject(NSObject o) => _set.ContainsKey(o);
        public int count() => _set.Count;
        public NSEnumerator objectEnumerator() => new NSEnumerator(new ArrayList(_set.Keys));
        /// <summary>The stored object equal to o, or null.</summary>
        public NSObject member(NSObject o) => (NSObject)_set[o];
    }
}
