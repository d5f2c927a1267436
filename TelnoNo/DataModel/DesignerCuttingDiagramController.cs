/*
 * Drives the cutting-diagram buttons. It enables and titles the button that toggles group editing,
 * enables the rotate button, and carries out both button actions against the 2D cutting diagram
 * view and the current document. The document comes from the shared inspector controller, and the
 * selection comes from the view's selectedGraphics. homogenousSelectionOfGroups turns that
 * selection into a list of groups: either the selected groups themselves or the parents of the
 * selected objects. The update method reads both lists to pick the button's title, and the toggle
 * action reads that title back to choose which list to act on. Updates arrive through the
 * notifications registered in setupNotifications, and dealloc removes them.
 */
using NextStep;
using NextStep.Definitions;

namespace TelnoNo.DataModel
{
    public class DesignerCuttingDiagramController : NSObject
    {
        protected DesignerViewingData _viewingData;
        public Designer2DCuttingDiagram cuttingDiagramView_;
        public NSButton rotateClockwiseButton;
        public NSButton switchGroupEditingStatesButton;
        public override void dealloc()
        {
            // Drops every registration made in setupNotifications, so no notification reaches this
            // controller once it is released.
            NSNotificationCenter.defaultCenter().removeObserver(this);
            base.dealloc();
        }
        public DesignerDocument document() {return (DesignerDocument) DesignerInspectorController.sharedInspectorController().document();}

        public Designer2DCuttingDiagram cuttingDiagramView() { return cuttingDiagramView_;}
        public void setViewingData(DesignerViewingData viewingData) { _viewingData = viewingData;}
        //Helpers for group/parts expression view buttons
        public bool ancestorIsSelectable(DesignerGroup group)
        {
            // Walks from group up through its parents and answers true as soon as one is
            // selectable; when the walk runs past the root, group and p are both null, so the
            // final test yields false.
            DesignerGroup p;
            do
            {
                if (group.isSelectable()) return true;
                group = p = group.parent() as DesignerGroup;
            } while (p != null);
            return group != null;

        }
        public Vector homogenousSelectionOfGroups(bool onlyGroups)
        {
            DesignerGroup cl = null;

            if ((document() != null) && (document().documentData() != null))
                cl = document().documentData().cuttingList();

            Vector sl;

            if (cuttingDiagramView_ != null)
                sl = Vector.vectorWithArray(cuttingDiagramView_.selectedGraphics().array());
            else
                sl = Vector.vector();
            // Walks the list backwards so that removing an entry never shifts one that has not
            // been visited yet.
            int len = sl.count();

            while (len-- > 0)
            {
                DesignerGraphic g = (DesignerGraphic)(sl.objectAtIndex(len));
                DesignerGroup parent = (DesignerGroup) g.parent();
                // With onlyGroups, only selected groups stay. Otherwise the code drops groups,
                // top-level objects, objects directly in the cutting list and objects with any
                // selectable ancestor, and replaces each remaining object with its parent. Two
                // selected objects in one group therefore give that group twice.
                bool gIsGroup = g.isGroup();
                //is it homogenous
                if ((onlyGroups && !gIsGroup) || (!onlyGroups && (gIsGroup || (parent == null) || (parent.isEqualTo(cl)) || ancestorIsSelectable(parent))))

                    sl.removeObjectAtIndex(len);
                else if (!onlyGroups)
                    sl.replaceObjectAtIndex(len, parent);
            }
            return sl;
        }
        public void updateGroupEditingStatesButton(NSNotification notification)
        {

            Vector groupsList = homogenousSelectionOfGroups(true);
            Vector sl = homogenousSelectionOfGroups(false);
            int len = groupsList.count();

            // enabled is true when groups are selected, or otherwise when some selected object
            // lies in a qualifying group; canSelect can only become true when a selected group is
            // selectable.
            bool enabled = len > 0;
            bool canSelect = false;

            if (!enabled)
                enabled = sl.count() > 0;
            else while (len-- > 0)
                {
                    DesignerGroup g = (DesignerGroup)(groupsList.objectAtIndex(len));
                    if (g.isSelectable())
                    {
                        canSelect = true;
                        break;
                    }
                }
            // The button offers the way that applies: arranging the objects of the selected groups,
            // or selecting again the groups of the selected objects.
            if (switchGroupEditingStatesButton != null)
            {
                // Worked cases: a selectable group selected gives canSelect true and the
                // enableGroupEditing title; an object inside an unselectable group gives enabled
                // with the enableGroupSelecting title; nothing qualifying disables the button with
                // the enableGroupEditing title.
                switchGroupEditingStatesButton.setEnabled(enabled);
                switchGroupEditingStatesButton.setTitle(enabled && !canSelect ? Constants_DI.enableGroupSelecting : Constants_DI.enableGroupEditing);
            }
        }
        public void updateCuttingDiagramControls(NSNotification notification)
        {
            updateGroupEditingStatesButton(notification);

            // Uses the inspector's selection rather than the diagram view's, and enables the
            // button whenever that selection is non-empty.
            if (rotateClockwiseButton != null)
                rotateClockwiseButton.setEnabled((DesignerInspectorController.sharedInspectorController().selectedGraphics().count() > 0));
        }
        public IBAction rotateClockwiseButtonAction(NSObject sender)
        {
            int tag = ((NSButton) sender).tag();
            char orientation = 'R';//right
            // The sender's tag picks the axis: 0 gives 'R', 1 gives 'F', 2 gives 'T', and any
            // other tag keeps the default 'R'.
            switch (tag)
            {
                case 0:
                    orientation = 'R';
                    break;
                case 1:
                    orientation = 'F';
                    break;
                case 2:
                    orientation = 'T';
                    break;
            }

            if (cuttingDiagramView_ != null)
                cuttingDiagramView_.viewManager().rotateClockwiseForOrientation(orientation);

            return null;
        }
        public IBAction showStockMaterialsButtonAction(NSObject sender)
        {
            DesignerInspectorController dic = DesignerInspectorController.sharedInspectorController();
            dic.openLibraryInspector(null);
            // Opens the library inspector, then expands the entry titled "plywood" in the smart
            // objects manager.
            dic.smartObjectsManager().expandItemWithTitle((NSString)"plywood");

            return null;
        }
        public IBAction switchGroupEditingStatesButtonAction(NSObject sender)
        {
            DesignerDocumentData data = document().documentData();
            DesignerSelection ss = data.selectedItems();
            // The title set by updateGroupEditingStatesButton decides the mode, so the two methods
            // must stay in step. enableGroupEditing makes the selected groups unselectable and
            // snapping to their contained objects; any other title makes the parents of the
            // selected objects selectable again, stops their snapping and selects them.
            bool snapsToContainedObjects = ((NSButton) sender).title().isEqualToString(Constants_DI.enableGroupEditing);
            Vector sl = homogenousSelectionOfGroups(snapsToContainedObjects);
            int len = sl.count();

            // The list is gathered from the view before the document selection is cleared; in
            // editing mode nothing is selected again, so the selection ends empty.
            ss.deselectAll();
            while (len-- > 0)
            {
                DesignerGroup grp = (DesignerGroup)(sl.objectAtIndex(len));
                grp.setSnapsToContainedObjects(snapsToContainedObjects);
                grp.setIsSelectable(!snapsToContainedObjects);
                if (!snapsToContainedObjects)
                    ss.select(grp);
            }
            // Refreshes the buttons for the new state, announces the object change, then
            // invalidates the cutting list graphic so it is drawn again.
            updateCuttingDiagramControls(null);
            NSNotificationCenter.defaultCenter().postNotificationName(Constants_DI.DesignerObjectDidChange, null);
            data.invalidateGraphic(data.cuttingList());

            return null;

        }
        public void setupNotifications()
        {
            NSNotificationCenter nc = NSNotificationCenter.defaultCenter();
            // Cutting-diagram changes refresh both buttons, while selection changes refresh only
            // the group button; dealloc removes both registrations.
            nc.addObserver(this, new NotificationEvent(this.updateCuttingDiagramControls), Constants_DI.DesignerCuttingDiagramShouldChange, null);
            nc.addObserver(this, new NotificationEvent(this.updateGroupEditingStatesButton), Constants_DI.DesignerSelectionDidChange, null);

        }
	}
}
