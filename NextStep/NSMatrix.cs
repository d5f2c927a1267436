/*
 * Rows come from sorting the container's button children by Top, then Left, and starting a new row
 * at each change of Top; each button becomes an NSButtonCell whose control view is this matrix,
 * and its Click is hooked here. The one shared state is _selectedCell: a click, selectCell or
 * deselectAllCells sets it, and selectedCell, selectedRow and selectedColumn read it back by
 * searching the rows.
 */
using System.Collections.Generic;
using System;
using System.Collections;
using System.Windows.Forms;
using NextStep.Definitions;

namespace NextStep {
    /// <summary>
    /// A grid of button cells over the ButtonBase children of a container (radio buttons or check
    /// boxes). Rows are the children's distinct Top positions, columns their order by Left within
    /// a row. A cell's tag comes from its control's Tag (an int or a character). Clicking a cell
    /// selects it and sends the action.
    /// </summary>
    public class NSMatrix : NSControl {
        /// <summary>
        /// Each element is an ArrayList of NSButtonCell for one row, in Left order, so a cell's
        /// list positions are its row and column.
        /// </summary>
        private ArrayList _rows = new ArrayList();
        /// <summary>
        /// Null when nothing is selected; selectedRow and selectedColumn then find it in no row and
        /// return -1.
        /// </summary>
        private NSButtonCell _selectedCell;

        public NSMatrix(Control container, NSWindow parentWindow) : base(container, parentWindow) {
            List<Control> buttons = new List<Control>();
            foreach (Control c in container.Controls)
                if (c is ButtonBase) buttons.Add(c);
            // Example: buttons at (Top 10, Left 50), (Top 10, Left 5) and (Top 30, Left 5) give
            // row 0 = [Left 5, Left 50] and row 1 = [Left 5].
            buttons.Sort((a, b) => a.Top != b.Top ? a.Top - b.Top : a.Left - b.Left);
            ArrayList row = null;
            int top = int.MinValue;
            foreach (ButtonBase b in buttons) {
                // Only an exactly equal Top keeps a button in the current row, so buttons one
                // pixel apart start separate rows.
                if (row == null || b.Top != top) {
                    row = new ArrayList();
                    _rows.Add(row);
                    top = b.Top;
                }
                NSButtonCell cell = new NSButtonCell(b, parentWindow);
                cell.setControlView(this);
                row.Add(cell);
                b.Click += new EventHandler(cell_Click);
                // Only a checked radio button sets the first selection, not a checked check box;
                // with several checked, the last in sort order wins.
                if (b is RadioButton && ((RadioButton)b).Checked) _selectedCell = cell;
            }
        }

        private NSButtonCell cellForButton(object button) {
            foreach (ArrayList row in _rows)
                foreach (NSButtonCell cell in row)
                    if (cell.button == button) return cell;
            return null;
        }

        private void cell_Click(object sender, EventArgs e) {
            // The selection is updated before the action goes out, so a target that asks for
            // selectedCell gets the clicked cell.
            _selectedCell = cellForButton(sender);
            NSApplication.NSApp.ProcessWindowsEvent(this, new SEL("callTargetAndAction"), e);
        }

        public NSCell cellAtRow(int row, int column) {
            if (row < 0 || row >= _rows.Count) return null;
            ArrayList cells = (ArrayList)_rows[row];
            return column >= 0 && column < cells.Count ? (NSCell)cells[column] : null;
        }

        public NSCell cellWithTag(int anInt) {
            foreach (ArrayList row in _rows)
                foreach (NSButtonCell cell in row)
                    if (cell.tag() == anInt) return cell;
            return null;
        }

        public override NSCell selectedCell() { return _selectedCell; }

        public int selectedRow() {
            for (int r = 0; r < _rows.Count; r++)
                if (((ArrayList)_rows[r]).Contains(_selectedCell)) return r;
            return -1;
        }

        public int selectedColumn() {
            foreach (ArrayList row in _rows)
                if (row.Contains(_selectedCell)) return row.IndexOf(_selectedCell);
            return -1;
        }

        /// <summary>
        /// Turns the cell on and, for radio buttons, the others off.
        /// </summary>
        public void selectCell(NSCell aCell) {
            // The cast needs an NSButtonCell or null.
            _selectedCell = (NSButtonCell)aCell;
            // Null clears the selection and changes no cell's state.
            if (aCell == null) return;
            foreach (ArrayList row in _rows)
                foreach (NSButtonCell cell in row)
                    if (cell != aCell && cell.button is RadioButton) cell.setState(eButtonStates.NSOffState);
            aCell.setState(eButtonStates.NSOnState);
        }

        public void selectCellAtRow(int row, int column) { selectCell(cellAtRow(row, column)); }

        /// <summary>
        /// With duplicate tags the first cell in row order is chosen; with none, false and the
        /// selection is unchanged.
        /// </summary>
        public bool selectCellWithTag(int anInt) {
            NSCell cell = cellWithTag(anInt);
            if (cell != null) selectCell(cell);
            return cell != null;
        }

        public void deselectAllCells() {
            foreach (ArrayList row in _rows)
                foreach (NSButtonCell cell in row)
                    cell.setState(eButtonStates.NSOffState);
            _selectedCell = null;
        }

        /// <summary>
        /// The cells are enabled along with the control, so each button follows the flag.
        /// </summary>
        public override void setEnabled(bool flag) {
            base.setEnabled(flag);
            foreach (ArrayList row in _rows)
                foreach (NSButtonCell cell in row)
                    cell.setEnabled(flag);
        }
    }
}
