/*
 * Drives the designer's Details outline, Materials list, cutting diagram and library from test
 * code, on documents opened through TestApp with their window made key and a tab chosen. Each
 * design is built by Add, which replays the steps of interactive creation in order so that the
 * document data, the followers and the bill of materials are updated as after a drag. Outline
 * cells are read and edited through the grid's column styles, except in one test that sends
 * pointer and key input through TestApp.Xdo. The inspector and banners controllers are shared, so
 * the cutting-diagram tests put the kerf and the diagram setting back in finally blocks and close
 * their documents.
 */
using System.Linq;
using System.Windows.Forms;
using NextStep;
using NextStep.Definitions;
using TelnoNo.DataModel;
using Xunit;

namespace Designer.Tests {
    /// <summary>
    /// The Details tab (DesignerHierarchyController over DesignerOutlineView), the Materials tab
    /// (DesignerBOMController) and the cutting diagram, as the Document nib joins them, on
    /// designs of blocks and a cylinder made by the program's own creation path.
    /// </summary>
    public class DetailsTests {
        /// <summary>
        /// Shared across the whole run; Select reaches a document's view manager only through this
        /// controller's relevantView, so the document's window has to be made key first, as
        /// NewDocument does.
        /// </summary>
        private static DesignerInspectorController Inspector { get { return DesignerInspectorController.sharedInspectorController(); } }

        /// <summary>
        /// Each document is taken to have exactly one window controller, at index 0, which owns the
        /// tab view, the outline controllers and the cutting-diagram parts used below.
        /// </summary>
        private static DesignerDocumentWindowController Window(DesignerDocument document) {
            return (DesignerDocumentWindowController)document.windowControllers().objectAtIndex(0);
        }

        /// <summary>A new document, its window made main and the tab of the given index chosen.</summary>
        private static DesignerDocument NewDocument(int tab) {
            DesignerDocument document = TestApp.NewDocument();
            // The window is made key before the tab is chosen; each DoEvents lets the Windows
            // Forms message queue run so the activation and the tab switch take effect before the
            // caller reads any view.
            Window(document).window().makeKeyAndOrderFront(null);
            Application.DoEvents();
            Window(document).tabView_.selectTabViewItemAtIndex(tab);
            Application.DoEvents();
            return document;
        }

        /// <summary>
        /// A graphic made as DesignerViewManager.createGraphicWithEvent does at (x, y), then dragged
        /// out to w by h as its resizeGraphic does.
        /// </summary>
        private static DesignerGraphic Add(DesignerDocument document, System.Type type, double x, double y, double w, double h) {
            // The 2D view supplies the root group, the orientation and the coordinate space for
            // both bounds calls below.
            IDesignerRenderingProtocol view = Window(document).twoDView();
            DesignerDocumentData data = document.documentData();
            DesignerGroup root = view.rootObject();
            // Allocating by type lets one helper build blocks and cylinders alike; the object is
            // unusable until initWithinDocument has run.
            DesignerGraphic graphic = (DesignerGraphic)NSObject.class_alloc(type);
            graphic.initWithinDocument(document);
            // Only a cylinder needs a primary face, taken from the view's current orientation.
            if (graphic.isCylinder()) ((DesignerCylinder)graphic).setPrimaryFace(view.orientation());
            // The document hands out the next identifier, so each added graphic gets its own
            // object value.
            graphic.setObjectValue(data.nextObjectIdentifier());
            graphic.setParent(root, true);
            // The 3D bounds start as the prototype graphic's, and the 2D rectangle is placed at
            // (x, y) with zero size, as at the start of a drag.
            graphic.set3DBounds(data.prototypeGraphic().bounds3D());
            graphic.set2DBounds_inView(Methods_di.DPMakeRect(x, y, 0, 0), view);
            graphic.addDocumentsFromGroup(root);
            // The graphic is registered with the document data before its bounds are transferred
            // into the follower and before manipulation starts.
            data.addGraphic(graphic, view, true);
            graphic.transferIntoFollower3DBounds();
            // Between start and stop of manipulation the rectangle grows from zero size to w by h,
            // e.g. Add(..., 10, 10, 40, 20) ends as 40 by 20 at (10, 10); the calls in between run
            // in the same order as during a drag so the document and the materials list see the
            // final size.
            graphic.start2DBoundsManipulationInView(view);
            graphic.set2DBounds_andInvalidateInView(Methods_di.DPMakeRect(x, y, w, h), view);
            graphic.reverseParse();
            data.synchronizeAllWith(graphic, root, false);
            // The materials list is redrawn with or without the cutting diagram according to the
            // view's current viewing data, so the helper works whichever mode the test is in.
            data.redrawBOMShowingCuttingDiagram(view.viewingData().showsCuttingDiagram());
            graphic.stop2DBoundsManipulationInView(view);
            Application.DoEvents();
            return graphic;
        }

        /// <summary>
        /// Three equal blocks and a cylinder; the cylinder is drawn first over the whole design, so
        /// the design's bounds do not grow while the blocks are added.
        /// </summary>
        private static DesignerGraphic[] Design(DesignerDocument document) {
            // The cylinder spans x 10 to 150 and the blocks lie inside it at x 10, 60 and 110 with
            // right edges 50, 100 and 150. The returned array puts the blocks at 0 to 2 and the
            // cylinder at 3, the order the tests index by, although the cylinder is created first.
            DesignerGraphic cylinder = Add(document, typeof(DesignerCylinder), 10, 10, 140, 60);
            return new[] {
                Add(document, typeof(DesignerBlock), 10, 10, 40, 20), Add(document, typeof(DesignerBlock), 60, 10, 40, 20),
                Add(document, typeof(DesignerBlock), 110, 10, 40, 20), cylinder
            };
        }

        private static void Select(DesignerGraphic graphic) {
            // Clearing first makes the given graphic the only selection; a caller that wants two
            // selects the second straight on the manager afterwards.
            DesignerViewManager manager = Inspector.relevantView().viewManager();
            manager.clearSelection();
            manager.selectGraphic(graphic);
            Application.DoEvents();
        }

        private static double Value(DesignerGraphic graphic, string name) {
            // The value comes back in the program's internal units, 72 to an inch as the width
            // assertions show.
            return graphic.attributeForName(NSObject.ns(name), -1).doubleValue();
        }

        /// <summary>The text the outline shows in a cell, as the grid asks for it.</summary>
        private static string Cell(NSOutlineView outline, int row, int column) {
            // The first table style's column style computes the text for the row; the tests read
            // column 0 as the key or kind and column 2 as the value or name.
            return ((DataGridTextStyle)outline.winControl.TableStyles[0].GridColumnStyles[column]).GetDataAndUpdateDelegate(row);
        }

        /// <summary>A double-click on the cell opens its editor; the text is typed and Enter pressed.</summary>
        private static void EditCell(NSOutlineView outline, int row, int column, string text) {
            DataGridTextStyle style = (DataGridTextStyle)outline.winControl.TableStyles[0].GridColumnStyles[column];
            // The text is fetched first, as when the grid paints the cell, and only then is the
            // editor opened.
            style.GetDataAndUpdateDelegate(row);
            style.Edit(row);
            // Exactly one visible TextBox must be among the grid parent's controls once editing
            // starts; Single throws if there is none or more than one.
            TextBox editor = outline.winControl.Parent.Controls.OfType<TextBox>().Single(t => t.Visible);
            editor.Text = text;
            // Commits the typed text in place of an Enter key press.
            style.FinishEditingText();
            Application.DoEvents();
        }

        /// <summary>The row of the named attribute among the rows under a graphic's row.</summary>
        private static int AttributeRow(NSOutlineView outline, DesignerGraphic graphic, string key) {
            // rowForItem gives the graphic's own row, so the graphic must be expanded first; the
            // first row below it whose column 0 equals the key is returned.
            int row = outline.rowForItem(graphic) + 1;
            while (Cell(outline, row, 0) != key) row++;
            return row;
        }

        [Fact]
        public void TheDetailsTabShowsTheDesignAsATreeWithCounts() {
            // Index 3 is the tab these outline tests use.
            DesignerDocument document = NewDocument(3);
            DesignerGraphic[] graphics = Design(document);
            DesignerHierarchyController hierarchy = Window(document).objectHierarchyController();
            NSOutlineView outline = hierarchy.objectHierarchyView();

            // The document data is the outline's root at row 0; graphics sit one level below it,
            // so the cylinder's row is at level 1 with its kind in column 0 and its name in column
            // 2.
            Assert.Same(document.documentData(), outline.itemAtRow(0));
            int row = outline.rowForItem(graphics[3]);
            Assert.Equal(1, outline.levelForRow(row));
            Assert.Equal("Cylinder", Cell(outline, row, 0));
            Assert.Equal(graphics[3].name().ToString(), Cell(outline, row, 2));

            // Expanding a block adds its attribute rows at level 2; the width value is shown with
            // an inch mark at its end.
            outline.expandItem(graphics[0]);
            row = AttributeRow(outline, graphics[0], "Width");
            Assert.Equal(2, outline.levelForRow(row));
            Assert.EndsWith("\"", Cell(outline, row, 2));
        }

        [Fact]
        public void EditingABlocksWidthInTheDetailsTabChangesTheBlockAndItsRow() {
            DesignerDocument document = NewDocument(3);
            DesignerGraphic block = Design(document)[0];
            NSOutlineView outline = Window(document).objectHierarchyController().objectHierarchyView();
            outline.expandItem(block);

            // Typing 3 into the value column stores 3 inches, which reads back as 216 (3 * 72) and
            // shows again as 3" in the cell; the edit is undoable under its own action name.
            EditCell(outline, AttributeRow(outline, block, "Width"), 2, "3");

            Assert.Equal(3 * 72, Value(block, "Width"), 3);
            Assert.Equal("3\"", Cell(outline, AttributeRow(outline, block, "Width"), 2));
            Assert.Equal("Set Value", document.undoManager().undoActionName().ToString());
        }

        [Fact]
        public void AWidthTypedIntoTheValuesColumnWhereTheUserSeesItChangesTheBlock() {
            DesignerDocument document = NewDocument(3);
            DesignerGraphic block = Design(document)[0];
            NSOutlineView outline = Window(document).objectHierarchyController().objectHierarchyView();
            outline.expandItem(block);
            // The form is moved and raised so the computed screen point falls on the outline and
            // not on another window.
            Window(document).window().winForm.Location = new System.Drawing.Point(620, 480);
            Window(document).window().winForm.BringToFront();
            Application.DoEvents();
            // The point is 30 pixels into the Width row's value cell and halfway down it,
            // converted to screen coordinates for the pointer commands.
            System.Drawing.Rectangle cell = outline.winControl.GetCellBounds(AttributeRow(outline, block, "Width"), 2);
            System.Drawing.Point a = outline.winControl.PointToScreen(new System.Drawing.Point(cell.X + 30, cell.Y + cell.Height / 2));

            // The commands move the pointer there, click, double-click after a pause, click again
            // 10 pixels to the right, select all text and type 3; Return is sent as a separate
            // command to commit. The pauses give the grid time to open its editor between steps.
            TestApp.Xdo("mousemove " + a.X + " " + a.Y + " click 1 sleep 0.3 click --repeat 2 --delay 80 1 sleep 0.5 mousemove " + (a.X + 10) + " " + a.Y + " click 1 sleep 0.2 key ctrl+a type 3");
            TestApp.Xdo("key Return");

            Assert.Equal(3 * 72, Value(block, "Width"), 3);
        }

        [Fact]
        public void AValueThatDoesNotParseLeavesTheBlockAsItWas() {
            DesignerDocument document = NewDocument(3);
            DesignerGraphic block = Design(document)[0];
            NSOutlineView outline = Window(document).objectHierarchyController().objectHierarchyView();
            outline.expandItem(block);
            // Both the width and the shown text are taken before the edit so they can be compared
            // after a value that cannot be read as a number.
            double width = Value(block, "Width");

            string shown = Cell(outline, AttributeRow(outline, block, "Width"), 2);

            EditCell(outline, AttributeRow(outline, block, "Width"), 2, "wide");

            Assert.Equal(width, Value(block, "Width"), 3);
            Assert.Equal(shown, Cell(outline, AttributeRow(outline, block, "Width"), 2));
        }

        [Fact]
        public void RenamingABlockInItsRowRenamesIt() {
            DesignerDocument document = NewDocument(3);
            DesignerGraphic block = Design(document)[0];
            NSOutlineView outline = Window(document).objectHierarchyController().objectHierarchyView();

            // The name lives in column 2 of the graphic's own row, so no expansion is needed.
            EditCell(outline, outline.rowForItem(block), 2, "Shelf");

            Assert.Equal("Shelf", block.name().ToString());
            Assert.Equal("Shelf", Cell(outline, outline.rowForItem(block), 2));
            Assert.Equal("Set Name", document.undoManager().undoActionName().ToString());
        }

        [Fact]
        public void AnExpressionFollowsTheDocumentAttributeItNames() {
            DesignerDocument document = NewDocument(3);
            DesignerGraphic block = Design(document)[0];
            DesignerHierarchyController hierarchy = Window(document).objectHierarchyController();
            NSOutlineView outline = hierarchy.objectHierarchyView();
            outline.expandItem(block);
            // Row 0 is the document, so the document's own Height row is found by searching down
            // from row 1.
            int documentHeight = 1;
            while (Cell(outline, documentHeight, 0) != "Height") documentHeight++;
            // With expressions shown, column 2's header reads Expressions and an edit there sets
            // the Width as a formula.
            hierarchy.showsExpressionsCheckbox.setState(eButtonStates.NSOnState);
            hierarchy.showsExpressionsCheckboxAction(hierarchy.showsExpressionsCheckbox);
            Assert.Equal("Expressions", ((NSCell)outline.tableColumns().objectAtIndex(2).call(new SEL("headerCell"))).stringValue().ToString());

            EditCell(outline, AttributeRow(outline, block, "Width"), 2, "Height * 2");
            // Switching back to values before editing the document's Height makes that edit a
            // plain number, and the block's Width follows it: Height 3 times 2 gives 6 inches, 432
            // units, shown as 6".
            hierarchy.showsExpressionsCheckbox.setState(eButtonStates.NSOffState);
            hierarchy.showsExpressionsCheckboxAction(hierarchy.showsExpressionsCheckbox);
            EditCell(outline, documentHeight, 2, "3");

            Assert.Equal(6 * 72, Value(block, "Width"), 3);
            Assert.Equal("6\"", Cell(outline, AttributeRow(outline, block, "Width"), 2));
        }

        [Fact]
        public void TheMoveButtonsReorderTheSelectedObject() {
            DesignerDocument document = NewDocument(3);
            DesignerGraphic[] graphics = Design(document);
            DesignerHierarchyController hierarchy = Window(document).objectHierarchyController();
            // The siblings list is read after each move to check the order.
            Vector siblings = ((DesignerGroup)graphics[0].parent()).graphics();
            Select(graphics[3]);

            // Cell 0 of row 0 moves the selected cylinder to index 0 of its group; cell 2 then
            // moves it after its next sibling, to index 1.
            hierarchy.moveMatrix.selectCellAtRow(0, 0);
            hierarchy.moveMatrixAction(hierarchy.moveMatrix);
            Assert.Same(graphics[3], siblings.objectAtIndex(0));
            hierarchy.moveMatrix.selectCellAtRow(0, 2);
            hierarchy.moveMatrixAction(hierarchy.moveMatrix);

            Assert.Same(graphics[3], siblings.objectAtIndex(1));
            Assert.Equal("Move After", document.undoManager().undoActionName().ToString());
            NSOutlineView outline = hierarchy.objectHierarchyView();
            // The outline must agree with the sibling order: the cylinder's row falls on the same
            // side of the second block's row as the third block's does, so the check holds whether
            // the outline lists children in list order or reversed.
            Assert.True(outline.rowForItem(graphics[3]) > outline.rowForItem(graphics[1]) == outline.rowForItem(graphics[2]) > outline.rowForItem(graphics[1]));
        }

        [Fact]
        public void ShowAsElementsPutsTheAttributesUnderElements() {
            DesignerDocument document = NewDocument(3);
            DesignerGraphic block = Design(document)[0];
            DesignerHierarchyController hierarchy = Window(document).objectHierarchyController();
            NSOutlineView outline = hierarchy.objectHierarchyView();
            outline.expandItem(block);
            // With default settings the first row under an expanded block is an attribute.
            Assert.True(((DesignerNode)outline.itemAtRow(outline.rowForItem(block) + 1)).isAttribute());

            hierarchy.showAsElementsInHierarchyCheckbox.setState(eButtonStates.NSOnState);
            // The checkbox state is set and then its action is sent, as a click would do; the
            // block is expanded again before the row below it is read.
            hierarchy.showAsElementsInHierarchyCheckboxAction(hierarchy.showAsElementsInHierarchyCheckbox);
            outline.expandItem(block);

            Assert.False(((DesignerNode)outline.itemAtRow(outline.rowForItem(block) + 1)).isAttribute());
            // The setting is switched back off before the test ends.
            hierarchy.showAsElementsInHierarchyCheckbox.setState(eButtonStates.NSOffState);
            hierarchy.showAsElementsInHierarchyCheckboxAction(hierarchy.showAsElementsInHierarchyCheckbox);
        }

        [Fact]
        public void TheDeleteKeyInTheOutlineDeletesTheSelectedObject() {
            DesignerDocument document = NewDocument(3);
            DesignerGraphic[] graphics = Design(document);
            DesignerHierarchyController hierarchy = Window(document).objectHierarchyController();
            DesignerOutlineView outline = hierarchy.objectHierarchyView();
            Select(graphics[1]);

            // A Delete key press is built as a Windows Forms key event and wrapped as an NSEvent
            // aimed at the outline, with the second block selected through the inspector's view
            // manager.
            outline.keyDown(NSEvent.FromKey(new KeyEventArgs(Keys.Delete), outline, NSEventType.NSKeyDown));
            Application.DoEvents();

            // Four graphics less the deleted one leaves three, in the document data and in the
            // count field, and the deleted block no longer has a row.
            Assert.Equal(3, document.documentData().graphics().count());
            Assert.Equal(-1, outline.rowForItem(graphics[1]));
            Assert.Equal("3", hierarchy.countOfObjectsTextField.stringValue().ToString());
        }

        [Fact]
        public void TheMaterialsTabListsEqualBlocksAsOnePartWithTheirQuantity() {
            DesignerDocument document = NewDocument(3);
            DesignerGraphic[] graphics = Design(document);
            // Drawn blocks are sized relative to the design, which the later ones grow; the same
            // width typed into each makes them equal.
            NSOutlineView outline = Window(document).objectHierarchyController().objectHierarchyView();
            for (int i = 0; i < 3; i++) {
                outline.expandItem(graphics[i]);
                EditCell(outline, AttributeRow(outline, graphics[i], "Width"), 2, "1");
            }
            // Index 2 is the Materials tab; the three equal blocks become one row with quantity 3
            // and the cylinder a row with quantity 1, in either order.
            Window(document).tabView_.selectTabViewItemAtIndex(2);
            Application.DoEvents();
            NSOutlineView materials = Window(document).materialsController().billOfMaterialsView();

            Assert.Equal(2, materials.numberOfRows());
            Assert.Equal(new[] { "1", "3" }, Enumerable.Range(0, 2).Select(r => Cell(materials, r, 2)).OrderBy(q => q));
        }

        /// <summary>Ticks or clears the Controls window's "Show cutting diagram" checkbox.</summary>
        private static void ShowCuttingDiagram(bool on) {
            // The banners controller is shared, so the setting stays for later tests until it is
            // cleared again.
            DesignerBannersController banners = DesignerBannersController.sharedBannersController();
            banners.showsCuttingDiagramCheckbox.setState(on ? eButtonStates.NSOnState : eButtonStates.NSOffState);
            banners.showsCuttingDiagramCheckboxAction(banners.showsCuttingDiagramCheckbox);
        }

        [Fact]
        public void TheCuttingDiagramShowsThePartsAndTheKerfSetsTheirMargin() {
            // Index 0 is the tab whose relevant view becomes the cutting diagram once the diagram
            // is shown.
            DesignerDocument document = NewDocument(0);
            DesignerGraphic block = Design(document)[0];
            DesignerBannersController banners = DesignerBannersController.sharedBannersController();
            DesignerCuttingDiagramController cutting = Window(document).cuttingDiagramController_;
            Designer2DCuttingDiagram diagram = Window(document).twoDCuttingDiagram;
            ShowCuttingDiagram(true);
            try {
                // With the diagram on, the window's relevant view is the 2D cutting diagram and
                // its plug-in view sits inside the 2D containing view.
                Assert.Same(diagram, Window(document).relevantView());
                Assert.True(Window(document).twoDCuttingDiagramPluginView.isDescendantOf(Window(document).twoDContainingView));
                // The diagram's root holds the block's follower, and that follower's graphic()
                // leads back to the block.
                Assert.Same(block, ((DesignerGraphic)diagram.rootObject().graphics().objectAtIndex(diagram.rootObject().graphics().indexOfObject(block.follower()))).graphic());
                // A kerf of 27 gives a margin of half the kerf divided by the diagram's zoom: 13.5
                // at zoom 1, 6.75 at zoom 2.
                banners.sawKerfSlider.setFloatValue(27);
                banners.sawKerfSliderAction(banners.sawKerfSlider);
                Assert.Equal(27 / 2.0 / diagram.zoomFactor(), diagram.marginAroundObjects(), 3);

                // Rotating the selected follower clockwise swaps the block's width and height as
                // read on the follower.
                Select((DesignerGraphic)block.follower());
                double width = Value(block, "Width"), height = Value(block, "Height");
                cutting.rotateClockwiseButtonAction(cutting.rotateClockwiseButton);
                Assert.Equal(height, Value((DesignerGraphic)block.follower(), "Width"), 3);
                Assert.Equal(width, Value((DesignerGraphic)block.follower(), "Height"), 3);
            } finally {
                // The kerf is set back to 18 and the diagram hidden even when an assertion fails,
                // because the banners controller outlives the test.
                banners.sawKerfSlider.setFloatValue(18);
                banners.sawKerfSliderAction(banners.sawKerfSlider);
                ShowCuttingDiagram(false);
                document.close();
            }
        }

        [Fact]
        public void SwitchGroupEditingArrangesTheObjectsOfAGroupAndSelectsTheGroupAgain() {
            DesignerDocument document = NewDocument(0);
            DesignerGraphic[] graphics = Design(document);
            DesignerCuttingDiagramController cutting = Window(document).cuttingDiagramController_;
            NSButton button = cutting.switchGroupEditingStatesButton;
            ShowCuttingDiagram(true);
            try {
                // The first two block followers are selected in the diagram and grouped through
                // the application controller's group action; the group is then read as the first
                // follower's parent.
                Select((DesignerGraphic)graphics[0].follower());
                Inspector.relevantView().viewManager().selectGraphic((DesignerGraphic)graphics[1].follower());
                TestApp.controller.groupObjectsAction(null);
                Application.DoEvents();
                DesignerGroup group = (DesignerGroup)((DesignerGraphic)graphics[0].follower()).parent();
                // While the group itself is selected the button offers to enable group editing,
                // and pressing it makes the group unselectable.
                Assert.Equal(Constants_DI.enableGroupEditing.ToString(), button.title().ToString());
                cutting.switchGroupEditingStatesButtonAction(button);
                Assert.False(group.isSelectable());

                // Selecting a member inside the group turns the button into the group-selecting
                // action, which makes the group selectable again and selects it in the diagram.
                Select((DesignerGraphic)graphics[0].follower());
                Assert.Equal(Constants_DI.enableGroupSelecting.ToString(), button.title().ToString());
                cutting.switchGroupEditingStatesButtonAction(button);
                Assert.True(group.isSelectable());
                Assert.True(Window(document).twoDCuttingDiagram.isSelected(group));
            } finally {
                ShowCuttingDiagram(false);
                document.close();
            }
        }

        [Fact]
        public void ShowStockMaterialsOpensTheLibraryOnThePlywood() {
            DesignerDocument document = NewDocument(0);
            // The plywood item is collapsed first so the expansion checked below must come from
            // the button action.
            DesignerSmartObjectsManager library = Inspector.smartObjectsManager();
            NSObject plywood = library.itemWithTitle(NSObject.ns("plywood"));
            library.outlineView.collapseItem(plywood, false);
            // The action brings forward the inspector tab identified by DesignerLibraryKey.
            Window(document).cuttingDiagramController_.showStockMaterialsButtonAction(null);
            Assert.Equal(Constants_DI.DesignerLibraryKey.ToString(), Inspector.inspectorTabView.selectedTabViewItem().identifier().ToString());
            Assert.True(library.outlineView.isItemExpanded(plywood));
            document.close();
        }

        [Fact]
        public void RenamingAPartInTheMaterialsTabRenamesTheGraphic() {
            // Index 2 is the Materials tab; the cylinder's part row is found by its name in column
            // 0, which must match exactly one row.
            DesignerDocument document = NewDocument(2);
            DesignerGraphic cylinder = Design(document)[3];
            NSOutlineView materials = Window(document).materialsController().billOfMaterialsView();
            int row = Enumerable.Range(0, materials.numberOfRows()).Single(r => Cell(materials, r, 0) == cylinder.name().ToString());

            EditCell(materials, row, 0, "Leg");

            Assert.Equal("Leg", cylinder.name().ToString());
            Assert.Equal("Leg", Cell(materials, row, 0));
            Assert.Equal("Set Name", document.undoManager().undoActionName().ToString());
        }

        [Fact]
        public void FullyQualifiedNamesInTheMaterialsTab() {
            DesignerDocument document = NewDocument(2);
            DesignerGraphic[] graphics = Design(document);
            DesignerGraphic cylinder = graphics[3];
            DesignerViewManager manager = Inspector.relevantView().viewManager();
            // The third block and the cylinder are grouped through the view manager; the code then
            // reads the group as the document's first graphic.
            Select(graphics[2]);
            manager.selectGraphic(cylinder);
            manager.groupSelectedObjects();
            Application.DoEvents();
            DesignerBOMController controller = Window(document).materialsController();

            controller.fullyQualifyNamesCheckbox.setState(eButtonStates.NSOnState);
            controller.fullyQualifyNamesCheckboxAction(controller.fullyQualifyNamesCheckbox);
            DesignerGroup group = (DesignerGroup)document.documentData().graphics().objectAtIndex(0);
            // The cylinder is picked again from the group's two members.
            cylinder = Enumerable.Range(0, 2).Select(i => (DesignerGraphic)group.graphics().objectAtIndex(i)).Single(g => g.isCylinder());
            // With fully qualified names on, exactly one part row ends with the cylinder's name;
            // that text is kept before the option is turned back off.
            string name = Enumerable.Range(0, controller.billOfMaterialsView().numberOfRows()).Select(r => Cell(controller.billOfMaterialsView(), r, 0)).Single(n => n.EndsWith(cylinder.name().ToString()));
            controller.fullyQualifyNamesCheckbox.setState(eButtonStates.NSOffState);
            controller.fullyQualifyNamesCheckboxAction(controller.fullyQualifyNamesCheckbox);

            Assert.Equal(cylinder.fullyQualifiedName().ToString(), name);
            Assert.NotEqual(cylinder.name().ToString(), name);
        }
    }
}
