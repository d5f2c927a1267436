namespace NextStep {
    /// <summary>A marker on a ruler; DesignerRulerMarker does its own tracking.</summary>
    public class NSRulerMarker : NSObject {
        /// <summary>The program has no ruler view to move a marker along, so nothing is tracked here.</summary>
        public virtual bool trackMouse(NSEvent theEvent, bool adding) {
            return false;
        }
    }
}
