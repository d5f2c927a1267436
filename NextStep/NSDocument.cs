using System;
using System.IO;
using System.Windows.Forms;
using NextStep.Definitions;

namespace NextStep {
    /// <summary>
    /// A document: its file name and type, an undo manager whose changes mark it edited, its
    /// window controllers, and the open, save, revert and print commands. Storage goes through
    /// dataRepresentationOfType / loadDataRepresentation_ofType, which subclasses override.
    /// </summary>
    public class NSDocument : NSObject {
        private readonly NSMutableArray _windowControllers = new NSMutableArray();
        private NSString _fileName, _fileType;
        private NSUndoManager _undoManager;
        private NSPrintInfo _printInfo;
        private int _changeCount;

        // ---- window controllers

        /// <summary>The document's window controllers (the live list).</summary>
        public NSArray windowControllers() { return _windowControllers; }

        public virtual void addWindowController(NSWindowController windowController) {
            if (!_windowControllers.containsObject(windowController)) _windowControllers.addObject(windowController);
            windowController.setDocument(this);
        }

        public void removeWindowController(NSWindowController windowController) {
            _windowControllers.removeObject(windowController);
            if (windowController.document() == this) windowController.setDocument(null);
        }

        /// <summary>Subclasses make their controllers here; a document without a nib has none.</summary>
        public virtual void makeWindowControllers() { }

        public void showWindows() {
            foreach (NSWindowController c in _windowControllers.winArray.ToArray()) c.showWindow(this);
        }

        // ---- undo and the edited state

        /// <summary>Made on first use; its closed groups, undos and redos change the edited state.</summary>
        public NSUndoManager undoManager() {
            if (_undoManager == null) {
                _undoManager = (NSUndoManager)new NSUndoManager().init();
                NSNotificationCenter center = NSNotificationCenter.defaultCenter();
                center.addObserver(this, n => updateChangeCount(NSDocumentChangeType.NSChangeDone), ns("NSUndoManagerDidCloseUndoGroupNotification"), _undoManager);
                center.addObserver(this, n => updateChangeCount(NSDocumentChangeType.NSChangeUndone), ns("NSUndoManagerDidUndoChangeNotification"), _undoManager);
                center.addObserver(this, n => updateChangeCount(NSDocumentChangeType.NSChangeDone), ns("NSUndoManagerDidRedoChangeNotification"), _undoManager);
            }
            return _undoManager;
        }

        public bool isDocumentEdited() { return _changeCount != 0; }

        public void updateChangeCount(NSDocumentChangeType change) {
            bool was = isDocumentEdited();
            _changeCount = change == NSDocumentChangeType.NSChangeCleared ? 0 : _changeCount + (change == NSDocumentChangeType.NSChangeDone ? 1 : -1);
            if (was != isDocumentEdited())
                foreach (NSWindowController c in _windowControllers.winArray.ToArray()) c.setDocumentEdited(isDocumentEdited());
        }

        // ---- names

        public NSString fileName() { return _fileName; }

        public virtual void setFileName(NSString fileName) {
            _fileName = fileName;
            foreach (NSWindowController c in _windowControllers.winArray.ToArray()) c.synchronizeWindowTitleWithDocumentName();
        }

        public NSString fileType() { return _fileType; }
        public void setFileType(NSString type) { _fileType = type; }

        /// <summary>The last part of the file name, or "Untitled".</summary>
        public NSString displayName() {
            return _fileName == null ? ns("Untitled") : _fileName.lastPathComponent();
        }

        /// <summary>Whether the file name is a path on disk (untitled documents carry only a title).</summary>
        private bool hasFile() {
            return _fileName != null && Path.IsPathRooted(_fileName.winString) && File.Exists(_fileName.winString);
        }

        // ---- reading

        /// <summary>Reads the file; null (as Cocoa's nil) when it cannot be read.</summary>
        /// <summary>As Cocoa's: init first, then read the file.</summary>
        public NSObject initWithContentsOfFile(NSString fileName, NSString docType) {
            if (init() == null || !readFromFile(fileName, docType)) return null;
            setFileType(docType);
            setFileName(fileName);
            updateChangeCount(NSDocumentChangeType.NSChangeCleared);
            return this;
        }

        public bool readFromFile(NSString fileName, NSString docType) {
            if (fileName == null || !File.Exists(fileName.winString)) return false;
            return loadDataRepresentation(new NSData(File.ReadAllBytes(fileName.winString)), docType);
        }

        public virtual bool loadDataRepresentation(NSData data, NSString docType) { return false; }
        public virtual NSData dataRepresentationOfType(NSString docType) { return null; }

        public virtual bool revertToSavedFromFile(NSString fileName, NSString docType) {
            if (!readFromFile(fileName, docType)) return false;
            setFileType(docType);
            setFileName(fileName);
            updateChangeCount(NSDocumentChangeType.NSChangeCleared);
            return true;
        }

        /// <summary>
        /// Once the user agrees and the file is read again, the change count and the undo steps are
        /// cleared, as in Cocoa.
        /// </summary>
        public virtual IBAction revertDocumentToSaved(NSObject sender) {
            if (hasFile() && MessageBox.Show("Do you want to revert to the most recently saved version of the document \u201c" + displayName().winString + "\u201d?\nYour current changes will be lost.",
                    Application.ProductName, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK)
                if (revertToSavedFromFile(_fileName, _fileType)) {
                    updateChangeCount(NSDocumentChangeType.NSChangeCleared);
                    undoManager().removeAllActions();
                }
            return null;
        }

        // ---- writing

        public bool writeToFile(NSString fileName, NSString docType) {
            NSData data = dataRepresentationOfType(docType);
            if (data == null) return false;
            File.WriteAllBytes(fileName.winString, data.bytes());
            return true;
        }

        /// <summary>Writes to a temporary file first, so a failed write leaves the old file intact.</summary>
        public virtual bool writeWithBackupToFile(NSString fullDocumentPath, NSString docType, NSSaveOperationType saveOperationType) {
            string path = fullDocumentPath.winString, temp = path + "~";
            if (!writeToFile(ns(temp), docType)) return false;
            File.Copy(temp, path, true);
            File.Delete(temp);
            return true;
        }

        /// <summary>Writes the file; saving (not saving a copy) also takes the new name and clears the edited state.</summary>
        public bool saveToFile(NSString fileName, NSSaveOperationType saveOperation) {
            NSString type = _fileType ?? NSDocumentController.defaultDocumentType();
            if (!writeWithBackupToFile(fileName, type, saveOperation)) return false;
            if (saveOperation != NSSaveOperationType.NSSaveToOperation) {
                setFileType(type);
                setFileName(fileName);
                updateChangeCount(NSDocumentChangeType.NSChangeCleared);
            }
            return true;
        }

        /// <summary>A save panel for the document type's extension; the chosen path or null.</summary>
        private NSString runSavePanel(NSSaveOperationType saveOperation) {
            string ext = NSDocumentController.fileExtensionFromType(_fileType ?? NSDocumentController.defaultDocumentType());
            using (SaveFileDialog panel = new SaveFileDialog { DefaultExt = ext, AddExtension = true, Filter = "*." + ext + "|*." + ext, FileName = Path.GetFileName(displayName().winString) }) {
                if (_fileName != null && Path.IsPathRooted(_fileName.winString)) panel.InitialDirectory = Path.GetDirectoryName(_fileName.winString);
                if (saveOperation == NSSaveOperationType.NSSaveToOperation) panel.Title = "Save To";
                return panel.ShowDialog() == DialogResult.OK ? ns(panel.FileName) : null;
            }
        }

        public virtual IBAction saveDocument(NSObject sender) {
            if (hasFile()) saveToFile(_fileName, NSSaveOperationType.NSSaveOperation);
            else saveDocumentAs(sender);
            return null;
        }

        public virtual IBAction saveDocumentAs(NSObject sender) {
            NSString path = runSavePanel(NSSaveOperationType.NSSaveAsOperation);
            if (path != null) saveToFile(path, NSSaveOperationType.NSSaveAsOperation);
            return null;
        }

        public virtual IBAction saveDocumentTo(NSObject sender) {
            NSString path = runSavePanel(NSSaveOperationType.NSSaveToOperation);
            if (path != null) saveToFile(path, NSSaveOperationType.NSSaveToOperation);
            return null;
        }

        /// <summary>Runs the save panel and saves; then sends didSaveSelector (document, didSave, contextInfo) to delegate.</summary>
        public void runModalSavePanelForSaveOperation(NSSaveOperationType saveOperation, NSObject delegate_, SEL didSaveSelector, object contextInfo) {
            NSString path = runSavePanel(saveOperation);
            bool saved = path != null && saveToFile(path, saveOperation);
            if (delegate_ != null && didSaveSelector != null) delegate_.call(didSaveSelector, this, saved, contextInfo);
        }

        // ---- printing

        public NSPrintInfo printInfo() {
            if (_printInfo == null) _printInfo = new NSPrintInfo();
            return _printInfo;
        }

        public virtual void setPrintInfo(NSPrintInfo printInfo) { _printInfo = printInfo; }

        /// <summary>Sends printShowingPrintPanel: (true) to the document, which prints itself.</summary>
        public virtual IBAction printDocument(NSObject sender) {
            call(new SEL("printShowingPrintPanel:"), true);
            return null;
        }

        /// <summary>A page setup dialog; the new print info is set when the document agrees (shouldChangePrintInfo:).</summary>
        public virtual IBAction runPageLayout(NSObject sender) {
            using (PageSetupDialog dialog = new PageSetupDialog()) {
                dialog.PageSettings = printInfo().winPageSettings(new System.Drawing.Printing.PrinterSettings());
                if (dialog.ShowDialog() != DialogResult.OK) return null;
                NSPrintInfo info = new NSPrintInfo();
                info.initWithDictionary(printInfo().dictionary());
                info.setWinPageSettings(dialog.PageSettings);
                info.setHorizontalPagination(printInfo().horizontalPagination());
                info.setVerticalPagination(printInfo().verticalPagination());
                SEL should = new SEL("shouldChangePrintInfo:");
                if (!respondsToSelector(should) || (bool)call(should, info)) setPrintInfo(info);
            }
            return null;
        }

        // ---- validation and closing

        /// <summary>Revert needs a saved file; everything else is enabled.</summary>
        public override bool validateMenuItem(NSMenuItem item) {
            return item.action() != new SEL("revertDocumentToSaved:") || hasFile();
        }

        public override bool validateToolbarItem(NSToolbarItem item) { return true; }

        /// <summary>Asks to save an edited document; false when the user cancels or the save fails.</summary>
        public bool canCloseDocument() {
            if (!isDocumentEdited()) return true;
            DialogResult r = MessageBox.Show("Do you want to save the changes you made in the document \u201c" + displayName().winString + "\u201d?",
                Application.ProductName, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Warning);
            if (r == DialogResult.Cancel) return false;
            if (r == DialogResult.Yes) saveDocument(this);
            return r == DialogResult.No || !isDocumentEdited();
        }

        /// <summary>Closes the document's windows and removes it from the document controller.</summary>
        public virtual void close() {
            object[] controllers = _windowControllers.winArray.ToArray();
            _windowControllers.removeAllObjects();
            foreach (NSWindowController c in controllers) c.close();
            NSDocumentController shared = NSDocumentController.sharedDocumentController();
            if (shared != null) shared.removeDocument(this);
        }
    }
}
