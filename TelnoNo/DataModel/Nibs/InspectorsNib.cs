/*
 * Builds the inspector window in one pass: initialize creates the repeat, dimensions,
 * smart-objects and auto-completion helpers, links them to the inspector controller passed in,
 * then lays out controls from the top of the form downward with NibLayout. The top area holds the
 * tool matrix, checkboxes, name field and four navigation popups. A tab view below it gets its own
 * scrolling layout per page, and each control is wired to the controller whose outlet field
 * receives it. Last, it builds the graphics context menu, collects the helper objects in
 * freezeDried, sizes the client area to what was laid out and places the window.
 */
using System.Drawing;
using System.Windows.Forms;
using NextStep;

namespace TelnoNo.DataModel
{
    /// <summary>
    /// The Inspectors nib: an inspector panel with the tool matrix and the selection's name and
    /// navigation popups on top, and the Object, Attribute, Layout, Repeat, Library, Colors, Group
    /// and Rotate tabs (the code removes the last two at load) with the repeat, dimensions, smart
    /// objects, angle and orientation objects behind them.
    /// </summary>
    public class InspectorsNib : NibForm
    {
        /// <summary>
        /// PageWidth works out to 350, which leaves 70 pixels of the 420-pixel window for the tab
        /// view's own frame. PageHeight is the tab view's height; pages taller than that scroll
        /// (see pageLayout).
        /// </summary>
        private const int Width = 420, PageHeight = 560, PageWidth = Width - 70;

        /// <summary>
        /// Everything is built here rather than in a constructor, so every outlet on the
        /// controllers is null until this has run.
        /// </summary>
        public override void initialize(object parentController)
        {
            // Any other controller type makes this cast throw InvalidCastException. A null one
            // passes the cast, but the field stores from the next lines on then fail.
            DesignerInspectorController owner = (DesignerInspectorController)parentController;
            // The four helpers are created before any control, because the controls below take
            // their actions and targets as bound methods on these instances.
            DesignerRepeatController repeat = (DesignerRepeatController)new DesignerRepeatController().init();
            DesignerDimensionsController dimensions = (DesignerDimensionsController)new DesignerDimensionsController().init();
            DesignerSmartObjectsManager library = (DesignerSmartObjectsManager)new DesignerSmartObjectsManager().init();
            DesignerAutoCompletionFormatter formatter = (DesignerAutoCompletionFormatter)new DesignerAutoCompletionFormatter().init();
            // This layout is the form-level one; its y grows with each control placed and is read
            // at the end to size the window.
            NibLayout layout = new NibLayout(this, Width);
            Text = (string)Constants_DI.NameOfInspectorsWindow;
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            ShowInTaskbar = false;
            isAlwaysAlive = true;
            new DesignerInspectorPanel().initWithNibCode(this, owner);
            // The links run both ways for repeat and dimensions, which get the inspector through
            // _inspector; library and formatter get no back link here.
            owner.repeatController_ = repeat;
            owner.dimensionsController = dimensions;
            owner.smartObjectsManager_ = library;
            owner.autoCompletionFormatter_ = formatter;
            repeat._inspector = owner;
            dimensions._inspector = owner;

            // Four titled cells with no tags; the owner's selectObjectCreationToolAction is the
            // single action for all of them.
            owner.objectCreationToolsMatrix = layout.matrix("Tool", owner, owner.selectObjectCreationToolAction, new[] { "Arrow", "Zoom", "Block", "Cylinder" }, null);
            owner.toolInstructionsTextField = layout.label("Pick a tool, then drag in a design view.");
            owner.autoSwitchInspectorsCheckbox = layout.checkbox("Auto switch inspectors", owner, owner.autoSwitchInspectorsCheckboxAction);
            owner.showsExpressionsCheckbox = layout.checkbox("Shows expressions", owner, owner.showsExpressionsCheckboxAction);
            owner.showsExpressionFormsCheckbox = layout.checkbox("Shows expression forms", owner, owner.showsExpressionFormsCheckboxAction);
            owner.nameTextField = layout.textField("Name", owner, owner.nameTextFieldAction);
            owner.objectTypeLabel = layout.label("");
            layout.label("Containing / contained / references / dependencies");
            // The height 38 is provisional: the loop below sets the box height again from the real
            // combo box height.
            owner.inspectSomethingBox = layout.box("", 38);
            Control box = owner.inspectSomethingBox.winControl;
            // The order of these actions must match popups[0..3] and the outlet assignments after
            // the loop, since index i ties each combo box to its action and to its outlet.
            IBActionEvent[] popupActions = { owner.containingHierarchyPopupAction, owner.containedObjectsPopupAction, owner.attributeReferencesPopupAction, owner.attributeDependenciesPopupAction };
            NSPopUpButton[] popups = new NSPopUpButton[4];
            for (int i = 0; i < 4; i++)
            {
                // The usable width (Width minus three margins) is split into four columns, and
                // each combo box is 4 pixels narrower than its column to leave a gap. If Margin
                // were 8, the columns would be 99 wide: lefts 8, 107, 206, 305 and widths 95. The
                // multiplication runs before the integer division, so rounding does not build up
                // across columns.
                ComboBox combo = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Left = NibLayout.Margin + i * (Width - 3 * NibLayout.Margin) / 4, Top = NibLayout.Margin, Width = (Width - 3 * NibLayout.Margin) / 4 - 4 };
                box.Controls.Add(combo);
                // The code takes the popups out of the box and puts them back; a popup centred
                // in the box keeps its place through that.
                box.Height = combo.Height + 2 * NibLayout.Margin;
                // The combo box is the native control behind the popup; target and action are set
                // after wrapping so that a selection reaches the owner.
                popups[i] = new NSPopUpButton(combo, null);
                popups[i].setTarget(owner);
                popups[i].setAction(popupActions[i]);
            }
            owner.containingHierarchyPopup = popups[0];
            owner.containedObjectsPopup = popups[1];
            owner.attributeReferencesPopup = popups[2];
            owner.attributeDependenciesPopup = popups[3];

            // The eight titles become items 0 to 7 in this order, and the tabForX assignments
            // below rely on exactly these indices.
            NSTabView tabs = layout.tabView(PageHeight, (string)Constants_DI.DesignerObjectKey, (string)Constants_DI.DesignerAttributeKey, (string)Constants_DI.DesignerLayoutKey, (string)Constants_DI.DesignerRepeatKey,
                (string)Constants_DI.DesignerLibraryKey, (string)Constants_DI.DesignerColorsKey, (string)Constants_DI.DesignerGroupKey, (string)Constants_DI.DesignerRotateKey);
            owner.inspectorTabView = tabs;
            owner.tabForObjects = tabs.tabViewItemAtIndex(0);
            owner.tabForAttributes = tabs.tabViewItemAtIndex(1);
            owner.tabForLayout = tabs.tabViewItemAtIndex(2);
            owner.tabForRepeat = tabs.tabViewItemAtIndex(3);
            owner.tabForLibrary = tabs.tabViewItemAtIndex(4);
            owner.tabForColors = tabs.tabViewItemAtIndex(5);
            owner.tabForGroup = tabs.tabViewItemAtIndex(6);
            owner.tabForRotate = tabs.tabViewItemAtIndex(7);

            // Each page gets a fresh layout, so its y starts from the top of that page and does
            // not add to the form's height.
            NibLayout page = pageLayout(owner.tabForObjects);
            owner.objectTypePopup = page.popup("Object type", owner, owner.objectTypePopupAction);
            // Created disabled; nothing in this method enables it.
            owner.objectTypePopup.setEnabled(false);
            owner.showsObjectCheckbox = page.checkbox("Shows object", owner, owner.showsObjectCheckboxAction);
            owner.showsNameCheckbox = page.checkbox("Shows name", owner, owner.showsNameCheckboxAction);
            owner.showsDimensionsCheckbox = page.checkbox("Shows dimensions", owner, owner.showsDimensionsCheckboxAction);
            owner.objectSelectabilityCheckbox = page.checkbox("Selectable", owner, owner.objectSelectabilityCheckboxAction);
            // Built with lockButton rather than as a checkbox, so it shows as a lock control on a
            // 24-pixel row.
            owner.objectDeleteabilityCheckbox = lockButton(page, "Deleteable", owner, owner.objectDeleteabilityCheckboxAction);
            owner.fillCheckbox = page.checkbox("Fill", owner, owner.fillCheckboxAction);
            owner.fillColorWell = page.colorWell("Fill colour", owner, owner.fillColorWellAction);
            // The slider runs 0 to 100, and the unlabelled text field below sits beside it as a
            // second entry for the same value, with its own action.
            owner.objectTransparencySlider = page.slider("Transparency %", 0, 100, owner, owner.objectTransparencySliderAction);
            owner.objectTransparencyTextField = page.textField("", owner, owner.objectTransparencyTextFieldAction);
            owner.lineCheckbox = page.checkbox("Line", owner, owner.lineCheckboxAction);
            owner.lineColorWell = page.colorWell("Line colour", owner, owner.lineColorWellAction);
            owner.lineWidthSlider = page.slider("Line width", 0.5, 10, owner, owner.lineWidthSliderAction);
            owner.lineWidthTextField = page.textField("", owner, owner.lineWidthTextFieldAction);
            // The lock column has an empty title and a width of 30; its identifier is the lock
            // key, which is how the dimensions controller tells it apart from the other two
            // columns.
            NSTableColumn lockColumn = new NSTableColumn("", (string)Constants_DI.DesignerLockKey, 30);
            // Three columns of 110 + 30 + 150 = 290 pixels in a 140-pixel-high table; only the
            // value column is editable.
            owner.dimensionsView = page.table(140, new NSTableColumn((string)Constants_DI.DesignerElementKey, (string)Constants_DI.KeyIdentifier, 110), lockColumn,
                new NSTableColumn((string)Constants_DI.DesignerValueKey, (string)Constants_DI.DesignerValueKey, 150) { Editable = true });
            // The dimensions controller is both data source and delegate, and it also keeps the
            // table itself so it can drive it directly.
            owner.dimensionsView.setDataSource(dimensions);
            owner.dimensionsView.setDelegate(dimensions);
            dimensions.dimensionsView = owner.dimensionsView;
            // The attribute tab has a second button with this same title and action, so either tab
            // can add an authored attribute.
            owner.addAuthoredAttributeButtonInObjectTab = page.button((string)Constants_DI.DesignerAddAttributeToDocument, owner, owner.addAuthoredAttributeButtonAction);
            owner.useAsPrototypeButton = page.checkbox("Use as prototype", owner, owner.useAsPrototypeButtonAction);
            owner.showsContainedObjectsCheckbox = page.checkbox("Shows contained objects", owner, owner.showsContainedObjectsCheckboxAction);
            owner.showsContainedNamesCheckbox = page.checkbox("Shows contained names", owner, owner.showsContainedNamesCheckboxAction);
            owner.showsContainedDimensionsCheckbox = page.checkbox("Shows contained dimensions", owner, owner.showsContainedDimensionsCheckboxAction);
            owner.containedObjectSelectabilityCheckbox = page.checkbox("Contained objects are selectable", owner, owner.containedObjectSelectabilityCheckboxAction);
            owner.snapsToContainedObjectsCheckbox = page.checkbox("Snaps to contained objects", owner, owner.snapsToContainedObjectsCheckboxAction);
            owner.propagateFillButton = page.checkbox("Propagate fill", owner, owner.propagateFillButtonAction);
            owner.propagateLineButton = page.checkbox("Propagate line", owner, owner.propagateLineButtonAction);
            owner.showAsOneObjectInBOMCheckbox = page.checkbox("Show as one object in BOM", owner, owner.showAsOneObjectInBOMCheckboxAction);
            owner.accumulatingDimensionPopupButton = page.popup("Accumulating dimension", owner, owner.accumulatingDimensionPopupButtonAction, "None", "Width", "Depth", "Height");

            page = pageLayout(owner.tabForAttributes);
            owner.attributeFullNameTextField = page.label("");
            owner.attributeValueTextField = page.textField("Value", owner, owner.attributeValueTextFieldAction);
            owner.attributeValueLockButton = lockButton(page, "Value lock", owner, owner.attributeValueLockButtonAction);
            owner.attributeExpressionTextField = page.textField("Expression", owner, owner.attributeExpressionTextFieldAction);
            owner.attributeExpressionLockButton = lockButton(page, "Expression lock", owner, owner.attributeExpressionLockButtonAction);
            // Value and expression fields share one formatter instance and both report to the
            // owner as delegate, so completion behaves the same in each.
            foreach (NSTextField field in new[] { owner.attributeValueTextField, owner.attributeExpressionTextField })
            {
                field.setFormatter(formatter);
                field.setDelegate(owner);
            }
            page.label("Expression form");
            // Tags pair with titles by position: Value 'v', Custom 'c', Depend. 'd', Scale 's',
            // Name 'n'. The owner's action tells the chosen cell by this tag.
            owner.attributeExpressionFormMatrix = page.matrix(null, owner, owner.attributeExpressionFormMatrixAction, new[] { "Value", "Custom", "Depend.", "Scale", "Name" }, new object[] { 'v', 'c', 'd', 's', 'n' });
            owner.attributeErrorTextField = page.label("");
            owner.attributeShowsUnitsCheckbox = page.checkbox("Shows units", owner, owner.attributeShowsUnitsCheckboxAction);
            owner.attributeSearchObjectFirstCheckbox = page.checkbox("Search object first", owner, owner.attributeSearchObjectFirstCheckboxAction);
            owner.addAuthoredAttributeButtonInAttributeTab = page.button((string)Constants_DI.DesignerAddAttributeToDocument, owner, owner.addAuthoredAttributeButtonAction);
            owner.authoredAttributeWarning = page.label("");
            owner.attributeAllowDeletionCheckbox = page.checkbox("Allow deletion", owner, owner.attributeAllowDeletionCheckboxAction);
            owner.attributeDeleteButton = page.button("Delete attribute", owner, owner.attributeDeleteButtonAction);
            owner.attributeAllowPromotionToGroupCheckbox = page.checkbox("Allow promotion to group", owner, owner.attributeAllowPromotionToGroupCheckboxAction);
            owner.attributePromoteToGroupCheckbox = page.button("Promote to group", owner, owner.attributePromoteToGroupCheckboxAction);
            owner.showFullyQualifiedNamesCheckbox = page.checkbox("Show fully qualified names", owner, owner.showFullyQualifiedNamesCheckboxAction);
            owner.mentionDocumentCheckbox = page.checkbox("Mention document", owner, owner.mentionDocumentCheckboxAction);
            owner.mentionDocumentByNameCheckbox = page.checkbox("Mention document by name", owner, owner.mentionDocumentByNameCheckboxAction);

            page = pageLayout(owner.tabForLayout);
            page.label("Align edges");
            // Tags pair by position: Top 'T', Bottom 'B', Left 'L', Right 'R'.
            owner.alignEdgesMatrix = page.matrix(null, owner, owner.alignEdgesMatrixAction, new[] { "Top", "Bottom", "Left", "Right" }, new object[] { 'T', 'B', 'L', 'R' });
            owner.alignHorizontalCentersButton = page.button("Align horizontal centres", owner, owner.alignHorizontalCentersButtonAction);
            owner.alignVerticalCentersButton = page.button("Align vertical centres", owner, owner.alignVerticalCentersButtonAction);
            owner.alignToGridButton = page.button("Align to grid", owner, owner.alignToGridButtonAction);
            owner.makeEqualWidthsButton = page.button("Make equal widths", owner, owner.makeEqualWidthsButtonAction);
            owner.makeEqualHeightsButton = page.button("Make equal heights", owner, owner.makeEqualHeightsButtonAction);
            owner.makeWidthEqualsHeightButton = page.button("Make width equal height", owner, owner.makeWidthEqualsHeightButtonAction);
            owner.centerSelectedObjectsButton = page.button("Centre selected objects", owner, owner.centerSelectedObjectsButtonAction);
            owner.fitSelectedObjectsButton = page.button("Fit selected objects", owner, owner.fitSelectedObjectsButtonAction);
            owner.centerDocumentObjectButton = page.button("Centre document object", owner, owner.centerDocumentObjectButtonAction);
            // Edges is tagged 'E' and Centres 'C'.
            owner.distributionMethodMatrix = page.matrix("Distribute on", owner, owner.distributionMethodMatrixAction, new[] { "Edges", "Centres" }, new object[] { 'E', 'C' });
            owner.groupCheckbox = page.button("Group", owner, owner.groupObjectsAction);
            owner.ungroupCheckbox = page.button("Ungroup", owner, owner.ungroupObjectsAction);
            // The three rotation axes are tagged 'R', 'F' and 'T', in title order.
            owner.rotateClockwiseMatrix = page.matrix("Rotate clockwise", owner, owner.rotateClockwiseMatrixAction, new[] { "Right", "Front", "Top" }, new object[] { 'R', 'F', 'T' });

            // From here the controls target the repeat controller, not the inspector, and its
            // outlets are filled instead of the owner's.
            page = pageLayout(owner.tabForRepeat);
            repeat.createRowButton = page.button("Create row", repeat, repeat.createRowButtonAction);
            repeat.createColumnButton = page.button("Create column", repeat, repeat.createColumnButtonAction);
            repeat.createStairsButton = page.button("Create stairs", repeat, repeat.createStairsButtonAction);
            repeat.createTilesButton = page.button("Create tiles", repeat, repeat.createTilesButtonAction);
            // This button shares its action with the Restore Original entry of the context menu
            // built further down.
            repeat.restoreOriginalButton = page.button("Restore original", repeat, repeat.repeaterRestoreMenuAction);
            repeat.nameTextField = page.textField("Repeater name", null, null);
            repeat.selectRepeaterButton = page.button("Select repeater", repeat, repeat.selectRepeaterButtonAction);
            repeat.selectedObjectNameTextField = page.textField("Selected object", repeat, repeat.selectedObjectNameTextFieldAction);
            repeat.selectModelButton = page.button("Select model", repeat, repeat.selectModelButtonAction);
            // Count has three linked controls: slider (1 to 10), text field and stepper, each with
            // its own action on repeat.
            repeat.countSlider = page.slider("Count", 1, 10, repeat, repeat.countSliderAction);
            repeat.countTextField = page.textField("", repeat, repeat.countTextFieldAction);
            repeat.countStepper = page.stepper("", repeat, repeat.countStepperAction);
            repeat.lockCountCheckbox = page.checkbox("Lock count", repeat, repeat.lockCountCheckboxAction);
            repeat.maximumRepetitionsTextField = page.textField("Maximum repetitions", repeat, repeat.maximumRepetitionsTextFieldAction);
            repeat.maximumRepetitionsStepper = page.stepper("", repeat, repeat.maximumRepetitionsStepperAction);
            repeat.skipsFirstFewTextField = page.textField("Skip first", repeat, repeat.skipsFirstFewTextFieldAction);
            repeat.skipsFirstFewStepper = page.stepper("", repeat, repeat.skipsFirstFewStepperAction);
            repeat.skipsLastFewTextField = page.textField("Skip last", repeat, repeat.skipsLastFewTextFieldAction);
            repeat.skipsLastFewStepper = page.stepper("", repeat, repeat.skipsLastFewStepperAction);
            // The panel is 4 × 22 = 88 pixels high, one 22-pixel row for each radio button placed
            // at y = 0, 22, 44 and 66.
            Panel spacing = page.place(new Panel(), "Spacing type", 4 * 22);
            string[] spacingTitles = { "None", "Gap", "Centres", "Stairs" };
            for (int i = 0; i < spacingTitles.Length; i++)
                spacing.Controls.Add(new RadioButton { Text = spacingTitles[i], Tag = i, Location = new Point(0, i * 22), Size = new Size(spacing.Width, 22), Checked = i == 0 });
            // The panel of radio buttons is wrapped as one matrix, so a single target and action
            // serve all four.
            repeat.spacingTypeMatrix = new NSMatrix(spacing, null);
            repeat.spacingTypeMatrix.setTarget(repeat);
            repeat.spacingTypeMatrix.setAction(repeat.spacingTypeMatrixAction);
            repeat.gapTextField = page.textField("Gap", repeat, repeat.gapTextFieldAction);
            repeat.hasPartialsCheckbox = page.checkbox("Has partials", repeat, repeat.hasPartialsCheckboxAction);
            repeat.orientOnCenterlineCheckbox = page.checkbox("Orient on centreline", repeat, repeat.orientOnCenterlineCheckboxAction);
            repeat.extraSpaceAtStartCheckbox = page.checkbox("Extra space at start", repeat, repeat.extraSpaceAtStartCheckboxAction);
            repeat.extraSpaceAtEndCheckbox = page.checkbox("Extra space at end", repeat, repeat.extraSpaceAtEndCheckboxAction);
            // Both editable columns are kept on repeat as well as in the table, so the controller
            // holds its own reference to each.
            repeat.requiredTableColumn = new NSTableColumn("", (string)Constants_DI.RequiredIdentifier, 100) { Editable = true };
            repeat.optionalTableColumn = new NSTableColumn("", (string)Constants_DI.OptionalIdentifier, 100) { Editable = true };
            // Three columns (90 + 100 + 100) in a 100-pixel-high table, with repeat as data source
            // and delegate.
            repeat.dimensionsView = page.table(100, new NSTableColumn("", (string)Constants_DI.KeyIdentifier, 90), repeat.requiredTableColumn, repeat.optionalTableColumn);
            repeat.dimensionsView.setDataSource(repeat);
            repeat.dimensionsView.setDelegate(repeat);

            page = pageLayout(owner.tabForLibrary);
            // A DataGrid 300 pixels high is placed without a label and wrapped as the outline view
            // of smart objects.
            DesignerFileView outline = new DesignerFileView(page.place(new DataGrid(), null, 300), null);
            NSTableColumn fileColumn = new NSTableColumn("Smart objects", (string)Constants_DI.DefaultColumnIdentifier, 250);
            outline.addTableColumn(fileColumn);
            // The only column added is also the outline column, so it is the one that shows the
            // expand and collapse structure.
            outline.setOutlineTableColumn(fileColumn);
            // The library manager is data source, delegate and file manager all at once, and it
            // gets the outline view back.
            outline.setDataSource(library);
            outline.setDelegate(library);
            outline.fileManager = library;
            library.outlineView = outline;
            // The reload comes after all the wiring, so the first load already reads from the data
            // source set above.
            outline.reloadData();
            // The Refresh button is not stored; it only needs its target and action.
            page.button("Refresh", library, library.refreshButtonAction);
            library.enableSmartObjectsFactoryResetCheckbox = page.checkbox("Enable factory reset", library, library.enableFactoryResetCheckboxAction);
            library.smartObjectsFactoryResetButton = page.button("Factory reset", library, library.factoryResetButtonAction);
            library.smartObjectsFactoryClearButton = page.button("Factory clear", library, library.factoryClearButtonAction);

            page = pageLayout(owner.tabForColors);
            owner.dimensionsColorWell = page.colorWell("Dimensions", owner, owner.dimensionsColorWellAction);
            owner.hiddenDimensionsColorWell = page.colorWell("Hidden dimensions", owner, owner.hiddenDimensionsColorWellAction);
            owner.selectedDimensionsColorWell = page.colorWell("Selected dimensions", owner, owner.selectedDimensionsColorWellAction);
            owner.selectedFacesColorWell = page.colorWell("Selected faces", owner, owner.selectedFacesColorWellAction);
            owner.printAreaOutlineColorWell = page.colorWell("Print area outline", owner, owner.printAreaOutlineColorWellAction);
            owner.fineGridColorWell = page.colorWell("Fine grid", owner, owner.fineGridColorWellAction);
            owner.coarseGridColorWell = page.colorWell("Coarse grid", owner, owner.coarseGridColorWellAction);
            // All three axis wells share axisColorWellAction; the tags set just below (x 0, y 1, z
            // 2) are what tells them apart.
            owner.xAxisColorWell = page.colorWell("X axis", owner, owner.axisColorWellAction);
            owner.yAxisColorWell = page.colorWell("Y axis", owner, owner.axisColorWellAction);
            owner.zAxisColorWell = page.colorWell("Z axis", owner, owner.axisColorWellAction);
            owner.xAxisColorWell.setTag(0);
            owner.yAxisColorWell.setTag(1);
            owner.zAxisColorWell.setTag(2);
            owner.orientationCubetteColorWell = page.colorWell("Orientation cubette", owner, owner.orientationCubetteColorWellAction);

            page = pageLayout(owner.tabForRotate);
            // The third argument is the axis number, which becomes the tag of that box's rotate
            // button: 0 for top, 1 for bottom.
            owner.top3DAngleController = angleController(page, "Top angle", 0, owner);
            owner.bottom3DAngleController = angleController(page, "Bottom angle", 1, owner);
            // The orientation view is placed below the two angle boxes, 120 pixels high.
            owner.orientationDisplay = page.view(new Designer3DOrientationView(), 120);

            // Each entry carries its selector string in Tag and gets its target through menuItem.
            // The four create entries share one repeater selector, and their titles differ.
            owner.graphicsMenu_ = new NSMenu(new ContextMenu(new[] {
                menuItem("Group", "groupObjectsAction:", owner), menuItem("Ungroup", "ungroupObjectsAction:", owner),
                menuItem("Align Top Edges", "alignTopEdgesMenuAction:", owner), menuItem("Align Right Edges", "alignRightEdgesMenuAction:", owner),
                menuItem("Align Bottom Edges", "alignBottomEdgesMenuAction:", owner), menuItem("Align Left Edges", "alignLeftEdgesMenuAction:", owner),
                menuItem("Create Row", "repeaterCreateMenuAction:", repeat), menuItem("Create Column", "repeaterCreateMenuAction:", repeat),
                menuItem("Create Stairs", "repeaterCreateMenuAction:", repeat), menuItem("Create Tiles", "repeaterCreateMenuAction:", repeat),
                menuItem("Restore Original", "repeaterRestoreMenuAction:", repeat) }));

            // The helper controllers and the orientation view are collected here with the form;
            // the owner's outlets refer to some of them too.
            freezeDried.AddRange(new NSObject[] { repeat, dimensions, library, owner.top3DAngleController, owner.bottom3DAngleController, owner.orientationDisplay, formatter });
            // Only the form-level layout counts for the height (tab view included, as it was
            // placed by that layout); the page layouts scroll inside their tabs.
            ClientSize = new Size(Width, layout.y + NibLayout.Margin);
            // The x is the banners window's left edge minus this form's full width, which puts the
            // inspector just to the left of it. ClientSize is set first so that Size.Width already
            // includes the border.
            placeBelowMenuBar(DesignerBannersController.sharedBannersController().controlView.window().winForm.Left - Size.Width);
        }

        /// <summary>A layout over a tab's page, which scrolls when its controls are taller.</summary>
        private static NibLayout pageLayout(NSTabViewItem item)
        {
            // AutoScroll lets a page whose controls run past PageHeight scroll instead of clipping
            // them.
            item.tabPage.AutoScroll = true;
            return new NibLayout(item.tabPage, PageWidth);
        }

        /// <summary>
        /// Makes a lock control on a labelled 24-pixel row. It serves the deletability, value,
        /// expression and angle locks, each with its own target and action.
        /// </summary>
        private static DesignerLockButton lockButton(NibLayout layout, string label, NSObject target, IBActionEvent action)
        {
            DesignerLockButton button = new DesignerLockButton();
            layout.place(button.winControl, label, 24);
            button.setTarget(target);
            button.setAction(action);
            return button;
        }

        /// <summary>
        /// Builds a plain WinForms item whose selector string travels in Tag; only the target is
        /// set here, through the NSMenuItem wrapper found for the item.
        /// </summary>
        private static MenuItem menuItem(string title, string selector, NSObject target)
        {
            MenuItem item = new MenuItem(title) { Tag = selector };
            NSMenuItem.itemForMenuItem(item).setTarget(target);
            return item;
        }

        /// <summary>
        /// One angle's box: slider, angle, rise, run and divisions fields (tagged 'A', 'V', 'H',
        /// 'D' as the controller reads them), its lock and the 90° rotation button tagged with
        /// the controller's axis.
        /// </summary>
        private static Designer3DAngleController angleController(NibLayout page, string title, int axis, DesignerInspectorController owner)
        {
            // Each call makes a separate controller, so the top and bottom angles keep their own
            // state, while both point back to the same inspector.
            Designer3DAngleController controller = (Designer3DAngleController)new Designer3DAngleController().init();
            controller.inspector = owner;
            // The box is sized for eight rows, enough for the slider, four fields, the lock and
            // the rotate button.
            controller.angleBox = page.box(title, 8 * NibLayout.RowHeight);
            // The inner layout starts 18 pixels down, clear of the box title. It is narrower than
            // the page by two margins, one for each side of the box.
            NibLayout layout = new NibLayout(controller.angleBox.winControl, PageWidth - 2 * NibLayout.Margin) { y = 18 };
            // The slider covers -180 to 180, a full turn either way.
            controller.angleSlider = layout.slider("Angle", -180, 180, controller, controller.sliderAction);
            controller.angleTextField = layout.textField("Angle", controller, controller.textFieldAction);
            controller.riseTextField = layout.textField("Rise", controller, controller.textFieldAction);
            controller.runTextField = layout.textField("Run", controller, controller.textFieldAction);
            controller.divisionsTextField = layout.textField("Divisions", controller, controller.textFieldAction);
            // All four text fields share textFieldAction, so these tags are the only way the
            // controller can tell them apart.
            controller.angleTextField.textBox.Tag = 65;
            controller.riseTextField.textBox.Tag = 86;
            controller.runTextField.textBox.Tag = 72;
            controller.divisionsTextField.textBox.Tag = 68;
            controller.angleLock = lockButton(layout, "Angle lock", controller, controller.lockAction);
            // The lock gets the same tag as the angle field, so it refers to the angle value.
            controller.angleLock.setTag(65);
            controller.rotateClockwiseByNinetyDegreesButton = layout.button("Rotate 90° clockwise", controller, controller.rotateClockwiseByNinetyDegreesButtonAction);
            // The axis passed in (0 or 1) is stored as the button tag, so one action can tell
            // which angle it rotates.
            controller.rotateClockwiseByNinetyDegreesButton.setTag(axis);
            return controller;
        }
    }
}
