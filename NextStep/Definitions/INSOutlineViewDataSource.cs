namespace NextStep.Definitions {
    /// <summary>
    /// The tree an NSOutlineView shows; a null item is the invisible root.
    /// </summary>
    public interface INSOutlineViewDataSource {
        NSObject outlineView_child_ofItem(NSOutlineView outlineView, int index, NSObject item);
        bool outlineView_isItemExpandable(NSOutlineView outlineView, NSObject item);
        int outlineView_numberOfChildrenOfItem(NSOutlineView outlineView, NSObject item);
        NSObject outlineView_objectValueForTableColumn_byItem(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item);
    }
}
