/*
 * Builds the modal New Document dialog for a DesignerNewDocumentController. It creates a
 * DesignerNewDocumentManager, links it and the controller to each other, and stacks a prompt, the
 * stationery list, a checkbox and two buttons down a 380-pixel form with NibLayout. The list and
 * checkbox report to the manager, and Cancel and Create report to the controller.
 */
using System.Drawing;
using System.Windows.Forms;
using NextStep;

namespace TelnoNo.DataModel
{
    /// <summary>
    /// The NewDocument nib: a modal panel listing the stationery (a DesignerFileView whose data
    /// source and delegate are the nib's DesignerNewDocumentManager), the use-as-default checkbox,
    /// and Cancel / Create, which end the modal session.
    /// </summary>
    public class NewDocumentNib : NibForm
    {
        public override void initialize(object parentController)
        {
            DesignerNewDocumentController owner = (DesignerNewDocumentController)parentController;
            NibLayout layout = new NibLayout(this, 380);
            Text = "New Document";
            isAlwaysAlive = true;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = MinimizeBox = ShowInTaskbar = false;
            new NSPanel(this, owner);
            DesignerNewDocumentManager manager = (DesignerNewDocumentManager)new DesignerNewDocumentManager().init();
            // The manager is the only object this nib lists; the panel and the controls are not
            // added.
            freezeDried.Add(manager);
            // The controller and manager hold each other, so either can reach the other's outlets.
            owner.newDocumentManager = manager;
            manager.newDocumentController = owner;
            layout.label("Choose the stationery for the new design:");
            DesignerFileView outline = new DesignerFileView(layout.place(new DataGrid(), null, 240), null);
            outline.addTableColumn(new NSTableColumn("Stationery File", "Stationery File", 340));
            outline.setDataSource(manager);
            outline.setDelegate(manager);
            manager.outlineView = outline;
            // Reloads only after the data source is set, so the first rows come from the manager.
            outline.reloadData();
            manager.useAsDefaultCheckbox = layout.checkbox("Use as default stationery", manager, manager.useAsDefaultCheckboxAction);
            // Escape clicks Cancel and Enter clicks Create through the form's CancelButton and
            // AcceptButton.
            CancelButton = (Button)layout.button("Cancel", owner, owner.cancelButtonAction).winControl;
            manager.createButton = layout.button("Create", owner, owner.createButtonAction);
            AcceptButton = (Button)manager.createButton.winControl;
            // Each row adds its height (at least 22) plus 4 to y, which starts at 8: the prompt
            // ends at 34, the list at 278, the checkbox at 304, Cancel at 330 and Create at 356,
            // so the height is 364.
            ClientSize = new Size(380, layout.y + NibLayout.Margin);
            // placeBelowMenuBar reads the static menuBar form's Bottom, so that form must be set
            // before this runs.
            placeBelowMenuBar(Screen.PrimaryScreen.WorkingArea.Left);
        }
    }
}
