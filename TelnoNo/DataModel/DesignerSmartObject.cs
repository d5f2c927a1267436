using System;
using NextStep;
using NextStep.Definitions;

namespace TelnoNo.DataModel
{
    public class DesignerSmartObject : DesignerGroup
    {
        private DesignerDocument _owner;
        private DesignerAttribute _extraParseableAttribute;
        private NSString _copyright, _author;
        public DesignerAttribute extraParseableAttribute() { return _extraParseableAttribute; }

        public void setOwner(DesignerDocument owner) { _owner = owner; }
        /// <summary>
        /// Declared with new, so this hides the base setter rather than overriding it; only calls
        /// made through a DesignerSmartObject reference reach these fields.
        /// </summary>
        new public void setCopyright(NSString copyright) { _copyright = copyright; }
        new public void setAuthor(NSString author) { _author = author; }

        public override bool isSmartObject() { return true; }
	    public override bool okayToUngroup() { return false; }

        public void clearSmartObject()
        {
            conditionalRelease(_author);
            conditionalRelease(_copyright);
            conditionalRelease(_extraParseableAttribute);
            conditionalRelease(_owner);
        }
        public override void dealloc()
        {
            clearSmartObject();
            base.dealloc();
        }
        public override DesignerNode initWithinDocument(DesignerDocument document)
        {
            base.initWithinDocument(document);
            var year = (NSString)NSCalendarDate.calendarDate().descriptionWithCalendarFormat("yyyy");
            // Clears earlier values before new ones are assigned, so a second init keeps nothing
            // stale.
            clearSmartObject();
            _author = (NSString)DesignerPreferences.sharedPreferences().ownerName();
            _copyright = NSString.stringWithFormat("Copyright {0} {1}", year, _author);
            _extraParseableAttribute = (DesignerAttribute)new DesignerAttribute().init();
            return this;
        }
        public DesignerSmartObject initAsDoc(DesignerDocument document)
        {
            initWithinDocument(document);
            // The owner is assigned after initWithinDocument, because that call runs
            // clearSmartObject, which passes the existing _owner to conditionalRelease.
            setOwner(document);
            setupAsRootObjectOfDocument(document);
            return this;
        }
        /// <summary>
        /// The extra parseable attribute is not copied; the copy keeps its own.
        /// </summary>
        public override void copyCommonBitsTo(NSObject newObject)
        {
            var dso = newObject as DesignerSmartObject;
            
            base.copyCommonBitsTo(dso);
            
            dso.setOwner(_owner);
            dso.setCopyright(_copyright);
            dso.setAuthor(_author);
        }
        public static NSString formattedTimeString()
        {
            return (NSString)NSCalendarDate.calendarDate().descriptionWithCalendarFormat("hh:mm tt ddd MMM dd, yyyy");
        }
        public override NSMutableDictionary propertyListRepresentation()
        {
            var dict = base.propertyListRepresentation();
            // The modification time is stamped each time the object is written out, not when it
            // changes.
            dict.setObject(formattedTimeString(), Constants_DI.DesignerModificationDateKey);
            dict.setObject(_copyright, Constants_DI.DesignerCopyrightKey);
            dict.setObject(_author, Constants_DI.DesignerAuthorKey);
            return dict;
        }
        public override NSObject initFromPropertyListRepresentation(NSMutableDictionary dict, DesignerDocument document)
        {
            if (base.initFromPropertyListRepresentation(dict, document) != null)
            {
                var fileName = dict.objectForKey(Constants_DI.DesignerDocumentKey) as NSString;
                var copyrightObject = dict.objectForKey(Constants_DI.DesignerAuthorKey);
                var objToString = (NSString)copyrightObject;
                // An empty stored author leaves the default author in place.
                if ((Boolean)copyrightObject && !objToString.isEqualToString(Constants_DI.EmptyString))
                    setAuthor(objToString);
                copyrightObject = dict.objectForKey(Constants_DI.DesignerCopyrightKey);
                objToString = (NSString)copyrightObject;
                if ((Boolean)copyrightObject && !objToString.isEqualToString(Constants_DI.EmptyString))
                    setCopyright(objToString);

                if (fileName != null)
                {
                    // A document key means the contents live in a library file, searched for
                    // relative to the owner's path.
                    var path = DesignerOpenFilesList.pathForFileName(_owner.fileName());
                    var document2 = DesignerOpenFilesList.searchLibrariesForFile(fileName, path);
                    if ((Boolean)document2)
                    {
                        var class2 = dict.objectForKey(Constants_DI.DesignerClassKey) as NSString;
                        var docData = document2.documentData();
                        var group = docData.documentObject();
                        // Only a "File" class entry takes its owner, value, graphics and documents
                        // from the library document.
                        if (class2.isEqualTo(NSObject.ns("File")))
                        {
                            // From here _owner points at the library document rather than the
                            // document passed in, and copyCommonBitsTo will hand that owner on to
                            // any copy.
                            _owner = document2;
                            setObjectValue(document2.documentData().objectValue());
                            group.copyCommonBitsTo(this);
                            copyGraphics(group.graphics(), document);
                            addDocumentsFromGroup(group);
                        }
                    }
                }
            }
            return this;
        }
    }
}
