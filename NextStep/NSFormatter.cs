namespace NextStep {
    /// <summary>
    /// Converts between cell text and object values. The defaults pass the text through
    /// unchanged and accept every edit; subclasses override.
    /// </summary>
    public class NSFormatter : NSObject {
        public virtual NSString stringForObjectValue(NSObject obj) { return obj == null ? null : obj.description(); }

        public virtual bool getObjectValue(ref NSObject obj, NSString string_, NSString error) {
            obj = string_;
            return true;
        }

        public virtual bool isPartialStringValid(ref NSString partialStringPtr, ref NSRange proposedSelRangePtr, NSString origString, NSRange origSelRange, NSString error) {
            return true;
        }
    }
}
