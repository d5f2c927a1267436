using System;

namespace NextStep {
    /// <summary>
    /// A selector: the Cocoa method name as given, e.g. "tableView:objectValueForTableColumn:row:".
    /// Two selectors are equal when their names are equal, so `action == new SEL("x")` works.
    /// </summary>
    public class SEL {
        public string name;

        public SEL(string name) { this.name = name; }

        public static implicit operator SEL(string s) { return s == null ? null : new SEL(s); }

        public static bool operator ==(SEL x, SEL y) {
            if (ReferenceEquals(x, y)) return true;
            if ((object)x == null || (object)y == null) return false;
            return x.name == y.name;
        }

        public static bool operator !=(SEL x, SEL y) { return !(x == y); }

        public override bool Equals(object o) { return o is SEL && this == (SEL)o; }
        public override int GetHashCode() { return name == null ? 0 : name.GetHashCode(); }
        public override string ToString() { return name; }

        /// <summary>Number of arguments the selector takes: one per ':'.</summary>
        public int argumentCount() {
            int n = 0;
            foreach (char c in name) if (c == ':') n++;
            return n;
        }
    }
}
