/*
 * The editing methods all work on the ArrayList _array inherited from NSArray. Sorting builds an
 * ordered copy with NSArray's Sorted, then refills the same list, and push, pop and top use its
 * last element as the stack top.
 */
using System.Collections;

namespace NextStep {
    /// <summary>NSArray with the editing methods; push/pop/top use it as a stack whose top is the last element.</summary>
    public class NSMutableArray : NSArray {
        public NSMutableArray() { }
        /// <summary>
        /// The capacity only presizes the list; the count starts at zero.
        /// </summary>
        public NSMutableArray(int capacity) { _array = new ArrayList(capacity); }

        public new static NSMutableArray array() => new NSMutableArray();
        public static NSMutableArray arrayWithCapacity(int n) => new NSMutableArray(n);
        /// <summary>
        /// Both overloads return this unchanged; the capacity is ignored.
        /// </summary>
        public NSMutableArray initWithCapacity(int n) => this;
        public NSMutableArray initWithCapacity(uint n) => this;

        public void insertObject(NSObject o, int i) { _array.Insert(i, o); }
        public void replaceObjectAtIndex(int i, NSObject o) { _array[i] = o; }
        public void removeAllObjects() { _array.Clear(); }
        public void addObjectsFromArray(NSArray a) { _array.AddRange(a.winArray); }

        public void exchangeObjectAtIndex(int a, int b) {
            object o = _array[a];
            _array[a] = _array[b];
            _array[b] = o;
        }

        /// <summary>Sorts in place, keeping the same ArrayList, which others may share through winArray.</summary>
        void Replace(ICollection sorted) {
            _array.Clear();
            _array.AddRange(sorted);
        }

        public void sortUsingFunction(SortFunctionEvent f, object context) { Replace(Sorted((a, b) => f((NSObject)a, (NSObject)b, context))); }
        public void sortUsingSelector(SEL s) { Replace(Sorted(BySelector(s))); }

        public void push(NSObject o) { _array.Add(o); }

        public NSObject pop() {
            NSObject o = lastObject();
            // On an empty array RemoveAt(-1) throws ArgumentOutOfRangeException.
            _array.RemoveAt(_array.Count - 1);
            return o;
        }

        public NSObject top() => lastObject();
    }
}
