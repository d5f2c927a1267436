/*
 * Keeps one shared registry of open designer documents, reached through sharedOpenFilesList, that
 * maps each document both by its title name (_files) and by its file name (_paths). Opening a file
 * checks _paths first and reads from disk only when no entry exists. A failed read is retried
 * under the default open directory, or the document gets a generated untitled name. After a
 * rename, updateKeysForDocument must drop the old keys before re-adding, so that titles stay
 * unique within _files.
 */
namespace TelnoNo.DataModel {
using NextStep;

public class DesignerOpenFilesList : NSObject {
    protected NSMutableDictionary _paths;
    protected NSMutableDictionary _files;
    protected NSMutableArray _libraries;
    protected uint _identifier;
    /// <summary>
    /// Rebuilds the path from every component except the last, with Constants_DI.EmptyString in the
    /// last one's place; for components a, b and c.x, the result is built from a, b and that
    /// constant.
    /// </summary>
    public static NSString pathForFileName(NSString filename) {
        NSArray pathComps = filename.pathComponents();
        int i = 0, ct = pathComps.count();
        NSMutableArray comps = NSMutableArray.arrayWithCapacity(ct);
        ct--;
        for(; i < ct; i++)
            comps.addObject(pathComps.objectAtIndex(i));
        comps.addObject(Constants_DI.EmptyString);
        return NSString.pathWithComponents(comps);
    }
    protected static DesignerOpenFilesList _sharedOpenFilesList = null;
    public static DesignerOpenFilesList sharedOpenFilesList() {
        if(_sharedOpenFilesList == null)
            _sharedOpenFilesList = (DesignerOpenFilesList)new DesignerOpenFilesList().init().retain();
        return _sharedOpenFilesList;
    }
    public override NSObject init() {
        base.init();
        _files = (NSMutableDictionary) NSMutableDictionary.dictionary().retain();
        _paths = (NSMutableDictionary) NSMutableDictionary.dictionary().retain();
        // Starting at 1 makes the first untitled name the bare key; see untitiledFileName_.
        _identifier = 1;
        return this;
    }
    public NSString untitiledFileName_() {
        NSString name = Constants_DI.DesignerUntitledKey;
        // Counter trace: the first call returns the key alone and moves _identifier to 2, the
        // second returns the key followed by " 2", then " 3", and so on; the counter never resets.
        if(_identifier > 1)
            name = name.stringByAppendingFormat(" {0}",_identifier);
        _identifier++;
        return name;
    }
    public static NSString untitiledFileName() {
        return sharedOpenFilesList().untitiledFileName_();
    }
    public void addUniqueFile(DesignerDocument document) {
        DesignerDocumentData dd = document.documentData();
        NSString name = dd.titleName();
        // Untitled documents are not registered at all. Otherwise the document's identifier is
        // bumped, which changes its title, until no entry in _files holds that title.
        if(!name.hasPrefix(Constants_DI.DesignerUntitledKey)) {
            while(_files.objectForKey(name) != null) {
                dd.bumpIdentifier();
                name = dd.titleName();
            }
            _files.setObject(document,(NSString)name.retain());
            _paths.setObject(document,(NSString)document.fileName().retain());
        }
    }
    public NSMutableDictionary currentlyOpenFiles() {
        return _paths;
    }
    public NSObject openPersistentFile(NSString filename) {
        DesignerDocument doc = (DesignerDocument)new DesignerDocument().init().retain();
        doc.initWithContentsOfFile(filename,Constants_DI.HOFDocumentType);
        // The returned document is not added to _files or _paths here, so a second openFile_ for
        // the same name reads it again unless addUniqueFile has been called for it.
        if(!doc.documentData().wasInitedFromFile()) {
                NSString defaultBackupPath = NSUserDefaults.standardUserDefaults().stringForKey(Constants_NS.NSDefaultOpenDirectory);
                if(defaultBackupPath == null)
                    doc.setFileName(untitiledFileName_());
                else {
                    filename = defaultBackupPath.stringByAppendingPathComponent(filename);
                    doc.initWithContentsOfFile(filename,Constants_DI.HOFDocumentType);
                }
        }
        return doc;
    }
    public DesignerDocument alreadyOpenedFile(NSString filename) {
        return (DesignerDocument)_paths.objectForKey(filename);
    }
    public NSObject openFile_(NSString filename) {
        DesignerDocument doc = this.alreadyOpenedFile(filename);
        if(doc == null)
            doc = (DesignerDocument)this.openPersistentFile(filename);
        return doc;
    }
    public static NSObject openFile(NSString filename) {
        return sharedOpenFilesList().openFile_(filename);
    }
    public DesignerDocument searchLibrariesForFile_(NSString displayName,NSString path) {
        if(path != null)
            displayName = NSString.stringWithFormat("{0}{1}",path,displayName);
        return (DesignerDocument)this.openFile_(displayName);
    }
    public static DesignerDocument searchLibrariesForFile(NSString displayName,NSString path) {
        return sharedOpenFilesList().searchLibrariesForFile_(displayName,path);
    }
    public void removeKeysForDocument(DesignerDocument document,NSMutableDictionary dictionary) {
        NSArray keys = dictionary.allKeysForObject(document);
        if(keys.count() != 0)
            dictionary.removeObjectsForKeys(keys);
    }
    public void updateKeysForDocument(DesignerDocument document) {
        // Both old mappings are removed first; otherwise the document's own previous title would
        // count as a clash in addUniqueFile and its identifier would be bumped needlessly.
        this.removeKeysForDocument(document,_files);
        this.removeKeysForDocument(document,_paths);
        this.addUniqueFile(document);
    }
    public static void updateKeysForDocument_(DesignerDocument document) {
        sharedOpenFilesList().updateKeysForDocument(document);
    }
}

}
