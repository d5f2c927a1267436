/*
 * Draws one column of an NSTableView or NSOutlineView inside a WinForms DataGrid and runs in-place
 * text editing for it. Paint clips to the cell and asks the parent's data source for the text
 * through GetDataAndUpdateDelegate. It records the cell's rectangle and text in the row's
 * TableViewCell, then hands off to DrawCell and, for custom cells, DrawOtherCell. Edit later reads
 * that recorded rectangle to lay a borderless TextBox over the cell, so a row must have been
 * painted before it can be edited. Pressing Enter, leaving the editor or focus moving elsewhere
 * each request FinishEditingText, which reports the edit to the parent before EndEdit removes the
 * editor.
 */
using System;
using System.Drawing;

using System.Drawing.Drawing2D;
using System.Windows.Forms;
using NextStep.Definitions;

namespace NextStep{
    /// <summary>
    /// Per-row, per-column cache filled while painting: rect is where the cell was last drawn,
    /// relative to the grid control; text is the last value fetched from the data source; dataCell
    /// is the column's cell at that time.
    /// </summary>
    public class TableViewCell{
        public Rectangle rect;
        public String text;
        public NSCell dataCell;
    }

    public class DataGridTextStyle : DataGridColumnStyle {
        private NSTableView _parent;
        /// <summary>
        /// Index into the parent's tableColumns(), used both to look up the column and to pick the
        /// entry in each row's cells list.
        /// </summary>
        private int _colIndex;
        /// <summary>
        /// Selects the outline-view paths: delegate and data-source calls that pass items instead
        /// of row numbers, plus indentation and disclosure triangles in column 0.
        /// </summary>
        private bool _isForOutlineView;

        /// <summary>
        /// Returns the editor's text and removes the editor, or returns "" when none is open. The
        /// handlers and the focus hook are detached before the editor is hidden and disposed, so
        /// those steps raise no further finish requests.
        /// </summary>
        public string EndEdit(){
            if (_text == null)
                return "";
            string text = _text.Text;
            // Kept in a local because _text is cleared before the control is removed and disposed.
            System.Windows.Forms.TextBox editor = _text;
            _text.Visible = false;
            _text.Leave -= new EventHandler(_text_Leave);
            _text.KeyPress -= new KeyPressEventHandler(_text_KeyPress);

            NSApplication.NSApp.controlGotFocus -= new NSApplication.ControlGotFocusEventHandler(NSApp_controlGotFocus);
            _text = null;
            _parent._editingMode = false;
            editor.Parent.Controls.Remove(editor);
            editor.Dispose();
            return text;
        }

        /// <summary>
        /// Static, so one editor is shared by every instance of this column style; starting an edit
        /// in any column replaces an editor open in another.
        /// </summary>
        private static System.Windows.Forms.TextBox _text;
        /// <summary>
        /// Row passed to the parent's CellTextEdited when editing finishes.
        /// </summary>
        private int _currentRowBeingEdited;

        /// <summary>
        /// Opens the editor on a visible row only if all of these hold: the column's data cell is
        /// an NSTextFieldCell, the column is Editable, and the parent has a delegate. That delegate
        /// must also implement the shouldEdit selector and return true. A delegate without the
        /// selector leaves editing off.
        /// </summary>
        public void Edit(int row) {
            NSTableColumn col = (NSTableColumn)_parent.tableColumns().objectAtIndex(_colIndex);
            if (!(col.dataCell() is NSTextFieldCell)) {
                return;
            }

            TableViewItem item = ((TableViewItem)_parent.visibleRows[row]);
            bool shouldEdit = false;
            if (col.Editable && (_parent.delegate_() != null)) {
                SEL eventToCheck;
                if (_isForOutlineView)
                    eventToCheck = new SEL("outlineView:shouldEditTableColumn:item:");
                else
                    eventToCheck = new SEL("tableView:shouldEditTableColumn:row:");
                // Outline views pass the row's item and table views pass the row index, matching
                // the selector chosen above.
                if (_parent.delegate_().respondsToSelector(eventToCheck))
                    if (_isForOutlineView)
                        shouldEdit = (bool)_parent.delegate_().call(eventToCheck,new object[]{_parent,col,((OutlineViewItem)item).item});
                    else
                        shouldEdit = (bool)_parent.delegate_().call(eventToCheck,new object[]{_parent,col,row});
            }

            if (!shouldEdit) {
                return;
            }

            // The cell's dataCell is filled only by GetDataAndUpdateDelegate, so a row that has
            // not yet been painted or fetched is skipped.
            TableViewCell cell = (TableViewCell)((TableViewItem)_parent.visibleRows[row]).cells[_colIndex];
            if (cell.dataCell == null) {
                return;
            }
            System.Windows.Forms.TextBox text = new System.Windows.Forms.TextBox();
            
            _currentRowBeingEdited = row;
            // An editor already open, possibly from another column, is removed and disposed
            // without its text being reported to the parent.
            if (_text != null) { 
                _text.Parent.Controls.Remove(_text);
                _text.Dispose();
            }
            _text = text;
            _text.Leave += new EventHandler(_text_Leave);
            _text.KeyPress += new KeyPressEventHandler(_text_KeyPress);
            
            _parent._editingMode = true;
            // The editor is added as a sibling of the grid control, so the grid-relative cell
            // rectangle is shifted by the grid's Left and Top below. For example, a cell at (40,
            // 18) in a grid at (10, 50) puts the box at (50, 68).
            _parent.winControl.Parent.Controls.Add(text);
            
            text.BorderStyle = BorderStyle.None;
            Rectangle r = cell.rect;
            text.Width = r.Width;
            text.Height = r.Height + 2;
            text.Left = r.Left + _parent.winControl.Left;
            text.Top = r.Top + _parent.winControl.Top;
            
            // Loads the current text from the data source instead of the cached cell.text, which
            // also refreshes that cache.
            text.Text = GetDataAndUpdateDelegate(row);
            text.Visible = true;

            // With all text selected, the first keystroke replaces the old value.
            text.SelectAll();
            text.BringToFront();
            text.Focus();
            // From here on, any control gaining focus may end the edit through
            // NSApp_controlGotFocus.
            NSApplication.NSApp.controlGotFocus += new NSApplication.ControlGotFocusEventHandler(NSApp_controlGotFocus);
        }

        protected override int GetMinimumHeight() {
            return 10;
        }

        /// <summary>
        /// The DataGrid's own commit and edit entry points do nothing; Commit reports success so
        /// the grid proceeds. Editing runs through the public Edit(int) and FinishEditingText
        /// instead.
        /// </summary>
        protected override bool Commit(CurrencyManager dataSource, int rowNum) {
            return true;
        }

        protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly) {
        }

        protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly, string instantText) {
        }

        protected override void Edit(CurrencyManager source, int rowNum, Rectangle bounds, bool readOnly, string instantText, bool cellIsVisible) {
        }

        public DataGridTextStyle(NSTableView parent, int colIndex, bool isForOutlineView) {
            _parent = parent;
            _colIndex = colIndex;
            _isForOutlineView = isForOutlineView;
        }

        /// <summary>
        /// Each grid paint overload forwards to the internal Paint, ignoring the currency manager,
        /// brushes and alignment; the row number indexes the parent's visibleRows.
        /// </summary>
        protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, bool alignToRight) {
            Paint(g, bounds, rowNum);
        }

        protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum, Brush backBrush, Brush foreBrush, bool alignToRight) {
            Paint(g, bounds, rowNum);
        }

        /// <summary>
        /// Fills the cell background, draws the disclosure triangle for outline column 0 and then
        /// the text. Nothing is drawn when wrapper is null.
        /// </summary>
        private void DrawCell(Graphics g, Rectangle r, int row, TableViewItem wrapper, String text){
            try {
                bool isOutlineViewSpecialCase = _isForOutlineView && _colIndex == 0;

                // A zero font size on the parent is replaced by 8 and written back, so later cells
                // reuse it.
                if (_parent.fontSizeToUse == 0)
                    _parent.fontSizeToUse = 8;
                Font font = new Font("Arial",_parent.fontSizeToUse);
                NSColor backgroundColour = null;
                NSTableColumn col = (NSTableColumn)_parent.tableColumns().objectAtIndex(_colIndex);
                NSCell dataCell = col.dataCell();

                // Background priority: the column text cell's own backgroundColor first, then
                // light gray for expandable outline rows, then RGB 255,220,220 for other outline
                // rows, then white for table views.
                if ((backgroundColour == null) && (dataCell is NSTextFieldCell) && ((NSTextFieldCell)dataCell).backgroundColor() != null)
                    backgroundColour = ((NSTextFieldCell)dataCell).backgroundColor();
                else if (_isForOutlineView && ((OutlineViewItem)wrapper).isExpandable)
                    backgroundColour = (NSColor)Color.LightGray;
                else
                    if (_isForOutlineView)
                        backgroundColour = (NSColor)Color.FromArgb(255, 220, 220);
                    else
                        backgroundColour = (NSColor)Color.White;

                if (wrapper != null) {

                    if (_parent.selectedRows.Contains(wrapper) && wrapper.canSelectItem && (row < 2))
                        Console.WriteLine("less tahn 2");


                    Brush stringBrush;
                    // The selection highlight needs the row to be both selected and selectable,
                    // and is suppressed while the parent evades events or prints.
                    if (_parent.selectedRows.Contains(wrapper) 
                        && wrapper.canSelectItem 
                        && !_parent._evadeEvents 
                        && !_parent._isInMiddleOfPrint ) {
                        // Clear fills the whole clip region, which Paint set to the unindented
                        // cell bounds, so the highlight also covers the indent.
                        g.Clear(Color.Blue);
                        stringBrush = Brushes.White;
                    } else {
                        g.Clear((Color)backgroundColour);
                        stringBrush = Brushes.Black;
                    }


                    RectangleF stringRect;
                    if (isOutlineViewSpecialCase) {
                        // Expanded rows get a downward triangle with corners at (1,1), (11,1) and
                        // (6,11) from the cell's top-left corner; collapsed rows get a
                        // right-pointing one at (1,1), (11,6) and (1,11).
                        if (((OutlineViewItem)wrapper).isExpandable)
                            if (((OutlineViewItem)wrapper).isExpanded) {
                                GraphicsPath myPath = new GraphicsPath();
                                myPath.StartFigure();
                                myPath.AddLine(r.Left + 1, r.Top + 1, r.Left + 11, r.Top + 1);
                                myPath.AddLine(r.Left + 11, r.Top + 1, r.Left + 6, r.Top + 11);
                                myPath.AddLine(r.Left + 6, r.Top + 11, r.Left + 1, r.Top + 1);
                                myPath.CloseAllFigures();
                                g.FillPath(Brushes.DarkGray, myPath);
                            } else{
                                GraphicsPath myPath = new GraphicsPath();
                                myPath.StartFigure();
                                myPath.AddLine(r.Left + 1, r.Top + 1, r.Left + 11, r.Top + 6);
                                myPath.AddLine(r.Left + 11, r.Top + 6, r.Left + 1, r.Top + 11);
                                myPath.AddLine(r.Left + 1, r.Top + 11, r.Left + 1, r.Top + 1);
                                myPath.CloseAllFigures();
                                g.FillPath(Brushes.DarkGray, myPath);
                            }

                        // Text in outline column 0 starts 14 pixels to the right, past the
                        // triangle area, whether or not the row is expandable.
                        stringRect = new RectangleF(r.X + 14, r.Y, r.Width, r.Height);
                    } else {
                        stringRect = new RectangleF(r.X, r.Y, r.Width, r.Height);

                    }

                    g.DrawString(text, font, stringBrush, stringRect);
                }
            }catch(Exception e){
                throw e;
            }
        }

        /// <summary>
        /// Lets a non-text NSCell draw itself into g. The parent's back-buffer context and the
        /// cell's drawing context point at g only during drawWithFrame and are restored afterwards,
        /// so other drawing keeps its own target.
        /// </summary>
        private void DrawOtherCell(Graphics g, Rectangle rClip, int row, NSTableColumn col, TableViewItem wrapper, String text){
            NSCell dataCell = col.dataCell();
            if (dataCell != null) {
                System.Drawing.Graphics OldBackBufferContext = this._parent._backBufferContext;
                this._parent._backBufferContext = g;
                // Converts the top-left-origin WinForms rectangle into a flipped-Y NSRect against
                // the grid control's size before the cell draws.
                NSRect X_rClipc1 = NSGraphicsContext.FlipY_Rect((RectangleF)(NSRect)rClip, _parent.winControl.Bounds.Size);
                dataCell._currentContextForDrawing = g;
                dataCell.drawWithFrame(X_rClipc1, this._parent);
                dataCell._currentContextForDrawing = null;
                this._parent._backBufferContext = OldBackBufferContext;
            }
        }


        /// <summary>
        /// Fetches the display text for a row from the parent's data source, caches it together
        /// with the column's data cell in the row's TableViewCell, and returns it. Null and DBNull
        /// become Constants_NS.EmptyString; a row whose item.row is null is not queried and yields
        /// "".
        /// </summary>
        public String GetDataAndUpdateDelegate(int row){
            String text = "";

            TableViewItem item = (TableViewItem)_parent.visibleRows[row];

            object text2;
            // Outline views are asked by item through INSOutlineViewDataSource and table views by
            // row index through INSTableDataSource; the cast throws if the data source lacks the
            // matching interface.
            if (item.row != null) {
                if (this._isForOutlineView)
                    text2 = ((INSOutlineViewDataSource)((NSOutlineView)this._parent).dataSource()).outlineView_objectValueForTableColumn_byItem((NSOutlineView)this._parent, (NSTableColumn)this._parent.tableColumns().objectAtIndex(this._colIndex), ((OutlineViewItem)item).item);
                else
                    text2 = ((INSTableDataSource)this._parent.dataSource()).tableView_objectValueforTableColumn_row(this._parent, (NSTableColumn)this._parent.tableColumns().objectAtIndex(this._colIndex), row);
                text = (string)Constants_NS.EmptyString;
                if ((text2 != DBNull.Value) && (text2 != null))
                    text = text2.ToString();
            }
            NSTableColumn col2 = (NSTableColumn)_parent.tableColumns().objectAtIndex(_colIndex);
            // When the row has no cells list, nothing is cached.
            if ((((TableViewItem)this._parent.visibleRows[row]).cells != null)) {
                TableViewCell cell = (TableViewCell)((TableViewItem)_parent.visibleRows[row]).cells[_colIndex];
                cell.text = text;
                cell.dataCell = col2.dataCell();
            }
            return text;
        }
        /// <summary>
        /// Clips to rClip and clears it white, works out the drawing rectangle, refreshes the text
        /// and the recorded cell rectangle, then draws. Returns early when there are no visible
        /// rows or row is past the end.
        /// </summary>
        internal void Paint(System.Drawing.Graphics g, Rectangle rClip, int row) {
            NSTableColumn col = (NSTableColumn)_parent.tableColumns().objectAtIndex(_colIndex);
            if (_parent.visibleRows.Count == 0)
                return;
            Region OldClip = g.Clip;
            g.Clip = new Region(rClip);
            g.Clear(Color.White); 

            TableViewItem item;
            Rectangle r;

            if (_isForOutlineView && _colIndex == 0) {
                if (row >= ((NSOutlineView)_parent).visibleRows.Count)
                    return;

                item = (TableViewItem)((NSOutlineView)_parent).visibleRows[row];
                // Outline column 0 is indented 15 pixels per level: level 2 shifts the rectangle
                // 30 pixels right and narrows it by 30.
                int indent = ((OutlineViewItem)item).indentLevel * 15;
                r = new Rectangle(rClip.X + indent, rClip.Y, rClip.Width - indent, rClip.Height);
            } else {
                if (row >= _parent.visibleRows.Count)
                    return;
                item = (TableViewItem)_parent.visibleRows[row];
                r = new Rectangle(rClip.X, rClip.Y, rClip.Width, rClip.Height);
            }

            String text1 = GetDataAndUpdateDelegate(row);
            if (((TableViewItem)_parent.visibleRows[row]).cells != null) {
                TableViewCell cell = (TableViewCell)((TableViewItem)_parent.visibleRows[row]).cells[_colIndex];
                // Recording the rectangle here is what lets Edit place its editor over this cell.
                cell.rect = r;
            }

            DrawCell(g, r, row, item, text1);
            // The test is on the exact runtime type name. Only cells whose class is named neither
            // NSTextFieldCell nor NSCell get the extra DrawOtherCell pass on top of DrawCell's
            // text, so a subclass with any other name counts as custom.
            if ((((System.Reflection.MemberInfo)col.dataCell().GetType()).Name != "NSTextFieldCell") && (((System.Reflection.MemberInfo)col.dataCell().GetType()).Name != "NSCell"))
                DrawOtherCell(g, r, row, col, item, text1);

            g.Clip = OldClip;
        }

        protected override void Paint(Graphics g, Rectangle bounds, CurrencyManager source, int rowNum) {
            Paint(g, bounds, rowNum);
        }

        protected override void Abort(int rowNum) {
        }

        protected override int GetPreferredHeight(Graphics g, object value) {
            return 10;
        }

        protected override Size GetPreferredSize(Graphics g, object value) {
            return new Size(10, 10);
        }

        /// <summary>
        /// Set while FinishEditingText runs, so a Leave raised during that work does not request a
        /// second finish.
        /// </summary>
        private bool _alreadyInLeaveEvent = false;
        private void _text_Leave(object sender, EventArgs e) {
            // An ended editor stays a hidden child; its leaving (when the next editor takes the focus) ends nothing.
            if (_alreadyInLeaveEvent || sender != _text)
                return;
            
            // Finishing is requested through NSApp.ProcessWindowsEvent by the selector name
            // FinishEditingText, not called directly.
            SEL eventLeave = new SEL("FinishEditingText");
            NSApplication.NSApp.ProcessWindowsEvent(this, eventLeave, new object[] { });
        }

        /// <summary>
        /// Only Enter (carriage return) finishes the edit; other keys are left to the TextBox.
        /// </summary>
        private void _text_KeyPress(object sender, KeyPressEventArgs e) {
            if (e.KeyChar == '\r') {
                SEL eventEnter = new SEL("FinishEditingText");
                NSApplication.NSApp.ProcessWindowsEvent(this, eventEnter, new object[] { });
            }
        }


        /// <summary>
        /// Reports the edited row and column to the parent first, while the editor still exists,
        /// then closes the editor if it is still open. The flag is cleared in finally even if the
        /// parent throws.
        /// </summary>
        public void FinishEditingText() {
            try {
                _alreadyInLeaveEvent = true;
                _parent.CellTextEdited(this, _currentRowBeingEdited, _colIndex);
                if (_text != null)
                    EndEdit();
            } finally {
                _alreadyInLeaveEvent = false;
            }
        }

        /// <summary>
        /// Ends the edit when focus lands on another control, except during a left-mouse-up event;
        /// with no current event, nothing happens.
        /// </summary>
        private void NSApp_controlGotFocus(NSObject sender) {
            if (_text == null)
                return;
            if ((NSApplication.NSApp.currentEvent() != null) && (NSApplication.NSApp.currentEvent().type() != NSEventType.NSLeftMouseUp))
                FinishEditingText();
        }
    }
}
