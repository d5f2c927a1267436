namespace NextStep.Definitions {
    /// <summary>Objective-C BOOL, convertible to and from bool (and explicitly int, 1 or 0).</summary>
    public struct BOOL {
        private bool _value;

        public BOOL(bool value) { _value = value; }

        public static implicit operator bool(BOOL b) { return b._value; }
        public static implicit operator BOOL(bool b) { return new BOOL(b); }
        public static explicit operator BOOL(int b) { return new BOOL(b != 0); }
        public static explicit operator int(BOOL b) { return b._value ? 1 : 0; }
        public override string ToString() { return _value ? "YES" : "NO"; }
    }
}
