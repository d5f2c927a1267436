/*
 * Drives the shared inspector the way a user would, against real documents and blocks, and checks
 * that each edit reaches the block, group, repeater, preferences, library folder or viewing
 * colours it targets. NewDocument makes a document's window key so the inspector's relevant view
 * follows it, and AddBlock then builds a selected block in that view by the same steps a
 * mouse-down and drag take. Most tests then pick a tab, set a control's state or text, and call
 * its action method directly. The parser and measurement formatter are also checked on their own,
 * and they fix the unit every value assertion uses: 72 units per inch, so 2" reads as 144.
 */
using System.Windows.Forms;
using NextStep;
using NextStep.Definitions;
using TelnoNo.DataModel;
using Xunit;

namespace Designer.Tests {
    /// <summary>
    /// The inspector's jobs through DesignerInspectorController and its dimensions, repeat and
    /// library controllers as the Inspectors nib joins them, on blocks made by the program's own
    /// creation path; and the parser and measurement formatter they rest on.
    /// </summary>
    public class InspectorTests {
        /// <summary>
        /// Every test goes through this one shared controller, so whatever a test leaves in its
        /// tabs and checkboxes is there for the next one; tests therefore select the tab and set
        /// the control state they need.
        /// </summary>
        private static DesignerInspectorController Inspector { get { return DesignerInspectorController.sharedInspectorController(); } }

        /// <summary>A new document with its window made main, so the inspector follows it.</summary>
        private static DesignerDocument NewDocument() {
            // TestApp builds the document through the application's own path, so it comes with at
            // least one window controller, and index 0 is its window.
            DesignerDocument document = TestApp.NewDocument();
            NSWindow window = ((NSWindowController)document.windowControllers().objectAtIndex(0)).window();
            // The window is made key and ordered front because the inspector's relevantView and
            // relevantViewManager follow that window; AddBlock and Bounds read the view from the
            // inspector rather than from the document.
            window.makeKeyAndOrderFront(null);
            // Pumping the message queue lets the window activation reach the inspector before the
            // caller asks it for a view.
            Application.DoEvents();
            return document;
        }

        /// <summary>
        /// A block made as DesignerViewManager.createGraphicWithEvent does at the mouse-down point
        /// (x, y), then dragged out to w by h as its resizeGraphic does, and selected.
        /// </summary>
        private static DesignerBlock AddBlock(DesignerDocument document, double x, double y, double w, double h) {
            // This is the view of the window NewDocument just brought forward, so AddBlock has to
            // run after NewDocument.
            IDesignerRenderingProtocol view = Inspector.relevantView();
            DesignerDocumentData data = document.documentData();
            DesignerGroup root = view.rootObject();
            // The block is allocated through the framework's class_alloc and then given its
            // document, the same alloc and init pair the creation path uses, not a C# constructor.
            DesignerBlock block = (DesignerBlock)NSObject.class_alloc(typeof(DesignerBlock));
            block.initWithinDocument(document);
            // The block's object value, which the Object tab shows and edits as its name, starts
            // as the document's next identifier.
            block.setObjectValue(data.nextObjectIdentifier());
            block.setParent(root, true);
            // The depth-side bounds come from the document's prototype graphic, so after
            // UseAsPrototype a new block would take that block's 3D bounds.
            block.set3DBounds(data.prototypeGraphic().bounds3D());
            // The first 2D bounds are a zero-size rectangle at the mouse-down point; the drag
            // below sets the real width and height.
            block.set2DBounds_inView(Methods_di.DPMakeRect(x, y, 0, 0), view);
            block.addDocumentsFromGroup(root);
            // Registering the graphic with the document data and the view happens before any
            // selection or bounds change, so the view manager can select it and later redraws know
            // about it.
            data.addGraphic(block, view, true);
            block.transferIntoFollower3DBounds();
            // Clearing first leaves the new block as the only selection, which is what the
            // inspector's Object and Attribute tabs read.
            view.viewManager().clearSelection();
            view.viewManager().selectGraphic(block);
            // Start and stop bracket the resize as one bounds manipulation, as the drag handler
            // does; the new bounds, the reverse parse and the sync all happen inside that bracket.
            block.start2DBoundsManipulationInView(view);
            block.set2DBounds_andInvalidateInView(Methods_di.DPMakeRect(x, y, w, h), view);
            // The reverse parse writes the dragged bounds back into the block's attributes; that
            // is why a 144-wide block later shows Width as 2" in the dimensions table.
            block.reverseParse();
            // Other objects that depend on the block are brought into line with its new values
            // across the whole document.
            data.synchronizeAllWith(block, data.documentObject(), false);
            block.stop2DBoundsManipulationInView(view);
            // Pending events run so the inspector takes in the new selection before the test uses
            // it.
            Application.DoEvents();
            return block;
        }

        /// <summary>
        /// Reads an attribute's current numeric value in internal units, for example 2160 for 30
        /// inches at 72 units per inch.
        /// </summary>
        private static double Value(DesignerGraphic graphic, string name) {
            return graphic.attributeForName(NSObject.ns(name), -1).doubleValue();
        }

        /// <summary>The dimensions table's row that shows the named attribute.</summary>
        private static int Row(string name) {
            // The dimensions table has three columns used here: 0 holds the attribute key, 1 the
            // lock button and 2 the value, or the expression when expressions are shown.
            NSTableView table = Inspector.dimensionsView;
            NSTableColumn keyColumn = (NSTableColumn)table.tableColumns().objectAtIndex(0);
            int row = 0;
            while (!Inspector.dimensionsController.tableView_objectValueforTableColumn_row(table, keyColumn, row).ToString().Equals(name)) row++;
            return row;
        }

        /// <summary>Edits the value cell of the named row as a double-click, typing and Enter in the table do.</summary>
        private static void EnterInTable(string name, string text) {
            NSTableView table = Inspector.dimensionsView;
            int row = Row(name);
            // Reloading and pumping events make the Windows grid that backs the table show current
            // rows before one of its cells is put into edit mode.
            table.reloadData();
            Application.DoEvents();
            // Column style 2 of the grid's first table style is the value column; editing goes
            // through it, as a double-click on that cell does.
            DataGridTextStyle style = (DataGridTextStyle)table.winControl.TableStyles[0].GridColumnStyles[2];
            // The row's data and update delegate are fetched before Edit, so the edit commits to
            // this row's attribute.
            style.GetDataAndUpdateDelegate(row);
            style.Edit(row);
            // The grid's editing TextBox is the one visible TextBox in the grid's parent that
            // backs no NSView; Single throws if there is not exactly one, so a failed Edit shows
            // up here.
            System.Linq.Enumerable.Single(System.Linq.Enumerable.OfType<TextBox>(table.winControl.Parent.Controls), t => t.Visible && NSView.viewForControl(t) == null).Text = text;
            // Finishing the edit commits the typed text as Enter would, and the event pump lets
            // the table and block update.
            style.FinishEditingText();
            Application.DoEvents();
        }

        [Fact]
        public void WidthEnteredInFeetAndInchesInTheDimensionsTableResizesTheBlockAndItsDependant() {
            // A 144 by 72 block is 2" by 1" at 72 units per inch.
            DesignerBlock block = AddBlock(NewDocument(), 100, 100, 144, 72);
            Inspector.selectTab(Constants_DI.DesignerObjectKey, true, true);
            // Depth is marked to search its own object first before its expression names Width,
            // the same setting the references test turns on through its checkbox.
            Inspector.setAttributeSearchesObjectFirst(true, block.attributeForName(NSObject.ns("Depth"), -1));
            // With expressions shown, the value column takes an expression, so "Width / 2" becomes
            // Depth's expression instead of a number.
            Inspector.showsExpressionsCheckboxAction(Set(Inspector.showsExpressionsCheckbox, true));
            EnterInTable("Depth", "Width / 2");
            // Expressions are hidden again so the next entry is read as a measurement: 2' 6" is 30
            // inches, which is 2160 units.
            Inspector.showsExpressionsCheckboxAction(Set(Inspector.showsExpressionsCheckbox, false));
            EnterInTable("Width", "2' 6\"");
            Assert.Equal(2160, Value(block, "Width"), 3);
            // Depth follows the new Width through its expression: 2160 / 2 = 1080.
            Assert.Equal(1080, Value(block, "Depth"), 3);
            // Setting Width did not overwrite Depth's text; the dependant keeps its expression and
            // only its value changed.
            Assert.Equal("Width / 2", block.attributeForName(NSObject.ns("Depth"), -1).expression().ToString());
        }

        /// <summary>The named attribute of the block, selected as a click on its row does, with the Attribute tab shown.</summary>
        private static DesignerAttribute SelectAttribute(DesignerGraphic graphic, string name) {
            DesignerAttribute attribute = graphic.attributeForName(NSObject.ns(name), -1);
            // Selecting the attribute and then refreshing the Attribute tab is the order a row
            // click takes; the tab's fields read the selected attribute, so they are only filled
            // after the update.
            Inspector.updateSelectedAttribute(attribute);
            Inspector.updateAttributeTab();
            return attribute;
        }

        private static NSTextField Typed(NSTextField field, string text) {
            // Only the field's text is set; the test then calls the matching action method itself,
            // as pressing Enter in the field would.
            field.setStringValue(text);
            return field;
        }

        [Fact]
        public void ParserEvaluatesFeetInchesAndFractionsAndReportsAnUnknownAttribute() {
            DesignerSmartObject documentObject = NewDocument().documentData().documentObject();
            // The document object's extra parseable attribute is a scratch slot for evaluating
            // loose expressions without touching any real attribute.
            DesignerAttribute scratch = documentObject.extraParseableAttribute();
            scratch.setExpressionOnly(NSObject.ns("3' 4 1/2\""));
            // The expression has to be prepared again every time it changes before applyParserTo
            // runs; 3' 4 1/2" is 40.5 inches, so 40.5 × 72 = 2916.
            scratch.prepareToParse(DefinitionForParserScope.STRICT_PARSING);
            Assert.Equal(2916, documentObject.applyParserTo(scratch).doubleValue(), 6);
            scratch.setExpressionOnly(NSObject.ns("(3\" + 2\") - 1\""));
            scratch.prepareToParse(DefinitionForParserScope.STRICT_PARSING);
            // Parentheses and mixed signs work on inch terms: 3" + 2" - 1" is 4 inches, which is
            // 288 units.
            Assert.Equal(288, documentObject.applyParserTo(scratch).doubleValue(), 6);
            scratch.setExpressionOnly(NSObject.ns("Nonesuch + 1"));
            scratch.prepareToParse(DefinitionForParserScope.STRICT_PARSING);
            // A name the parser cannot find makes it return null rather than a number, and the
            // reason is left in the attribute's error.
            Assert.Null(documentObject.applyParserTo(scratch));
            Assert.Equal(Constants_DI.DesignerParserUnknownAttributeError.ToString(), scratch.error().ToString());
        }

        [Fact]
        public void MeasurementFormatterGivesEighthsOfAnInch() {
            // A formatter for inches, with no further context passed as the second argument.
            DesignerMeasurementFormatter formatter = (DesignerMeasurementFormatter)new DesignerMeasurementFormatter().initWithUnits(DesignerUnitsManager.measurementUnitForName(NSObject.ns("Inches")), null);
            // 100 units is 100 / 72 ≈ 1.389 inches, or about 11.1 eighths; it rounds to 11
            // eighths, which reads as 1 3/8".
            Assert.Equal("1 3/8\"", formatter.format(100, true).ToString());
        }

        [Fact]
        public void AttributeValueFieldParsesUnitsSolvesTheExpressionForItAndUnknownAttributeInExpressionShowsTheError() {
            DesignerBlock block = AddBlock(NewDocument(), 100, 100, 144, 72);
            // SelectAttribute puts Height into the Attribute tab, so the value and expression
            // fields act on it.
            DesignerAttribute height = SelectAttribute(block, "Height");
            // The value field parses units just as the parser does: 3' 4 1/2" is 40.5 inches, or
            // 2916 units.
            Inspector.attributeValueTextFieldAction(Typed(Inspector.attributeValueTextField, "3' 4 1/2\""));
            Assert.Equal(2916, height.doubleValue(), 3);
            Inspector.attributeExpressionTextFieldAction(Typed(Inspector.attributeExpressionTextField, "Nonesuch + 1"));
            // The tab is refreshed so the error field shows the error the failed expression left
            // on the attribute.
            Inspector.updateAttributeTab();
            Assert.Equal(Constants_DI.DesignerParserUnknownAttributeError.ToString(), Inspector.attributeErrorTextField.stringValue().ToString());
            // A failed expression leaves the last good value in place.
            Assert.Equal(2916, height.doubleValue(), 3);
            // The number before the minus is solved for: 30" wanted with Width 2" gives 32".
            Inspector.attributeExpressionTextFieldAction(Typed(Inspector.attributeExpressionTextField, "3' - Width"));
            Assert.Equal("3' - Width", height.expression().ToString());
            // Entering a value for an attribute whose expression is a number minus a reference
            // changes the leading number so the result matches: 30" + 2" gives 32", written 2' 8",
            // and the value is 30 × 72 = 2160.
            Inspector.attributeValueTextFieldAction(Typed(Inspector.attributeValueTextField, "30\""));
            Assert.Equal("2' 8\" - Width", height.expression().ToString());
            Assert.Equal(2160, height.doubleValue(), 3);
        }

        [Fact]
        public void AutoCompletionFormatterCompletesTheUnitNameTyped() {
            // The inspector's own formatter is used, given the new document's units manager and no
            // attribute, so completion works from unit names alone.
            DesignerAutoCompletionFormatter formatter = Inspector.autoCompletionFormatter();
            formatter.setUnitsManager(NewDocument().documentData().unitsManager());
            formatter.setAttribute(null);
            NSString typed = "3 F";
            NSRange selection = Methods_NS.NSMakeRange(3, 0);
            // Typing F after "3 " fills in the rest of the unit name; the formatter changes the
            // text itself and returns false, the formatter way of saying the caller's string was
            // replaced.
            Assert.False(formatter.isPartialStringValid(ref typed, ref selection, "3 ", Methods_NS.NSMakeRange(2, 0), null));
            Assert.Equal("3 Feet", typed.ToString());
            // The three letters added by completion ("eet") are left selected, so typing on
            // replaces them.
            Assert.Equal(3, selection.length);
        }

        [Fact]
        public void AttributeKeyIsRenamedThroughTheNameField() {
            DesignerBlock block = AddBlock(NewDocument(), 100, 100, 144, 72);
            // The Object tab is refreshed for the new block before its add button is used, since
            // the button adds to the object that tab shows.
            Inspector.updateObjectTab();
            Inspector.addAuthoredAttributeButtonAction(Inspector.addAuthoredAttributeButtonInObjectTab);
            // Adding an authored attribute also selects it, which is how the test gets hold of it.
            DesignerAttribute authored = Inspector.selectedAttribute();
            Assert.Same(block, authored.actualParent());
            Inspector.updateAttributeTab();
            // On the Attribute tab the name field renames the selected attribute's key, not the
            // object.
            Inspector.nameTextFieldAction(Typed(Inspector.nameTextField, "Shelves"));
            // The lookup by the new key returns the same attribute object, so the rename kept its
            // identity and its parent.
            Assert.Same(authored, block.attributeForName(NSObject.ns("Shelves"), -1));
        }

        private static NSButton Set(NSButton checkbox, bool on) {
            // Only the checkbox state is set; the caller then passes the checkbox to its action
            // method, which reads that state, as a click would.
            checkbox.setState(on ? eButtonStates.NSOnState : eButtonStates.NSOffState);
            return checkbox;
        }

        /// <summary>One user action: its undo registrations close as one step, as at the idle after an event.</summary>
        private static void Step(System.Action action) {
            action();
            // Raising Idle closes the open undo group, so each Step becomes one undo; without it
            // both transparency edits below would fall into one group and a single undo would skip
            // past 0.7.
            Application.RaiseIdle(System.EventArgs.Empty);
        }

        [Fact]
        public void ObjectNameColoursLineWidthAndTransparencyChangeTheBlockAndUndo() {
            DesignerDocument document = NewDocument();
            DesignerBlock block = AddBlock(document, 100, 100, 144, 72);
            Inspector.selectTab(Constants_DI.DesignerObjectKey, true, true);
            // On the Object tab the name field sets the object's value, its name.
            Inspector.nameTextFieldAction(Typed(Inspector.nameTextField, "Shelf"));
            Assert.Equal("Shelf", block.objectValue().ToString());
            Inspector.fillCheckboxAction(Set(Inspector.fillCheckbox, false));
            Assert.False(block.drawsFill());
            Inspector.fillColorWell.setColor(NSColor.redColor());
            Inspector.fillColorWellAction(Inspector.fillColorWell);
            // Colours are compared by their Windows ARGB, since the well and the block may hold
            // separate NSColor objects for the same colour.
            Assert.Equal(NSColor.redColor().winColour.ToArgb(), block.fillColor().winColour.ToArgb());
            Inspector.lineCheckboxAction(Set(Inspector.lineCheckbox, false));
            Assert.False(block.drawsStroke());
            Inspector.lineColorWell.setColor(NSColor.blueColor());
            Inspector.lineColorWellAction(Inspector.lineColorWell);
            Assert.Equal(NSColor.blueColor().winColour.ToArgb(), block.strokeColor().winColour.ToArgb());
            Inspector.lineWidthSlider.setDoubleValue(3);
            Inspector.lineWidthSliderAction(Inspector.lineWidthSlider);
            // The slider also updates its text field, so slider and field stay in step.
            Assert.Equal(3, block.strokeLineWidth());
            Assert.Equal(3, Inspector.lineWidthTextField.doubleValue());
            Inspector.lineWidthTextFieldAction(Typed(Inspector.lineWidthTextField, "12"));
            // The entered 12 comes back as 10, so a width typed into the field is held to a top
            // value of 10.
            Assert.Equal(10, block.strokeLineWidth());
            Inspector.objectTransparencySlider.setDoubleValue(30);
            Step(() => Inspector.objectTransparencySliderAction(Inspector.objectTransparencySlider));
            // The inspector works in percent transparency and the block stores opacity: 30%
            // transparent is 1 - 0.30 = 0.7.
            Assert.Equal(0.7, block.opacity(), 6);
            Step(() => Inspector.objectTransparencyTextFieldAction(Typed(Inspector.objectTransparencyTextField, "50")));
            Assert.Equal(0.5, block.opacity(), 6);
            // Undo reverses only the last Step, the text field's 50, and goes back to the slider's
            // 0.7; redo puts 0.5 back.
            document.undoManager().undo();
            Assert.Equal(0.7, block.opacity(), 6);
            document.undoManager().redo();
            Assert.Equal(0.5, block.opacity(), 6);
        }

        [Fact]
        public void ObjectVisibilitySelectabilityAndDeleteLock() {
            DesignerDocument document = NewDocument();
            DesignerBlock block = AddBlock(document, 100, 100, 144, 72);
            Inspector.selectTab(Constants_DI.DesignerObjectKey, true, true);
            Inspector.showsNameCheckboxAction(Set(Inspector.showsNameCheckbox, false));
            Assert.False(block.showsName());
            Inspector.showsDimensionsCheckboxAction(Set(Inspector.showsDimensionsCheckbox, false));
            Assert.False(block.showsDimensions());
            Inspector.objectSelectabilityCheckboxAction(Set(Inspector.objectSelectabilityCheckbox, false));
            Assert.False(block.isSelectable());
            // Sets state and calls the action in two steps, the same as Set does for the other
            // checkboxes.
            Inspector.objectDeleteabilityCheckbox.setState(eButtonStates.NSOffState);
            Inspector.objectDeleteabilityCheckboxAction(Inspector.objectDeleteabilityCheckbox);
            Assert.False(block.isDeleteable());
            // Visibility is changed inside a Step so it is one undo group, and the single undo
            // below makes the block visible again.
            Step(() => Inspector.showsObjectCheckboxAction(Set(Inspector.showsObjectCheckbox, false)));
            Assert.False(block.isVisible());
            document.undoManager().undo();
            Assert.True(block.isVisible());
        }

        private static DPRect Bounds(DesignerGraphic graphic) {
            // Bounds are read in the inspector's relevant view, the same view AddBlock drew the
            // blocks in.
            return graphic.bounds2DInView(Inspector.relevantView());
        }

        private static DesignerBlock[] ThreeSelectedBlocks(DesignerDocument document) {
            // The three blocks differ in position, width and height, so each layout action has
            // something to change.
            DesignerBlock[] blocks = { AddBlock(document, 50, 40, 72, 36), AddBlock(document, 200, 100, 144, 72), AddBlock(document, 300, 20, 36, 144) };
            // Each block is added to the selection; AddBlock selected only its own block, so these
            // calls build the three-way selection.
            foreach (DesignerBlock block in blocks) Inspector.relevantViewManager().selectGraphic(block);
            Inspector.selectTab(Constants_DI.DesignerLayoutKey, true, true);
            return blocks;
        }

        [Fact]
        public void LayoutAlignsEdgesAndCentresMakesEqualSizesAndDistributes() {
            DesignerBlock[] blocks = ThreeSelectedBlocks(NewDocument());
            Assert.Equal(3, Inspector.selectedGraphics().count());
            // The cell tagged 'L' is chosen in the edge matrix; the checks below show it lines
            // every block's x origin up with the first block's.
            Inspector.alignEdgesMatrix.selectCellWithTag('L');
            Inspector.alignEdgesMatrixAction(Inspector.alignEdgesMatrix);
            foreach (DesignerBlock block in blocks) Assert.Equal(Bounds(blocks[0]).origin.x, Bounds(block).origin.x, 3);
            Inspector.makeEqualWidthsButtonAction(Inspector.makeEqualWidthsButton);
            foreach (DesignerBlock block in blocks) Assert.Equal(Bounds(blocks[0]).size.width, Bounds(block).size.width, 3);
            Inspector.makeEqualHeightsButtonAction(Inspector.makeEqualHeightsButton);
            foreach (DesignerBlock block in blocks) Assert.Equal(Bounds(blocks[0]).size.height, Bounds(block).size.height, 3);
            Inspector.alignHorizontalCentersButtonAction(Inspector.alignHorizontalCentersButton);
            // Horizontal centres puts the blocks' vertical midpoints, y + height / 2, on one line.
            foreach (DesignerBlock block in blocks) Assert.Equal(Bounds(blocks[0]).origin.y + Bounds(blocks[0]).size.height / 2, Bounds(block).origin.y + Bounds(block).size.height / 2, 3);
            Inspector.makeWidthEqualsHeightButtonAction(Inspector.makeWidthEqualsHeightButton);
            // Width-equals-height acts on each block alone, making each block square.
            foreach (DesignerBlock block in blocks) Assert.Equal(Bounds(block).size.height, Bounds(block).size.width, 3);
            Inspector.distributionMethodMatrix.selectCellWithTag('C');
            // The tagged distribution method is checked only by its result: sorted by y, the gap
            // from the first block to the second equals the gap from the second to the third.
            Inspector.distributionMethodMatrixAction(Inspector.distributionMethodMatrix);
            // The y origins are sorted because distribution can reorder the blocks along the axis,
            // so array order need not be spatial order.
            double[] y = System.Array.ConvertAll(blocks, b => Bounds(b).origin.y);
            System.Array.Sort(y);
            Assert.Equal(y[1] - y[0], y[2] - y[1], 3);
        }

        [Fact]
        public void LayoutGroupsAndUngroupsTheSelection() {
            DesignerDocument document = NewDocument();
            ThreeSelectedBlocks(document);
            DesignerGroup root = document.documentData().documentObject();
            // Grouping replaces the three selected children of the document object with one new
            // group, which becomes the selection.
            Inspector.groupObjectsAction(Inspector.groupCheckbox);
            DesignerGroup group = (DesignerGroup)Inspector.selectedGraphic();
            Assert.Same(root, group.parent());
            Assert.Equal(3, group.graphics().count());
            // After grouping, the document object holds only the group; ungrouping puts all three
            // blocks back in it.
            Assert.Equal(1, root.graphics().count());
            Inspector.ungroupObjectsAction(Inspector.ungroupCheckbox);
            Assert.Equal(3, root.graphics().count());
        }

        [Fact]
        public void RepeatTabMakesARowOfTheBlockSetsItsCountAndOptionsAndRestoresTheOriginal() {
            DesignerDocument document = NewDocument();
            AddBlock(document, 100, 100, 72, 72);
            DesignerRepeatController repeat = Inspector.repeatController();
            Inspector.selectTab(Constants_DI.DesignerRepeatKey, true, true);
            // The repeat controller is reached through the inspector; making a row wraps the
            // selected block in a repeater that takes the block's place under the document object.
            repeat.createRowButtonAction(repeat.createRowButton);
            DesignerRepeater repeater = Inspector.repeater();
            Assert.NotNull(repeater);
            Assert.Same(document.documentData().documentObject(), repeater.parent());
            // The count is locked first, then set to 4; the repeater ends up with four graphics.
            repeat.lockCountCheckboxAction(Set(repeat.lockCountCheckbox, true));
            repeat.countTextFieldAction(Typed(repeat.countTextField, "4"));
            Assert.Equal(4, repeater.count().doubleValue());
            Assert.Equal(4, repeater.graphics().count());
            // The gap field parses units, so 1" is stored as 72.
            repeat.gapTextFieldAction(Typed(repeat.gapTextField, "1\""));
            Assert.Equal(72, repeater.gap().doubleValue(), 3);
            repeat.hasPartialsCheckboxAction(Set(repeat.hasPartialsCheckbox, true));
            Assert.True(repeater.hasPartials());
            repeat.orientOnCenterlineCheckboxAction(Set(repeat.orientOnCenterlineCheckbox, true));
            Assert.True(repeater.orientOnCenterline());
            // The skip-first, skip-last and maximum fields each store a whole number on the
            // repeater.
            repeat.skipsFirstFewTextFieldAction(Typed(repeat.skipsFirstFewTextField, "1"));
            Assert.Equal(1, repeater.skipsFirstFew());
            repeat.skipsLastFewTextFieldAction(Typed(repeat.skipsLastFewTextField, "1"));
            Assert.Equal(1, repeater.skipsLastFew());
            repeat.maximumRepetitionsTextFieldAction(Typed(repeat.maximumRepetitionsTextField, "3"));
            Assert.Equal(3, repeater.maximumRepetitions());
            // Idle closes the undo group for the settings so far, so the undo below reverses only
            // the change from 3 to 5.
            Application.RaiseIdle(System.EventArgs.Empty);
            repeat.maximumRepetitionsTextFieldAction(Typed(repeat.maximumRepetitionsTextField, "5"));
            document.undoManager().undo();
            Assert.Equal(3, repeater.maximumRepetitions());
            // The current spacing type is kept so the test can show that choosing matrix row 1
            // changed it.
            char spacing = repeater.spacingType();
            repeat.spacingTypeMatrix.selectCellAtRow(1, 0);
            repeat.spacingTypeMatrixAction(repeat.spacingTypeMatrix);
            // spacingTypeForRow maps a matrix row to the stored type, so this checks the action
            // stored that row's type.
            Assert.Equal(repeater.spacingTypeForRow(1), repeater.spacingType());
            Assert.NotEqual(spacing, repeater.spacingType());
            Inspector.selectTab(Constants_DI.DesignerObjectKey, true, true);
            // The accumulating-dimension popup lives on the Object tab and sets the repeater's
            // axis; item 2 gives axis 1.
            Inspector.accumulatingDimensionPopupButton.selectItemAtIndex(2);
            Inspector.accumulatingDimensionPopupButtonAction(Inspector.accumulatingDimensionPopupButton);
            Assert.Equal(1, repeater.repeaterAxis());
            Inspector.selectTab(Constants_DI.DesignerRepeatKey, true, true);
            // Restoring the original removes the repeater and puts a block back as the document
            // object's first graphic.
            repeat.repeaterRestoreMenuAction(repeat.restoreOriginalButton);
            Assert.IsType<DesignerBlock>(document.documentData().documentObject().graphics().objectAtIndex(0));
        }

        [Fact]
        public void GroupOptionsShowContainedObjectsBomAndPropagateFill() {
            DesignerDocument document = NewDocument();
            ThreeSelectedBlocks(document);
            Inspector.groupObjectsAction(Inspector.groupCheckbox);
            DesignerGroup group = (DesignerGroup)Inspector.selectedGraphic();
            Inspector.selectTab(Constants_DI.DesignerObjectKey, true, true);
            Inspector.showsContainedObjectsCheckboxAction(Set(Inspector.showsContainedObjectsCheckbox, false));
            Assert.False(group.showsContainedObjects());
            Inspector.showAsOneObjectInBOMCheckboxAction(Set(Inspector.showAsOneObjectInBOMCheckbox, true));
            Assert.True(group.showAsOneObjectInBOM());
            // With propagate fill on, a fill colour set on the group also goes to its children;
            // the check reads child 1.
            Inspector.propagateFillButtonAction(Set(Inspector.propagateFillButton, true));
            Inspector.fillColorWell.setColor(NSColor.greenColor());
            Inspector.fillColorWellAction(Inspector.fillColorWell);
            Assert.Equal(NSColor.greenColor().winColour.ToArgb(), ((DesignerGraphic)group.graphics().objectAtIndex(1)).fillColor().winColour.ToArgb());
        }

        [Fact]
        public void LockInTheDimensionsTableLocksTheValueAgainstEditing() {
            DesignerBlock block = AddBlock(NewDocument(), 100, 100, 144, 72);
            Inspector.selectTab(Constants_DI.DesignerObjectKey, true, true);
            NSTableView table = Inspector.dimensionsView;
            NSTableColumn lockColumn = (NSTableColumn)table.tableColumns().objectAtIndex(1);
            // Asking the data source for the lock cell's value of the Width row configures the
            // shared lock data cell for that row, so the click that follows acts on Width.
            Inspector.dimensionsController.tableView_objectValueforTableColumn_row(table, lockColumn, Row("Width"));
            ((NSControl)lockColumn.dataCell().controlView()).callTargetAndAction();
            Assert.True(block.attributeForName(NSObject.ns("Width"), -1).valueIsLocked());
            // Once Width is locked, the data source refuses to edit its value column.
            Assert.False(Inspector.dimensionsController.tableView_shouldEditTableColumn_row(table, (NSTableColumn)table.tableColumns().objectAtIndex(2), Row("Width")));
        }

        [Fact]
        public void AuthoredAttributeIsDeletedOnlyAfterDeletionIsAllowedAndIsPromotedToTheGroup() {
            DesignerDocument document = NewDocument();
            ThreeSelectedBlocks(document);
            Inspector.groupObjectsAction(Inspector.groupCheckbox);
            DesignerGroup group = (DesignerGroup)Inspector.selectedGraphic();
            DesignerGraphic block = (DesignerGraphic)group.graphics().objectAtIndex(0);
            // Each pass clears the selection and selects the child again, since adding an
            // attribute selects the new attribute; so both authored attributes land on the same
            // child.
            foreach (string name in new[] { "Doomed", "Promoted" }) {
                Inspector.relevantViewManager().clearSelection();
                Inspector.relevantViewManager().selectGraphic(block);
                Inspector.updateObjectTab();
                Inspector.addAuthoredAttributeButtonAction(Inspector.addAuthoredAttributeButtonInObjectTab);
                Inspector.updateAttributeTab();
                Inspector.nameTextFieldAction(Typed(Inspector.nameTextField, name));
            }
            SelectAttribute(block, "Doomed");
            // Deleting is refused until allow-deletion is set: the delete button stays disabled
            // until then.
            Assert.False(Inspector.attributeDeleteButton.isEnabled());
            Inspector.attributeAllowDeletionCheckboxAction(Set(Inspector.attributeAllowDeletionCheckbox, true));
            Assert.True(Inspector.attributeDeleteButton.isEnabled());
            Inspector.attributeDeleteButtonAction(Inspector.attributeDeleteButton);
            Assert.Null(block.attributeForName(NSObject.ns("Doomed"), -1));
            DesignerAttribute promoted = SelectAttribute(block, "Promoted");
            // Promotion has the same two steps: the allow checkbox enables the promote checkbox,
            // and its action moves the attribute from the child to the group.
            Inspector.attributeAllowPromotionToGroupCheckboxAction(Set(Inspector.attributeAllowPromotionToGroupCheckbox, true));
            Assert.True(Inspector.attributePromoteToGroupCheckbox.isEnabled());
            Inspector.attributePromoteToGroupCheckboxAction(Inspector.attributePromoteToGroupCheckbox);
            Assert.Null(block.attributeForName(NSObject.ns("Promoted"), -1));
            // The group holds the same attribute object the child had, so promotion moves it
            // rather than copying it.
            Assert.Same(promoted, group.attributeForName(NSObject.ns("Promoted"), -1));
        }

        [Fact]
        public void ReferencesAndDependenciesPopupsNavigateBetweenAttributes() {
            DesignerBlock block = AddBlock(NewDocument(), 100, 100, 144, 72);
            DesignerAttribute depth = SelectAttribute(block, "Depth");
            Inspector.attributeSearchObjectFirstCheckboxAction(Set(Inspector.attributeSearchObjectFirstCheckbox, true));
            Assert.True(depth.searchesObjectFirst());
            // Depth's expression becomes a reference to Width, so Width appears among Depth's
            // references and Depth among Width's dependants.
            Inspector.attributeExpressionTextFieldAction(Typed(Inspector.attributeExpressionTextField, "Width"));
            // Depth is selected again so the tab reflects the new expression before its references
            // popup is built.
            SelectAttribute(block, "Depth");
            // The popup is built from the selected attribute's references and then its item is
            // chosen by title; picking it makes that attribute the selection.
            Inspector.setupAttributeReferencesPopup();
            Inspector.attributeReferencesPopup.selectItemWithTitle(NSObject.ns("Width"));
            Inspector.attributeReferencesPopupAction(Inspector.attributeReferencesPopup);
            Assert.Same(block.attributeForName(NSObject.ns("Width"), -1), Inspector.selectedAttribute());
            // Now that Width is selected, its dependencies popup lists Depth under its fully
            // qualified key, and choosing it goes back to Depth.
            Inspector.setupAttributeDependenciesPopup();
            Inspector.attributeDependenciesPopup.selectItemWithTitle(depth.fullyQualifiedKey());
            Inspector.attributeDependenciesPopupAction(Inspector.attributeDependenciesPopup);
            Assert.Same(depth, Inspector.selectedAttribute());
        }

        /// <summary>The first smart object file in the library's outline, its folders expanded.</summary>
        private static int FirstFileRow(NSOutlineView outline) {
            // numberOfRows is read again on every pass, so rows added by expanding a folder are
            // visited in turn; a folder reached first is opened and walking goes on into it.
            for (int row = 0; row < outline.numberOfRows(); row++) {
                DesignerFileWrapper file = (DesignerFileWrapper)outline.itemAtRow(row);
                // The first row that is not a directory is returned; -1 means the outline has no
                // file row.
                if (!file.isDirectory()) return row;
                outline.expandItem(file);
            }
            return -1;
        }

        [Fact]
        public void LibraryListsTheSmartObjectsAndADoubleClickOpensOne() {
            // The library tests start the full app with its document controller; the list is
            // rebuilt by the refresh action before any row is read.
            TestApp.Launch();
            DesignerSmartObjectsManager library = Inspector.smartObjectsManager();
            Inspector.selectTab(Constants_DI.DesignerLibraryKey, true, true);
            library.refreshButtonAction(null);
            DesignerFileView outline = (DesignerFileView)library.outlineView;
            int row = FirstFileRow(outline);
            Assert.True(row >= 0);
            Application.DoEvents();
            // The grid's cell rectangle is measured from its top; if the view is not flipped, y is
            // turned around against the client height to get the view's own coordinates.
            System.Drawing.Rectangle cell = ((DataGrid)outline.winControl).GetCellBounds(row, 0);
            // The point lies 5 pixels inside the top-left corner of the row's first cell, so it
            // hits that row.
            NSPoint inView = Methods_NS.NSMakePoint(cell.X + 5, outline.isFlipped() ? cell.Y + 5 : outline.winControl.ClientSize.Height - cell.Y - 5);
            int before = TestApp.controller.documents().count();
            // A left mouse-down with click count 2, given in window coordinates, is the
            // double-click that opens the row's file.
            outline.mouseDown(new NSEvent(NSEventType.NSLeftMouseDown, outline.convertPoint_toView(inView, null), 0, 2, NSObject.ns(""), outline.window()));
            // The opened document is the newest one the controller holds, and its file name is the
            // path of the clicked row.
            Assert.Equal(before + 1, TestApp.controller.documents().count());
            DesignerDocument opened = (DesignerDocument)TestApp.controller.documents().lastObject();
            Assert.Equal(((DesignerFileWrapper)outline.itemAtRow(row)).path().ToString(), opened.fileName().ToString());
            // The opened document is closed so it does not stay around as an open document for
            // later tests.
            opened.close();
        }

        [Fact]
        public void LibraryFactoryResetPutsBackADeletedSmartObjectOnlyWhenEnabled() {
            TestApp.Launch();
            DesignerSmartObjectsManager library = Inspector.smartObjectsManager();
            library.refreshButtonAction(null);
            // The path of the first smart object file is noted and the file is then deleted from
            // disk.
            string path = ((DesignerFileWrapper)library.outlineView.itemAtRow(FirstFileRow(library.outlineView))).path().ToString();
            System.IO.File.Delete(path);
            library.factoryResetButtonAction(library.smartObjectsFactoryResetButton);
            // Reset does nothing while it is not enabled; the deleted file stays gone.
            Assert.False(System.IO.File.Exists(path));
            library.enableFactoryResetCheckboxAction(Set(library.enableSmartObjectsFactoryResetCheckbox, true));
            Assert.True(library.smartObjectsFactoryResetButton.isEnabled());
            library.factoryResetButtonAction(library.smartObjectsFactoryResetButton);
            Assert.True(System.IO.File.Exists(path));
            // Turning on the enable checkbox makes the reset button available; a reset puts the
            // file back and leaves the button disabled, so each reset needs enabling again.
            Assert.False(library.smartObjectsFactoryResetButton.isEnabled());
            // A file of the test's own is written into the library folder to see what clear
            // removes.
            string extra = System.IO.Path.Combine(library.resourcePath().ToString(), "Mine.hof");
            System.IO.File.WriteAllText(extra, "");
            library.enableFactoryResetCheckboxAction(Set(library.enableSmartObjectsFactoryResetCheckbox, true));
            library.factoryClearButtonAction(library.smartObjectsFactoryClearButton);
            // Clear, once enabled again, deletes the added file while the restored file stays.
            Assert.False(System.IO.File.Exists(extra));
            Assert.True(System.IO.File.Exists(path));
        }

        private static int Argb(NSColor color) { return color.winColour.ToArgb(); }

        [Fact]
        public void ColorsTabSetsTheWindowsColours() {
            NewDocument();
            DesignerViewingData viewing = Inspector.viewingData();
            Inspector.selectTab(Constants_DI.DesignerColorsKey, true, true);
            // Wells and the viewing data's getters are listed in matching order; the y-axis well
            // pairs with colorForAxis(1).
            NSColorWell[] wells = { Inspector.dimensionsColorWell, Inspector.hiddenDimensionsColorWell, Inspector.selectedDimensionsColorWell, Inspector.selectedFacesColorWell,
                Inspector.printAreaOutlineColorWell, Inspector.fineGridColorWell, Inspector.coarseGridColorWell, Inspector.orientationCubetteColorWell, Inspector.yAxisColorWell };
            foreach (NSColorWell well in wells) {
                well.setColor(NSColor.orangeColor());
                // Each well runs its own target and action, as picking a colour in it would.
                well.callTargetAndAction();
            }
            NSColor[] colours = { viewing.dimensionsColor(), viewing.hiddenDimensionsColor(), viewing.selectedDimensionsColor(), viewing.selectedFacesColor(),
                viewing.printAreaOutlineColor(), viewing.fineGridColor(), viewing.coarseGridColor(), viewing.orientationCubetteColor(), viewing.colorForAxis(1) };
            foreach (NSColor colour in colours) Assert.Equal(Argb(NSColor.orangeColor()), Argb(colour));
        }

        [Fact]
        public void OptionsShowExpressionsInTheDimensionsTableAndExpressionFormsInTheLockColumn() {
            DesignerBlock block = AddBlock(NewDocument(), 100, 100, 144, 72);
            Inspector.selectTab(Constants_DI.DesignerObjectKey, true, true);
            NSTableView table = Inspector.dimensionsView;
            Inspector.showsExpressionsCheckboxAction(Set(Inspector.showsExpressionsCheckbox, true));
            Assert.Equal(Constants_DI.DesignerExpressionKey.ToString(), ((NSTableColumn)table.tableColumns().objectAtIndex(2)).headerCell().stringValue().ToString());
            // With expressions shown, column 2 is headed by the expression key and a new block's
            // Width reads "Width * 1".
            Assert.Equal("Width * 1", Inspector.dimensionsController.tableView_objectValueforTableColumn_row(table, (NSTableColumn)table.tableColumns().objectAtIndex(2), Row("Width")).ToString());
            Inspector.showsExpressionFormsCheckboxAction(Set(Inspector.showsExpressionFormsCheckbox, true));
            // The value request configures the lock column's data cell for the Width row; with
            // expression forms on, its title is then that attribute's expression form
            // abbreviation.
            Inspector.dimensionsController.tableView_objectValueforTableColumn_row(table, (NSTableColumn)table.tableColumns().objectAtIndex(1), Row("Width"));
            Assert.Equal(block.attributeForName(NSObject.ns("Width"), -1).expressionFormAbbreviation().ToString(), ((NSTableColumn)table.tableColumns().objectAtIndex(1)).dataCell().title().ToString());
            Inspector.showsExpressionFormsCheckboxAction(Set(Inspector.showsExpressionFormsCheckbox, false));
            Inspector.showsExpressionsCheckboxAction(Set(Inspector.showsExpressionsCheckbox, false));
            // With expressions hidden, column 2 shows the value in the document's units: 144 units
            // is 2".
            Assert.Equal("2\"", Inspector.dimensionsController.tableView_objectValueforTableColumn_row(table, (NSTableColumn)table.tableColumns().objectAtIndex(2), Row("Width")).ToString());
            Inspector.autoSwitchInspectorsCheckboxAction(Set(Inspector.autoSwitchInspectorsCheckbox, true));
            Inspector.selectTab(Constants_DI.DesignerLayoutKey, true, true);
            // With auto-switching on, the call with false flags switches to the Object tab; with
            // it off, the same call leaves the Layout tab showing.
            Inspector.selectTab(Constants_DI.DesignerObjectKey, false, false);
            Assert.Same(Inspector.tabForObjects, Inspector.inspectorTabView.selectedTabViewItem());
            Inspector.autoSwitchInspectorsCheckboxAction(Set(Inspector.autoSwitchInspectorsCheckbox, false));
            Inspector.selectTab(Constants_DI.DesignerLayoutKey, true, true);
            Inspector.selectTab(Constants_DI.DesignerObjectKey, false, false);
            Assert.Same(Inspector.tabForLayout, Inspector.inspectorTabView.selectedTabViewItem());
        }

        private static DesignerGroup GroupOfThree(DesignerDocument document) {
            ThreeSelectedBlocks(document);
            // Grouping makes the group the selection, which the Object tab then shows.
            Inspector.groupObjectsAction(Inspector.groupCheckbox);
            Inspector.selectTab(Constants_DI.DesignerObjectKey, true, true);
            return (DesignerGroup)Inspector.selectedGraphic();
        }

        [Fact]
        public void GroupOptionsForContainedNamesDimensionsSelectabilityAndSnaps() {
            DesignerGroup group = GroupOfThree(NewDocument());
            Inspector.showsContainedNamesCheckboxAction(Set(Inspector.showsContainedNamesCheckbox, false));
            Assert.False(group.showsContainedNames());
            Inspector.showsContainedDimensionsCheckboxAction(Set(Inspector.showsContainedDimensionsCheckbox, false));
            Assert.False(group.showsContainedDimensions());
            // The checkbox is set to the opposite of the group's current setting, and afterwards
            // the group matches the checkbox, whichever way it started.
            Inspector.containedObjectSelectabilityCheckboxAction(Set(Inspector.containedObjectSelectabilityCheckbox, !group.containedObjectSelectability()));
            Assert.Equal(Inspector.containedObjectSelectabilityCheckbox.state() == eButtonStates.NSOnState, group.containedObjectSelectability());
            bool snaps = group.snapsToContainedObjects();
            // Here the action runs without any state set first, and the setting still flips, so
            // this action toggles the group's value.
            Inspector.snapsToContainedObjectsCheckboxAction(Inspector.snapsToContainedObjectsCheckbox);
            Assert.NotEqual(snaps, group.snapsToContainedObjects());
        }

        [Fact]
        public void ContainedAndContainingPopupsSelectAChildAndItsGroup() {
            DesignerGroup group = GroupOfThree(NewDocument());
            Inspector.setupContainedObjectsPopup();
            // Item 1 of the contained popup selects child 1 of the group; item 0 of the containing
            // popup then selects the group.
            Inspector.containedObjectsPopup.selectItemAtIndex(1);
            Inspector.containedObjectsPopupAction(Inspector.containedObjectsPopup);
            Assert.Same(group.graphics().objectAtIndex(1), Inspector.selectedGraphic());
            Inspector.setupContainingHierarchyPopup();
            Inspector.containingHierarchyPopup.selectItemAtIndex(0);
            Inspector.containingHierarchyPopupAction(Inspector.containingHierarchyPopup);
            Assert.Same(group, Inspector.selectedGraphic());
        }

        [Fact]
        public void UseAsPrototypeMakesTheBlockTheDocumentsPrototype() {
            DesignerDocument document = NewDocument();
            DesignerBlock block = AddBlock(document, 100, 100, 144, 72);
            Inspector.selectTab(Constants_DI.DesignerObjectKey, true, true);
            // Use as prototype sets the block as the document's prototype graphic, whose 3D bounds
            // AddBlock copies into new blocks.
            Inspector.useAsPrototypeButtonAction(Set(Inspector.useAsPrototypeButton, true));
            Assert.Same(block, document.documentData().prototypeGraphic());
        }

        [Fact]
        public void AttributeFormUnitsLocksAndFullyQualifiedNames() {
            DesignerBlock block = AddBlock(NewDocument(), 100, 100, 144, 72);
            DesignerAttribute width = SelectAttribute(block, "Width");
            // The matrix cell tagged 'v' sets the expression form; changing the form leaves the
            // value at 144.
            Inspector.attributeExpressionFormMatrix.selectCellWithTag('v');
            Inspector.attributeExpressionFormMatrixAction(Inspector.attributeExpressionFormMatrix);
            Assert.Equal('v', width.expressionForm());
            Assert.Equal(144, width.doubleValue(), 3);
            Inspector.attributeShowsUnitsCheckboxAction(Set(Inspector.attributeShowsUnitsCheckbox, false));
            Assert.False(width.showsUnits());
            // The lock button toggles: a first press locks the value and a second unlocks it.
            Inspector.attributeValueLockButtonAction(Inspector.attributeValueLockButton);
            Assert.True(width.valueIsLocked());
            Inspector.attributeValueLockButtonAction(Inspector.attributeValueLockButton);
            Assert.False(width.valueIsLocked());
            Inspector.showFullyQualifiedNamesCheckboxAction(Set(Inspector.showFullyQualifiedNamesCheckbox, true));
            // These checkboxes write to the shared preferences; the full name field then includes
            // the block's name.
            Assert.True(DesignerPreferences.sharedPreferences().fullyQualifyNames());
            Assert.Contains(block.objectValue().ToString(), Inspector.attributeFullNameTextField.stringValue().ToString());
            Inspector.mentionDocumentCheckboxAction(Set(Inspector.mentionDocumentCheckbox, true));
            Assert.True(DesignerPreferences.sharedPreferences().mentionDocument());
            // Both preferences are turned off at the end, since they live in shared preferences
            // and would otherwise carry over to other tests.
            Inspector.mentionDocumentCheckboxAction(Set(Inspector.mentionDocumentCheckbox, false));
            Inspector.showFullyQualifiedNamesCheckboxAction(Set(Inspector.showFullyQualifiedNamesCheckbox, false));
        }
    }
}
