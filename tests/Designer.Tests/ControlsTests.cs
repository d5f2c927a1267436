/*
 * Tests drive the shared DesignerBannersController in a fixed pattern: they set a control's state
 * first, then call its action with that control, so the action reads the new state as it would
 * after a user click. NewDocument must run first in every test, because the controller follows
 * whichever document's window is key. Undo and redo go through the controller's undo manager. Step
 * raises the idle event, which closes the undo group, so an action run through Step is undone on
 * its own. Several actions run without Step fall into one group.
 */
using System.Windows.Forms;
using NextStep;
using NextStep.Definitions;
using TelnoNo.DataModel;
using Xunit;

namespace Designer.Tests {
    /// <summary>
    /// The Controls window's jobs through DesignerBannersController as the Banners nib joins it:
    /// each action is sent with the nib's own control as sender, on a new document whose window
    /// is main, and what the code makes undoable is undone and redone.
    /// </summary>
    public class ControlsTests {
        /// <summary>
        /// A singleton, so all tests share one controller, whose document switches to each newly
        /// keyed window.
        /// </summary>
        private static DesignerBannersController C { get { return DesignerBannersController.sharedBannersController(); } }

        private static DesignerDocument NewDocument() {
            DesignerDocument document = TestApp.NewDocument();
            ((NSWindowController)document.windowControllers().objectAtIndex(0)).window().makeKeyAndOrderFront(null);
            Application.DoEvents();
            Assert.Same(document, C.document());
            return document;
        }

        private static DesignerBlock AddBlock(DesignerDocument document, double x, double y, double w, double h) {
            // The block goes into the root group of the view the controller acts on, so view-based
            // actions see it.
            IDesignerRenderingProtocol view = C.relevantView();
            DesignerDocumentData data = document.documentData();
            DesignerGroup root = view.rootObject();
            DesignerBlock block = (DesignerBlock)NSObject.class_alloc(typeof(DesignerBlock));
            block.initWithinDocument(document);
            // Each graphic takes the document's next object identifier.
            block.setObjectValue(data.nextObjectIdentifier());
            block.setParent(root, true);
            // The 3D bounds come from the prototype graphic. Only the 2D rectangle comes from the
            // arguments, in view coordinates.
            block.set3DBounds(data.prototypeGraphic().bounds3D());
            block.set2DBounds_inView(Methods_di.DPMakeRect(x, y, w, h), view);
            block.addDocumentsFromGroup(root);
            data.addGraphic(block, view, true);
            // Runs after addGraphic, once the block is registered with the document data and the
            // view.
            block.transferIntoFollower3DBounds();
            // The block ends up unselected, so later actions don't act on it as a selection.
            view.viewManager().clearSelection();
            Application.DoEvents();
            return block;
        }

        /// <summary>Shows the palette through its Controls menu item (the menu targets the controller) when it is hidden.</summary>
        private static void Show(DesignerInformationView palette, string selector) {
            // The cast chooses which call overload receives the null sender.
            if (!palette.isVisible()) C.call(new SEL(selector), (NSObject)null);
            Assert.True(palette.isVisible());
        }

        /// <summary>One user action: its undo registrations close as one step, as at the idle after an event.</summary>
        private static void Step(System.Action action) {
            action();
            Application.RaiseIdle(System.EventArgs.Empty);
        }

        private static void Click(NSButton box) {
            // setState takes a bool here. A button that is on becomes off, and any other state
            // becomes on. Only the control changes, so the test must then call the action for the
            // model to follow.
            box.setState(box.state() != eButtonStates.NSOnState);
        }

        private static NSUndoManager Undo { get { return C.undoManager(); } }

        [Fact]
        public void DisplayOptionsToggleTheViewingDataAndUndo() {
            NewDocument();
            DesignerViewingData data = C.viewingData();
            // Initial flags are recorded so the test holds whatever the new document's defaults
            // are.
            bool names = data.showsNames(), dims = data.showsDimensions(), origin = data.showsOrigin(), print = data.showsPrintArea();
            bool fine = data.showsFineGrid(), coarse = data.showsCoarseGrid(), snap = data.snapsToGrid(), hidden = data.showsHiddenDimensions();
            Click(C.showsNamesCheckbox); C.showsNamesCheckboxAction(C.showsNamesCheckbox);
            Click(C.showsAllDimensionsCheckbox); C.showsAllDimensionsCheckboxAction(C.showsAllDimensionsCheckbox);
            // The origin, grid and snap boxes are routed through their menu actions with the
            // checkbox as sender, the others through checkbox actions.
            Click(C.showsOriginCheckbox); C.showsOriginMenuAction(C.showsOriginCheckbox);
            Click(C.showsPrintAreaCheckbox); C.showsPrintAreaCheckboxAction(C.showsPrintAreaCheckbox);
            Click(C.showsFineGridCheckbox); C.showsFineGridMenuAction(C.showsFineGridCheckbox);
            Click(C.showsCoarseGridCheckbox); C.showsCoarseGridMenuAction(C.showsCoarseGridCheckbox);
            Click(C.snapsToGridCheckbox); C.snapsToGridMenuAction(C.snapsToGridCheckbox);
            Click(C.showsHiddenCheckbox); C.showsHiddenCheckboxAction(C.showsHiddenCheckbox);
            // Each of the eight actions must have flipped its flag in the viewing data.
            Assert.Equal(new[] { !names, !dims, !origin, !print, !fine, !coarse, !snap, !hidden },
                new[] { data.showsNames(), data.showsDimensions(), data.showsOrigin(), data.showsPrintArea(), data.showsFineGrid(), data.showsCoarseGrid(), data.snapsToGrid(), data.showsHiddenDimensions() });
            // The checkbox state must agree with the toggled flag.
            Assert.Equal(!names, C.showsNamesCheckbox.state() == eButtonStates.NSOnState);
            // No Step runs between the eight actions, so one undo is expected to restore all eight
            // flags at once.
            Undo.undo();
            Assert.Equal(new[] { names, dims, origin, print, fine, coarse, snap, hidden },
                new[] { data.showsNames(), data.showsDimensions(), data.showsOrigin(), data.showsPrintArea(), data.showsFineGrid(), data.showsCoarseGrid(), data.snapsToGrid(), data.showsHiddenDimensions() });
            // Redo must bring the toggles back; names and hidden dimensions are sampled.
            Undo.redo();
            Assert.Equal(!names, data.showsNames());
            Assert.Equal(!hidden, data.showsHiddenDimensions());
        }

        [Fact]
        public void DocumentObjectAndObjectSnapToggleAndUndo() {
            DesignerDocument document = NewDocument();
            DesignerGroup docObject = document.documentData().documentObject();
            bool visible = docObject.isVisible();
            bool snap = DesignerPreferences.sharedPreferences().objectSnapEnabled();
            C.showsDocumentObjectCheckboxAction(C.showsNamesCheckbox);
            C.snapsToObjectsCheckboxAction(C.snapsToObjectsCheckbox);
            Assert.Equal(!visible, docObject.isVisible());
            Assert.Equal(!snap, DesignerPreferences.sharedPreferences().objectSnapEnabled());
            // Both toggles were made without Step, so one undo must restore the document object's
            // visibility and the shared object-snap preference together.
            Undo.undo();
            Assert.Equal(visible, docObject.isVisible());
            Assert.Equal(snap, DesignerPreferences.sharedPreferences().objectSnapEnabled());
        }

        [Fact]
        public void TransparencyFisheyeAndPerformanceSetTheViewAndUndo() {
            NewDocument();
            // The slider gives transparency: a value of 0.3 gives an opacity of 1 − 0.3 = 0.7,
            // recorded under the undo name "Set Opacity".
            C.transparencySlider.setDoubleValue(0.3);
            Step(() => C.transparencySliderAction(C.transparencySlider));
            Assert.Equal(0.7, C.viewingData().opacity(), 3);
            Assert.Equal("Set Opacity", Undo.undoActionName().winString);
            Undo.undo();
            Assert.Equal(1.0, C.viewingData().opacity(), 3);
            ((RadioButton)C.performanceMatrix.winControl.Controls[1]).PerformClick();
            Assert.True(C.relevantView().isHasty());
            Undo.undo();
            Assert.False(C.relevantView().isHasty());
        }

        [Fact]
        public void MoveOriginToCenterAndCenterDocumentObject() {
            DesignerDocument document = NewDocument();
            AddBlock(document, 10, 10, 72, 36);
            IDesignerRenderingProtocol view = C.relevantView();
            // Moving the 3D origin offset to (100, 50, 0) makes it non-zero. updateViewsPalette
            // then must enable the move-origin button.
            C.geometry().setOffsetTo3DOriginPlusEyeDistance(new float[] { 100, 50, 0 });
            C.updateViewsPalette();
            Assert.True(C.moveOriginToCenterButton.isEnabled());
            Step(() => C.moveOriginToCenterAction(C.moveOriginToCenterButton));
            Assert.True(C.geometry().offset3DToOriginIsZero());
            // The button disables itself once the offset is zero.
            Assert.False(C.moveOriginToCenterButton.isEnabled());
            Undo.undo();
            // Undo restores the offset, checked through its x of 100.
            Assert.Equal(100, C.geometry().offset3DToOrigin().x(), 3);
            // Centering and fitting are checked only for their effect on the view, not for undo.
            C.centerDocumentObjectButtonAction(C.centerDocumentObjectButton);
            Assert.True(document.documentData().documentObject().isCenteredForThisView(view));
            C.fitDesignInWindowButtonAction(C.fitDesignInWindowButton);
            Assert.True(view.fitsObjectsAll(true));
        }

        [Fact]
        public void FirstZoomInOnANewDesignIsUndoneToOneToOne() {
            NewDocument();
            DesignerGeometry geometry = C.geometry();
            // The zoom-in menu action on the application controller takes a null sender. On a new
            // design, its first step lands between 0.5 and 1.
            Step(() => TestApp.controller.zoomInMenuAction(null));
            Assert.InRange(geometry.zoomFactor(), 0.5, 1);
            Undo.undo();
            // Undo returns to exactly one to one, and the scale text must show it.
            Assert.Equal(1, geometry.zoomFactor(), 6);
            Assert.Contains("1\" = 1\" printed", C.zoomFormattedTextfield.stringValue().winString);
        }

        [Fact]
        public void ZoomSliderZoomMenuAndScaleText() {
            NewDocument();
            DesignerGeometry geometry = C.geometry();
            // A slider value of 0.25 gives a fine zoom factor of 0.75. The scale text then
            // switches to the "In scale of drawing … printed" form.
            C.zoomSlider.setDoubleValue(0.25);
            Step(() => C.zoomSliderAction(C.zoomSlider));
            Assert.Equal(0.75, geometry.fineZoomFactor(), 3);
            Assert.StartsWith("In scale of drawing", C.zoomFormattedTextfield.stringValue().winString);
            Assert.EndsWith("printed", C.zoomFormattedTextfield.stringValue().winString);
            double zoom = geometry.zoomFactor();
            Step(() => TestApp.controller.zoomInMenuAction(null));
            // A menu zoom-in lowers the fine zoom factor below 0.75.
            Assert.True(geometry.fineZoomFactor() < 0.75);
            // One undo must restore both the fine factor and the zoom factor.
            Undo.undo();
            Assert.Equal(0.75, geometry.fineZoomFactor(), 3);
            Assert.Equal(zoom, geometry.zoomFactor(), 6);
        }

        [Fact]
        public void RulerUnitsInCentimetresFormatTheBlockWidth() {
            DesignerDocument document = NewDocument();
            Show(C.unitsPalette, "toggleUnitsPalette:");
            DesignerUnitsManager units = document.documentData().unitsManager();
            // The cell in row 1 is turned on before the action, which reads the matrix to select
            // unit type 1.
            C.availableUnitsMatrix.cellAtRow(1, 0).setState(eButtonStates.NSOnState);
            C.availableUnitsMatrixAction(C.availableUnitsMatrix);
            Assert.True(units.selectedUnitType(1));
            C.showsLargerUnitsCheckbox.setState(false);
            C.showsLargerUnitsCheckboxAction(C.showsLargerUnitsCheckbox);
            C.usesDecimalsCheckbox.setState(true);
            C.usesDecimalsCheckboxAction(C.usesDecimalsCheckbox);
            C.decimalDigitsStepper.setIntValue(2);
            C.decimalDigitsStepperAction(C.decimalDigitsStepper);
            C.rulerMeasurementUnitsPopup.selectItemWithTitle(NSObject.ns("Centimeters"));
            C.setRulerMeasurementUnitsAction(C.rulerMeasurementUnitsPopup);
            Assert.Equal("Centimeters", units.rulerMeasurementUnits().name().winString);
            Assert.Equal("Centimeters", C.rulerMeasurementUnitsPopup.titleOfSelectedItem().winString);
            // With larger units off, decimals on and 2 digits, 72 document units format as "2.54
            // cm". That is one inch at 72 units per inch.
            Assert.Equal("2.54 cm", units.format(72, false, true).winString);
        }

        [Fact]
        public void CalculatorUnitsAndLinkedUnits() {
            DesignerDocument document = NewDocument();
            Show(C.unitsPalette, "toggleUnitsPalette:");
            DesignerUnitsManager units = document.documentData().unitsManager();
            // Turning the linked-units button on unlinks the units. Only then does the calculator
            // popup become enabled.
            C.linkedUnitsButton.setState(true);
            C.linkedUnitsButtonAction(C.linkedUnitsButton);
            Assert.False(units.unitsAreSynchronized());
            Assert.True(C.calculatorMeasurementUnitsPopup.isEnabled());
            C.calculatorMeasurementUnitsPopup.selectItemWithTitle(NSObject.ns("Feet"));
            C.setCalculatorMeasurementUnitsAction(C.calculatorMeasurementUnitsPopup);
            Assert.Equal("Feet", units.calculatorMeasurementUnits().name().winString);
            // Feet give a display factor of 72 × 12 = 864 document units per foot.
            Assert.Equal(864, units.displayFactor(), 3);
            Undo.undo();
            Assert.NotEqual("Feet", units.calculatorMeasurementUnits().name().winString);
        }

        [Fact]
        public void LockLargerUnitsAndDecimals() {
            DesignerDocument document = NewDocument();
            Show(C.unitsPalette, "toggleUnitsPalette:");
            DesignerUnitsManager units = document.documentData().unitsManager();
            C.lockUnitsCheckbox.setState(true);
            // The checks below confirm that the decimals and larger-units toggles still reach the
            // units manager while units are locked.
            C.lockUnitsCheckboxAction(C.lockUnitsCheckbox);
            Assert.True(units.unitsAreLocked());
            Click(C.usesDecimalsCheckbox);
            C.usesDecimalsCheckboxAction(C.usesDecimalsCheckbox);
            // The model follows the checkbox, whichever way Click left it.
            Assert.Equal(C.usesDecimalsCheckbox.state() == eButtonStates.NSOnState, units.usesDecimals());
            Click(C.showsLargerUnitsCheckbox);
            C.showsLargerUnitsCheckboxAction(C.showsLargerUnitsCheckbox);
            Assert.Equal(C.showsLargerUnitsCheckbox.state() == eButtonStates.NSOnState, units.showsLargerUnits());
        }

        [Fact]
        public void DecimalDigitsFromTheStepperAndALetterTypedInTheField() {
            DesignerDocument document = NewDocument();
            Show(C.unitsPalette, "toggleUnitsPalette:");
            DesignerUnitsManager units = document.documentData().unitsManager();
            C.decimalDigitsStepper.setIntValue(4);
            // Run through Step, so the change to 4 digits is its own undo step.
            Step(() => C.decimalDigitsStepperAction(C.decimalDigitsStepper));
            Assert.Equal(4u, units.decimalDigits());
            Assert.Equal("4", C.decimalDigitsTextField.stringValue().winString);
            C.decimalDigitsTextField.textBox.Text = "x";
            // The letter is sent as the field's end-of-editing action would send it. A value that
            // is not a number falls back to 1 digit, and the field is rewritten to "1".
            C.decimalDigitsTextField.CheckAndCallTargetAndAction();
            Assert.Equal(1u, units.decimalDigits());
            Assert.Equal("1", C.decimalDigitsTextField.stringValue().winString);
            // Undoing only the typed edit returns to the stepper's 4.
            Undo.undo();
            Assert.Equal(4u, units.decimalDigits());
        }

        [Fact]
        public void GridLinesAreRoundedAndClampedAndUndo() {
            DesignerDocument document = NewDocument();
            Show(C.gridPalette, "toggleGridPalette:");
            DesignerUnitsManager units = document.documentData().unitsManager();
            double coarse = units.unitsPerCoarseGridLine();
            C.fineGridLinesPerUnitTextField.setStringValue("40");
            // 40 fine lines per unit is stored as 32, and the field is rewritten to match.
            C.fineGridLinesPerUnitAction(C.fineGridLinesPerUnitTextField);
            Assert.Equal(32, units.fineGridLinesPerUnit());
            Assert.Equal("32", C.fineGridLinesPerUnitTextField.stringValue().winString);
            C.unitsPerCoarseGridLineTextField.setStringValue("0.2");
            // 0.2 units per coarse line is raised to 0.5.
            C.unitsPerCoarseGridLineAction(C.unitsPerCoarseGridLineTextField);
            Assert.Equal(0.5, units.unitsPerCoarseGridLine());
            // One undo restores the coarse spacing recorded before both edits, so the two changes
            // are expected in one undo group.
            Undo.undo();
            Assert.Equal(coarse, units.unitsPerCoarseGridLine());
        }

        [Fact]
        public void ToolbarTogglesPalettesKeptInDefaultsAndLeavesSaveAndPrintDisabled() {
            NewDocument();
            NSToolbar toolbar = C.window().toolbar();
            NSToolbarItem views = null, save = null, print = null;
            // Items are found by identifier: "Views", "Save" and the standard print item's
            // identifier.
            foreach (NSToolbarItem item in toolbar.items().winArray) {
                string id = item.itemIdentifier().winString;
                if (id == "Views") views = item; else if (id == "Save") save = item; else if (id == "NSToolbarPrintItem") print = item;
            }
            bool visible = C.viewsPalette.isVisible();
            views.performClick();
            Assert.Equal(!visible, C.viewsPalette.isVisible());
            // Each click of Views toggles the palette and stores its visibility under this
            // defaults key. The second click puts both back.
            Assert.Equal(!visible, NSUserDefaults.standardUserDefaults().boolForKey("BannerViewsPaletteIsVisible"));
            views.performClick();
            Assert.Equal(visible, NSUserDefaults.standardUserDefaults().boolForKey("BannerViewsPaletteIsVisible"));
            // Validation sets each item's enabled state.
            save.validate();
            print.validate();
            views.validate();
            // Each Windows Forms ToolBarButton carries its NSToolbarItem in Tag. The checks are
            // made on these buttons, where the enabled state actually shows.
            foreach (ToolBarButton button in toolbar.winToolBar.Buttons)
                if (button.Tag == save || button.Tag == print) Assert.False(button.Enabled);
                else if (button.Tag == views) Assert.True(button.Enabled);
        }
    }
}
