namespace NextStep.Definitions {
    /// <summary>
    /// The rows an NSTableView shows.
    /// </summary>
    public interface INSTableDataSource {
        int numberOfRowsInTableView(NSTableView tableView);
        NSObject tableView_objectValueforTableColumn_row(NSTableView tableView, NSTableColumn tableColumn, int row);
    }
}
