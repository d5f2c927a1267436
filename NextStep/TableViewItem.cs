using System.Collections;
using System.Data;

namespace NextStep {
    /// <summary>
    /// One row of an NSTableView: a TableViewCell per column, the row's index, and the DataRow
    /// that stands for it in the grid's DataTable.
    /// </summary>
    public class TableViewItem {
        public ArrayList cells;
        public int rowIndex;
        public DataRow row;
        public bool canSelectItem = true;
    }
}
