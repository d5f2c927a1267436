namespace NextStep
{
    public struct NSTimeInterval
    {
        /// <summary>
        /// Holds the interval in seconds as a double; both constructors and all conversions read or
        /// write only this field.
        /// </summary>
        private double _valueInSeconds;

        public static implicit operator NSTimeInterval(double value)
        {
            return new NSTimeInterval(value);
        }

        public NSTimeInterval(double value) { this._valueInSeconds = value; }

        public static implicit operator double(NSTimeInterval value)
        {
            return value.winValue;
        }

        public double winValue
        {
            get
            {
                return this._valueInSeconds;
            }
        }

        /// <summary>
        /// A float widens exactly into the double field, so 1.5f stores 1.5.
        /// </summary>
        public static implicit operator NSTimeInterval(float value)
        {
            return new NSTimeInterval(value);
        }

        public NSTimeInterval(float value)
        { this._valueInSeconds = value; }

        /// <summary>
        /// Narrowing to float rounds values that need more than float precision.
        /// </summary>
        public static implicit operator float(NSTimeInterval value)
        {
            return (float)value.winValue;
        }

    }
}
