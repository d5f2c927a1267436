using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace NextStep {
    /// <summary>
    /// An ordered list over an ArrayList (winArray, which callers read and assign). Mutable in
    /// practice, as the program adds to and removes from NSArray references. Equality and
    /// hashing go by content; lookups (indexOfObject, containsObject) use isEqual via Equals.
    /// Not-found indexes are int.MaxValue. New arrays handed out are NSMutableArray instances.
    /// </summary>
    public class NSArray : NSObject, IEnumerable {
        protected ArrayList _array = new ArrayList();

        public NSArray() { }

        public ArrayList winArray { get { return _array; } set { _array = value; } }

        IEnumerator IEnumerable.GetEnumerator() => _array.GetEnumerator();

        /// <summary>Stores a System.String as an NSString.</summary>
        internal static object Normalise(object o) => o is string s ? new NSString(s) : o;

        public static NSArray array() => new NSMutableArray();
        public static NSArray arrayWithObject(object o) => arrayWithObjects((NSObject)Normalise(o));

        /// <summary>Takes the objects up to the first null, as Cocoa's nil-terminated list.</summary>
        public static NSArray arrayWithObjects(params NSObject[] o) {
            var result = new NSMutableArray();
            foreach (NSObject item in o.TakeWhile(x => x != null)) result._array.Add(item);
            return result;
        }

        public static NSArray arrayWithArray(NSArray a) => new NSMutableArray { _array = new ArrayList(a._array) };

        public NSArray initWithObjects_count(NSObject[] objs, int count) {
            _array.AddRange(objs.Take(count).ToArray());
            return this;
        }

        public int count() => _array.Count;
        public NSObject objectAtIndex(int i) => (NSObject)_array[i];
        public NSObject lastObject() => _array.Count == 0 ? null : (NSObject)_array[_array.Count - 1];
        public bool containsObject(NSObject o) => indexOfObject(o) != int.MaxValue;

        public int indexOfObject(NSObject o) {
            for (int i = 0; i < _array.Count; i++)
                if (Equals(_array[i], o)) return i;
            return int.MaxValue;
        }

        public int indexOfObjectIdenticalTo(NSObject o) {
            for (int i = 0; i < _array.Count; i++)
                if (ReferenceEquals(_array[i], o)) return i;
            return int.MaxValue;
        }

        public NSObject firstObjectCommonWithArray(NSArray a) => _array.Cast<NSObject>().FirstOrDefault(a.containsObject);
        public NSArray subarrayWithRange(NSRange r) => new NSMutableArray { _array = _array.GetRange(r.location, r.length) };

        public NSString componentsJoinedByString(NSString s) => new NSString(string.Join(s.winString, _array.Cast<object>().Select(o => o is NSObject n ? n.description()?.winString : Convert.ToString(o))));

        /// <summary>Enumerates a snapshot, so the array may change meanwhile.</summary>
        public NSEnumerator objectEnumerator() => new NSEnumerator(new ArrayList(_array));

        public NSEnumerator reverseObjectEnumerator() {
            var copy = new ArrayList(_array);
            copy.Reverse();
            return new NSEnumerator(copy);
        }

        /// <summary>A stable sort; the function returns a negative, zero or positive int.</summary>
        internal List<object> Sorted(Comparison<object> compare) => _array.Cast<object>().OrderBy(x => x, Comparer<object>.Create(compare)).ToList();

        /// <summary>The comparison calls the first element's method named by the selector with the second, e.g. compare:.</summary>
        internal static Comparison<object> BySelector(SEL s) => (a, b) => Convert.ToInt32(((NSObject)a).call(s, b));

        public NSArray sortedArrayUsingFunction(SortFunctionEvent f, object context) => new NSMutableArray { _array = new ArrayList(Sorted((a, b) => f((NSObject)a, (NSObject)b, context))) };
        public NSArray sortedArrayUsingSelector(SEL s) => new NSMutableArray { _array = new ArrayList(Sorted(BySelector(s))) };

        public void makeObjectsPerformSelector(SEL s) {
            foreach (NSObject o in new ArrayList(_array)) o.call(s);
        }

        public void makeObjectsPerformSelector(SEL s, object arg) {
            foreach (NSObject o in new ArrayList(_array)) o.call(s, arg);
        }

        public void addObject(NSObject o) { _array.Add(o); }

        /// <summary>Removes every element equal to o.</summary>
        public void removeObject(NSObject o) {
            for (int i = _array.Count - 1; i >= 0; i--)
                if (Equals(_array[i], o)) _array.RemoveAt(i);
        }

        public void removeObjectAtIndex(int i) { _array.RemoveAt(i); }

        public NSObject copyWithZone(NSZone zone) => arrayWithArray(this);

        /// <summary>Old-style property-list text: ( a, b ).</summary>
        public override NSString description() {
            var sb = new StringBuilder();
            NSString.AppendPlist(sb, this, "");
            return new NSString(sb.ToString());
        }

        public override bool isEqual(NSObject obj) => obj is NSArray a && a._array.Count == _array.Count && _array.Cast<object>().Zip(a._array.Cast<object>(), (x, y) => Equals(x, y)).All(x => x);
        public override uint hash() => (uint)_array.Cast<object>().Aggregate(_array.Count, (h, o) => unchecked(h * 31 + (o?.GetHashCode() ?? 0)));
        public override int GetHashCode() => (int)hash();
    }
}
