/*
 * Outline view for the designer's object hierarchy that hands editing work to its
 * DesignerHierarchyController. Cut, copy, paste, delete and the delete key are forwarded to the
 * controller or to the view it names as relevant. Menu validation asks that same view whether the
 * selection can be removed or copied.
 */
namespace TelnoNo.DataModel {

using NextStep;
using NextStep.Definitions;
using System.Windows.Forms;

public class DesignerOutlineView : NSOutlineView {
    public DesignerDocumentWindowController documentWindowController_;
    public DesignerHierarchyController objectHierarchyController_;

    #region Public methods

    public DesignerOutlineView(DataGrid control, NSWindow parentWindow)
        : base(control, parentWindow)
    {
    }

    public bool rowIsVisible(int row) {
        NSRect rect = this.visibleRect();
        // Rows are sampled 3 points inside the top and bottom edges of the visible rect, and a row
        // counts as visible if it lies between those two rows, inclusive.
        int minRow = this.rowAtPoint(Methods_NS.NSMakePoint(Methods_NS.NSMinX(rect), Methods_NS.NSMinY(rect) + 3));
        int maxRow = this.rowAtPoint(Methods_NS.NSMakePoint(Methods_NS.NSMinX(rect), Methods_NS.NSMaxY(rect) - 3));
        bool answer = (row >= minRow && row <= maxRow);
        return answer;
    }
    public override void collapseItem(NSObject item, bool collapseChildren) {
        // The controller is told a collapse is under way for the duration of the base call only.
        this.objectHierarchyController_.collapsing(true);
        base.collapseItem(item, collapseChildren);
        this.objectHierarchyController_.collapsing(false);
    }

    #endregion

    public DesignerDocumentWindowController documentWindowController() {
        return this.documentWindowController_;
    }
    public DesignerHierarchyController objectHierarchyController() {
        return this.objectHierarchyController_;
    }

    public override void keyDown(NSEvent event_) {
        int keyCode = event_.keyCode();
        if(keyCode == 46) //Delete keyCode
            objectHierarchyController_.deleteSelectedItems();
        else
            base.keyDown(event_);
    }

    public IBAction cut(NSObject sender) {
        objectHierarchyController_.relevantView().cut(sender);
        // Each action returns null once forwarded.
        return null;
    }
    public IBAction copy(NSObject sender) {
        objectHierarchyController_.relevantView().copy(sender);
        return null;
    }
    public IBAction paste(NSObject sender) {
        objectHierarchyController_.relevantView().paste(sender);
        return null;
    }
    public IBAction delete(NSObject sender) {
        objectHierarchyController_.relevantView().delete(sender);
        return null;
    }
    public override bool validateMenuItem(NSMenuItem item) {
        SEL action = item.action();
        // Delete, copy and cut are disabled while the diagram is being cut, when nothing is
        // selected, or when the whole selection is just the root object. The root plus one other
        // graphic gives a count of 2 and stays enabled. Every other action, paste included, is
        // always enabled.
        if(action == new SEL("delete:") || action == new SEL("copy:") || action == new SEL("cut:")) {
            IDesignerRenderingProtocol relevantView = objectHierarchyController_.relevantView();
            if(relevantView.isCuttingDiagram())
                return false;
            Vector selectedGraphics = relevantView.selectedGraphics();
            int selectedCount = selectedGraphics.count();
            if(selectedCount == 1 && ((object) selectedGraphics.objectAtIndex(0)) == ((object) relevantView.rootObject())) {
                return false;
            }
            return selectedCount > 0;
        }
        else
            return true;
    }
}

}
