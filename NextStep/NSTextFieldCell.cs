namespace NextStep {
    /// <summary>
    /// A text cell; table views paint a column's rows in its background colour while it draws a
    /// background.
    /// </summary>
    public class NSTextFieldCell : NSCell {
        private bool _drawsBackground;
        private NSColor _backgroundColor;

        public NSTextFieldCell(NSString aString) {
            setStringValue(aString);
        }

        public void setDrawsBackground(bool flag) { _drawsBackground = flag; }

        public void setBackgroundColor(NSColor color) { _backgroundColor = color; }

        /// <summary>
        /// Null while the cell draws no background, so the table uses its own colour.
        /// </summary>
        public NSColor backgroundColor() { return _drawsBackground ? _backgroundColor : null; }
    }
}
