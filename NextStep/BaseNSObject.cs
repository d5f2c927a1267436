namespace NextStep {
    /// <summary>
    /// Ancestor of NSObject holding the hooks the data model casts to (property-list form, repeaters).
    /// </summary>
    public class BaseNSObject {
        public virtual bool isRepeater() { return false; }
        public virtual NSMutableDictionary propertyListRepresentation() { return NSMutableDictionary.dictionary(); }
    }
}
