namespace NextStep {
    /// <summary>
    /// A colour in the calibrated RGB space: what colorWithCalibrated... and
    /// colorUsingColorSpaceName(NSCalibratedRGBColorSpace) return, so that
    /// isKindOfClass(typeof(NSCalibratedRGBColorSpace)) tells the space.
    /// </summary>
    public class NSCalibratedRGBColorSpace : NSColor {
        public NSCalibratedRGBColorSpace(float red, float green, float blue, float alpha) : base(red, green, blue, alpha) {
        }
    }
}
