using System.Collections;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using NextStep.Definitions;

namespace NextStep {
    /// <summary>
    /// A table view over a tree. The rows are the data source's items flattened in display
    /// order: each expanded item is followed by its children, one indent level deeper. The rows
    /// are rebuilt at once on reloadData, reloadItem, expand and collapse, so row lookups right
    /// after them see the new rows; the selection is kept by item. The data source is reached
    /// through INSOutlineViewDataSource, and edits go back by the selector
    /// outlineView:setObjectValue:forTableColumn:byItem: (a method of that joined name, or one
    /// named outlineView with four parameters).
    /// </summary>
    public class NSOutlineView : NSTableView {
        private static NSString SelectionDidChangeNotification = NSObject.ns("NSOutlineViewSelectionDidChangeNotification");
        private static NSString ItemDidCollapseNotification = NSObject.ns("NSOutlineViewItemDidCollapseNotification");

        protected INSOutlineViewDataSource _outlineDataSource;
        private ArrayList _expandedItems = new ArrayList();
        private float _indentationPerLevel = 15;
        private NSTableColumn _outlineTableColumn;

        public NSOutlineView(DataGrid control, NSWindow parentWindow) : base(control, parentWindow) {
            control.HandleCreated += new System.EventHandler(winControl_HandleCreated);
        }

        public void setDataSource(INSOutlineViewDataSource anObject) { _outlineDataSource = anObject; }
        public override object dataSource() { return _outlineDataSource; }

        /// <summary>
        /// Stored only: the indent is drawn 15 pixels a level and the disclosure triangle in the
        /// first column.
        /// </summary>
        public void setIndentationPerLevel(float indentationPerLevel) { _indentationPerLevel = indentationPerLevel; }
        public void setOutlineTableColumn(NSTableColumn outlineTableColumn) { _outlineTableColumn = outlineTableColumn; }

        public override void reloadData() {
            _editingMode = false;
            refreshRows();
        }

        public void reloadItem(NSObject item, bool reloadChildren) { refreshRows(); }

        #region Rows
        public int numberOfRows() { return _rows.Count; }

        /// <summary>
        /// Null for a row that does not exist (-1 included).
        /// </summary>
        public NSObject itemAtRow(int row) {
            return row >= 0 && row < _rows.Count ? ((OutlineViewItem)_rows[row]).item : null;
        }

        public int rowForItem(NSObject item) {
            for (int i = 0; i < _rows.Count; i++)
                if (ReferenceEquals(((OutlineViewItem)_rows[i]).item, item)) return i;
            return -1;
        }

        public int levelForRow(int row) {
            return row >= 0 && row < _rows.Count ? ((OutlineViewItem)_rows[row]).indentLevel : -1;
        }

        /// <summary>
        /// The row under aPoint (view coordinates), or -1.
        /// </summary>
        public int rowAtPoint(NSPoint aPoint) {
            float y = isFlipped() ? aPoint.y : winControl.ClientSize.Height - aPoint.y;
            return winControl.HitTest((int)aPoint.x, (int)y).Row;
        }

        private static int indexOf(ArrayList list, object item) {
            for (int i = 0; i < list.Count; i++)
                if (ReferenceEquals(list[i], item)) return i;
            return -1;
        }

        private bool shouldSelectItem(NSObject item) {
            SEL sel = new SEL("outlineView:shouldSelectItem:");
            return _delegate == null || !_delegate.respondsToSelector(sel) || (bool)_delegate.call(sel, this, item);
        }

        /// <summary>
        /// Rebuilds the rows from the data source, keeping the selected items selected.
        /// </summary>
        private void BuildRows() {
            ArrayList selected = new ArrayList();
            foreach (OutlineViewItem row in _selectedRows) selected.Add(row.item);
            NSObject current = itemAtRow(_currentlySelectedRow);
            _rows.Clear();
            _selectedRows.Clear();
            if (_outlineDataSource != null) AddChildren(null, 0, selected);
            _currentlySelectedRow = current != null ? rowForItem(current) : -1;
        }

        private void AddChildren(NSObject parent, int level, ArrayList selected) {
            int count = _outlineDataSource.outlineView_numberOfChildrenOfItem(this, parent);
            for (int i = 0; i < count; i++) {
                OutlineViewItem row = new OutlineViewItem();
                row.item = _outlineDataSource.outlineView_child_ofItem(this, i, parent);
                row.indentLevel = level;
                row.rowIndex = _rows.Count;
                row.isExpandable = _outlineDataSource.outlineView_isItemExpandable(this, row.item);
                row.isExpanded = row.isExpandable && indexOf(_expandedItems, row.item) >= 0;
                row.canSelectItem = shouldSelectItem(row.item);
                row.cells = new ArrayList();
                foreach (NSTableColumn col in _columnsInArray) row.cells.Add(new TableViewCell());
                _rows.Add(row);
                if (indexOf(selected, row.item) >= 0) _selectedRows.Add(row);
                if (row.isExpanded) AddChildren(row.item, level + 1, selected);
            }
        }

        /// <summary>
        /// Rebuilds the rows and the grid; the grid's own current-cell changes meanwhile are not
        /// taken as the user's selection. A grid without a window handle yet (Mono's DataGrid
        /// cannot move its current row then) gets its rows when the handle is made.
        /// </summary>
        private void refreshRows() {
            BuildRows();
            if (winControl.IsHandleCreated) UpdateGrid();
        }

        /// <summary>As Cocoa's, the view asks its data source for its rows when it is first shown.</summary>
        private void winControl_HandleCreated(object sender, System.EventArgs e) { refreshRows(); }

        private void UpdateGrid() {
            bool evade = _evadeEvents;
            _evadeEvents = true;
            try {
                base.UpdateView();
            } finally {
                _evadeEvents = evade;
            }
        }

        protected override void UpdateView() {
            if (_rows.Count > 0 && ((TableViewItem)_rows[0]).cells.Count != tableColumns().count()) BuildRows();
            // Mono's DataGrid refuses a current row before it has a window; HandleCreated fills it.
            if (winControl.IsHandleCreated) base.UpdateView();
        }

        protected override void SetUpColumns(bool isForOutlineView) { base.SetUpColumns(true); }
        #endregion

        #region Expanding and collapsing
        public bool isExpandable(NSObject item) { return _outlineDataSource.outlineView_isItemExpandable(this, item); }

        public bool isItemExpanded(NSObject item) { return indexOf(_expandedItems, item) >= 0; }

        public void expandItem(NSObject item) { expandItem_expandChildren(item, false); }

        /// <summary>
        /// The delegate gets outlineViewItemDidExpand: (and the default centre the notification)
        /// for each item newly expanded, after the rows are rebuilt.
        /// </summary>
        public void expandItem_expandChildren(NSObject item, bool expandChildren) {
            ArrayList expanded = new ArrayList();
            MarkExpanded(item, expandChildren, expanded);
            if (expanded.Count == 0) return;
            refreshRows();
            foreach (NSObject each in expanded) {
                NSNotification notification = new NSNotification(Constants_NS.NSOutlineViewItemDidExpandNotication, this, null);
                Tell("outlineViewItemDidExpand:", notification);
                NSNotificationCenter.defaultCenter().postNotificationName(Constants_NS.NSOutlineViewItemDidExpandNotication, this);
            }
        }

        private void MarkExpanded(NSObject item, bool expandChildren, ArrayList expanded) {
            if (!isExpandable(item)) return;
            if (indexOf(_expandedItems, item) < 0) {
                _expandedItems.Add(item);
                expanded.Add(item);
            }
            if (!expandChildren) return;
            int count = _outlineDataSource.outlineView_numberOfChildrenOfItem(this, item);
            for (int i = 0; i < count; i++)
                MarkExpanded(_outlineDataSource.outlineView_child_ofItem(this, i, item), true, expanded);
        }

        /// <summary>
        /// Collapsing leaves the children's own expanded state as it was unless collapseChildren.
        /// </summary>
        public virtual void collapseItem(NSObject item, bool collapseChildren) {
            int index = indexOf(_expandedItems, item);
            if (index < 0) return;
            _expandedItems.RemoveAt(index);
            if (collapseChildren) CollapseChildren(item);
            refreshRows();
            Tell("outlineViewItemDidCollapse:", new NSNotification(ItemDidCollapseNotification, this, null));
        }

        private void CollapseChildren(NSObject item) {
            int count = _outlineDataSource.outlineView_numberOfChildrenOfItem(this, item);
            for (int i = 0; i < count; i++) {
                NSObject child = _outlineDataSource.outlineView_child_ofItem(this, i, item);
                int index = indexOf(_expandedItems, child);
                if (index < 0) continue;
                _expandedItems.RemoveAt(index);
                CollapseChildren(child);
            }
        }
        #endregion

        #region Events
        private void Tell(string selector, NSNotification notification) {
            SEL sel = new SEL(selector);
            if (_delegate != null && _delegate.respondsToSelector(sel)) _delegate.call(sel, notification);
        }

        public override void HandleCellChanged() {
            int row = winControl.CurrentCell.RowNumber;
            if (_evadeEvents || row < 0 || row >= _rows.Count) return;
            base.HandleCellChanged();
        }

        /// <summary>
        /// The delegate gets outlineViewSelectionDidChange: when the user changes the selection.
        /// </summary>
        protected override void HandleCellChangedNotifications() {
            if (_evadeEvents) return;
            base.HandleCellChangedNotifications();
            Tell("outlineViewSelectionDidChange:", new NSNotification(SelectionDidChangeNotification, this, null));
        }

        /// <summary>
        /// A click on an expandable row's disclosure triangle expands or collapses the row.
        /// </summary>
        public override void HandleClick(MouseEventArgs e) {
            DataGrid.HitTestInfo hit = winControl.HitTest(e.X, e.Y);
            if (hit.Column == 0 && hit.Row >= 0 && hit.Row < _rows.Count) {
                OutlineViewItem row = (OutlineViewItem)_rows[hit.Row];
                int left = winControl.GetCellBounds(hit.Row, 0).Left + row.indentLevel * 15;
                if (row.isExpandable && e.X >= left && e.X < left + 14) {
                    if (row.isExpanded) collapseItem(row.item, false);
                    else expandItem(row.item);
                }
            }
            base.HandleClick(e);
        }

        internal override void CellTextEdited(DataGridTextStyle sender, int row, int col) {
            if (!_editingMode) return;
            string newValue = sender.EndEdit();
            NSObject dataSource = (NSObject)_outlineDataSource;
            SEL sel = new SEL("outlineView:setObjectValue:forTableColumn:byItem:");
            if (dataSource != null && dataSource.respondsToSelector(sel))
                dataSource.call(sel, this, NSObject.ns(newValue), _columnsInArray.winArray[col], itemAtRow(row));
        }
        #endregion

        #region Dragging
        /// <summary>
        /// Puts the file name on the drag pasteboard (NSFilenamesPboardType, a WinForms file drop)
        /// and drags it; returns when the drag ends.
        /// </summary>
        public bool dragFile(NSString filename, NSRect aRect, bool slideBack, NSEvent theEvent) {
            NSPasteboard pboard = NSPasteboard.pasteboardWithName(Constants_NS.NSDragPboard);
            pboard.declareTypes(NSArray.arrayWithObject(Constants_NS.NSFilenamesPboardType), this);
            pboard.setPropertyList_forType(NSArray.arrayWithObject(filename), Constants_NS.NSFilenamesPboardType);
            return winControl.DoDragDrop(pboard.winDataObject(), DragDropEffects.Copy) != DragDropEffects.None;
        }

        /// <summary>
        /// The view's pixels inside aRect. WinForms writes no PDF, so the data is a PNG image.
        /// </summary>
        public NSData dataWithPDFInsideRect(NSRect aRect) {
            Rectangle r = ClientRectFromView(aRect);
            using (Bitmap all = new Bitmap(winControl.Width, winControl.Height))
            using (MemoryStream stream = new MemoryStream()) {
                winControl.DrawToBitmap(all, new Rectangle(Point.Empty, all.Size));
                r.Intersect(new Rectangle(Point.Empty, all.Size));
                using (Bitmap part = all.Clone(r, all.PixelFormat)) part.Save(stream, ImageFormat.Png);
                return new NSData(stream.ToArray());
            }
        }
        #endregion
    }
}
