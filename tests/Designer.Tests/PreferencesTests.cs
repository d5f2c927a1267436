/*
 * Drives the preferences window and the New Document dialog through their controls and checks each
 * change against the user defaults reloaded as a restarted program would read them. Controls are
 * found by the text of the label or checkbox beside them, and clicks are replayed by flipping a
 * checkbox and sending callTargetAndAction or CheckAndCallTargetAndAction through
 * NSApp.ProcessWindowsEvent. The dialog runs inside userSelectedFile, so ChooseInDialog arms a
 * timer beforehand that acts once the window is visible and reports the selected row through a
 * static field. Several tests set controls back before closing their documents.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NextStep;
using NextStep.Definitions;
using TelnoNo.DataModel;
using Xunit;

namespace Designer.Tests {
    public class PreferencesTests {
        private static DesignerPreferencesController Controller() {
            // Launch is called before the shared controller is asked for, so its window and
            // controls exist when they are searched.
            TestApp.Launch();
            return DesignerPreferencesController.sharedPreferencesController();
        }

        /// <summary>The preferences as a restarted program reads them: the user defaults loaded afresh from their file.</summary>
        private static DesignerPreferences Reloaded() {
            // Dropping the shared defaults makes the new DesignerPreferences read only what was
            // saved.
            NSUserDefaults.resetStandardUserDefaults();
            return (DesignerPreferences)new DesignerPreferences().init();
        }

        /// <summary>The nib's control placed right after the label or checkbox with this text.</summary>
        private static T Control<T>(string text, bool after = false) where T : NSView {
            Form form = Controller().window().winForm;
            // The first Label or CheckBox in a depth-first walk whose text matches exactly; with
            // after set, the next control in its parent's child order, e.g. the colour well beside
            // "Ruler colour".
            Control c = All(form).First(x => x.Text == text && (x is Label || x is CheckBox));
            if (after) c = c.Parent.Controls[c.Parent.Controls.GetChildIndex(c) + 1];
            return (T)NSView.viewForControl(c);
        }

        /// <summary>
        /// Depth-first, each control before its own children.
        /// </summary>
        private static System.Collections.Generic.IEnumerable<Control> All(Control c) {
            foreach (Control child in c.Controls) {
                yield return child;
                foreach (Control d in All(child)) yield return d;
            }
        }

        /// <summary>A click on a checkbox: it flips, then its action is sent.</summary>
        private static void Click(NSButton box) {
            CheckBox check = box.winControl as CheckBox;
            // Only a Windows Forms CheckBox is flipped; other buttons just send their action.
            if (check != null) check.Checked = !check.Checked;
            NSApplication.NSApp.ProcessWindowsEvent(box, new SEL("callTargetAndAction"));
        }

        private static void Attach(DesignerDocument document) {
            NSWindow window = ((NSWindowController)document.windowControllers().objectAtIndex(0)).window();
            // A main-window notification for the document's window is sent to the preferences
            // controller by hand, as when that window becomes main.
            Controller().documentWindowChanged(new NSNotification(Constants_NS.NSWindowDidBecomeMainNotification, window, null));
        }

        [Fact]
        public void CheckboxPreferencesAreStillSetAfterTheDefaultsAreReadAgain() {
            DesignerPreferences p = DesignerPreferences.sharedPreferences();
            string[] boxes = { "Auto-hide inspector and controls", "Window snap", "New dimensions are visible", "Use Aqua window style",
                "Elements are named mathematically", "Experimental 3D rendering", "Open the last saved file on relaunch", "Object snap" };
            Func<DesignerPreferences, bool[]> read = q => new[] { q.autoHideInspectorAndControls(), q.windowSnap(), q.newDimensionsAreVisible(),
                q.useAquaWindowStyle(), q.elementsAreNamedMathematically(), q.experimental3DRendering(), q.opensLastSavedFileOnRelaunch(), q.objectSnapEnabled() };
            // Each of the eight checkboxes is clicked once, so every value flips; the reloaded
            // defaults must hold the flipped values and the shared preferences object must agree,
            // then a second round of clicks brings back the starting state.
            bool[] before = read(p);
            foreach (string box in boxes) Click(Control<NSButton>(box));
            bool[] after = read(Reloaded());
            Assert.Equal(before.Select(b => !b), after);
            Assert.Equal(after, read(p));
            foreach (string box in boxes) Click(Control<NSButton>(box));
            Assert.Equal(before, read(Reloaded()));
        }

        [Fact]
        public void AuthoringModeStaysOnAndHidesTheOpenDesigns() {
            DesignerDocument document = TestApp.NewDocument();
            // Authoring mode hides the open document's object at once and is saved as on; the test
            // shows the object again but leaves the mode on.
            Click(Control<NSButton>("Authoring mode"));
            Assert.False(document.documentData().documentObject().isVisible());
            Assert.True(Reloaded().enabledForAuthoring());
            document.documentData().documentObject().setIsVisible(true);
            document.close();
        }

        [Fact]
        public void SlidersOwnerNameAndColoursAreKept() {
            DesignerPreferencesController controller = Controller();
            DesignerPreferences p = (DesignerPreferences)new DesignerPreferences().init();
            DesignerDocument document = TestApp.NewDocument();
            Attach(document);
            // The document is attached and the DesignerPreferences tab chosen before the sliders
            // are moved.
            controller.selectTab(Constants_DI.DesignerPreferencesKey, true);
            // The slider holds stored units and the field shows them divided by 144: 288 shows as
            // 2.00.
            controller.distanceToDimensionLineSlider.setDoubleValue(288);
            NSApplication.NSApp.ProcessWindowsEvent(controller.distanceToDimensionLineSlider, new SEL("callTargetAndAction"));
            Assert.Equal("2.00", controller.distanceToDimensionLineTextField.stringValue().winString);
            // The saturation slider runs in tenths: 4 gives a colour saturation of 0.4.
            controller.listItemColorSaturationSlider.setDoubleValue(4);
            NSApplication.NSApp.ProcessWindowsEvent(controller.listItemColorSaturationSlider, new SEL("callTargetAndAction"));
            Assert.Equal(0.4, controller.dimensionalColor().saturationComponent(), 2);
            controller.ownerNameTextField.setStringValue("Jane Doe");
            NSApplication.NSApp.ProcessWindowsEvent(controller.ownerNameTextField, new SEL("CheckAndCallTargetAndAction"));
            // The colour wells have no label of their own, so each is found as the control right
            // after its label.
            NSColorWell ruler = Control<NSColorWell>("Ruler colour", true), ticks = Control<NSColorWell>("Ruler ticks colour", true);
            ruler.setColor(NSColor.blueColor());
            NSApplication.NSApp.ProcessWindowsEvent(ruler, new SEL("callTargetAndAction"));
            ticks.setColor(NSColor.greenColor());
            NSApplication.NSApp.ProcessWindowsEvent(ticks, new SEL("callTargetAndAction"));
            DesignerPreferences q = Reloaded();
            Assert.Equal(288, q.defaultDistanceToDimensionLine());
            Assert.Equal(0.4, q.listItemColorSaturation(), 5);
            Assert.Equal("Jane Doe", q.ownerName());
            Assert.Equal(NSColor.blueColor().winColour.ToArgb(), q.rulerColor().winColour.ToArgb());
            Assert.Equal(NSColor.greenColor().winColour.ToArgb(), q.rulerTicksColor().winColour.ToArgb());
            // The slider values read at the start are put back, the saturation multiplied by 10 to
            // return to slider tenths; the owner name and colours stay as set.
            controller.distanceToDimensionLineSlider.setDoubleValue(p.defaultDistanceToDimensionLine());
            NSApplication.NSApp.ProcessWindowsEvent(controller.distanceToDimensionLineSlider, new SEL("callTargetAndAction"));
            controller.listItemColorSaturationSlider.setDoubleValue(p.listItemColorSaturation() * 10);
            NSApplication.NSApp.ProcessWindowsEvent(controller.listItemColorSaturationSlider, new SEL("callTargetAndAction"));
            controller.window().close();
            document.close();
        }

        [Fact]
        public void TheDistanceFieldOnlyShowsTheSliderSoATypedLetterChangesNothing() {
            DesignerPreferencesController controller = Controller();
            NSTextField field = controller.distanceToDimensionLineTextField;
            double before = DesignerPreferences.sharedPreferences().defaultDistanceToDimensionLine();
            // The field only mirrors the slider: a letter typed into its text box and sent as an
            // action leaves the saved distance alone, and refreshing the tab shows it again as
            // before / 144 with two decimals, e.g. 288 as 2.00.
            Assert.True(field.textBox.ReadOnly);
            field.textBox.Text = "x";
            NSApplication.NSApp.ProcessWindowsEvent(field, new SEL("CheckAndCallTargetAndAction"));
            controller.updatePreferencesTab();
            Assert.Equal(before, Reloaded().defaultDistanceToDimensionLine());
            Assert.Equal(string.Format("{0:f2}", before / 144.0), field.stringValue().winString);
        }

        [Fact]
        public void ObjectSnapColourAndRadiusAreKeptAndALetterGivesRadiusZero() {
            DesignerSnapManager snap = Controller().objectSnapManager;
            snap.objectSnapColorWell.setColor(NSColor.redColor());
            NSApplication.NSApp.ProcessWindowsEvent(snap.objectSnapColorWell, new SEL("callTargetAndAction"));
            snap.objectSnapSlider.setDoubleValue(20);
            NSApplication.NSApp.ProcessWindowsEvent(snap.objectSnapSlider, new SEL("callTargetAndAction"));
            // Radius and colour are each checked after a fresh reload; a letter in the radius
            // field saves radius 0, after which 13 is entered and sent.
            Assert.Equal(20, Reloaded().objectSnapRadius());
            Assert.Equal(NSColor.redColor().winColour.ToArgb(), Reloaded().objectSnapColor().winColour.ToArgb());
            snap.objectSnapTextField.setStringValue("q");
            NSApplication.NSApp.ProcessWindowsEvent(snap.objectSnapTextField, new SEL("CheckAndCallTargetAndAction"));
            Assert.Equal(0, Reloaded().objectSnapRadius());
            snap.objectSnapTextField.setStringValue("13");
            NSApplication.NSApp.ProcessWindowsEvent(snap.objectSnapTextField, new SEL("CheckAndCallTargetAndAction"));
        }

        [Fact]
        public void StationeryTabChoosesTheDefaultAndTheNewDocumentDialogListsASecondStationery() {
            DesignerStationeryManager stationery = Controller().stationeryManager();
            DesignerDocument document = TestApp.NewDocument();
            // A copy of the new document's data is written into the stationery folder as
            // Second.hof, and the stationery list and the New Document outline are both reloaded
            // so each lists it.
            string folder = (string)stationery.resourcePath();
            NSData data = document.dataRepresentationOfType(Constants_DI.HOFDocumentType);
            File.WriteAllBytes(Path.Combine(folder, "Second.hof"), data.bytes());
            stationery.refreshButtonAction(null);
            DesignerNewDocumentManager.sharedNewDocumentController().newDocumentManager.reloadOutlineView();
            DesignerFileWrapper second = (DesignerFileWrapper)stationery.itemWithTitle("Second");
            // Clicking the item's checkbox makes it the default stationery, saved as its full
            // path.
            second.checkbox().cell().performClick(stationery.outlineView);
            Assert.Equal(Path.Combine(folder, "Second.hof"), (string)Reloaded().stationeryPath());

            DesignerNewDocumentManager manager = DesignerNewDocumentManager.sharedNewDocumentController().newDocumentManager;
            // The dialog opens on the default stationery, so the row it shows selected is Second;
            // Cancel returns no document.
            DesignerDocument created = ChooseInDialog(manager, "createButtonAction");
            Assert.NotNull(created);
            Assert.Same(manager.itemWithTitle("Second"), manager.outlineView.itemAtRow(selected));
            Assert.Null(ChooseInDialog(manager, "cancelButtonAction"));
            // A click on the first row, Blank Design, chooses it although Second is the default.
            DesignerDocument blank = ChooseInDialog(manager, "createButtonAction", 0);
            Assert.Equal("Blank Design.hof", Path.GetFileName((string)blank.fileName()));
            foreach (DesignerDocument each in new[] { created, blank }) {
                each.documentData().finishOpeningAndNeedsDisplay(true);
                each.close();
            }
            document.close();
            // The factory-reset checkbox is ticked before the clear button is pressed; clearing
            // removes Second.hof from disk and from the list.
            stationery.enableFactoryResetCheckboxAction(Check(stationery.enableStationeryFactoryResetCheckbox, true));
            stationery.factoryClearButtonAction(stationery.stationeryFactoryClearButton);
            Assert.False(File.Exists(Path.Combine(folder, "Second.hof")));
            Assert.Null(stationery.itemWithTitle("Second"));
        }

        /// <summary>
        /// setState takes a bool here, and the button is returned so the call can be passed
        /// straight to an action.
        /// </summary>
        private static NSButton Check(NSButton box, bool on) {
            box.setState(on);
            return box;
        }

        /// <summary>
        /// Written by the timer in ChooseInDialog and read by the test after the dialog returns;
        /// only the latest call's row is kept.
        /// </summary>
        private static int selected;

        /// <summary>
        /// Opens the New Document dialog as the menu's New does, clicks the row given (if any) with
        /// the X pointer and presses one of its buttons.
        /// </summary>
        private static DesignerDocument ChooseInDialog(DesignerNewDocumentManager manager, string button, int row = -1) {
            DesignerNewDocumentController dialog = manager.newDocumentController;
            // The timer checks every 100 ms and does nothing until the dialog is visible, then
            // stops itself so it acts only once.
            Timer timer = new Timer { Interval = 100 };
            timer.Tick += (s, e) => {
                if (!dialog.window().isVisible()) return;
                timer.Stop();
                // With a row given, the pointer clicks the middle of that row's first cell in
                // screen coordinates.
                if (row >= 0) {
                    System.Drawing.Rectangle cell = manager.outlineView.winControl.GetCellBounds(row, 0);
                    System.Drawing.Point p = manager.outlineView.winControl.PointToScreen(new System.Drawing.Point(cell.X + cell.Width / 2, cell.Y + cell.Height / 2));
                    TestApp.Xdo("mousemove " + p.X + " " + p.Y + " click 1");
                }
                selected = manager.outlineView.selectedRow();
                // The action is sent by its selector with a colon added and a null argument, e.g.
                // createButtonAction: or cancelButtonAction:.
                dialog.call(new SEL(button + ":"), (NSObject)null);
            };
            timer.Start();
            // The timer is a Windows Forms timer, so its ticks run on this thread while the dialog
            // pumps messages inside userSelectedFile.
            DesignerDocument document = dialog.userSelectedFile(DesignerStationeryManager.defaultFilePath());
            timer.Dispose();
            return document;
        }

        [Fact]
        public void ApplyingAStationeryKeepsTheOpenDesignAndTakesTheStationerysUnits() {
            DesignerDocument document = TestApp.NewDocument();
            DesignerDocumentData data = document.documentData();
            IDesignerRenderingProtocol view = ((DesignerDocumentWindowController)document.windowControllers().objectAtIndex(0)).relevantView();
            // A block is made by hand with a 72 by 36 rectangle at (100, 100) and added to the
            // document data.
            DesignerBlock block = (DesignerBlock)NSObject.class_alloc(typeof(DesignerBlock));
            block.initWithinDocument(document);
            block.setParent(view.rootObject(), true);
            block.set3DBounds(data.prototypeGraphic().bounds3D());
            block.set2DBounds_inView(Methods_di.DPMakeRect(100, 100, 72, 36), view);
            data.addGraphic(block, view, true);
            string metric = TestApp.TempPath(".hof");
            // The stationery file holds only a version and metric units with millimetre rulers;
            // applying it must change the units and keep the data object, the block, its one
            // bill-of-materials entry and the file name.
            File.WriteAllText(metric, "{ DocumentVersion = \"1.5.0.0\"; UnitsManager = { AmericanTypes = NO; MetricTypes = YES; RulerMeasurementUnits = Millimeters; }; }");
            NSString name = document.fileName();
            data.applyStationeryWithPath(metric);
            File.Delete(metric);
            Assert.Same(data, document.documentData());
            Assert.Same(block, data.graphics().objectAtIndex(0));
            Assert.Equal(1, data.billOfMaterials().count());
            Assert.Equal("Millimeters", data.unitsManager().rulerMeasurementUnits().name().winString);
            Assert.Equal(name.winString, document.fileName().winString);
            document.close();
        }

        /// <summary>
        /// Receives the callback by name and keeps the window passed in, to check which window sent
        /// it.
        /// </summary>
        private class ApologyDelegate : NSObject {
            public NSWindow window;
            public void apologyIsOkayCallback(NSWindow w) { window = w; }
        }

        [Fact]
        public void ApologyOkSendsTheCallbackThatStopsTheApplication() {
            TestApp.Launch();
            ApologyDelegate receiver = new ApologyDelegate();
            // The apology window becomes key with the given text as its title, and pressing its OK
            // button must call apologyIsOkayCallback with that window.
            DesignerApplicationController.displayApologyWithDelegate(receiver, "Too old");
            NSWindow apology = NSApplication.NSApp.keyWindow();
            Assert.Equal("Too old", apology.winForm.Text);
            All(apology.winForm).OfType<Button>().First(b => b.Text == "OK").PerformClick();
            Assert.Same(apology, receiver.window);
            apology.close();
        }
    }
}
