/*
 * Holds one table column's settings: the identifier, a header cell carrying the title, a data cell
 * used to draw and edit its rows, width and alignment, and editable and resize flags. Both cells
 * start as empty NSTextFieldCells, the cell type DataGridTextStyle draws as text and allows
 * editing for.
 */
using System;

using System.Windows.Forms;

namespace NextStep{
    public class NSTableColumn : NSObject {
        private int _colNumber;
        private NSObject _columnIdentifier;
        protected NSCell _cell = (NSTextFieldCell)new NSTextFieldCell((NSString)"").init();
        protected NSCell _headerCell = (NSTextFieldCell)new NSTextFieldCell((NSString)"").init();
        /// <summary>
        /// Visible to the whole assembly; writing it directly leaves _initialWidth unchanged,
        /// unlike setWidth.
        /// </summary>
        internal Single _width;

        private bool _editable = false;
        public bool Editable { 
            get {return _editable; } 
            set {_editable = value; }}

        private bool _liveResizable = false;
        public bool LiveResizable { 
            get {return _liveResizable; } 
            set {_liveResizable = value; }}

        private bool _userResizable = false;
        public bool UserResizable { 
            get {return _userResizable; } 
            set {_userResizable = value; }}

        private HorizontalAlignment _alignment;
        private Single _initialWidth;
        public Single initialWidth { 
            get {return _initialWidth; } 
            set {_initialWidth = value; }}


        #region Accessors and mutators
        public NSCell headerCell() { return _headerCell; }

        /// <summary>
        /// Copies the current title into the new header cell before replacing the old one, so
        /// swapping cell types keeps the column description; a null cell clears the header.
        /// </summary>
        public void setHeaderCell(NSCell cell) {
            if ((cell != null) && (_headerCell != null))
                cell.setStringValue(_headerCell.stringValue());
            _headerCell = cell;
        }

        public Single width() { return _width; }
        public HorizontalAlignment alignment() { return _alignment; }

        public void setWidth(Single value) { _width = value; _initialWidth = value; }

        public NSObject identifier() {	return _columnIdentifier; }

        public void setIdentifier(NSObject anObject) { _columnIdentifier = anObject; }
        #endregion
        public NSTableColumn(String sColumnDescription, String identifier, Single width) : this(sColumnDescription, identifier, width, HorizontalAlignment.Left) {
        }

        /// <summary>
        /// Default column: left aligned, empty title and identifier, width 30.
        /// </summary>
        public NSTableColumn() {
            _alignment = HorizontalAlignment.Left;
            _headerCell.setStringValue((NSString)"");
            _columnIdentifier = (NSObject)"";
            _width = 30;

        }

        public NSTableColumn(String sColumnDescription, String identifier, Single width, HorizontalAlignment alignment) {
            _alignment = alignment;
            _headerCell.setStringValue((NSString)sColumnDescription);
            _columnIdentifier = (NSString)identifier;
            _width = width;
        }


        public NSCell dataCell() { return _cell; }

        public string columnDescription {
            get { return (string)_headerCell.stringValue(); }
        }

        /// <summary>
        /// Sets only LiveResizable; UserResizable keeps its value.
        /// </summary>
        public void setResizable(bool flag) { _liveResizable = flag; }

        /// <summary>
        /// A data cell that is not an NSTextFieldCell stops DataGridTextStyle.Edit from opening an
        /// editor for this column.
        /// </summary>
        public void setDataCell(NSCell cell) {
            _cell = cell;
        }
    }
}
