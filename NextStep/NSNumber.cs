using System;
using System.Globalization;

namespace NextStep {
    /// <summary>
    /// A boxed int, uint, bool or float. Numbers compare by value. description() is the decimal
    /// text in the invariant culture (bools as 1/0), which is how numbers are saved in documents.
    /// </summary>
    public class NSNumber : NSValue {
        public NSNumber() { _value = 0; }
        public NSNumber(int v) { _value = v; }

        public static NSNumber numberWithInt(int v) => new NSNumber(v);
        public static NSNumber numberWithUnsignedInt(uint v) => new NSNumber { _value = v };
        public static NSNumber numberWithBool(bool v) => new NSNumber { _value = v };
        public static NSNumber numberWithFloat(float v) => new NSNumber { _value = v };

        double number => Convert.ToDouble(_value, CultureInfo.InvariantCulture);

        public int intValue() => (int)(long)number;
        public uint unsignedIntValue() => (uint)(long)number;
        public bool boolValue() => number != 0;
        public float floatValue() => (float)number;

        public override NSString description() => new NSString(_value is bool b ? (b ? "1" : "0") : _value is float f ? f.ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(_value, CultureInfo.InvariantCulture));
        public override bool isEqual(NSObject obj) => obj is NSNumber n && n.number == number;
        public override uint hash() => (uint)number.GetHashCode();
        public override int GetHashCode() => number.GetHashCode();
    }
}
