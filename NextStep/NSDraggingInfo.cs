using NextStep.Definitions;

namespace NextStep {
    /// <summary>
    /// What a drop target learns about a drag: its pasteboard, where the mouse is and where the
    /// dragged image is (window coordinates).
    /// </summary>
    public class NSDraggingInfo : NSObject {
        private readonly NSPasteboard _pasteboard;
        private readonly NSPoint _location, _imageLocation;

        public NSDraggingInfo(NSPasteboard pasteboard, NSPoint location, NSPoint imageLocation) {
            _pasteboard = pasteboard;
            _location = location;
            _imageLocation = imageLocation;
        }

        public NSPasteboard draggingPasteboard() { return _pasteboard; }
        public NSPoint draggingLocation() { return _location; }
        public NSPoint draggedImageLocation() { return _imageLocation; }
    }
}
