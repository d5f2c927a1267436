using System.Collections.Generic;
using System.IO;
using NextStep.Definitions;

namespace NextStep {
    /// <summary>
    /// The application's bundle: the folder of the running assembly. String tables are old-style
    /// property lists in Contents/Resources/&lt;table&gt;.strings there (the braces may be left out, as in
    /// Cocoa's .strings files), read once each.
    /// </summary>
    public class NSBundle : NSObject {
        private static NSBundle mainBundle_;
        private readonly Dictionary<string, NSDictionary> tables = new Dictionary<string, NSDictionary>();

        public static NSBundle mainBundle() { return mainBundle_ ?? (mainBundle_ = new NSBundle()); }

        public NSString bundlePath() { return ns(ExtraMethods.GetAppFolder()); }

        /// <summary>The key's string in the table (default Localizable); else value if not empty; else the key.</summary>
        public NSString localizedStringForKey(NSString key, NSString value, NSString table) {
            NSDictionary strings = stringTable(table == null ? "Localizable" : table.winString);
            NSString found = strings == null || key == null ? null : strings.objectForKey(key) as NSString;
            if (found != null) return found;
            return value != null && value.length() > 0 ? value : key;
        }

        private NSDictionary stringTable(string name) {
            lock (tables) {
                NSDictionary table;
                if (!tables.TryGetValue(name, out table)) {
                    string path = Path.Combine(Path.Combine(ExtraMethods.GetAppFolder(), "Contents/Resources"), name + ".strings");
                    if (File.Exists(path)) {
                        string text = File.ReadAllText(path).Trim();
                        table = ns(text.StartsWith("{") ? text : "{" + text + "}").propertyList();
                    }
                    tables[name] = table;
                }
                return table;
            }
        }
    }
}
