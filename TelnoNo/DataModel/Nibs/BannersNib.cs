/*
 * Builds the Controls tool window for a DesignerBannersController. initialize creates each Windows
 * Forms control through NibLayout or the local check and matrix helpers, wraps it in an NS object,
 * stores it in one of the controller's outlet fields and points its target and action at the
 * controller's handlers. Each palette is a GroupBox inside one Panel, _stack, and relayout
 * positions the visible ones. relayout runs once at the end of initialize, then again whenever the
 * stack lays out or a palette's visibility changes; _layingOut stops those events from re-entering
 * it. The window is then placed under the menu bar against the right edge of the primary screen's
 * working area.
 */
using System.Drawing;
using System.Windows.Forms;
using NextStep;

namespace TelnoNo.DataModel
{
    /// <summary>
    /// The Banners nib: the Controls panel. Its content view (controlView) stacks the units, grid,
    /// views and scale palettes top to bottom. relayoutBanners is empty, so the stack lays itself
    /// out: a hidden palette takes no room and the panel follows the stack's height. The views
    /// palette holds programmableView, where the orientation matrix and the saw-kerf slider share
    /// one place (the controller shows one of them at a time).
    /// </summary>
    public class BannersNib : NibForm
    {
        /// <summary>
        /// Shared by the stack, every palette box and every palette layout, so rows line up across
        /// palettes.
        /// </summary>
        private const int PaletteWidth = 320;
        /// <summary>
        /// Read by check and matrix, which set their controls' target without being passed the
        /// controller, so it is assigned first thing in initialize.
        /// </summary>
        private DesignerBannersController _owner;
        private Panel _stack;
        /// <summary>
        /// The four palettes in stacking order, filled at the end of initialize; relayout walks it
        /// top to bottom.
        /// </summary>
        private DesignerInformationView[] _palettes;
        /// <summary>
        /// True while relayout runs, because setting Location, Height or ClientSize raises the
        /// Layout event that relayout is subscribed to.
        /// </summary>
        private bool _layingOut;

        public override void initialize(object parentController)
        {
            // _owner must be set before palette, check or matrix is called, since check and matrix
            // read it.
            DesignerBannersController owner = _owner = (DesignerBannersController)parentController;
            Text = "Controls";
            FormBorderStyle = FormBorderStyle.FixedToolWindow;
            isAlwaysAlive = true;
            new DesignerPanel().initWithNibCode(this, owner);
            _stack = new Panel { Width = PaletteWidth };
            Controls.Add(_stack);
            // The controller's content view wraps the stack panel that holds the four palettes,
            // not the form.
            owner.controlView = new NSView(_stack, null);

            NibLayout l = palette("Units", out owner.unitsPalette);
            owner.calculatorLabelTextField = l.label("");
            owner.calculatorMeasurementUnitsTextField = l.textField("Calculator value", owner, owner.calculatorMeasurementUnitsTextFieldAction);
            owner.calculatorMeasurementUnitsPopup = l.popup("Calculator units", owner, owner.setCalculatorMeasurementUnitsAction);
            owner.rulerMeasurementUnitsPopup = l.popup("Ruler units", owner, owner.setRulerMeasurementUnitsAction);
            owner.linkedUnitsButton = l.checkbox("Separate calculator units", owner, owner.linkedUnitsButtonAction);
            owner.lockUnitsCheckbox = l.checkbox("Lock units", owner, owner.lockUnitsCheckboxAction);
            // A single column of check boxes, so several unit families can be on at once; with no
            // tags given, the cells are tagged 0, 1 and 2.
            owner.availableUnitsMatrix = matrix(l, "Available units", owner.availableUnitsMatrixAction, 1, true, new[] { "American", "Metric", "Other" }, null);
            owner.showsLargerUnitsCheckbox = l.checkbox("Show larger units", owner, owner.showsLargerUnitsCheckboxAction);
            owner.usesDecimalsCheckbox = l.checkbox("Use decimals", owner, owner.usesDecimalsCheckboxAction);
            owner.decimalDigitsTextField = l.textField("Decimal digits", owner, owner.decimalDigitsTextFieldAction);
            owner.decimalDigitsStepper = l.stepper("More or fewer digits", owner, owner.decimalDigitsStepperAction);
            owner.superZoomSlider = l.slider("Super zoom", 0, 1, owner, owner.superZoomSliderAction);
            end(owner.unitsPalette, l);

            l = palette("Grid", out owner.gridPalette);
            owner.fineGridLinesPerUnitTextField = l.textField("Fine lines per unit", owner, owner.fineGridLinesPerUnitAction);
            owner.fineGridLabelTextField = l.label("");
            // The text field and the slider send the same fineGridLinesPerUnitAction, and likewise
            // for the coarse pair below.
            owner.fineGridLinesPerUnitSlider = l.slider("Fine lines", 1, 32, owner, owner.fineGridLinesPerUnitAction);
            owner.unitsPerCoarseGridLineTextField = l.textField("Units per coarse line", owner, owner.unitsPerCoarseGridLineAction);
            owner.coarseGridLabelTextField = l.label("");
            owner.unitsPerCoarseGridLineSlider = l.slider("Coarse lines", 0.5, 25, owner, owner.unitsPerCoarseGridLineAction);
            end(owner.gridPalette, l);

            l = palette("Views", out owner.viewsPalette);
            // Each row is a 20-pixel panel that check splits into left and right halves of
            // whatever width place gives it.
            Panel row = l.place(new Panel(), null, 20);
            owner.showsNamesCheckbox = check(row, 0, "Show names", owner.showsNamesCheckboxAction);
            owner.showsAllDimensionsCheckbox = check(row, 1, "Show all dimensions", owner.showsAllDimensionsCheckboxAction);
            row = l.place(new Panel(), null, 20);
            owner.showsHiddenCheckbox = check(row, 0, "Show hidden", owner.showsHiddenCheckboxAction);
            owner.showsPrintAreaCheckbox = check(row, 1, "Show print area", owner.showsPrintAreaCheckboxAction);
            row = l.place(new Panel(), null, 20);
            // These checkboxes go to the controller's ...MenuAction handlers rather than checkbox
            // actions.
            owner.showsOriginCheckbox = check(row, 0, "Show origin", owner.showsOriginMenuAction);
            owner.showsDocumentObjectCheckbox = check(row, 1, "Show document object", owner.showsDocumentObjectCheckboxAction);
            row = l.place(new Panel(), null, 20);
            owner.showsFineGridCheckbox = check(row, 0, "Show fine grid", owner.showsFineGridMenuAction);
            owner.showsCoarseGridCheckbox = check(row, 1, "Show coarse grid", owner.showsCoarseGridMenuAction);
            row = l.place(new Panel(), null, 20);
            owner.snapsToGridCheckbox = check(row, 0, "Snap to grid", owner.snapsToGridMenuAction);
            owner.snapsToObjectsCheckbox = check(row, 1, "Snap to objects", owner.snapsToObjectsCheckboxAction);
            owner.transparencySlider = l.slider("Transparency", 0, 1, owner, owner.transparencySliderAction);
            owner.fisheyeSlider = l.slider("Perspective", 0, 1, owner, owner.fisheyeSliderAction);
            // Radio buttons (checkBoxes false), so the first cell, Inform, starts checked; the
            // tags are 0 and 1.
            owner.performanceMatrix = matrix(l, "Drawing", owner.performanceButtonsAction, 1, false, new[] { "Inform", "Go Fast" }, null);
            owner.fitDesignInWindowButton = l.button("Fit design in window", owner, owner.fitDesignInWindowButtonAction);
            owner.centerDocumentObjectButton = l.button("Center document object", owner, owner.centerDocumentObjectButtonAction);
            owner.moveOriginToCenterButton = l.button("Move origin to center", owner, owner.moveOriginToCenterAction);
            owner.showsCuttingDiagramCheckbox = l.checkbox("Show cutting diagram", owner, owner.showsCuttingDiagramCheckboxAction);
            // Both overlay panels below copy this 110-pixel panel's size and sit at its top-left,
            // one over the other.
            Panel programmable = l.place(new Panel(), null, 110);
            owner.programmableView = new NSView(programmable, null);

            // Not docked or anchored to fill, so it keeps the size programmable had at this point.
            Panel orientations = new Panel { Size = programmable.Size };
            programmable.Controls.Add(orientations);
            // y = 0 starts rows at the panel's top, whereas palettes start at 20 to clear the
            // GroupBox title.
            NibLayout o = new NibLayout(orientations, orientations.Width) { y = 0 };
            // Three columns over six titles make two rows of 22 pixels: Top, Front, Right, then
            // Bottom, Back, Left. Each cell is tagged with its given char, and Top starts checked.
            owner.orientation2DMatrix = matrix(o, null, owner.changeView, 3, false,
                new[] { "Top", "Front", "Right", "Bottom", "Back", "Left" }, new object[] { 'T', 'F', 'R', 'U', 'B', 'L' });
            owner.orientationsView = new DesignerInformationView(orientations, null);

            Panel kerf = new Panel { Size = programmable.Size };
            programmable.Controls.Add(kerf);
            NibLayout k = new NibLayout(kerf, kerf.Width) { y = 0 };
            owner.sawKerfSlider = k.slider("Saw kerf", 0, 1, owner, owner.sawKerfSliderAction);
            owner.sawKerfTextField = k.label("");
            owner.sawKerfMinimumTextField = k.label("");
            owner.sawKerfMaximumTextField = k.label("");
            owner.kerfSliderView = new DesignerInformationView(kerf, null);
            end(owner.viewsPalette, l);

            l = palette("Scale", out owner.scalePalette);
            owner.zoomSlider = l.slider("Zoom", 0, 1, owner, owner.zoomSliderAction);
            owner.scaleExactnessButton = l.checkbox("Exact scale", owner, owner.scaleExactnessButtonAction);
            owner.zoomFormattedTextfield = l.label("");
            end(owner.scalePalette, l);

            // The order of this array sets the top-to-bottom order in relayout.
            _palettes = new[] { owner.unitsPalette, owner.gridPalette, owner.viewsPalette, owner.scalePalette };
            // Both the stack's Layout and each palette's VisibleChanged re-run relayout, so hiding
            // a palette closes its gap and shrinks the window.
            _stack.Layout += (s, e) => relayout();
            foreach (DesignerInformationView p in _palettes)
                p.winControl.VisibleChanged += (s, e) => relayout();
            // Run before placement, so that ClientSize, and therefore Width read on the next line,
            // already fits the stack.
            relayout();
            // The left edge is chosen so the form's right edge meets the working area's right,
            // e.g. a 1920-wide area and a 336-wide form give x 1584.
            placeBelowMenuBar(Screen.PrimaryScreen.WorkingArea.Right - Width);
        }

        /// <summary>A palette: a titled box of rows, hidden until the controller shows it.</summary>
        private NibLayout palette(string title, out DesignerInformationView view)
        {
            // Added to _stack in call order, the same order _palettes lists them in.
            GroupBox box = new GroupBox { Text = title, Width = PaletteWidth };
            _stack.Controls.Add(box);
            view = new DesignerInformationView(box, null);
            // Rows start at y = 20 to clear the GroupBox's title.
            return new NibLayout(box, PaletteWidth) { y = 20 };
        }

        /// <summary>A check box in the left (0) or right (1) half of a row.</summary>
        private NSButton check(Panel row, int half, string title, IBActionEvent action)
        {
            // Half 0 spans x 0 to Width/2 and half 1 spans Width/2 to Width, e.g. a 300-wide row
            // gives two 150-wide boxes at x 0 and x 150.
            CheckBox box = new CheckBox { Text = title, Bounds = new Rectangle(half * row.Width / 2, 0, row.Width / 2, 20) };
            row.Controls.Add(box);
            NSButton button = new NSButton(box, null);
            button.setTarget(_owner);
            button.setAction(action);
            return button;
        }

        private static void end(DesignerInformationView palette, NibLayout layout)
        {
            // layout.y lies just past the last row, so the box height is its content plus a bottom
            // margin; relayout stacks by this height.
            palette.winControl.Height = layout.y + NibLayout.Margin;
        }

        /// <summary>
        /// A matrix of radio buttons or check boxes, filled row by row with the given number of
        /// columns; each cell's tag is given (or its index).
        /// </summary>
        private NSMatrix matrix(NibLayout layout, string label, IBActionEvent action, int columns, bool checkBoxes, string[] titles, object[] tags)
        {
            // Ceiling division: 6 titles in 3 columns give 2 rows, and 3 titles in 1 column give
            // 3.
            int rows = (titles.Length + columns - 1) / columns;
            Panel panel = layout.place(new Panel(), label, rows * 22);
            int width = panel.Width / columns;
            for (int i = 0; i < titles.Length; i++) {
                // With radio buttons only the first cell starts checked; check boxes all start
                // clear.
                ButtonBase b = checkBoxes ? (ButtonBase)new CheckBox() : new RadioButton { Checked = i == 0 };
                b.Text = titles[i];
                b.Tag = tags != null ? tags[i] : i;
                // Cell i goes to column i % columns and row i / columns; with 3 columns, cell 4
                // lands in column 1 at y 22.
                b.Bounds = new Rectangle(i % columns * width, i / columns * 22, width, 22);
                panel.Controls.Add(b);
            }
            // The matrix wraps the whole panel, so one target and action serve every cell.
            NSMatrix m = new NSMatrix(panel, null);
            m.setTarget(_owner);
            m.setAction(action);
            return m;
        }

        /// <summary>
        /// Stacks the visible palettes and fits the stack, and the panel around it, to their height.
        /// </summary>
        private void relayout()
        {
            // Nested calls, raised by the Layout events this method triggers, return here.
            if (_layingOut) return;
            _layingOut = true;
            int y = 0;
            foreach (DesignerInformationView p in _palettes) {
                // A hidden palette is skipped and adds no height, so the palettes below it move
                // up.
                if (!p.isVisible()) continue;
                p.winControl.Location = new Point(0, y);
                y += p.winControl.Height;
            }
            // E.g. visible units of height 300 and grid of 150, with views hidden, give y = 450.
            _stack.Height = y;
            // The form is resized only while the stack is still its direct child; once the stack
            // has been moved under another parent, the form is left alone.
            if (_stack.Parent == this)
                ClientSize = new Size(PaletteWidth, _stack.Bottom);
            _layingOut = false;
        }
    }
}
