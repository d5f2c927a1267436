/*
 * Tests the document jobs on real windows: writing a design and reading it back, revert, a second
 * window, printing to page images, menus, the Smart Objects library, page setup undo, and
 * whole-program runs under xvfb-run. Designs are built by choosing an inspector tool and dragging
 * the X pointer. They are compared through Tree(), a text form of the graphic hierarchy with
 * rounded sizes. Tests that need window activation run their steps under openbox through
 * UnderOpenbox.
 */
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NextStep;
using NextStep.Definitions;
using TelnoNo.DataModel;
using Xunit;

namespace Designer.Tests {
    /// <summary>
    /// The document jobs: writing a design as the document does once the licence check has
    /// passed (NSDocument.writeToFile, which writeWithBackupToFile runs), opening it again through
    /// the application controller, revert, another window on the design, printing and a refused file.
    /// </summary>
    public class DocumentTests {
        /// <summary>
        /// The application's single inspector, fetched on each use. Add() works through its
        /// creation-tool matrix.
        /// </summary>
        private static DesignerInspectorController Inspector { get { return DesignerInspectorController.sharedInspectorController(); } }

        private static DesignerDocument NewDocument() {
            return InFront(TestApp.NewDocument());
        }

        /// <summary>The design's first window, placed on the screen, key and showing its 2D tab.</summary>
        private static DesignerDocument InFront(DesignerDocument document) {
            // The first window controller is the one placed and raised. The 2D tab is chosen, and
            // DoEvents lets the move and activation be handled before any pointer coordinates are
            // read.
            DesignerDocumentWindowController controller = (DesignerDocumentWindowController)document.windowControllers().objectAtIndex(0);
            controller.window().winForm.Location = new Point(620, 480);
            controller.window().makeKeyAndOrderFront(null);
            controller.window().winForm.BringToFront();
            controller.tabView_.selectTabViewItemAtIndex(0);
            Application.DoEvents();
            return document;
        }

        /// <summary>A graphic drawn with the creation tool of the column (2 block, 3 cylinder) by dragging the real pointer over the 2D view.</summary>
        private static DesignerGraphic Add(DesignerDocument document, int tool, double x0, double y0, double x1, double y1) {
            // As in the canvas tests, y is flipped against the control height because the view
            // counts up from its bottom. Unlike those tests, the drag passes only one midpoint.
            // The idle event after release closes the addition as its own undo group, and the new
            // graphic is taken from index 0 of the view's list.
            Designer2DView view = Controller(document).twoDView();
            Inspector.objectCreationToolsMatrix.selectCellAtRow(0, tool);
            Inspector.selectObjectCreationToolAction(Inspector.objectCreationToolsMatrix);
            Point a = view.winControl.PointToScreen(new Point((int)x0, view.winControl.Height - (int)y0));
            Point b = view.winControl.PointToScreen(new Point((int)x1, view.winControl.Height - (int)y1));
            TestApp.Xdo("mousemove " + a.X + " " + a.Y + " sleep 0.1 mousedown 1 sleep 0.1 mousemove " + (a.X + b.X) / 2 + " " + (a.Y + b.Y) / 2 + " sleep 0.05 mousemove " + b.X + " " + b.Y + " sleep 0.1 mouseup 1");
            Application.RaiseIdle(System.EventArgs.Empty);
            return (DesignerGraphic)view.graphics().objectAtIndex(0);
        }

        /// <summary>A design of a group holding a block and a cylinder, grouped through the menu action.</summary>
        private static DesignerDocument GroupOfBlockAndCylinder() {
            DesignerDocument document = NewDocument();
            DesignerGraphic block = Add(document, 2, 100, 100, 220, 170);
            DesignerGraphic cylinder = Add(document, 3, 260, 100, 330, 170);
            DesignerViewManager manager = Inspector.relevantView().viewManager();
            // The selection is cleared first so that only the two new graphics are grouped. The
            // group action is then called on the application controller with no sender, as a menu
            // would call it.
            manager.clearSelection();
            manager.selectGraphic(block);
            manager.selectGraphic(cylinder);
            TestApp.controller.groupObjectsAction(null);
            Application.DoEvents();
            return document;
        }

        /// <summary>
        /// The design under the document object (which is named after the file) as text: class, name and 3D size
        /// of each graphic. Sizes are rounded to a thousandth of a point: the file keeps scale factors to 8
        /// decimals and the sizes are evaluated again from them when read.
        /// </summary>
        private static string Tree(DesignerDocument document) {
            string s = Tree(document.documentData().documentObject());
            // Cutting at the first '(' drops the document object's own class, name and sizes,
            // keeping only its children. Documents with different file names therefore compare
            // equal when their contents match.
            return s.Substring(s.IndexOf('('));
        }

        private static string Tree(DesignerGraphic graphic) {
            // Each entry is the graphic's class name and objectValue, followed by its width, depth
            // and height.
            string s = graphic.GetType().Name + " " + graphic.objectValue();
            // Adding 1e-6 before rounding keeps a value that comes back just under a rounding half
            // on the same side as before. For example, 1.23449999 read back becomes 1.23450099 and
            // rounds to 1.235, the same as 1.2345 does.
            foreach (string name in new[] { "Width", "Depth", "Height" }) s += " " + System.Math.Round(graphic.attributeForName(NSObject.ns(name), -1).doubleValue() + 1e-6, 3).ToString("f3");
            // Only groups recurse. Each child is followed by ';' and the list is wrapped in
            // parentheses, so the nesting can be seen in the text.
            if (graphic is DesignerGroup) {
                Vector list = ((DesignerGroup)graphic).graphics();
                s += "(";
                for (int i = 0; i < list.count(); i++) s += Tree((DesignerGraphic)list.objectAtIndex(i)) + ";";
                s += ")";
            }
            return s;
        }

        private static string Written(DesignerDocument document, string name) {
            string path = TestApp.TempPath("-" + name);
            // Writes straight to the path with the HOF document type and asserts that the write
            // succeeded. The caller gets the path back.
            Assert.True(document.writeToFile(NSObject.ns(path), Constants_DI.HOFDocumentType));
            return path;
        }

        [Fact]
        public void DesignWrittenByTheDocumentAndOpenedAgainGivesTheSameTree() {
            DesignerDocument document = GroupOfBlockAndCylinder();
            ((DesignerGroup)document.documentData().documentObject().graphics().objectAtIndex(0)).setPropagatesFill(false);
            string before = Tree(document);
            Assert.StartsWith("(DesignerGroup", before);
            string path = Written(document, "RoundTrip.hof");
            DesignerDocument opened = (DesignerDocument)TestApp.controller.openDocumentWithContentsOfFile(NSObject.ns(path), true);
            // The opened document must be a separate object, so the tree comparison reads what
            // came from the file.
            Assert.NotSame(document, opened);
            Assert.Equal(before, Tree(opened));
            Assert.False(((DesignerGroup)opened.documentData().documentObject().graphics().objectAtIndex(0)).propagatesFill());
            opened.close();
            document.close();
        }

        [Fact]
        public void ALineWritesItsOriginAndTerminusUnderTheirOwnKeys() {
            ThreeDPoint origin = (ThreeDPoint)new ThreeDPoint().initWithX(1, 2, 3, 0, 'c'), terminus = (ThreeDPoint)new ThreeDPoint().initWithX(4, 5, 6, 0, 'c');
            ThreeDLine line = new ThreeDLine();
            line.setOrigin(origin);
            line.setTerminus(terminus);
            NSMutableDictionary written = line.propertyListRepresentation();
            // Each endpoint's own property list is compared, by description text, with the value
            // the line stored under the matching key.
            Assert.Equal(origin.propertyListRepresentation().description().ToString(), written.objectForKey(Constants_DI.Designer3DLineOriginKey)?.description().ToString());
            Assert.Equal(terminus.propertyListRepresentation().description().ToString(), written.objectForKey(Constants_DI.Designer3DLineTerminusKey).description().ToString());
        }
    
        private static DesignerDocumentWindowController Controller(DesignerDocument document, int i = 0) {
            // Window controllers are indexed in the order the document holds them; sameDocument
            // adds the one at index 1.
            return (DesignerDocumentWindowController)document.windowControllers().objectAtIndex(i);
        }

        /// <summary>Revert to Saved asks first; its alert's OK button is clicked once it shows.</summary>
        private static void RevertAnsweringOK(DesignerDocument document) {
            // The timer is started before revertDocumentToSaved so it can fire while the alert is
            // up. On its first tick it stops itself, so it clicks only once.
            Timer answer = new Timer { Interval = 300 };
            answer.Tick += (s, e) => {
                answer.Stop();
                // The newest open form is taken to be the alert, and its AcceptButton is taken to
                // be OK. The centre of that button is clicked with the real pointer.
                Control ok = (Control)Application.OpenForms[Application.OpenForms.Count - 1].AcceptButton;
                Point p = ok.PointToScreen(new Point(ok.Width / 2, ok.Height / 2));
                TestApp.Xdo("mousemove " + p.X + " " + p.Y + " click 1");
            };
            answer.Start();
            document.revertDocumentToSaved(null);
        }

        [Fact]
        public void RevertRestoresTheSavedDesign() {
            DesignerDocument document = NewDocument();
            Add(document, 2, 100, 100, 220, 170);
            string saved = Tree(document);
            string path = Written(document, "Revert.hof");
            // The written file becomes the document's file, which revert reads back. The cylinder
            // added after that is the change that revert must undo.
            document.setFileName(NSObject.ns(path));
            Add(document, 3, 260, 100, 330, 170);
            Assert.NotEqual(saved, Tree(document));
            RevertAnsweringOK(document);
            Assert.Equal(saved, Tree(document));
            Assert.True(Controller(document).window().isVisible());
            // After revert the window must still show, the design must not be marked edited, the
            // undo stack must be empty, and the same controller must still be current.
            Assert.False(document.isDocumentEdited());
            Assert.False(document.undoManager().canUndo());
            Assert.Same(Controller(document), document.documentData().currentController());
            document.close();
        }

        [Fact]
        public void RevertOfAFileWithoutWindowEntriesKeepsItsWindow() {
            string path = TestApp.TempPath("-Blank.hof");
            // Starts from the stationery blank design, and the assertion confirms it has no
            // 'Controllers' entry. After revert, the document must still have exactly one window
            // controller and it must be visible.
            File.Copy(Path.Combine((string)DesignerPreferencesController.sharedPreferencesController().stationeryManager().resourcePath(), "Blank Design.hof"), path, true);
            Assert.DoesNotContain("Controllers", File.ReadAllText(path));
            DesignerDocument document = InFront((DesignerDocument)TestApp.controller.openDocumentWithContentsOfFile(NSObject.ns(path), true));
            string saved = Tree(document);
            Add(document, 2, 100, 100, 220, 170);
            Assert.NotEqual(saved, Tree(document));
            RevertAnsweringOK(document);
            Assert.Equal(saved, Tree(document));
            Assert.Equal(1, document.windowControllers().count());
            Assert.True(Controller(document).window().isVisible());
            Assert.False(document.isDocumentEdited());
            document.close();
        }

        [Fact]
        public void ADesignSavedWithTwoWindowsOpensBothAndUnedited() {
            DesignerDocument document = NewDocument();
            Add(document, 2, 100, 100, 220, 170);
            // A second window is opened with sameDocument and switched to 3D before writing. The
            // reopened design is expected to have two controllers, the second in view type '3',
            // and not to be marked edited.
            Controller(document).sameDocument(null);
            Controller(document, 1).selectTabForMode(NSObject.ns("3D"));
            string path = Written(document, "TwoWindows.hof");
            document.close();
            DesignerDocument opened = (DesignerDocument)TestApp.controller.openDocumentWithContentsOfFile(NSObject.ns(path), true);
            Assert.NotNull(opened);
            Assert.Equal(2, opened.windowControllers().count());
            Assert.True(Controller(opened, 1).window().isVisible());
            Assert.Equal('3', Controller(opened, 1).viewingData().viewType());
            Assert.False(opened.isDocumentEdited());
            opened.close();
        }

        /// <summary>The page image of printWithController's work once its licence check has passed, for the current view.</summary>
        private static Bitmap PrintedPage(DesignerDocument document) {
            DesignerDocumentWindowController controller = Controller(document);
            // A printable 3D view is built in a new Panel, with the page's imageable size as its
            // frame. It takes the window's pixel format, geometry and viewing data, so it draws
            // what that window shows.
            DesignerPrintable3DView view = new DesignerPrintable3DView(new Panel(), (NSWindow)null);
            NSPrintInfo info = document.printInfo();
            // The job disposition is set to save rather than send to a printer, and the panels are
            // not shown. The first rendered page image is returned.
            info.setJobDisposition(NSPrintInfo.NSPrintSaveJob);
            NSSize size = info.imageablePageBounds().size;
            view.initWithFrame(Methods_NS.NSMakeRect(0, 0, size.width, size.height), controller.threeDView().pixelFormat(), typeof(Designer2DView));
            view.setIdentifier(0);
            view.setGeometry(controller.geometry());
            view.setViewingData(controller.viewingData());
            view.setDocument(document);
            NSPrintOperation operation = NSPrintOperation.printOperationWithView(view, info);
            operation.setShowPanels(false);
            operation.runOperationModalForWindow(controller.window(), document.documentData(), null, view);
            return operation.pageImages[0];
        }

        /// <summary>Pixels (every second one each way) that differ clearly between two pages.</summary>
        private static int Changed(Bitmap a, Bitmap b) {
            // Sampling every second pixel each way reads a quarter of the pixels, at a's size, so
            // b must be at least that large. A pixel counts when its red, green and blue
            // differences add up to more than 40. White against (240, 240, 240) gives 45 and
            // counts; against (250, 250, 250) it gives 15 and does not.
            int count = 0;
            for (int y = 0; y < a.Height; y += 2)
                for (int x = 0; x < a.Width; x += 2) {
                    Color c = a.GetPixel(x, y), d = b.GetPixel(x, y);
                    if (System.Math.Abs(c.R - d.R) + System.Math.Abs(c.G - d.G) + System.Math.Abs(c.B - d.B) > 40) count++;
                }
            return count;
        }

        [Fact]
        public void PrintOfThe2DViewRendersTheBlocksIntoThePageImage() {
            DesignerDocument document = NewDocument();
            Controller(document).selectTabForMode(NSObject.ns("2D"));
            Assert.Equal('2', Controller(document).viewingData().viewType());
            // The empty page is the baseline, and two blocks must change more than 2000 sampled
            // pixels.
            Bitmap empty = PrintedPage(document);
            Add(document, 2, 100, 100, 220, 170);
            Add(document, 2, 260, 100, 330, 190);
            Bitmap page = PrintedPage(document);
            Assert.True(Changed(empty, page) > 2000);
            document.close();
        }

        [Fact]
        public void PrintOfTheMaterialsTabRendersThePartsList() {
            DesignerDocument document = NewDocument();
            Controller(document).tabView_.selectTabViewItemAtIndex(2);
            Application.DoEvents();
            NSOutlineView materials = Controller(document).materialsController().billOfMaterialsView();
            NSPrintInfo info = document.printInfo();
            info.setJobDisposition(NSPrintInfo.NSPrintSaveJob);
            // Both print operations are made on the same outline before anything is added. The
            // first runs on the empty list. The second runs after a block and a cylinder are added
            // and the materials tab is shown again.
            NSPrintOperation empty = NSPrintOperation.printOperationWithView(materials, info), parts = NSPrintOperation.printOperationWithView(materials, info);
            empty.runOperation();
            Controller(document).tabView_.selectTabViewItemAtIndex(0);
            Add(document, 2, 100, 100, 220, 170);
            Add(document, 3, 260, 100, 330, 170);
            Controller(document).tabView_.selectTabViewItemAtIndex(2);
            Application.DoEvents();
            parts.runOperation();
            Assert.True(Changed(empty.pageImages[0], parts.pageImages[0]) > 100);
            document.close();
        }

        /// <summary>Clicks the item of the main menu at the path of titles given.</summary>
        private static void ClickMenu(params string[] titles) {
            // Walks the Windows Forms main menu by item text, one level per title. First throws
            // when a title is missing, which fails the test. PerformClick then runs the item's
            // handler, and DoEvents lets what it posts run.
            Menu menu = TestApp.mainMenu.GetMainMenu();
            foreach (string title in titles)
                menu = menu.MenuItems.Cast<MenuItem>().First(item => item.Text == title);
            ((MenuItem)menu).PerformClick();
            Application.DoEvents();
        }

        [Fact]
        public void TheMenuJumpsToAnInspectorTabAndAPreferencesTab() {
            NewDocument().close();
            ClickMenu("Inspector", "Colors");
            Assert.Equal("Colors", Inspector.inspectorTabView.selectedTabViewItem().identifier().ToString());
            DesignerPreferencesController preferences = DesignerPreferencesController.sharedPreferencesController();
            // The preferences tab shown now is remembered so it can be selected again at the end.
            NSObject shown = preferences.preferencesTabView.selectedTabViewItem().identifier();
            ClickMenu("Designer", "Preferences", "Templates");
            Assert.Equal("Templates", preferences.preferencesTabView.selectedTabViewItem().identifier().ToString());
            Assert.True(preferences.window().isVisible());
            // The tab shown before goes back: the registration tests read fields the shown tab refreshes.
            preferences.preferencesTabView.selectTabViewItemAtIndex(preferences.preferencesTabView.indexOfTabViewItemWithIdentifier(shown));
            preferences.window().orderOut(null);
        }

        [Fact]
        public void AboutCentresItsPanelOnTheFirstDesignWindow() {
            NewDocument();
            ClickMenu("Designer", "About Designer");
            NSWindow about = TestApp.controller.aboutBox();
            Assert.StartsWith("About", about.title().ToString());
            Assert.True(about.isVisible());
            // The window compared is that of the first document in the controller's list, which
            // need not be the one made here. The centres must match within one point each way.
            NSRect first = ((NSWindowController)((NSDocument)TestApp.controller.documents().objectAtIndex(0)).windowControllers().objectAtIndex(0)).window().frame();
            Assert.InRange(Methods_NS.NSMidX(about.frame()) - Methods_NS.NSMidX(first), -1, 1);
            Assert.InRange(Methods_NS.NSMidY(about.frame()) - Methods_NS.NSMidY(first), -1, 1);
            about.orderOut(null);
        }

        [Fact]
        public void HelpHandsItsPageToTheBrowser() {
            TestApp.Launch();
            // BROWSER is pointed at a generated script that writes its first argument to a file,
            // so the address the Help item hands on can be read back. The loop waits up to 100
            // times 50 ms, five seconds in all, for that file.
            string opened = TestApp.TempPath(""), browser = opened + ".sh";
            File.WriteAllText(browser, "#!/bin/sh\necho \"$1\" > \"" + opened + "\"\n");
            Process.Start("chmod", "+x " + browser).WaitForExit();
            System.Environment.SetEnvironmentVariable("BROWSER", browser);
            ClickMenu("Help", "Special Keys");
            for (int i = 0; i < 100 && !File.Exists(opened); i++) System.Threading.Thread.Sleep(50);
            Assert.Equal("http://help.vendor.example/hotkeys/index.html", File.ReadAllText(opened).Trim());
        }

        /// <summary>
        /// Clicks the design view of the window, under a window manager (openbox, started for this
        /// test), and lets the activations that follow arrive. True when it became the main window.
        /// </summary>
        private static bool ClickMakesMain(DesignerDocumentWindowController controller) {
            // Clicks 500 pixels in from the view's left and 40 up from its bottom. The one-second
            // sleep inside the same command lets the activation events arrive before the checks.
            // The banners window's title must then contain the clicked window's title.
            Point p = controller.twoDView().winControl.PointToScreen(new Point(500, controller.twoDView().winControl.Height - 40));
            TestApp.Xdo("mousemove " + p.X + " " + p.Y + " click 1 sleep 1");
            return NSApplication.NSApp.mainWindow() == controller.window() && DesignerBannersController.sharedBannersController().window().title().winString.Contains(controller.window().title().winString);
        }

        /// <summary>Runs the steps under openbox, a window manager started for them and stopped after them.</summary>
        private static void UnderOpenbox(System.Action steps) {
            // openbox gets a second to start before the steps. The finally kills it by process id
            // and waits for it, so a failing assertion still leaves no window manager running for
            // later tests.
            using (Process openbox = Process.Start(new ProcessStartInfo("openbox") { UseShellExecute = false })) {
                try {
                    TestApp.Xdo("sleep 1");
                    steps();
                } finally {
                    Process.Start("kill", openbox.Id.ToString()).WaitForExit();
                    openbox.WaitForExit();
                }
            }
        }

        [Fact]
        public void SameDocumentOpensASecondWindowOnTheDesignAClickMakesEitherCurrentAndCloseWindowClosesOnlyIt() {
            DesignerDocument document = NewDocument();
            Controller(document).sameDocument(null);
            Application.DoEvents();
            Assert.Equal(2, document.windowControllers().count());
            Assert.Same(document, Controller(document, 1).document());
            Assert.True(Controller(document, 1).window().isVisible());
            DesignerDocumentWindowController first = Controller(document), second = Controller(document, 1);
            UnderOpenbox(() => {
                // The two windows are placed side by side so that each can be clicked. Three
                // clicks alternate, showing that either window can become main and that the first
                // can become main again.
                second.tabView_.selectTabViewItemAtIndex(0);
                first.window().winForm.Location = new Point(620, 480);
                second.window().winForm.Location = new Point(0, 480);
                TestApp.Xdo("sleep 0.5");
                Assert.True(ClickMakesMain(first));
                Assert.True(ClickMakesMain(second));
                Assert.True(ClickMakesMain(first));
            });
            // The first window was made main by the last click. Closing the window must leave the
            // second as the only controller, with the document still open.
            TestApp.controller.closeWindowMenuAction(null);
            Application.DoEvents();
            Assert.Equal(1, document.windowControllers().count());
            Assert.Same(second, Controller(document));
            Assert.True(TestApp.controller.documents().containsObject(document));
            second.window().makeKeyAndOrderFront(null);
            // The change count is cleared before the whole design is closed. After closing, the
            // controller must no longer list the document.
            document.updateChangeCount(NSDocumentChangeType.NSChangeCleared);
            TestApp.controller.closeDesignMenuAction(null);
            Application.DoEvents();
            Assert.False(TestApp.controller.documents().containsObject(document));
        }
    
        /// <summary>
        /// File > New and Create, under openbox: the modal New Document dialog disables the older
        /// design's window while it is current; one click on that window's title makes it current again.
        /// </summary>
        [Fact]
        public void AfterFileNewOneClickOnTheOlderDesignMakesItCurrent() {
            DesignerDocument older = NewDocument();
            DesignerNewDocumentController dialog = DesignerNewDocumentManager.sharedNewDocumentController();
            // The dialog is enabled in preferences only for these steps and turned off again once
            // newDocumentAction returns. The Create button is pressed from a 100 ms timer that
            // waits until the dialog is the active form, because the dialog is up while
            // newDocumentAction runs.
            DesignerPreferences.sharedPreferences().setShowNewDocumentDialog(true);
            using (Timer create = new Timer { Interval = 100 }) UnderOpenbox(() => {
                Controller(older).window().winForm.Location = new Point(620, 480);
                Assert.True(ClickMakesMain(Controller(older)));
                create.Tick += (s, e) => {
                    if (Form.ActiveForm != dialog.window().winForm) return;
                    create.Stop();
                    dialog.createButtonAction(null);
                };
                create.Start();
                TestApp.controller.newDocumentAction(null);
                DesignerPreferences.sharedPreferences().setShowNewDocumentDialog(false);
                TestApp.Xdo("sleep 1");
                DesignerDocument newer = (DesignerDocument)NSApplication.NSApp.mainWindow().windowController().document();
                Assert.NotSame(older, newer);
                Controller(newer).window().winForm.Location = new Point(0, 480);
                // Point (100, -10) in the older form's client coordinates is 10 pixels above its
                // client area, on the title bar drawn by openbox.
                Point title = Controller(older).window().winForm.PointToScreen(new Point(100, -10));
                TestApp.Xdo("mousemove " + title.X + " " + title.Y + " click 1 sleep 1");
                Assert.Same(Controller(older).window(), NSApplication.NSApp.mainWindow());
                newer.close();
            });
            older.close();
        }

        [Fact]
        public void SaveStaysBehindTheLicenceCheck() {
            DesignerDocument document = NewDocument();
            // The file is first written directly and made the document's file. Then a block is
            // added and the application's saveDocument is called. The file must be unchanged and
            // the document still edited. The change count is then cleared before close.
            string path = Written(document, "Saved.hof"), saved = File.ReadAllText(path);
            document.setFileName(NSObject.ns(path));
            Add(document, 2, 100, 100, 220, 170);
            TestApp.controller.saveDocument(null);
            Assert.Equal(saved, File.ReadAllText(path));
            Assert.True(document.isDocumentEdited());
            document.updateChangeCount(NSDocumentChangeType.NSChangeCleared);
            document.close();
        }

        /// <summary>What a save in the Smart Objects library does once its save panel has written the file.</summary>
        [Fact]
        public void ASaveInTheSmartObjectsLibraryShowsTheNewFileInItsOutline() {
            DesignerDocument document = NewDocument();
            DesignerSmartObjectsManager library = Inspector.smartObjectsManager();
            // The design is written into the library's own resource folder. The selector callback
            // is then invoked directly, as the save panel's completion would call it. The outline
            // must then have an item titled with the file name without its extension.
            string path = Path.Combine((string)library.resourcePath(), "Cabinet.hof");
            Assert.True(document.writeToFile(NSObject.ns(path), Constants_DI.HOFDocumentType));
            try {
                library.call(new SEL("reloadOutlineView:didSave:contextInfo:"), document, true, null);
                Assert.NotNull(library.itemWithTitle(NSObject.ns("Cabinet")));
            } finally {
                // The file is removed and the outline reloaded even on failure, so later runs see
                // the library without it.
                File.Delete(path);
                library.reloadOutlineView();
                document.close();
            }
        }

        /// <summary>
        /// What Page Setup does once its dialog is closed with OK: the document takes the new print
        /// info (Mono's page setup dialog needs an installed printer, so the test starts after it).
        /// </summary>
        [Fact]
        public void PageSetupTurnsThePageToLandscapeAndUndoTurnsItBack() {
            DesignerDocument document = NewDocument();
            // The landscape info is a new NSPrintInfo made from the current dictionary, so only
            // the orientation differs. Undo must restore the very same print info object, not an
            // equal copy.
            NSPrintInfo before = document.printInfo(), landscape = new NSPrintInfo();
            landscape.initWithDictionary(before.dictionary());
            landscape.setOrientation(NSPrintingOrientation.NSLandscapeOrientation);
            Assert.True(document.shouldChangePrintInfo(landscape));
            document.setPrintInfo(landscape);
            Assert.True(document.printInfo().paperSize().width > document.printInfo().paperSize().height);
            document.undoManager().undo();
            Assert.Same(before, document.printInfo());
            document.close();
        }

        /// <summary>
        /// Starts the program itself on a display of its own, with the preferences in a new folder
        /// (written first when text is given) and the arguments given; waits for a window whose name
        /// matches, then presses the keys over the menu bar. True when the program then quits by itself.
        /// </summary>
        private static bool RunProgram(string arguments, string window, string keys, string preferences, out string config) {
            // The fresh folder becomes XDG_CONFIG_HOME, so the run reads and writes its
            // preferences file there, and callers can read it back through config.
            config = TestApp.TempPath("");
            Directory.CreateDirectory(config);
            if (preferences != null) File.WriteAllText(Path.Combine(config, "com.cyvovio.telnono.plist"), preferences);
            string script = Path.Combine(config, "run.sh");
            // The script logs to run.sh.log and starts Mono on the program in the background. It
            // polls xdotool every 0.2 s, up to 300 times, for a visible window whose name matches,
            // then moves the pointer to (500, 10) and presses the keys. It then waits up to 50
            // times 0.2 s for the process to end. Exit 0 means the program quit, 2 means no window
            // appeared, and 3 means it was still running.
            File.WriteAllText(script, "exec > \"$0.log\" 2>&1; mono \"$1\" $2 & p=$!\n" +
                "n=0; until xdotool search --onlyvisible --name \"$3\" >/dev/null 2>&1; do n=$((n+1)); [ $n -lt 300 ] || { kill $p; exit 2; }; sleep 0.2; done\n" +
                "sleep 1; xdotool mousemove 500 10 key $4\n" +
                "for i in $(seq 50); do kill -0 $p 2>/dev/null || exit 0; sleep 0.2; done\nkill $p; exit 3\n");
            // xvfb-run -a picks a free display and gives a 1280 by 1024, 24-bit screen. The script
            // sees the program path, arguments, window pattern and keys as $1 to $4. $2 is
            // unquoted there, so the arguments split on spaces, and empty arguments give none.
            ProcessStartInfo start = new ProcessStartInfo("xvfb-run", "-a -s \"-screen 0 1280x1024x24\" sh \"" + script + "\" \"" +
                Path.Combine(System.AppDomain.CurrentDomain.BaseDirectory, "Designer.exe") + "\" \"" + arguments + "\" \"" + window + "\" \"" + keys + "\"") { UseShellExecute = false };
            start.Environment["XDG_CONFIG_HOME"] = config;
            // Its licence requests go to a closed port on this machine, not to the run's stand-in.
            start.Environment["DESIGNER_REGISTRATION_URL"] = "http://127.0.0.1:9/register.cgi";
            using (Process process = Process.Start(start)) {
                // The whole run may take at most two minutes; the result comes from the exit code
                // xvfb-run hands back from the script.
                Assert.True(process.WaitForExit(120000));
                return process.ExitCode == 0;
            }
        }

        [Fact]
        public void TheCommandLineOpensADesignAndQuitFromTheMenuSavesTheWindowFrames() {
            DesignerDocument document = NewDocument();
            string path = Written(document, "CommandLine.hof"), config;
            document.close();
            // The pattern matches the file name followed by ' - ' at the start of a window name.
            // After ctrl+q, the preferences file must hold the inspector window frames.
            Assert.True(RunProgram(path, "^" + Path.GetFileNameWithoutExtension(path) + " - ", "ctrl+q", null, out config));
            Assert.Contains("\"NSWindow Frame Inspectors\"", File.ReadAllText(Path.Combine(config, "com.cyvovio.telnono.plist")));
        }

        [Fact]
        public void TheLastSavedFileIsOpenedAgainAtLaunch() {
            DesignerDocument document = NewDocument();
            string path = Written(document, "LastSaved.hof"), config;
            document.close();
            // The preferences are written as a text property list with 'Last Saved File' set to
            // the design. No file is given on the command line, so the window can only come from
            // that entry.
            Assert.True(RunProgram("", "^" + Path.GetFileNameWithoutExtension(path) + " - ", "ctrl+q", "{ \"Last Saved File\" = \"" + path + "\"; }", out config));
        }

        [Fact]
        public void AFileThatIsNotADesignOnTheCommandLineGetsAnAlertAndTheProgramRunsOn() {
            string path = TestApp.TempPath(".txt"), config;
            File.WriteAllText(path, "not a design");
            // The alert's window is found by the exact name OK. Return dismisses it and ctrl+q
            // then quits, so exit 0 shows the program kept running after the alert.
            Assert.True(RunProgram(path, "^OK$", "Return ctrl+q", null, out config));
        }
    }
}
