namespace NextStep.Definitions {
    /// <summary>
    /// A table data source that also takes edited values back.
    /// </summary>
    public interface INSTableDataSourceWritable : INSTableDataSource {
        void tableView_setObjectValue_forTableColumn_row(NSTableView tableView, NSObject value, NSTableColumn tableColumn, int row);
    }
}
