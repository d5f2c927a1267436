/*
 * Boxes a value: both factories store the given reference as is, with the Type unused, and
 * getValue or nonretainedObjectValue return it.
 */
using System;

namespace NextStep {
    /// <summary>Boxes any .NET value or object reference.</summary>
    public class NSValue : NSObject {
        protected object _value;

        public static NSValue value(object o, Type t) => new NSValue().initWithBytes(o, t);
        public static NSValue valueWithPointer(object o) => new NSValue { _value = o };

        public NSValue initWithBytes(object o, Type encoding) {
            _value = o;
            return this;
        }

        public object getValue() => _value;
        /// <summary>
        /// Null when the stored value is not an NSObject.
        /// </summary>
        public NSObject nonretainedObjectValue() => _value as NSObject;
    }
}
