/*
 * Pairs one NSString with one attribute dictionary, and forwards measuring and drawing to the
 * string's sizeWithAttributes and drawAtPoint with that dictionary.
 */
using NextStep.Definitions;

namespace NextStep {
    /// <summary>Text with one set of attributes (NSFontAttributeName, NSForegroundColorAttributeName) for the whole string.</summary>
    public class NSAttributedString : NSObject {
        protected NSString _string = new NSString();
        protected NSDictionary _attributes;

        public NSAttributedString initWithString(NSString s, NSDictionary attrs) {
            _string = s;
            _attributes = attrs;
            return this;
        }

        /// <summary>
        /// The copy refers to the same string and dictionary objects rather than duplicating them.
        /// </summary>
        public NSObject copyWithZone(NSZone zone) => new NSAttributedString().initWithString(_string, _attributes);
        public NSSize size() => _string.sizeWithAttributes(_attributes);
        public void drawAtPoint(NSPoint p) { _string.drawAtPoint(p, _attributes); }
        /// <summary>
        /// Hashing only the string keeps equal objects' hashes equal, since isEqual also requires
        /// equal strings.
        /// </summary>
        public override uint hash() => _string.hash();
        public override bool isEqual(NSObject obj) => obj is NSAttributedString a && a._string.isEqual(_string) && Equals(a._attributes, _attributes);
        public override int GetHashCode() => (int)hash();
    }
}
