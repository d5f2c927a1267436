using System.Linq;
using System.Windows.Forms;
using NextStep;
using NextStep.Definitions;
using Xunit;

namespace Designer.Tests {
    /// <summary>
    /// NSTableView and NSOutlineView over a DataGrid: the rows come from the data source and an
    /// edit made in a cell goes back to it.
    /// </summary>
    public class TableViewTests {
        /// <summary>
        /// Three named rows with their numbers; also the table's delegate, which allows edits.
        /// </summary>
        public class Rows : NSObject, INSTableDataSourceWritable {
            public string[] names = { "one", "two", "three" };

            public int numberOfRowsInTableView(NSTableView tableView) { return names.Length; }

            public NSObject tableView_objectValueforTableColumn_row(NSTableView tableView, NSTableColumn tableColumn, int row) {
                return ((NSString)tableColumn.identifier()).isEqualToString("name") ? ns(names[row]) : ns((row + 1).ToString());
            }

            public void tableView_setObjectValue_forTableColumn_row(NSTableView tableView, NSObject value, NSTableColumn tableColumn, int row) {
                names[row] = value.ToString();
            }

            public bool tableView_shouldEditTableColumn_row(NSTableView tableView, NSTableColumn tableColumn, int row) { return true; }
        }

        /// <summary>
        /// Two top items, the first with two children. The setter has DesignerBOMController's
        /// irregular name, outlineView(view, value, column, item).
        /// </summary>
        public class Tree : NSObject, INSOutlineViewDataSource {
            public NSString[] tops = { ns("a"), ns("b") };
            public NSString[] kids = { ns("a1"), ns("a2") };
            public NSObject renamedItem;
            public NSObject newValue;

            public NSObject outlineView_child_ofItem(NSOutlineView outlineView, int index, NSObject item) { return item == null ? tops[index] : kids[index]; }
            public bool outlineView_isItemExpandable(NSOutlineView outlineView, NSObject item) { return ReferenceEquals(item, tops[0]); }
            public int outlineView_numberOfChildrenOfItem(NSOutlineView outlineView, NSObject item) { return item == null || ReferenceEquals(item, tops[0]) ? 2 : 0; }
            public NSObject outlineView_objectValueForTableColumn_byItem(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item) { return item; }
            public bool outlineView_shouldEditTableColumn_item(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item) { return true; }

            public void outlineView(NSOutlineView outlineView, NSObject value, NSTableColumn tableColumn, NSObject item) {
                renamedItem = item;
                newValue = value;
            }
        }

        private static DataGrid MakeGrid(Form form) {
            if (NSApplication.NSApp == null) new NSApplication();
            DataGrid grid = new DataGrid();
            grid.SetBounds(10, 10, 300, 200);
            form.Controls.Add(grid);
            form.Show();
            return grid;
        }

        private static NSTableView MakeTable(Form form, Rows rows) {
            NSTableView table = new NSTableView(MakeGrid(form), null);
            NSTableColumn name = new NSTableColumn("Name", "name", 120);
            name.Editable = true;
            table.addTableColumn(name);
            table.addTableColumn(new NSTableColumn("Number", "number", 60));
            table.setDataSource(rows);
            table.setDelegate(rows);
            // reloadData leaves this to the end of the run-loop turn.
            table.BuildListCallback(null);
            return table;
        }

        private static DataGridTextStyle Column(NSTableView table, int index) {
            return (DataGridTextStyle)table.winControl.TableStyles[0].GridColumnStyles[index];
        }

        /// <summary>
        /// Opens the cell editor on row, types text into it and presses Enter.
        /// </summary>
        private static void EditCell(Form form, NSTableView table, int row, string text) {
            DataGridTextStyle style = Column(table, 0);
            style.GetDataAndUpdateDelegate(row);
            style.Edit(row);
            TextBox editor = form.Controls.OfType<TextBox>().Single();
            editor.Text = text;
            style.FinishEditingText();
        }

        [Fact]
        public void ShowsTheRowsOfItsDataSource() {
            using (Form form = new Form()) {
                NSTableView table = MakeTable(form, new Rows());

                Assert.Equal(3, table.visibleRows.Count);
                Assert.Equal(3, table._dataTable.Rows.Count);
                Assert.Equal("two", Column(table, 0).GetDataAndUpdateDelegate(1));
                Assert.Equal("3", Column(table, 1).GetDataAndUpdateDelegate(2));
            }
        }

        [Fact]
        public void AnEditReachesTheDataSource() {
            using (Form form = new Form()) {
                Rows rows = new Rows();
                NSTableView table = MakeTable(form, rows);

                EditCell(form, table, 1, "deux");

                Assert.Equal("deux", rows.names[1]);
                Assert.False(table._editingMode);
                Assert.Equal("deux", Column(table, 0).GetDataAndUpdateDelegate(1));
            }
        }

        [Fact]
        public void AnOutlineShowsExpandedChildrenAndSendsEditsBack() {
            using (Form form = new Form()) {
                Tree tree = new Tree();
                NSOutlineView outline = new NSOutlineView(MakeGrid(form), null);
                NSTableColumn name = new NSTableColumn("Name", "name", 120);
                name.Editable = true;
                outline.addTableColumn(name);
                outline.setDataSource(tree);
                outline.setDelegate(tree);
                outline.reloadData();
                Assert.Equal(2, outline.numberOfRows());

                outline.expandItem(tree.tops[0]);

                Assert.Equal(4, outline.numberOfRows());
                Assert.Equal(1, outline.rowForItem(tree.kids[0]));
                Assert.Equal(1, outline.levelForRow(1));
                Assert.Same(tree.tops[1], outline.itemAtRow(3));

                EditCell(form, outline, 2, "renamed");

                Assert.Same(tree.kids[1], tree.renamedItem);
                Assert.Equal("renamed", tree.newValue.ToString());

                outline.collapseItem(tree.tops[0], false);
                Assert.Equal(2, outline.numberOfRows());
            }
        }
    }
}
