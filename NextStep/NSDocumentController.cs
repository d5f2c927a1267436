using System;
using System.IO;
using System.Windows.Forms;
using NextStep.Definitions;

namespace NextStep {
    /// <summary>
    /// Keeps the open documents and runs New and Open. The first one made is the shared document
    /// controller. The application delegate callbacks are virtual here because the program's
    /// document controller is also NSApp's delegate.
    /// </summary>
    public class NSDocumentController : NSObject {
        /// <summary>The program's one document type (Cocoa reads it from Info.plist): name, extension, document class.</summary>
        private static readonly string[] _documentType = { "CyvoVioHierarchalObjectFormat", "hof", "TelnoNo.DataModel.DesignerDocument" };
        private static NSDocumentController _shared;

        private readonly NSMutableArray _documents = new NSMutableArray();

        public NSDocumentController() {
            if (_shared == null) _shared = this;
        }

        public static NSDocumentController sharedDocumentController() { return _shared; }

        public static NSString defaultDocumentType() { return ns(_documentType[0]); }

        public static string fileExtensionFromType(NSString type) { return _documentType[1]; }

        // ---- documents

        /// <summary>The open documents (the live list).</summary>
        public NSArray documents() { return _documents; }

        public void addDocument(NSDocument document) {
            if (!_documents.containsObject(document)) _documents.addObject(document);
        }

        public void removeDocument(NSDocument document) { _documents.removeObject(document); }

        public NSDocument documentForWindow(NSWindow window) {
            return window != null && window.windowController() != null ? window.windowController().document() : null;
        }

        public NSDocument currentDocument() {
            return NSApplication.NSApp == null ? null : documentForWindow(NSApplication.NSApp.mainWindow());
        }

        public NSDocument documentForFileName(NSString fileName) {
            foreach (NSDocument d in _documents.winArray)
                if (d.fileName() != null && d.fileName().isEqualToString(fileName)) return d;
            return null;
        }

        public NSDocument makeUntitledDocumentOfType(NSString type) {
            Type t = typeof(NSDocumentController).Assembly.GetType(_documentType[2]);
            NSDocument d = (NSDocument)((NSObject)Activator.CreateInstance(t)).init();
            d.setFileType(type);
            return d;
        }

        public NSDocument makeDocumentWithContentsOfFile(NSString fileName, NSString type) {
            return (NSDocument)makeUntitledDocumentOfType(type).initWithContentsOfFile(fileName, type);
        }

        /// <summary>The open document of that file, or the file read into a new document and shown when display.</summary>
        public virtual NSObject openDocumentWithContentsOfFile(NSString fileName, bool display) {
            NSDocument d = documentForFileName(fileName);
            if (d == null) {
                d = makeDocumentWithContentsOfFile(fileName, defaultDocumentType());
                if (d == null) return null;
                addDocument(d);
                d.makeWindowControllers();
            }
            if (display) d.showWindows();
            return d;
        }

        // ---- menu actions

        /// <summary>Sends openUntitledDocumentOfType:display: to itself when a subclass has it, else makes and shows a new document.</summary>
        public virtual IBAction newDocument(NSObject sender) {
            SEL open = new SEL("openUntitledDocumentOfType:display:");
            if (respondsToSelector(open)) {
                call(open, defaultDocumentType(), true);
                return null;
            }
            NSDocument d = makeUntitledDocumentOfType(defaultDocumentType());
            addDocument(d);
            d.makeWindowControllers();
            d.showWindows();
            return null;
        }

        /// <summary>
        /// An open panel for the document type's extension; each chosen file is opened, and one that
        /// cannot be read is refused with an alert, as Cocoa does.
        /// </summary>
        public virtual IBAction openDocument(NSObject sender) {
            string ext = fileExtensionFromType(defaultDocumentType());
            using (OpenFileDialog panel = new OpenFileDialog { Multiselect = true, Filter = "*." + ext + "|*." + ext }) {
                if (panel.ShowDialog() != DialogResult.OK) return null;
                foreach (string f in panel.FileNames) {
                    NSObject d = null;
                    try { d = openDocumentWithContentsOfFile(ns(f), true); } catch (Exception) { }
                    if (d == null) alertCouldNotOpen(f);
                }
            }
            return null;
        }

        /// <summary>The alert for a file that could not be opened (a failed open from the Open panel or the command line).</summary>
        public static void alertCouldNotOpen(string path) {
            MessageBox.Show("The document \u201c" + Path.GetFileName(path) + "\u201d could not be opened.", Application.ProductName, MessageBoxButtons.OK, MessageBoxIcon.Warning);
        }

        public virtual IBAction saveAllDocuments(NSObject sender) {
            foreach (NSDocument d in _documents.winArray.ToArray())
                if (d.isDocumentEdited()) d.saveDocument(sender);
            return null;
        }

        /// <summary>Asks each edited document to save; false when the user cancels.</summary>
        public bool reviewUnsavedDocuments() {
            foreach (NSDocument d in _documents.winArray.ToArray())
                if (!d.canCloseDocument()) return false;
            return true;
        }

        public override bool validateMenuItem(NSMenuItem item) { return true; }
        public override bool validateToolbarItem(NSToolbarItem item) { return true; }

        // ---- application delegate callbacks

        public virtual void applicationWillFinishLaunching(NSNotification notification) { }
        public virtual void applicationDidFinishLaunching(NSNotification notification) { }
        public virtual void applicationWillTerminate(NSNotification notification) { }

        public virtual bool applicationOpenUntitledFile(NSApplication application) {
            newDocument(application);
            return true;
        }

        public override bool application_openFile(NSApplication application, NSString fileName) {
            return openDocumentWithContentsOfFile(fileName, true) != null;
        }
    }
}
