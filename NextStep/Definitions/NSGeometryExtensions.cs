/*
 * Each call hands the rectangle unchanged to Methods_NS, so r.NSMaxX() equals
 * Methods_NS.NSMaxX(r): with origin x 10 and width 5, both give 15.
 */
namespace NextStep.Definitions {
    /// <summary>The NSRect functions of Methods_NS as extension methods, and NSRect/DPRect conversions.</summary>
    public static class NSGeometryExtensions {
        public static float NSMinX(this NSRect r) { return Methods_NS.NSMinX(r); }
        public static float NSMinY(this NSRect r) { return Methods_NS.NSMinY(r); }
        public static float NSMaxX(this NSRect r) { return Methods_NS.NSMaxX(r); }
        public static float NSMaxY(this NSRect r) { return Methods_NS.NSMaxY(r); }
        public static float NSMidX(this NSRect r) { return Methods_NS.NSMidX(r); }
        public static float NSMidY(this NSRect r) { return Methods_NS.NSMidY(r); }
        public static float NSWidth(this NSRect r) { return Methods_NS.NSWidth(r); }
        public static float NSHeight(this NSRect r) { return Methods_NS.NSHeight(r); }
        /// <summary>
        /// Both conversions are Methods_di's own, so these are only shorter ways to call them.
        /// </summary>
        public static DPRect ToDPRect(this NSRect r) { return Methods_di.DPConvertNSToDPRect(r); }
        public static NSRect ToNSRect(this DPRect r) { return Methods_di.DPConvertDPToNSRect(r); }
    }
}
