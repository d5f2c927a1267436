using System;
using System.Drawing;
using System.Windows.Forms;
using System.Data;
using System.Collections;

using NextStep.Definitions;

namespace NextStep {
    public class NSTableView : NSControl {
        public bool _evadeEvents;
        protected DataGridCell _lastCellOfMouseClick;

        public ArrayList _rows = new ArrayList();
        public DataTable _dataTable = new DataTable("main");
        protected Hashtable _columns = new Hashtable();
        protected NSArray _columnsInArray = new NSArray();
        protected INSTableDataSource _dataSource, _tableDataSource;
        protected ArrayList _selectedRows = new ArrayList();
        public int _currentlySelectedRow = -1;
        public int fontSizeToUse;
        public bool _editingMode = false;
        private bool _alreadyInSelectionChangeEvent;

        public bool _isInMiddleOfPrint;

        /// <summary>
        /// Keyboard events are claimed only while a cell is being edited.
        /// </summary>
        public override bool HandlesKeyboardEvents {
            get {
                return _editingMode;
            }
            set {
                base.HandlesKeyboardEvents = value;
            }
        }

        public NSTableView()
            : this(CreateDataGrid(), null) {
        }
        public ArrayList selectedRows {
            get { return _selectedRows; }
        }

        public override PrintResults PrintRect(NSRect rect, NSPrintInfo info, System.Drawing.Printing.PrintPageEventArgs e, System.Drawing.Graphics g, int currentPrintPageNumber) {
            try {
                PrintResults results = new PrintResults();
                NSRect rect2 = new NSRect();
                int width;
                int height;
                int xValue = 0;
                int yValue = 0;
                int counter = 0;

                // This flag is set only for the length of this call. The finally block clears it
                // even if painting throws.
                _isInMiddleOfPrint = true;
                float topOfMargin = e.MarginBounds.Height;
                float rightPage = e.MarginBounds.Width;
                // Pages are stacked vertically, so page n starts n margin-heights down the table.
                // For example, a 900-unit margin area on page 2 gives an offset of 1800, and the
                // row at yValue 1800 lands on that page's top margin.
                float currentTopOfMargin = (topOfMargin * currentPrintPageNumber);

                // Calculate the total width of the columns and push to center based
                // on pageWidth.
                float totalWidth = 0;
                foreach (DataGridTextStyle dgColumn in winControl.TableStyles[0].GridColumnStyles) {
                    totalWidth += dgColumn.Width;
                }

                // This centers the columns horizontally. For example, an 800 page width with 600
                // of columns leaves 100 on each side. A table wider than the page gives a negative
                // value, so it is clamped to 0 and the table starts at the left margin.
                float dataGridMargin = (rightPage - totalWidth) / 2;
                if (dataGridMargin < 0) {
                    dataGridMargin = 0;
                }

                height = winControl.PreferredRowHeight;
                foreach (TableViewItem item in visibleRows) {
                    xValue = 0; // new print line, so reset.
                    foreach (DataGridTextStyle dgColumn in winControl.TableStyles[0].GridColumnStyles) {
                        width = dgColumn.Width;
                        rect2.origin.x = xValue + (float)info.leftMargin() + dataGridMargin;
                        rect2.origin.y = yValue - currentTopOfMargin + e.MarginBounds.Top;
                        rect2.size.width = width;
                        rect2.size.height = height;
                        // Every row still advances xValue and yValue, but only cells whose top
                        // falls inside this page's margins are painted. Rows belonging to earlier
                        // or later pages are skipped.
                        if (rect2.origin.y >= e.MarginBounds.Top) {
                            if (rect2.origin.y <= e.MarginBounds.Bottom) {
                                dgColumn.Paint(g, (Rectangle)rect2, (int)counter);
                            }
                        }
                        xValue = xValue + width;
                    }
                    yValue += height;
                    counter++;
                }

                // More pages are needed when the rows run past the bottom of the current page.
                // With a 900 margin height on page 0, 40 rows of 25 give yValue 1000, which is
                // more than 900, so printing continues.
                if ((yValue - currentTopOfMargin) > topOfMargin) {
                    results.hasMorePages = true;
                } else {
                    results.hasMorePages = false;
                }

                return results;
            } finally {
                _isInMiddleOfPrint = false;
            }
        }

        protected override void _winControl_MouseClick(object sender, EventArgs e) {
            // After the first click, a click is passed on only if it lands on the same cell as the
            // previous one.
            if (_mouseClickCount > 0) {
                // Outlook Express Bug catcher.
                //
                // If you click the mouse down once, then it appears that the mouse click
                // event is triggered on the first click.
                // 
                // After this goof-up, it seems to always checks for doubles.  If you single 
                // click twice though, you'll notice that the second gets skipped.
                //
                // ' This method was designed to address this issue.
                if (_lastCellOfMouseClick.RowNumber != winControl.CurrentCell.RowNumber || _lastCellOfMouseClick.ColumnNumber != winControl.CurrentCell.ColumnNumber) {
                    return;
                }
            }
            // The clicked cell is remembered for the comparison on the next click.
            _lastCellOfMouseClick = winControl.CurrentCell;
            base._winControl_MouseClick(sender, e);
        }
        public int selectedRow() {
            return _currentlySelectedRow;
        }

        public int columnAtPoint(NSPoint point) {
            float width = 0;
            int counter = 0;
            foreach (NSTableColumn col in _columnsInArray.winArray) {
                width += col.width();
                // The point falls in the first column whose cumulative right edge reaches point.x.
                // A point beyond all the columns gives -1.
                if (point.x <= width) {
                    return counter;
                }
                counter++;
            }
            return -1;
        }
        void winControl_CurrentCellChanged(object sender, EventArgs e) {
            // Handling the change can move the current cell again. This guard drops nested
            // CurrentCellChanged events until the outer one finishes, and the finally block always
            // clears it.
            if (_alreadyInSelectionChangeEvent) {
                return;
            }
            _alreadyInSelectionChangeEvent = true;
            try {
                try {
                    NSApplication.NSApp.ProcessWindowsEvent(this, new SEL("HandleCellChanged"), e);
                } catch (Exception ex) {
                    throw ex;
                }
            } finally {
                _alreadyInSelectionChangeEvent = false;
            }
        }

        protected void toggleRowSelected(int rowNumber) {
            if (debug_id == "detailsView") {
                Console.WriteLine("");
            }
            TableViewItem currentItem = (TableViewItem)visibleRows[rowNumber];
            // Rows whose canSelectItem is false never change the selection.
            if (currentItem.canSelectItem) {
                bool standardSelect = false;
                if (NSApplication.NSApp.currentKeyState.ctrlIsDown) {
                    // With Ctrl held down, the clicked row is toggled in or out of the selection,
                    // and the other selected rows stay as they are.
                    if (_selectedRows.Contains(currentItem)) {
                        _selectedRows.Remove(currentItem);
                    } else {
                        _selectedRows.Add(currentItem);
                    }
                } else if (NSApplication.NSApp.currentKeyState.shiftIsDown) {
                    // With Shift held down and nothing selected yet, the click acts as a plain
                    // single selection.
                    if (selectedRows.Count == 0) {
                        standardSelect = true;
                    } else {
                        bool first = false;
                        bool doSelect = false;

                        TableViewItem lastItem;
                        lastItem = (TableViewItem)selectedRows[selectedRows.Count - 1];

                        foreach (TableViewItem item in visibleRows) {
                            // The range runs between the most recently added selected row and the
                            // clicked row, in visible order. first becomes true at whichever
                            // endpoint comes first. The second endpoint sets doSelect so that
                            // endpoint is added too, and then the range closes. Rows that cannot
                            // be selected are skipped, and rows already selected are not added
                            // twice.
                            if (item == currentItem || item == lastItem)
                                if (first || currentItem == lastItem) {
                                    first = false;
                                    doSelect = true;
                                } else {
                                    first = true;
                                }
                            if (first || doSelect) {
                                doSelect = false;
                                if (!_selectedRows.Contains(item) && item.canSelectItem)
                                    _selectedRows.Add(item);
                            }
                        }
                    }
                } else {
                    standardSelect = true;
                }

                // Without Ctrl or Shift, the selection is replaced by the clicked row alone.
                if (standardSelect) {
                    // Use a standard 'select' operation if we are not doing ctrl or shift selects.
                    _selectedRows.Clear();
                    _selectedRows.Add(currentItem);
                }
                NSGraphicsContext.currentContext().InvalidateControl(winControl);
            }
        }

        public virtual ArrayList visibleRows { get { return _rows; } }

        // If you are going to use mouseDraggedCallback, then you should override this method.
        //
        // Then you'll have this method call the base's version and then, depending on whether there
        // is a new selections, do whatever you want.
        protected virtual void HandleCellChangedNotifications() {
            if (_evadeEvents) {
                return;
            }
            // The current column's style fetches the data for the selected row before any listener
            // is told about the change.
            DataGridTextStyle aStyle = (DataGridTextStyle)winControl.TableStyles[0].GridColumnStyles[winControl.CurrentCell.ColumnNumber];
            aStyle.GetDataAndUpdateDelegate(_currentlySelectedRow);

            if (_delegate != null) {
                // We never send out for NSOutlineView.  See below.
                if (GetType().Name == "NSTableView") {
                    NSNotification notification = new NSNotification(Constants_NS.NSTableViewSelectionDidChangeNotification, this, null);
                    SEL sel = new SEL("tableViewSelectionDidChange:");
                    if (_delegate.respondsToSelector(sel)) {
                        _delegate.call(sel, notification);
                    }
                }
            }

            // Note: Outline Views do not have a notificationCenter listener!!!
            // This does appear to be intended.  However, anyone using an OutlineView can do
            // the standard NotificationCenter process and it will 'work'.
            if (GetType().Name == "NSTableView") {
                NSNotificationCenter.defaultCenter().postNotificationName(Constants_NS.NSTableViewSelectionDidChangeNotification, this);
            }

            // The cell's control target and action fire only while a mouse button is down.
            // Keyboard or programmatic cell changes do not invoke them.
            if (NSApplication.NSApp.currentKeyState.leftMouseIsDown || NSApplication.NSApp.currentKeyState.rightMouseIsDown) {
                // Even though this only works for the cells in Tiger, you can just convert those controls into cells
                // when you are doing the Tiger handling.  This way it supports both.
                TableViewCell selectedCell = (TableViewCell)((TableViewItem)visibleRows[winControl.CurrentCell.RowNumber]).cells[winControl.CurrentCell.ColumnNumber];
                if (selectedCell.dataCell != null) {
                    if (selectedCell.dataCell.controlView() != null) {
                        if (selectedCell.dataCell.controlView() is NSControl) {
                            ((NSControl)selectedCell.dataCell.controlView()).callTargetAndAction();
                        }
                    }
                }
            }
        }
        public virtual void HandleCellChanged() {
            TableViewItem selectedItem;
            selectedItem = (TableViewItem)_rows[winControl.CurrentCell.RowNumber];
            if (selectedItem.canSelectItem) {
                // The current row is recorded before the selection is toggled, because
                // toggleRowSelected and the notifications read it.
                _currentlySelectedRow = winControl.CurrentCell.RowNumber;
                toggleRowSelected(_currentlySelectedRow);
                HandleCellChangedNotifications();
            }
        }

        public override void setDelegate(NSObject anObject) {
            base.setDelegate(anObject);
            setNeedsDisplay(true);
        }

        /// <summary>
        /// Mono's DataGrid raises no Paint, so drawRect never runs for a table; the grid repaints its
        /// cells from the data source, and a header cell's new title is handed to its column style here.
        /// </summary>
        public override void setNeedsDisplay(bool flag) {
            if (flag && winControl.TableStyles.Count > 0)
                for (int i = 0; i < winControl.TableStyles[0].GridColumnStyles.Count; i++)
                    winControl.TableStyles[0].GridColumnStyles[i].HeaderText = ((NSTableColumn)_columnsInArray.objectAtIndex(i)).columnDescription;
            base.setNeedsDisplay(flag);
        }

        protected bool isOkayToRefresh { get { return true; } }

        public override void drawRect(NSRect rect) {
            if (_needsDisplay) {
                UpdateView();
            }
        }
        public void addTableColumn(NSTableColumn column) {
            AddColumn(column);
        }

        public void removeTableColumn(NSTableColumn column) {
            _columns.Remove(column.identifier().GetHashCode());
            _columnsInArray.removeObject(column);
            if (_dataTable.Columns.Count > 0) {
                _dataTable.Columns.Remove(column.identifier().ToString());
            }
            // Styles exist only after SetUpColumns has run. The guard skips style removal before
            // then.
            if (winControl.TableStyles.Count > 0 && winControl.TableStyles[0].GridColumnStyles.Count > 0) {
                DataGridColumnStyle dgColumn = winControl.TableStyles[0].GridColumnStyles[column.identifier().ToString()];
                if (dgColumn != null) {
                    winControl.TableStyles[0].GridColumnStyles.RemoveAt(winControl.TableStyles[0].GridColumnStyles.IndexOf(dgColumn));
                }
            }
        }
        public int columnWithIdentifier(NSObject identifier) {
            int counter = 0;
            foreach (NSTableColumn col in _columnsInArray.winArray) {
                // Identifiers are matched by hash code, and the result is the position in
                // _columnsInArray, or -1 if none matches.
                if (col.identifier().GetHashCode() == identifier.GetHashCode()) return counter;
                counter++;
            }
            return -1;
        }
        public int numberOfSelectedRows() {
            return _selectedRows.Count;
        }
        protected virtual void SetUpColumns(bool isForOutlineView) {
            // The data table and styles are rebuilt only when the data table's column count, minus
            // one, differs from the number of registered columns. Otherwise the existing grid
            // columns are kept as they are.
            if ((_dataTable.Columns.Count - 1) != _columns.Count) {
                // We're going to have to destroy the dataTable and recreate it.
                //'Because there are a different amount of elements now.

                winControl.DataSource = null;
                try {
                    _dataTable.Clear();
                } catch (Exception) {
                }
                _dataTable.Columns.Clear();
                winControl.RowHeadersVisible = false;
                winControl.AllowSorting = false;

                // The grid keeps painting with the table style it was first bound to (bound again, a
                // DataGrid keeps a current style of the same mapping name), so that one style is
                // kept and only its column styles, with the columns' present widths, are rebuilt.
                if (winControl.TableStyles.Count == 0) winControl.TableStyles.Add(new DataGridTableStyle());

                winControl.TableStyles[0].GridColumnStyles.Clear();

                winControl.TableStyles[0].AllowSorting = false;
                winControl.TableStyles[0].ReadOnly = true;
                winControl.TableStyles[0].RowHeadersVisible = false;

                // Need to make the table style mapping name the same as the data table name.
                _dataTable.TableName = "main";
                // The DataGrid applies a table style only when its MappingName equals the bound
                // DataTable's name. Both must therefore stay "main".
                winControl.TableStyles[0].MappingName = "main";
                int autoEntryIdentifierNumber = 1;
                int currentNumber = 0;

                foreach (NSTableColumn col in _columnsInArray) {
                    try {
                        // currentNumber is the column's position among the registered columns. It
                        // passes the style its index in the same order as _columnsInArray.
                        DataGridTextStyle style = new DataGridTextStyle(this, currentNumber, isForOutlineView);
                        winControl.TableStyles[0].GridColumnStyles.Add(style);
                        // Give it a true database field name.
                        String identifier = col.identifier().ToString();

                        // Columns with an empty identifier get "__1", "__2" and so on, in order.
                        // This gives each one a distinct DataTable column name and style mapping.
                        if (String.Empty.Equals(identifier)) {
                            identifier = "__" + autoEntryIdentifierNumber.ToString();
                            autoEntryIdentifierNumber++;
                        }
                        style.MappingName = identifier;

                        // Apply all of our attributes.
                        String headerText = col.columnDescription;
                        style.HeaderText = (headerText);
                        style.Width = ((int)col.width());
                        style.ReadOnly = (true);
                        style.Alignment = (col.alignment());

                        // Adding a duplicate identifier here makes DataColumnCollection throw. The
                        // catch logs the message and rethrows.
                        _dataTable.Columns.Add(identifier);
                        currentNumber++;
                    } catch (Exception e) {
                        Console.WriteLine(e.Message);
                        throw e;
                    }
                }
            }
        }
        public override void sizeToFit() {
            // The client area includes the vertical scroll bar's strip, which the columns leave free.
            float clientWidth = winControl.ClientRectangle.Width - 5 - SystemInformation.VerticalScrollBarWidth;
            float amountUsed = 0.0f;
            float totalColumnWidthsUsed = 0.0f;
            float amountToUse = 0.0f;
            float percent = 0.0f;

            for (int i = 0; i <= _columns.Count - 1; i++) {
                NSTableColumn col = (NSTableColumn)(_columnsInArray.objectAtIndex(i));

                // Setup the initial width, so we can calc the percentages.
                if (col.initialWidth == 0) {
                    // The initial width is captured only once, while it is still 0. Later fits
                    // scale from that width rather than from the last fitted width, so repeated
                    // resizes do not compound.
                    col.initialWidth = col.width();
                }

                if (!col.LiveResizable) {
                    amountUsed += col.initialWidth;
                }
            }

            // This is the space left for resizable columns after the fixed ones take their initial
            // widths. The 5 and the scroll bar's strip are held back from the client width.
            amountToUse = clientWidth - amountUsed;

            for (int i = 0; i <= _columns.Count - 1; i++) {
                NSTableColumn col = (NSTableColumn)(_columnsInArray.objectAtIndex(i));
                if (col.LiveResizable) {
                    totalColumnWidthsUsed += col.initialWidth;
                }
            }

            for (int i = 0; i <= _columns.Count - 1; i++) {
                NSTableColumn col = (NSTableColumn)(_columnsInArray.objectAtIndex(i));
                if (col.LiveResizable) {
                    // Each resizable column gets a share proportional to its initial width. For
                    // example, a client width of 605 and the strip gives 600; a fixed column of 100 leaves 500;
                    // resizable columns of 100 and 300 become 125 and 375.
                    percent = col.initialWidth / totalColumnWidthsUsed;
                    col._width = percent * amountToUse;
                }
            }

            UpdateView();
        }
        public void sizeLastColumnToFit() {
            float amountUsed = 0.0f;

            // Every column except the last keeps its initial width. The last column receives
            // whatever client width remains.
            for (int i = 0; i < _columns.Count - 1; i++) {
                NSTableColumn col = (NSTableColumn)(_columnsInArray.objectAtIndex(i));
                // Setup the initial width, so we can calc the percentages.
                if (col.initialWidth == 0) {
                    col.initialWidth = col.width();
                }
                amountUsed += col.initialWidth;
            }
            NSTableColumn lastCol = (NSTableColumn)(_columnsInArray.objectAtIndex(_columns.Count - 1));
            // For example, a client width of 500 with other columns totalling 300 gives 500 - 300
            // - 5 = 195. The result is clamped to at least 1, so a narrow window never yields a
            // zero or negative width.
            float newWidth = winControl.ClientRectangle.Width - amountUsed - 5;
            if (newWidth < 1) {
                newWidth = 1;
            }
            lastCol._width = newWidth;

            UpdateView();
        }
        protected virtual void UpdateView() {
            if (!isOkayToRefresh) return;

            if (_rows.Count > 0) {
                TableViewItem item = (TableViewItem)_rows[0];
                // If the first row's cell count no longer matches the column count, the rows are
                // rebuilt from the data source before the columns are set up.
                if (item.cells.Count != tableColumns().count()) {
                    // This is a bug and one way that we can handle.  It appears that the event queue
                    // gets delayed on a refresh view call, so the notifications are off.
                    // We will not check to see if the content in the view is accurate and
                    // reload the data source if needed.
                    BuildListCallback(null);
                }
            }
            int oldCurRow;
            oldCurRow = winControl.CurrentRowIndex;

            SetUpColumns(false);

            // Data rows are recreated on every update. Each item's row reference is relinked to
            // the new DataRow in the same order as _rows.
            _dataTable.Rows.Clear();
            // Allow all of the 'rows' to put their cells into the gridView.
            int counter = 0;
            foreach (TableViewItem item in _rows) {
                DataRow row = _dataTable.NewRow();
                item.row = row;
                _dataTable.Rows.Add(row);
                counter++;
            }
            winControl.DataSource = _dataTable;

            // The previous current row is restored only if it still exists after the rebuild.
            // _evadeEvents is raised around the change so HandleCellChangedNotifications returns
            // early, and restoring the row does not count as a user selection.
            if (oldCurRow >= 0 && oldCurRow < _dataTable.Rows.Count && winControl.IsHandleCreated) {
                _evadeEvents = true;
                winControl.CurrentRowIndex = oldCurRow;
                _evadeEvents = false;
            }
        }
        public void scrollRowToVisible(int rowIndex) {
            try {
            } catch (Exception) {
                _evadeEvents = false;
            }
        }
        public virtual void setDataSource(INSTableDataSource anObject) {
            _tableDataSource = anObject;
        }
        /// <summary>
        /// Function for deselecting a particular row to
        /// unselect anything that is selected provided on the setting.
        /// </summary>
        /// <param name="row"></param>
        public void deselectRow(int row) {
            TableViewItem selectedItem;
            selectedItem = (TableViewItem)(visibleRows[row]);
            // The control is repainted only when the row was actually selected.
            if(_selectedRows.Contains(selectedItem))
            {
                _selectedRows.Remove(selectedItem);
                NSGraphicsContext.currentContext().InvalidateControl(winControl);  
            }
        }
                
        public virtual void reloadData() {
            BuildList();
        }

        public void BuildList() {
            // The rebuild is deferred until after the current run loop pass. Several reloadData
            // calls made within one pass then run after that pass instead of immediately.
            NSApplication.NSApp.RegisterMethodForCallbackAfterRunloop(BuildListCallback, null);
        }
        public void BuildListCallback(object info) {
            if (_tableDataSource == null) {
                return;
            }
            if (debug_id == "materialsView") {
                Console.WriteLine("");
            }
            // Rebuilding the rows leaves editing mode, so a pending edit is not sent for rows that
            // no longer exist.
            _editingMode = false;

            // All rows are discarded and recreated from the data source's row count. Each new row
            // gets one empty cell per registered column.
            _rows.Clear();
            int rows = _tableDataSource.numberOfRowsInTableView(this);
            for (int i = 0; i < rows; i++) {
                TableViewItem item = new TableViewItem();
                item.cells = new ArrayList();
                item.rowIndex = i;
                _rows.Add(item);
                foreach (NSTableColumn col in _columnsInArray) {
                    TableViewCell cell = new TableViewCell();
                    item.cells.Add(cell);
                }
            }
            UpdateView();
        }
        public virtual object dataSource() {
            return _tableDataSource;
        }

        internal void AddColumn(NSTableColumn col) {
            // Columns are keyed by the hash of their identifier. Hashtable.Add throws if two
            // identifiers share a hash.
            _columns.Add(col.identifier().GetHashCode(), col);
            _columnsInArray.addObject(col);
        }
        public NSArray tableColumns() {
            return _columnsInArray;
        }
        public NSTableColumn tableColumnWithIdentifier(NSObject anObject) {
            return (NSTableColumn)_columns[anObject.GetHashCode()];
        }
        protected static DataGrid CreateDataGrid() {
            return new DataGrid();
        }

        public NSEnumerator selectedRowEnumerator() {
            ArrayList newIntegerArray = new ArrayList();
            foreach (TableViewItem item in selectedRows) {
                newIntegerArray.Add(new NSNumber(item.rowIndex));
            }
            return new NSEnumerator(newIntegerArray);
        }
        public void deselectAll(NSObject sender) {
            // This only empties the selection list and does not repaint the control.
            selectedRows.Clear();
        }

        public void selectRow(int row, bool extend) {
            TableViewItem item = (TableViewItem)visibleRows[row];
            // Extending adds the row without touching the current row index. A plain select
            // replaces the selection and moves the current row.
            if (extend) {
                if (!_selectedRows.Contains(item)) {
                    _selectedRows.Add(item);
                }
            } else {
                _currentlySelectedRow = row;
                _selectedRows.Clear();
                _selectedRows.Add(item);
            }
            NSGraphicsContext.currentContext().InvalidateControl(winControl);
        }

        public NSTableView(DataGrid control, NSWindow parentWindow)
            : base(control, parentWindow) {
            control.DataSource = _dataTable;

            winControl.AllowSorting = false;
            winControl.AllowNavigation = false;
            winControl.ReadOnly = true;

            winControl.MouseUp += new MouseEventHandler(winControl_MouseUp);
            winControl.MouseDown += new MouseEventHandler(winControl_MouseDown);
            winControl.CurrentCellChanged += new EventHandler(winControl_CurrentCellChanged);
            winControl.Resize += new EventHandler(winControl_Resize);
            winControl.DoubleClick += new EventHandler(winControl_DoubleClick);
            winControl.Scroll += new EventHandler(winControl_Scroll);

            implementsDrawRect = true;
        }

        public DataGrid winControl {
            get {
                return (DataGrid)base.winControl;
            }
        }

        /// <summary>
        /// A click on the grid's current cell changes no cell, so the grid reports none; when the
        /// program has selected another row (selectRow), the click selects this one, as in Cocoa.
        /// </summary>
        void winControl_MouseDown(object sender, MouseEventArgs e) {
            DataGrid.HitTestInfo hit = winControl.HitTest(e.X, e.Y);
            if (hit.Type == DataGrid.HitTestType.Cell && hit.Row == winControl.CurrentCell.RowNumber && hit.Column == winControl.CurrentCell.ColumnNumber && hit.Row != _currentlySelectedRow)
                NSApplication.NSApp.ProcessWindowsEvent(this, new SEL("HandleCellChanged"), e);
        }

        void winControl_MouseUp(object sender, MouseEventArgs e) {
            NSApplication.NSApp.ProcessWindowsEvent(this, new SEL("HandleClick:"), e);
        }

        public virtual void HandleClick(MouseEventArgs e) {
            // The delegate is told of a column click only when the current cell is in column 0.
            if (winControl.CurrentCell.ColumnNumber == 0 && _delegate != null) {
                SEL sel = new SEL("tableView:didClickTableColumn:");
                if (_delegate.respondsToSelector(sel)) {
                    NSTableColumn col = (NSTableColumn)_columnsInArray.objectAtIndex(winControl.CurrentCell.ColumnNumber);
                    if (col != null) {
                        _delegate.call(sel, this, col);
                        _mouseClickCount = 0;
                    }
                }
            }
        }

        void winControl_Resize(object sender, EventArgs e) {
            NSApplication.NSApp.ProcessWindowsEvent(this, new SEL("sizeToFit"), e);
        }

        internal virtual void CellTextEdited(DataGridTextStyle sender, int row, int col) {
            // Edits are forwarded only while in editing mode. Outside it the edit is not ended and
            // the delegate is not called.
            if (!_editingMode) return;
            String newValue = sender.EndEdit();
            SEL sel = new SEL("tableView:setObjectValue:forTableColumn:row:");
            if (_delegate != null && _delegate.respondsToSelector(sel)) {
                _delegate.call(sel, this, NSObject.ns(newValue), _columnsInArray.winArray[col], row);
            }
        }

        void winControl_DoubleClick(object sender, EventArgs e) {
            // The selected row and current column are bounds-checked before an edit starts. With
            // nothing selected, selectedRow is -1 and a double-click does nothing.
            if (selectedRow() > -1 && selectedRow() < visibleRows.Count) {
                TableViewItem item = (TableViewItem)(visibleRows[selectedRow()]);
                int columnNumber = winControl.CurrentCell.ColumnNumber;
                if (item.cells != null && columnNumber > -1 && columnNumber < item.cells.Count) {
                    TableViewCell cell = (TableViewCell)item.cells[columnNumber];
                    DataGridTextStyle style = (DataGridTextStyle)winControl.TableStyles[0].GridColumnStyles[columnNumber];
                    style.Edit(item.rowIndex);
                }
            }
        }
        void winControl_Scroll(object sender, EventArgs e) {
            // Scrolling ends every column's edit and leaves editing mode.
            if (_editingMode) {
                foreach (DataGridTextStyle style in winControl.TableStyles[0].GridColumnStyles)
                    style.EndEdit();
                _editingMode = false;
            }
        }
    }
}
