/*
 * Builds the document window for a DesignerDocumentWindowController and the three subcontrollers
 * it creates, filling their outlet fields as it goes. Tab pages are created by identifier and then
 * fetched back by index, so the identifier order decides which field gets which tab. The 2D and 3D
 * views each nest as containing view, plug-in view, scroll view and OpenGL view, all docked to
 * fill. The cutting diagram's plug-in view is built with its button row but placed in no tab here.
 * The materials and details tabs each pair a top strip of options with a grid, and the
 * subcontrollers and views end up in freezeDried.
 */
using System.Drawing;
using System.Windows.Forms;
using NextStep;

namespace TelnoNo.DataModel
{
    /// <summary>
    /// The Document nib: a design window whose tab view (identifiers 2D, 3D, Materials, Details, in
    /// the order of DesignerViewingData.viewTabIndex) holds the 2D view or the cutting diagram, the
    /// 3D view, the bill of materials and the object hierarchy. Each OpenGL view sits in a scroll
    /// view inside its plug-in view; the controller moves the plug-in views into the containing
    /// views and sets their frames, and everything inside follows by docking.
    /// </summary>
    public class DocumentNib : NibForm
    {
        public override void initialize(object parentController)
        {
            DesignerDocumentWindowController owner = (DesignerDocumentWindowController)parentController;
            Text = "Document";
            ClientSize = new Size(660, 530);
            // Placed at the working area's left edge, whereas the Controls panel goes at its
            // right.
            placeBelowMenuBar(Screen.PrimaryScreen.WorkingArea.Left);
            NSWindow window = new DesignerDocumentWindow(this, owner);

            TabControl tabs = new TabControl { Dock = DockStyle.Fill };
            // Name = identifier lets a page be found by identifier, and this order is the one the
            // index lookups below rely on.
            foreach (string identifier in new[] { "2D", "3D", "Materials", "Details" })
                tabs.TabPages.Add(new TabPage(identifier) { Name = identifier });
            Controls.Add(tabs);
            owner.tabView_ = new NSTabView(tabs, window);
            owner.tabView_.setDelegate(owner);
            // Indexes 0 to 3 follow the loop's order, so reordering either side swaps these
            // outlets.
            owner.twoDTab = owner.tabView_.tabViewItemAtIndex(0);
            owner.threeDTab = owner.tabView_.tabViewItemAtIndex(1);
            owner.materialsTab = owner.tabView_.tabViewItemAtIndex(2);
            owner.detailsTab = owner.tabView_.tabViewItemAtIndex(3);

            // Each subcontroller is created, init-ed and stored in the owner's field in one
            // statement; its own outlets are filled further down.
            DesignerCuttingDiagramController cutting = owner.cuttingDiagramController_ = (DesignerCuttingDiagramController)new DesignerCuttingDiagramController().init();
            DesignerHierarchyController hierarchy = owner.objectHierarchyController_ = (DesignerHierarchyController)new DesignerHierarchyController().init();
            DesignerBOMController materials = owner.materialsController_ = (DesignerBOMController)new DesignerBOMController().init();

            owner.twoDContainingView = new NSView(new Panel { Dock = DockStyle.Fill }, window);
            tabs.TabPages[0].Controls.Add(owner.twoDContainingView.winControl);
            owner.twoDPluginView = new NSView(new Panel { Dock = DockStyle.Fill }, window);
            owner.twoDContainingView.winControl.Controls.Add(owner.twoDPluginView.winControl);
            // Created undocked; plugIn docks it to fill its scroll view.
            owner.twoDView_ = new Designer2DView(new Panel(), window);
            plugIn(owner.twoDPluginView, owner.twoDView_, window);

            // Unlike the 2D view's plug-in view, this one is added to no tab page here.
            owner.twoDCuttingDiagramPluginView = new NSView(new Panel { Dock = DockStyle.Fill }, window);
            owner.twoDCuttingDiagram = new Designer2DCuttingDiagram(new Panel(), window);
            plugIn(owner.twoDCuttingDiagramPluginView, owner.twoDCuttingDiagram, window);
            // A 32-pixel row of buttons docked along the bottom of the diagram's plug-in view.
            FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, Height = 32 };
            owner.twoDCuttingDiagramPluginView.winControl.Controls.Add(buttons);
            cutting.cuttingDiagramView_ = owner.twoDCuttingDiagram;
            cutting.rotateClockwiseButton = button(buttons, "Rotate Clockwise", cutting, cutting.rotateClockwiseButtonAction);
            cutting.rotateClockwiseButton.setTag(1); // about the front axis: a part turns in the diagram's plane
            button(buttons, "Show Stock Materials", cutting, cutting.showStockMaterialsButtonAction);
            // The third button's title starts as Constants_DI.enableGroupEditing.
            cutting.switchGroupEditingStatesButton = button(buttons, (string)Constants_DI.enableGroupEditing, cutting, cutting.switchGroupEditingStatesButtonAction);

            owner.threeDContainingView = new NSView(new Panel { Dock = DockStyle.Fill }, window);
            tabs.TabPages[1].Controls.Add(owner.threeDContainingView.winControl);
            owner.threeDPluginView = new NSView(new Panel { Dock = DockStyle.Fill }, window);
            owner.threeDContainingView.winControl.Controls.Add(owner.threeDPluginView.winControl);
            owner.threeDView_ = new Designer3DView(new Panel(), window);
            plugIn(owner.threeDPluginView, owner.threeDView_, window);

            // All three are Designer3DView, the 2D view and the cutting diagram included, and each
            // gets the window controller as controller_.
            foreach (Designer3DView view in new Designer3DView[] { owner.twoDView_, owner.twoDCuttingDiagram, owner.threeDView_ })
                view.controller_ = owner;

            Panel strip = new Panel { Dock = DockStyle.Top, Height = 32 };
            NibLayout l = new NibLayout(strip, 300);
            materials.fullyQualifyNamesCheckbox = l.checkbox("Fully qualify names", materials, materials.fullyQualifyNamesCheckboxAction);
            // One outline view serves as both the materials controller's view and the window
            // controller's materialsView.
            materials.billOfMaterialsView_ = owner.materialsView = new NSOutlineView(new DataGrid { Dock = DockStyle.Fill }, window);
            foreach (string column in new[] { "Name", "Kind", "Count", "Dimensions" })
                materials.billOfMaterialsView_.addTableColumn(new NSTableColumn(column, column, column == "Name" || column == "Dimensions" ? 200 : 60) { Editable = column == "Name" });
            materials.billOfMaterialsView_.setDataSource(materials);
            materials.billOfMaterialsView_.setDelegate(materials);
            fill(tabs.TabPages[2], materials.billOfMaterialsView_.winControl, strip);

            strip = new Panel { Dock = DockStyle.Top, Height = 166 };
            l = new NibLayout(strip, 420);
            hierarchy.showAsElementsInHierarchyCheckbox = l.checkbox("Show as elements", hierarchy, hierarchy.showAsElementsInHierarchyCheckboxAction);
            hierarchy.showsExpressionsCheckbox = l.checkbox("Show expressions", hierarchy, hierarchy.showsExpressionsCheckboxAction);
            hierarchy.showsExpressionFormsCheckbox = l.checkbox("Show expression forms", hierarchy, hierarchy.showsExpressionFormsCheckboxAction);
            hierarchy.countOfObjectsTextField = count(l, "Objects");
            hierarchy.countOfAllObjectsTextField = count(l, "All objects");
            Panel moves = l.place(new Panel(), null, 24);
            // Titles come from the hierarchy controller's static strings, in the order first,
            // before, after, last.
            string[] titles = { (string)DesignerHierarchyController.moveFirst_, (string)DesignerHierarchyController.moveBefore_, (string)DesignerHierarchyController.moveAfter_, (string)DesignerHierarchyController.moveLast_ };
            for (int i = 0; i < titles.Length; i++)
                moves.Controls.Add(new Button { Text = titles[i], Bounds = new Rectangle(i * moves.Width / 4, 0, moves.Width / 4, 24) });
            hierarchy.moveMatrix = new NSMatrix(moves, window);
            hierarchy.moveMatrix.setTarget(hierarchy);
            hierarchy.moveMatrix.setAction(hierarchy.moveMatrixAction);
            DesignerOutlineView outline = hierarchy.objectHierarchyView_ = new DesignerOutlineView(new DataGrid { Dock = DockStyle.Fill }, window);
            // Name and Values are keyed by Constants_DI keys and Lock by the literal "Lock"; Lock
            // is the only column not editable.
            outline.addTableColumn(new NSTableColumn((string)Constants_DI.DesignerNameKey, "Name", 200) { Editable = true });
            outline.addTableColumn(new NSTableColumn("Lock", "Lock", 40));
            outline.addTableColumn(new NSTableColumn((string)Constants_DI.DesignerValuesKey, "Values", 200) { Editable = true });
            // The outline view holds both the hierarchy controller and the window controller.
            outline.objectHierarchyController_ = hierarchy;
            outline.documentWindowController_ = owner;
            fill(tabs.TabPages[3], outline.winControl, strip);

            freezeDried.AddRange(new NSObject[] { cutting, hierarchy, materials, outline, owner.twoDView_, owner.twoDCuttingDiagram, owner.threeDView_ });
        }

        /// <summary>
        /// Puts an OpenGL view in a scroll view filling the plug-in view. A resize of the shown
        /// window goes through the view's setFrame, which sets its OpenGL viewport and zoom centre.
        /// </summary>
        private void plugIn(NSView plugInView, Designer3DView view, NSWindow window)
        {
            // The scroll view docks to fill the plug-in view, and setDocumentView puts the OpenGL
            // view inside it.
            NSScrollView scrollView = new NSScrollView(new Panel { Dock = DockStyle.Fill }, window);
            plugInView.winControl.Controls.Add(scrollView.winControl);
            scrollView.setDocumentView(view);
            view.winControl.Dock = DockStyle.Fill;
            view.winControl.Resize += (s, e) => {
                // Only while the form is Visible, so resizes made while the window is being built
                // don't reach setFrame.
                if (Visible) view.setFrame(view.frame());
            };
        }

        private static NSButton button(Control parent, string title, NSObject target, IBActionEvent action)
        {
            // AutoSize fits each button to its title, and the FlowLayoutPanel lines them up left
            // to right.
            Button b = new Button { Text = title, AutoSize = true };
            parent.Controls.Add(b);
            NSButton nsButton = new NSButton(b, null);
            nsButton.setTarget(target);
            nsButton.setAction(action);
            return nsButton;
        }

        private static NSTextField count(NibLayout layout, string label)
        {
            // With a null target and action the field sends nothing, and setEditable(false) leaves
            // it for display.
            NSTextField field = layout.textField(label, null, null);
            field.setEditable(false);
            return field;
        }

        /// <summary>A tab page with a strip of controls on top and a view filling the rest.</summary>
        private static void fill(TabPage page, Control view, Panel strip)
        {
            // The Fill view must be added before the Top strip. Docking lays out the last-added
            // control first, so the strip takes its 32 or 166 pixels and the view fills the rest;
            // added the other way round, the view would cover the strip.
            page.Controls.Add(view);
            page.Controls.Add(strip);
        }
    }
}
