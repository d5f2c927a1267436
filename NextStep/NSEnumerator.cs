using System.Collections;

namespace NextStep {
    /// <summary>Walks a snapshot of a collection; nextObject returns null at the end.</summary>
    public class NSEnumerator : NSObject {
        private readonly object[] _items;
        private int _next;

        public NSEnumerator(ICollection c) {
            _items = new object[c.Count];
            c.CopyTo(_items, 0);
        }

        public NSObject nextObject() {
            if (_next >= _items.Length) return null;
            object o = _items[_next++];
            return o is string ? ns((string)o) : (NSObject)o;
        }
    }
}
