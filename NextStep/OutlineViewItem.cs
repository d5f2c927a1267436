namespace NextStep {
    /// <summary>
    /// A visible row of an NSOutlineView: the data source's item and where it sits in the tree.
    /// </summary>
    public class OutlineViewItem : TableViewItem {
        public NSObject item;
        public bool isExpandable;
        public bool isExpanded;
        public int indentLevel;
    }
}
