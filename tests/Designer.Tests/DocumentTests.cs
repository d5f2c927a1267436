using System.Drawing;
using System.IO;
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
        private static DesignerInspectorController Inspector { get { return DesignerInspectorController.sharedInspectorController(); } }

        private static DesignerDocument NewDocument() {
            DesignerDocument document = TestApp.NewDocument();
            ((NSWindowController)document.windowControllers().objectAtIndex(0)).window().makeKeyAndOrderFront(null);
            Application.DoEvents();
            return document;
        }

        /// <summary>A graphic of the class added as DesignerViewManager.createGraphicWithEvent does, with the 2D bounds of a drag.</summary>
        private static DesignerGraphic Add(DesignerDocument document, System.Type type, double x, double y, double w, double h) {
            IDesignerRenderingProtocol view = Inspector.relevantView();
            DesignerDocumentData data = document.documentData();
            DesignerGroup root = view.rootObject();
            DesignerGraphic graphic = (DesignerGraphic)NSObject.class_alloc(type);
            graphic.initWithinDocument(document);
            if (graphic.isCylinder()) ((DesignerCylinder)graphic).setPrimaryFace(view.orientation());
            graphic.setObjectValue(data.nextObjectIdentifier());
            graphic.setParent(root, true);
            graphic.set3DBounds(data.prototypeGraphic().bounds3D());
            graphic.set2DBounds_inView(Methods_di.DPMakeRect(x, y, w, h), view);
            graphic.addDocumentsFromGroup(root);
            data.addGraphic(graphic, view, true);
            graphic.transferIntoFollower3DBounds();
            Application.DoEvents();
            return graphic;
        }

        /// <summary>A design of a group holding a block and a cylinder, grouped through the menu action.</summary>
        private static DesignerDocument GroupOfBlockAndCylinder() {
            DesignerDocument document = NewDocument();
            DesignerGraphic block = Add(document, typeof(DesignerBlock), 10, 10, 40, 20);
            DesignerGraphic cylinder = Add(document, typeof(DesignerCylinder), 60, 10, 30, 30);
            DesignerViewManager manager = Inspector.relevantView().viewManager();
            manager.clearSelection();
            manager.selectGraphic(block);
            manager.selectGraphic(cylinder);
            TestApp.controller.groupObjectsAction(null);
            Application.DoEvents();
            return document;
        }

        /// <summary>The design under the document object (which is named after the file) as text: class, name and 3D size of each graphic.</summary>
        private static string Tree(DesignerDocument document) {
            string s = Tree(document.documentData().documentObject());
            return s.Substring(s.IndexOf('('));
        }

        private static string Tree(DesignerGraphic graphic) {
            string s = graphic.GetType().Name + " " + graphic.objectValue();
            foreach (string name in new[] { "Width", "Depth", "Height" }) s += string.Format(" {0:f2}", graphic.attributeForName(NSObject.ns(name), -1).doubleValue());
            if (graphic is DesignerGroup) {
                Vector list = ((DesignerGroup)graphic).graphics();
                s += "(";
                for (int i = 0; i < list.count(); i++) s += Tree((DesignerGraphic)list.objectAtIndex(i)) + ";";
                s += ")";
            }
            return s;
        }

        private static string Written(DesignerDocument document, string name) {
            string path = Path.Combine(Path.GetTempPath(), "designer-tests-" + System.Guid.NewGuid().ToString("N") + "-" + name);
            Assert.True(document.writeToFile(NSObject.ns(path), Constants_DI.HOFDocumentType));
            return path;
        }

        [Fact]
        public void DesignWrittenByTheDocumentAndOpenedAgainGivesTheSameTree() {
            DesignerDocument document = GroupOfBlockAndCylinder();
            string before = Tree(document);
            Assert.StartsWith("(DesignerGroup", before);
            string path = Written(document, "RoundTrip.hof");
            DesignerDocument opened = (DesignerDocument)TestApp.controller.openDocumentWithContentsOfFile(NSObject.ns(path), true);
            Assert.NotSame(document, opened);
            Assert.Equal(before, Tree(opened));
            opened.close();
            document.close();
        }
    
        private static DesignerDocumentWindowController Controller(DesignerDocument document, int i = 0) {
            return (DesignerDocumentWindowController)document.windowControllers().objectAtIndex(i);
        }

        [Fact]
        public void RevertRestoresTheSavedDesign() {
            DesignerDocument document = NewDocument();
            Add(document, typeof(DesignerBlock), 10, 10, 40, 20);
            string saved = Tree(document);
            string path = Written(document, "Revert.hof");
            document.setFileName(NSObject.ns(path));
            Add(document, typeof(DesignerCylinder), 60, 10, 30, 30);
            Assert.NotEqual(saved, Tree(document));
            Assert.True(document.revertToSavedFromFile(NSObject.ns(path), Constants_DI.HOFDocumentType));
            Assert.Equal(saved, Tree(document));
            Assert.True(Controller(document).window().isVisible());
            document.close();
        }

        /// <summary>The page image of printWithController's work once its licence check has passed, for the current view.</summary>
        private static Bitmap PrintedPage(DesignerDocument document) {
            DesignerDocumentWindowController controller = Controller(document);
            DesignerPrintable3DView view = new DesignerPrintable3DView(new Panel(), (NSWindow)null);
            NSPrintInfo info = document.printInfo();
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

        private static int DarkPixels(Bitmap page) {
            int count = 0;
            for (int y = 0; y < page.Height; y += 2)
                for (int x = 0; x < page.Width; x += 2) {
                    Color c = page.GetPixel(x, y);
                    if (c.R + c.G + c.B < 300) count++;
                }
            return count;
        }

        [Fact]
        public void PrintOfThe2DViewRendersTheBlocksIntoThePageImage() {
            DesignerDocument document = NewDocument();
            Controller(document).selectTabForMode(NSObject.ns("2D"));
            Assert.Equal('2', Controller(document).viewingData().viewType());
            int empty = DarkPixels(PrintedPage(document));
            Add(document, typeof(DesignerBlock), 10, 10, 40, 20);
            Add(document, typeof(DesignerBlock), 80, 10, 40, 20);
            Assert.True(DarkPixels(PrintedPage(document)) > empty + 100);
            document.close();
        }

        [Fact]
        public void SameDocumentOpensASecondWindowOnTheDesignAndCloseWindowClosesOnlyIt() {
            DesignerDocument document = NewDocument();
            Controller(document).sameDocument(null);
            Application.DoEvents();
            Assert.Equal(2, document.windowControllers().count());
            Assert.Same(document, Controller(document, 1).document());
            Assert.True(Controller(document, 1).window().isVisible());
            TestApp.controller.closeWindowMenuAction(null);
            Application.DoEvents();
            Assert.Equal(1, document.windowControllers().count());
            Assert.True(TestApp.controller.documents().containsObject(document));
            Controller(document).window().makeKeyAndOrderFront(null);
            TestApp.controller.closeDesignMenuAction(null);
            Application.DoEvents();
            Assert.False(TestApp.controller.documents().containsObject(document));
        }

        [Fact]
        public void OpeningAFileThatIsNotAHofFailsInTheReadAndOpensNothing() {
            TestApp.Launch();
            string path = Path.Combine(Path.GetTempPath(), "designer-tests-" + System.Guid.NewGuid().ToString("N") + ".txt");
            File.WriteAllText(path, "Shopping list: screws, glue, 2 sheets of plywood");
            int open = TestApp.controller.documents().count();
            Assert.ThrowsAny<System.Exception>(() => TestApp.controller.openDocumentWithContentsOfFile(NSObject.ns(path), true));
            Assert.Equal(open, TestApp.controller.documents().count());
        }
}
}
