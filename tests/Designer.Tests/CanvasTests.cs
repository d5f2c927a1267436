/*
 * Drives the design canvas of one shared test document with the real X pointer and keyboard, then
 * checks graphic counts, bounds, selection, view state and the undo manager's action names.
 * Window() creates the document on first use and keeps it in static fields, so every test shares
 * one document and window, and Fresh() empties its 2D view for tests that need a blank canvas.
 * Pointer input goes through Screen(), which flips the view's y-up coordinates into control
 * pixels, and then through TestApp.Xdo. Idle() raises the Forms idle event after each gesture, so
 * the step closes as its own undo group before undo is checked or called.
 */
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using NextStep;
using NextStep.Definitions;
using TelnoNo.DataModel;
using Xunit;

namespace Designer.Tests {
    /// <summary>
    /// The document window's canvas, driven by the X pointer (xdotool on the test display) so
    /// presses reach the view through Windows Forms, NSView and the view manager's own tracking
    /// loops, as a user's do.
    /// </summary>
    public class CanvasTests {
        /// <summary>
        /// Created once by Window() and kept for the whole class, so all tests work on the same
        /// document and the same undo history.
        /// </summary>
        private static DesignerDocument document;
        /// <summary>
        /// The first window controller of that document; when it is created, its tab view is set to
        /// the first tab, the 2D view.
        /// </summary>
        private static DesignerDocumentWindowController controller;

        /// <summary>The test document's window, brought in front of whatever other tests left open.</summary>
        private static DesignerDocumentWindowController Window() {
            // Only the first call builds the document. Later calls reuse it and only move and
            // raise its window.
            if (controller == null) {
                document = TestApp.NewDocument();
                controller = (DesignerDocumentWindowController)document.windowControllers().objectAtIndex(0);
                controller.tabView_.selectTabViewItemAtIndex(0);
            }
            Form form = controller.window().winForm;
            // The window is put at the same screen spot on every call and raised above forms other
            // tests left open. DoEvents then lets the move and activation be handled before
            // callers compute screen points from the view.
            form.Location = new Point(620, 480);
            controller.window().makeKeyAndOrderFront(null);
            form.BringToFront();
            Application.DoEvents();
            return controller;
        }

        /// <summary>Screen point of a point in the view's own (y-up) coordinates.</summary>
        private static Point Screen(NSView view, double x, double y) {
            // The view counts y upward while control pixels count downward, so y is flipped
            // against the control height. In a 400-pixel-high control, view point (100, 100)
            // becomes pixel (100, 300) before conversion to the screen; fractions are truncated.
            return view.winControl.PointToScreen(new Point((int)x, view.winControl.Height - (int)y));
        }

        /// <summary>Presses at a view point, moves in steps to another and lets go, with keys held.</summary>
        private static void Drag(NSView view, double x0, double y0, double x1, double y1, string key = null) {
            Point a = Screen(view, x0, y0), b = Screen(view, x1, y1);
            string moves = "";
            // Six equal steps, each computed with integer division so it lands on a whole pixel. A
            // drag from x 100 to 220 passes 120, 140, … 220, and step six lands exactly on b.
            for (int i = 1; i <= 6; i++) moves += " mousemove " + (a.X + (b.X - a.X) * i / 6) + " " + (a.Y + (b.Y - a.Y) * i / 6) + " sleep 0.05";
            // The optional key is pressed before the move and released only after the button is
            // up, so the view sees the modifier for the whole press. The sleeps give the
            // application time to handle each event.
            TestApp.Xdo((key != null ? "keydown " + key + " " : "") + "mousemove " + a.X + " " + a.Y + " sleep 0.1 mousedown 1 sleep 0.1" + moves + " sleep 0.1 mouseup 1" + (key != null ? " keyup " + key : ""));
        }

        private static void ChooseTool(int column) {
            DesignerInspectorController inspector = DesignerInspectorController.sharedInspectorController();
            // The action is called by hand after the cell is selected, with the matrix as sender,
            // as a click on the matrix would. Column 2 is the block tool used by AddBlock, and
            // column 1 is used for the magnifier.
            inspector.objectCreationToolsMatrix.selectCellAtRow(0, column);
            inspector.selectObjectCreationToolAction(inspector.objectCreationToolsMatrix);
        }

        /// <summary>
        /// Draws with tool column 2 and asserts that exactly one graphic was added. The new graphic
        /// is then taken from index 0 of the view's list.
        /// </summary>
        private static DesignerGraphic AddBlock(Designer3DView view, double x0, double y0, double x1, double y1) {
            ChooseTool(2);
            int before = view.graphics().count();
            Drag(view, x0, y0, x1, y1);
            Assert.Equal(before + 1, view.graphics().count());
            return (DesignerGraphic)view.graphics().objectAtIndex(0);
        }

        /// <summary>Ends the step as the run loop does, so it becomes one undo group.</summary>
        private static void Idle() { Application.RaiseIdle(System.EventArgs.Empty); }

        private static void Click(NSView view, double x, double y, string key = null) {
            // Same key handling as Drag, but with a single click at one view point.
            Point a = Screen(view, x, y);
            TestApp.Xdo((key != null ? "keydown " + key + " " : "") + "mousemove " + a.X + " " + a.Y + " sleep 0.1 click 1 sleep 0.1" + (key != null ? " keyup " + key : ""));
        }

        private static Designer2DView Fresh() {
            // Selects and deletes everything in the shared document's 2D view. Idle then closes
            // that deletion as its own undo group, apart from the test's own steps. The count
            // assertion stops the test at once if anything is left.
            Designer2DView view = Window().twoDView();
            view.viewManager().selectAll();
            view.delete(null);
            Idle();
            Assert.Equal(0, view.graphics().count());
            return view;
        }

        private static DPPoint Middle(DesignerGraphic g, Designer3DView view) {
            // Centre of the graphic's 2D bounds in view coordinates: bounds at origin (100, 100)
            // with size 60 by 40 give (130, 120).
            DPRect b = g.bounds2DInView(view);
            return Methods_di.DPMakePoint(b.origin.x + b.size.width / 2, b.origin.y + b.size.height / 2);
        }

        [Fact]
        public void ChoosingATabSwitchesTheViewTypeAndUndoSwitchesBack() {
            DesignerDocumentWindowController window = Window();
            // Tab index 1 shows the 3D view. Because Idle closes the switch as one undo group, a
            // single undo goes back to view type '2'.
            window.tabView_.selectTabViewItemAtIndex(1);
            Idle();
            Assert.Equal('3', window.viewingData().viewType());
            document.undoManager().undo();
            Assert.Equal('2', window.viewingData().viewType());
        }

        [Fact]
        public void ChangingTheOrientationTurnsTheViewAndUndoTurnsItBack() {
            DesignerDocumentWindowController window = Window();
            // The orientation is expected to be 'F' again after one undo of the change to 'T'.
            window.changeViewTo('T');
            Idle();
            Assert.Equal('T', window.twoDView().orientation());
            document.undoManager().undo();
            Assert.Equal('F', window.twoDView().orientation());
        }

        [Fact]
        public void DraggingWithTheBlockToolAddsANamedBlockUnderTheMouseAndUndoRemovesIt() {
            Designer2DView view = Fresh();
            // Dragged from (100, 100) to (220, 180), so the bounds should sit near origin (100,
            // 100) with size 120 by 80. The ranges allow 5 points either way on the origin and 10
            // on the size.
            DesignerGraphic block = AddBlock(view, 100, 100, 220, 180);
            Idle();
            Assert.True(block.isBlock());
            Assert.NotEqual("", block.name().ToString());
            DPRect bounds = block.bounds2DInView(view);
            Assert.InRange(bounds.origin.x, 95, 105);
            Assert.InRange(bounds.origin.y, 95, 105);
            Assert.InRange(bounds.size.width, 110, 130);
            Assert.InRange(bounds.size.height, 70, 90);
            int count = view.graphics().count();
            // Undo of the add group must take away just the one block.
            document.undoManager().undo();
            Assert.Equal(count - 1, view.graphics().count());
        }

        [Fact]
        public void ClickShiftClickAndRubberBandSelect() {
            Designer2DView view = Fresh();
            DesignerGraphic a = AddBlock(view, 100, 100, 160, 160);
            DesignerGraphic b = AddBlock(view, 250, 100, 310, 160);
            Idle();
            // Clicking empty space at (500, 400) clears the selection. A shift-click then adds b
            // to a. The rubber band from (80, 80) to (340, 190) encloses both blocks, which span x
            // 100–160 and 250–310 and y 100–160.
            Click(view, 500, 400);
            Assert.Equal(0, view.selectedGraphics().count());
            Click(view, 130, 130);
            Assert.True(view.isSelected(a) && !view.isSelected(b));
            Click(view, 280, 130, "shift");
            Assert.True(view.isSelected(a) && view.isSelected(b));
            Click(view, 500, 400);
            Drag(view, 80, 80, 340, 190);
            Assert.Equal(2, view.selectedGraphics().count());
            view.deselectAll(null);
            Assert.Equal(0, view.selectedGraphics().count());
            view.selectAll(null);
            Assert.Equal(2, view.selectedGraphics().count());
        }

        [Fact]
        public void DraggingABlockMovesItAndUndoPutsItBack() {
            Designer2DView view = Fresh();
            DesignerGraphic block = AddBlock(view, 100, 100, 160, 160);
            Idle();
            double x = block.bounds2DInView(view).origin.x;
            // Pressing at the block's centre (130, 130) and moving 100 points right should shift
            // its origin by about 100. After undo the origin must match the old value to one
            // decimal place.
            Drag(view, 130, 130, 230, 130);
            Idle();
            Assert.InRange(block.bounds2DInView(view).origin.x - x, 90, 110);
            Assert.Equal("Move Object", document.undoManager().undoActionName().ToString());
            document.undoManager().undo();
            Assert.Equal(x, block.bounds2DInView(view).origin.x, 1);
        }

        [Fact]
        public void TheRightArrowKeyNudgesTheClickedBlock() {
            Designer2DView view = Fresh();
            DesignerGraphic block = AddBlock(view, 100, 100, 160, 160);
            Idle();
            double x = block.bounds2DInView(view).origin.x;
            // The click selects the block so the arrow key acts on it. Only the direction of the
            // move is checked, not how far it goes.
            Click(view, 130, 130);
            TestApp.Xdo("key Right");
            Idle();
            Assert.True(block.bounds2DInView(view).origin.x > x);
            Assert.Equal("Nudge Object", document.undoManager().undoActionName().ToString());
        }

        [Fact]
        public void DraggingTheTopRightHandleResizesTheBlock() {
            Designer2DView view = Fresh();
            DesignerGraphic block = AddBlock(view, 100, 100, 160, 160);
            Idle();
            DPRect before = block.bounds2DInView(view);
            // The press starts on the top-right corner of the bounds, about (160, 160) for this
            // block. Dragging it to (220, 200) should widen the block by about 60.
            Drag(view, before.origin.x + before.size.width, before.origin.y + before.size.height, 220, 200);
            Idle();
            Assert.InRange(block.bounds2DInView(view).size.width - before.size.width, 50, 70);
            Assert.Equal("Resize Object", document.undoManager().undoActionName().ToString());
        }

        /// <summary>
        /// A row widened by its right handle is drawn with its copies: a GL pick at the middle of
        /// the last copy hits that copy and not the first.
        /// </summary>
        [Fact]
        public void ARowWidenedByItsHandleDrawsItsCopies() {
            Designer2DView view = Fresh();
            DesignerGraphic block = AddBlock(view, 100, 100, 160, 160);
            Idle();
            DesignerRepeatController repeat = DesignerInspectorController.sharedInspectorController().repeatController();
            // The block is turned into a row through the repeat inspector's button action, and the
            // row then sits at index 0 of the view. Its right edge is dragged out to 3.5 times the
            // original width from the origin, which should leave 3 or 4 copies.
            repeat.createRowButtonAction(repeat.createRowButton);
            DesignerRepeater repeater = (DesignerRepeater)view.graphics().objectAtIndex(0);
            DPRect b = repeater.bounds2DInView(view);
            Drag(view, b.origin.x + b.size.width, b.origin.y + b.size.height / 2, b.origin.x + b.size.width * 3.5, b.origin.y + b.size.height / 2);
            Idle();
            Assert.InRange(repeater.graphics().count(), 3, 4);
            DesignerGraphic last = (DesignerGraphic)repeater.graphics().objectAtIndex(repeater.graphics().count() - 1);
            // The hit list at the last copy's centre must hold that copy and not the original
            // block at any position.
            DesignerHitList hits = view.objectsAtMouseLocation(Middle(last, view));
            Assert.True(hits.containsObject(last));
            Assert.False(hits.containsObject(block));
            Assert.Null(hits.nextGraphicAfter(block));
        }

        [Fact]
        public void DraggingWithTheAltKeyClonesTheBlock() {
            Designer2DView view = Fresh();
            AddBlock(view, 100, 100, 160, 160);
            Idle();
            // Holding alt during the drag duplicates the block instead of moving it, so the view
            // ends with two graphics.
            Drag(view, 130, 130, 330, 130, "alt");
            Idle();
            Assert.Equal(2, view.graphics().count());
        }

        [Fact]
        public void CopyPasteAddsACopyAndDeleteRemovesIt() {
            Designer2DView view = Fresh();
            AddBlock(view, 100, 100, 160, 160);
            Idle();
            // After the paste, delete must take away only one graphic. Cut of everything then
            // empties the view, and paste brings back one graphic.
            view.copy(null);
            view.paste(null);
            Idle();
            Assert.Equal(2, view.graphics().count());
            view.delete(null);
            Idle();
            Assert.Equal(1, view.graphics().count());
            view.selectAll(null);
            view.cut(null);
            Assert.Equal(0, view.graphics().count());
            view.paste(null);
            Assert.Equal(1, view.graphics().count());
        }

        [Fact]
        public void DoubleClickingABlockRenamesItInPlace() {
            Designer2DView view = Fresh();
            DesignerGraphic block = AddBlock(view, 100, 100, 200, 160);
            Idle();
            Point a = Screen(view, 150, 130);
            // The first click selects the block. The pause keeps the next two clicks, 80 ms apart,
            // from joining it, and they form the double click that opens the in-place editor.
            // ctrl+a selects the old name so the typed text replaces it, and Return is sent as a
            // separate command.
            TestApp.Xdo("mousemove " + a.X + " " + a.Y + " click 1 sleep 0.3 click --repeat 2 --delay 80 1 sleep 0.5 key ctrl+a type Shelf");
            TestApp.Xdo("key Return");
            Idle();
            Assert.Equal("Shelf", block.name().ToString());
            Assert.Equal("Rename Object", document.undoManager().undoActionName().ToString());
        }

        [Fact]
        public void DraggingAWidthDimensionMovesIt() {
            Designer2DView view = Fresh();
            AddBlock(view, 100, 100, 200, 160);
            Idle();
            // A block at y 100–160 is expected to show its width dimension below it, near y 74.
            // After the drag down to y 40, a dimension is looked for near y 42.
            Assert.True(view.viewManager().graphicUnderPoint(Methods_di.DPMakePoint(150, 74), false, false) is DesignerDimension);
            Drag(view, 150, 74, 150, 40);
            Idle();
            Assert.Equal("Move Dimension", document.undoManager().undoActionName().ToString());
            Assert.True(view.viewManager().graphicUnderPoint(Methods_di.DPMakePoint(150, 42), false, false) is DesignerDimension);
        }

        [Fact]
        public void DoubleClickingADimensionEditsItsValue() {
            Designer2DView view = Fresh();
            DesignerGraphic block = AddBlock(view, 100, 100, 200, 160);
            Idle();
            double width = block.bounds2DInView(view).size.width;
            Point a = Screen(view, 150, 74);
            // The value typed is 3 followed by an inch mark, escaped both for C# and for the
            // command line. The check is a ratio of 1.8 to 2.5 of the old width, so it does not
            // depend on the exact scale.
            TestApp.Xdo("mousemove " + a.X + " " + a.Y + " click 1 sleep 0.3 click --repeat 2 --delay 80 1 sleep 0.5 key ctrl+a type '3\\\"'");
            TestApp.Xdo("key Return");
            Idle();
            Assert.InRange(block.bounds2DInView(view).size.width / width, 1.8, 2.5);
        }

        [Fact]
        public void DeletingASelectedDimensionHidesItAndUndoShowsIt() {
            Designer2DView view = Fresh();
            AddBlock(view, 100, 100, 200, 160);
            Idle();
            // The click selects the dimension, so delete hides it, and undo must show it again at
            // the same point.
            Click(view, 150, 74);
            view.delete(null);
            Idle();
            Assert.False(view.viewManager().graphicUnderPoint(Methods_di.DPMakePoint(150, 74), false, false) is DesignerDimension);
            document.undoManager().undo();
            Assert.True(view.viewManager().graphicUnderPoint(Methods_di.DPMakePoint(150, 74), false, false) is DesignerDimension);
        }

        [Fact]
        public void ClickingWithTheMagnifierZoomsIn() {
            // Window() runs first so the shared document exists. The zoom then happens in a second
            // new document, leaving the shared window's zoom as it was. Tool 0 is chosen again
            // after the click so later tests do not start with the magnifier. At the end, the
            // extra document is closed and the shared window is brought back to the front.
            Window();
            DesignerDocument other = TestApp.NewDocument();
            DesignerDocumentWindowController window = (DesignerDocumentWindowController)other.windowControllers().objectAtIndex(0);
            window.window().winForm.Location = new Point(440, 100);
            window.tabView_.selectTabViewItemAtIndex(0);
            Application.DoEvents();
            Designer2DView view = window.twoDView();
            double zoom = view.zoomFactor();
            ChooseTool(1);
            Click(view, 300, 250);
            ChooseTool(0);
            Idle();
            Assert.NotEqual(zoom, view.zoomFactor());
            Assert.Equal("Zoom In", other.undoManager().undoActionName().ToString());
            other.close();
            Window().window().makeKeyAndOrderFront(null);
            Application.DoEvents();
        }

        [Fact]
        public void RotatingAboutTheFrontTurnsTheBlockAQuarter() {
            Designer2DView view = Fresh();
            // A 120 by 40 block turned a quarter about the front axis must swap its 2D width and
            // height, to one decimal place.
            DesignerGraphic block = AddBlock(view, 100, 100, 220, 140);
            Idle();
            DPRect before = block.bounds2DInView(view);
            DesignerInspectorController inspector = DesignerInspectorController.sharedInspectorController();
            inspector.rotateClockwiseMatrix.selectCellWithTag('F');
            inspector.rotateClockwiseMatrixAction(inspector.rotateClockwiseMatrix);
            Idle();
            DPRect after = block.bounds2DInView(view);
            Assert.Equal(before.size.width, after.size.height, 1);
            Assert.Equal(before.size.height, after.size.width, 1);
        }

        [Fact]
        public void DroppingAColourOnABlockFillsIt() {
            Designer2DView view = Fresh();
            DesignerGraphic block = AddBlock(view, 100, 100, 160, 160);
            Idle();
            // The drop is built directly, as an NSDraggingInfo over a named pasteboard holding
            // red, not dragged with the pointer. The point (130, 130) inside the block is
            // converted to window coordinates, as a drop location would be.
            NSPasteboard pboard = NSPasteboard.pasteboardWithName((NSString)"canvas drop");
            pboard.declareTypes(NSArray.arrayWithObject(Constants_NS.NSColorPboardType), null);
            pboard.setPropertyList_forType(NSColor.redColor().propertyListRepresentation(), Constants_NS.NSColorPboardType);
            NSPoint at = view.convertPoint_toView(Methods_NS.NSMakePoint(130, 130), null);
            NSDraggingInfo drop = new NSDraggingInfo(pboard, at, at);
            Assert.True(view.performDragOperation(drop));
            view.concludeDragOperation(drop);
            Idle();
            Assert.Equal(1.0, (double)block.fillColor().redComponent(), 2);
            Assert.Equal(0.0, (double)block.fillColor().greenComponent(), 2);
            Assert.Equal("Drop Color", document.undoManager().undoActionName().ToString());
        }

        [Fact]
        public void RedoAddsTheUndoneBlockAgain() {
            Designer2DView view = Fresh();
            AddBlock(view, 100, 100, 160, 160);
            Idle();
            // Undo empties the view, and redo must add the block back.
            document.undoManager().undo();
            Assert.Equal(0, view.graphics().count());
            document.undoManager().redo();
            Assert.Equal(1, view.graphics().count());
        }

        [Fact]
        public void DraggingInThe3DViewTurnsIt() {
            DesignerDocumentWindowController window = Window();
            window.tabView_.selectTabViewItemAtIndex(1);
            Designer3DView view = window.threeDView();
            float[] before = new float[4], after = new float[4];
            // The four rotation floats are read before and after a drag in the 3D view, and any
            // change passes. The tab goes back to 2D before the assertion, so a failure does not
            // leave later tests on the 3D tab.
            view.geometry().getRotation(ref before);
            Drag(view, 50, 50, 150, 90);
            view.geometry().getRotation(ref after);
            window.tabView_.selectTabViewItemAtIndex(0);
            Assert.NotEqual(before, after);
        }
    }
}
