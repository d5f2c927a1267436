/*
 * Keeps typed contents per pasteboard in a dictionary keyed by type name, and caches named
 * pasteboards process-wide so a name always yields the same instance. declareTypes must come
 * first: it clears the data, records the owner and takes a new change count, and the set methods
 * accept only declared types. For the general pasteboard every write republishes the whole
 * contents to the Windows clipboard. Every read first checks the clipboard for another program's
 * data and, if there is some, replaces the contents with it. Values still missing at read time are
 * asked of the owner through pasteboard:provideDataForType:.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace NextStep {
    /// <summary>
    /// Typed data to copy and paste or drag. The general pasteboard is the Windows clipboard:
    /// what the program puts on it is published as a DataObject whose formats are the type names
    /// (files as FileDrop, TIFF as a bitmap) plus a text that tells it is ours; when the clipboard
    /// text differs, another program has put data there, which is read back as
    /// NSFilenamesPboardType, NSTIFFPboardType, NSStringPboardType or raw formats. Other named
    /// pasteboards (the drag pasteboard) live in memory.
    /// </summary>
    public class NSPasteboard : NSObject {
        public static readonly NSString NSStringPboardType = ns("NSStringPboardType");
        private static readonly Dictionary<string, NSPasteboard> _named = new Dictionary<string, NSPasteboard>();
        /// <summary>
        /// Shared by all pasteboards, so every declaration or clipboard takeover anywhere gets the
        /// next number and counts never repeat.
        /// </summary>
        private static int _nextChangeCount;

        private readonly string _name;
        private readonly Dictionary<string, object> _data = new Dictionary<string, object>();
        private List<string> _types = new List<string>();
        private NSObject _owner;
        private int _changeCount;
        /// <summary>
        /// _publishedText is the clipboard text this pasteboard last wrote, used to recognise its
        /// own data; _seenClipboard fingerprints the last clipboard state inspected, so an
        /// unchanged clipboard is not read again.
        /// </summary>
        private string _publishedText, _seenClipboard;

        private NSPasteboard(string name) { _name = name; }

        public static NSPasteboard generalPasteboard() { return pasteboardWithName(ns("Apple CFPasteboard general")); }

        public static NSPasteboard pasteboardWithName(NSString name) {
            NSPasteboard p;
            // Lookup is by the name's text, so two NSString instances with the same text share one
            // pasteboard; the first request creates it.
            if (!_named.TryGetValue(name.winString, out p)) _named[name.winString] = p = new NSPasteboard(name.winString);
            return p;
        }

        /// <summary>A pasteboard over WinForms drag-and-drop data.</summary>
        public static NSPasteboard pasteboardWithDataObject(IDataObject data) {
            // Not entered in the named table, so each call gets a fresh pasteboard, filled from
            // the drop data, that never touches the clipboard.
            NSPasteboard p = new NSPasteboard("drop");
            p.readExternal(data);
            return p;
        }

        /// <summary>
        /// A reference comparison with the cached general instance, which pasteboardWithName keeps
        /// unique.
        /// </summary>
        private bool isGeneral() { return this == generalPasteboard(); }

        public int changeCount() {
            // Syncing first means a copy made in another program shows up as a new count.
            if (isGeneral()) syncFromClipboard();
            return _changeCount;
        }

        public int declareTypes(NSArray newTypes, NSObject newOwner) {
            _changeCount = ++_nextChangeCount;
            _data.Clear();
            // Null entries are dropped and each type is kept as its string; with a null array
            // nothing is declared, so every later set returns false.
            _types = newTypes == null ? new List<string>() : newTypes.winArray.Cast<object>().Where(t => t != null).Select(t => t.ToString()).ToList();
            _owner = newOwner;
            // For the general pasteboard this claims the clipboard at once, and winDataObject asks
            // the owner for every declared type right away.
            publish();
            return _changeCount;
        }

        public NSArray types() {
            if (isGeneral()) syncFromClipboard();
            NSMutableArray a = new NSMutableArray();
            foreach (string t in _types) a.addObject(ns(t));
            return a;
        }

        /// <summary>The first of types that the pasteboard holds, or null.</summary>
        public NSString availableTypeFromArray(NSArray types) {
            if (isGeneral()) syncFromClipboard();
            foreach (object t in types.winArray)
                if (t != null && _types.Contains(t.ToString())) return ns(t.ToString());
            return null;
        }

        public bool setData(NSData data, NSString dataType) { return set(dataType, data); }
        public bool setString_forType(NSString s, NSString dataType) { return set(dataType, s); }
        public bool setPropertyList_forType(NSObject plist, NSString dataType) { return set(dataType, plist); }

        private bool set(NSString type, object value) {
            if (!_types.Contains(type.winString)) return false;
            _data[type.winString] = value;
            // Each successful set republishes, so the clipboard mirrors the full current contents
            // rather than only the new value.
            publish();
            return true;
        }

        private object get(NSString type) {
            if (isGeneral()) syncFromClipboard();
            if (!_types.Contains(type.winString)) return null;
            SEL provide = new SEL("pasteboard:provideDataForType:");
            // The owner is asked only for a declared type with no value yet; the value is found
            // below only if the owner calls a set method while answering.
            if (!_data.ContainsKey(type.winString) && _owner != null && _owner.respondsToSelector(provide))
                _owner.call(provide, this, type);
            object value;
            return _data.TryGetValue(type.winString, out value) ? value : null;
        }

        public NSData dataForType(NSString dataType) {
            object v = get(dataType);
            // A string stored with setString_forType comes back as its UTF-8 bytes; any other
            // non-data object gives the UTF-8 bytes of its description.
            if (v is NSString s) return s.dataUsingEncoding(NSStringEncoding.NSUTF8StringEncoding);
            if (v is NSObject o && !(v is NSData)) return o.description().dataUsingEncoding(NSStringEncoding.NSUTF8StringEncoding);
            return v as NSData;
        }

        public NSString stringForType(NSString dataType) {
            object v = get(dataType);
            return v is NSData d ? new NSString().initWithData(d, NSStringEncoding.NSUTF8StringEncoding) : v as NSString;
        }

        public NSObject propertyListForType(NSString dataType) {
            object v = get(dataType);
            // Data is decoded as UTF-8 text and parsed as a property list, so a raw format that
            // holds property-list text comes back as objects.
            if (v is NSData d) return new NSString().initWithData(d, NSStringEncoding.NSUTF8StringEncoding).propertyList();
            return v as NSObject;
        }

        /// <summary>The pasteboard's contents as WinForms data, for the clipboard or DoDragDrop.</summary>
        public DataObject winDataObject() {
            DataObject d = new DataObject();
            SEL provide = new SEL("pasteboard:provideDataForType:");
            foreach (string t in _types) {
                // The same lazy owner request as in get, made for every declared type because the
                // whole contents are exported.
                if (!_data.ContainsKey(t) && _owner != null && _owner.respondsToSelector(provide)) _owner.call(provide, this, ns(t));
                object v;
                if (!_data.TryGetValue(t, out v) || v == null) continue;
                // File names and TIFF also get standard WinForms formats so that other programs
                // can read them, and the string type also sets the text format.
                if (t == Constants_NS.NSFilenamesPboardType.winString && v is NSArray files)
                    d.SetData(DataFormats.FileDrop, files.winArray.Cast<object>().Select(f => f.ToString()).ToArray());
                else if (t == Constants_NS.NSTIFFPboardType.winString && v is NSData tiff)
                    d.SetImage(new Bitmap(new MemoryStream(tiff.bytes())));
                else if (t == NSStringPboardType.winString)
                    d.SetText(v.ToString());
                // Every value is also stored under its own type name: data as a stream, which
                // readExternal reads back as raw data, strings as text, and other objects as their
                // description.
                d.SetData(t, v is NSData data ? (object)new MemoryStream(data.bytes()) : (v is NSString ? v.ToString() : ((NSObject)v).description().winString));
            }
            return d;
        }

        private void publish() {
            if (!isGeneral()) return;
            DataObject d = winDataObject();
            // Without a string type a marker is added, such as "NextStep.NSPasteboard 7" at change
            // count 7, so each publication has its own recognisable text.
            if (!d.ContainsText()) d.SetText("NextStep.NSPasteboard " + _changeCount);
            _publishedText = d.GetText();
            // Clearing the fingerprint makes the next sync look again; it then finds
            // _publishedText and keeps the local contents.
            _seenClipboard = null;
            // Passing true keeps the data on the clipboard after the program exits.
            Clipboard.SetDataObject(d, true);
        }

        /// <summary>Takes over what another program put on the clipboard since the last declareTypes.</summary>
        private void syncFromClipboard() {
            IDataObject d;
            try {
                // Reading fails while another process holds the clipboard; the current contents
                // are then kept as they are.
                d = Clipboard.GetDataObject();
            } catch (ExternalException) {
                return;
            }
            if (d == null) return;
            // The fingerprint joins the text and the format list, so a change in either one
            // triggers a new read.
            string text = d.GetData(DataFormats.UnicodeText) as string, seen = text + "\n" + string.Join("\n", d.GetFormats());
            if (seen == _seenClipboard) return;
            _seenClipboard = seen;
            // Text equal to what this pasteboard published marks the clipboard as its own, so the
            // local values and owner stay.
            if (_publishedText != null && text == _publishedText) return;
            _publishedText = null;
            _changeCount = ++_nextChangeCount;
            readExternal(d);
        }

        private void readExternal(IDataObject d) {
            _data.Clear();
            _types.Clear();
            // The owner is dropped because data from outside cannot be supplied lazily.
            _owner = null;
            if (d.GetDataPresent(DataFormats.FileDrop)) {
                NSMutableArray files = new NSMutableArray();
                foreach (string f in (string[])d.GetData(DataFormats.FileDrop)) files.addObject(ns(f));
                _types.Add(Constants_NS.NSFilenamesPboardType.winString);
                _data[Constants_NS.NSFilenamesPboardType.winString] = files;
            }
            if (d.GetDataPresent(DataFormats.Bitmap) && d.GetData(DataFormats.Bitmap) is Image image) {
                using (MemoryStream m = new MemoryStream()) {
                    // Any bitmap is stored as TIFF bytes to match NSTIFFPboardType.
                    image.Save(m, ImageFormat.Tiff);
                    _types.Add(Constants_NS.NSTIFFPboardType.winString);
                    _data[Constants_NS.NSTIFFPboardType.winString] = new NSData(m.ToArray());
                }
            }
            if (d.GetDataPresent(DataFormats.UnicodeText)) {
                _types.Add(NSStringPboardType.winString);
                _data[NSStringPboardType.winString] = ns((string)d.GetData(DataFormats.UnicodeText));
            }
            // Any other format that arrives as a memory stream is kept under its own format name
            // as raw bytes; this is how winDataObject's data types come back.
            foreach (string f in d.GetFormats())
                if (!_types.Contains(f) && d.GetData(f) is MemoryStream ms) {
                    _types.Add(f);
                    _data[f] = new NSData(ms.ToArray());
                }
        }
    }
}
