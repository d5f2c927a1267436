using System.Collections;
using System.Linq;
using System.Text;

namespace NextStep {
    /// <summary>
    /// Keys and values in a Hashtable (winHashtable). Keys compare by value (NSString content),
    /// and a missing key gives null. Mutable in practice; the factories hand out
    /// NSMutableDictionary instances.
    /// </summary>
    public class NSDictionary : NSObject {
        protected Hashtable _table = new Hashtable();

        public Hashtable winHashtable { get { return _table; } set { _table = value; } }

        public static NSDictionary dictionaryWithObject(NSObject o, NSObject key) => new NSMutableDictionary().initWithObjectsAndKeys(o, key);
        public static NSDictionary dictionaryWithObjectsAndKeys(params object[] objsAndKeys) => new NSMutableDictionary().initWithObjectsAndKeys(objsAndKeys);

        /// <summary>Alternating object, key, ... up to the first null; System.String objects and keys become NSString.</summary>
        public NSDictionary initWithObjectsAndKeys(params object[] objsAndKeys) {
            for (int i = 0; i + 1 < objsAndKeys.Length && objsAndKeys[i] != null && objsAndKeys[i + 1] != null; i += 2)
                _table[NSArray.Normalise(objsAndKeys[i + 1])] = NSArray.Normalise(objsAndKeys[i]);
            return this;
        }

        public NSObject objectForKey(NSObject key) => key == null ? null : (NSObject)_table[key];
        public int count() => _table.Count;
        public NSArray allKeys() => new NSMutableArray { winArray = new ArrayList(_table.Keys) };
        public NSArray allValues() => new NSMutableArray { winArray = new ArrayList(_table.Values) };
        public NSArray allKeysForObject(NSObject o) => new NSMutableArray { winArray = new ArrayList(_table.Keys.Cast<object>().Where(k => Equals(_table[k], o)).ToList()) };

        /// <summary>Enumerates a snapshot, so the dictionary may change meanwhile.</summary>
        public NSEnumerator keyEnumerator() => new NSEnumerator(new ArrayList(_table.Keys));
        public NSEnumerator objectEnumerator() => new NSEnumerator(new ArrayList(_table.Values));

        /// <summary>Keys ordered by their values, compared by calling the values' method named by the selector (e.g. compare:).</summary>
        public NSArray keysSortedByValueUsingSelector(SEL s) {
            var compareValues = NSArray.BySelector(s);
            var keys = (NSMutableArray)allKeys();
            keys.winArray = new ArrayList(keys.Sorted((a, b) => compareValues(_table[a], _table[b])));
            return keys;
        }

        public NSObject copyWithZone(NSZone zone) => new NSMutableDictionary { winHashtable = new Hashtable(_table) };

        /// <summary>Old-style property-list text: { key = value; }, keys sorted.</summary>
        public override NSString description() {
            var sb = new StringBuilder();
            NSString.AppendPlist(sb, this, "");
            return new NSString(sb.ToString());
        }

        public override bool isEqual(NSObject obj) => obj is NSDictionary d && d._table.Count == _table.Count && _table.Keys.Cast<object>().All(k => d._table.ContainsKey(k) && Equals(d._table[k], _table[k]));
        public override uint hash() => (uint)_table.Count;
        public override int GetHashCode() => _table.Count;
    }
}
