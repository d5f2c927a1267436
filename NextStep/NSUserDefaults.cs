using System;
using System.Globalization;
using System.IO;

namespace NextStep {
    /// <summary>
    /// The application's preferences, domain com.cyvovio.telnono, kept as an old-style property
    /// list in the user's configuration folder (~/.config/com.cyvovio.telnono.plist under Mono).
    /// Values other than strings, dictionaries, arrays and data are stored as their description
    /// text, so what is read back is the same before and after a restart. Registered defaults
    /// answer for keys that have no stored value.
    /// </summary>
    public class NSUserDefaults : NSObject {
        private const string Domain = "com.cyvovio.telnono";
        private static NSUserDefaults standard;
        private NSMutableDictionary _values;
        // The registration domain belongs to the process: the classes register once, when first used.
        private static NSMutableDictionary _registered = NSMutableDictionary.dictionary();

        public static NSUserDefaults standardUserDefaults() {
            if (standard == null) {
                standard = new NSUserDefaults();
                string path = pathOfDomain(Domain);
                standard._values = File.Exists(path) ? ns(File.ReadAllText(path)).propertyList() : NSMutableDictionary.dictionary();
            }
            return standard;
        }

        /// <summary>Forgets the shared instance, so the next standardUserDefaults() reads the file again.</summary>
        public static void resetStandardUserDefaults() { standard = null; }

        private static string pathOfDomain(string domain) {
            return Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), domain + ".plist");
        }

        public void registerDefaults(NSDictionary d) {
            NSArray keys = d.allKeys();
            for (int i = 0; i < keys.count(); i++) _registered.setObject(d.objectForKey(keys.objectAtIndex(i)), keys.objectAtIndex(i));
        }

        public void removePersistentDomainForName(NSString n) {
            if (n.winString != Domain) return;
            _values = NSMutableDictionary.dictionary();
            File.Delete(pathOfDomain(Domain));
        }

        /// <summary>Writes the stored values to the file.</summary>
        public bool synchronize() {
            string path = pathOfDomain(Domain);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, _values.description().winString);
            return true;
        }

        public NSObject objectForKey(NSString key) { return _values.objectForKey(key) ?? _registered.objectForKey(key); }

        public void setObject(NSObject o, NSString key) {
            if (o == null) removeObjectForKey(key);
            else _values.setObject(o is NSString || o is NSDictionary || o is NSArray || o is NSData ? o : o.description(), key);
        }

        public void removeObjectForKey(NSString key) { _values.removeObjectForKey(key); }

        public bool boolForKey(NSString key) {
            string s = textForKey(key);
            return s != null && (s.Equals("YES", StringComparison.OrdinalIgnoreCase) || s.Equals("true", StringComparison.OrdinalIgnoreCase) || numberForKey(key) != 0);
        }

        public int integerForKey(NSString key) { return (int)numberForKey(key); }
        public float floatForKey(NSString key) { return (float)numberForKey(key); }
        public NSString stringForKey(NSString key) { return objectForKey(key) as NSString; }
        public NSData dataForKey(NSString key) { return objectForKey(key) as NSData; }
        public void setBool(bool v, NSString key) { setObject(ns(v ? "1" : "0"), key); }
        public void setInteger(int v, NSString key) { setObject(ns(v.ToString(CultureInfo.InvariantCulture)), key); }
        public void setFloat(float v, NSString key) { setObject(ns(v.ToString("R", CultureInfo.InvariantCulture)), key); }

        private string textForKey(NSString key) {
            NSObject o = objectForKey(key);
            return o == null ? null : o.ToString();
        }

        /// <summary>The value read as a number (0 when missing or not numeric).</summary>
        private double numberForKey(NSString key) {
            double v;
            return double.TryParse(textForKey(key), NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0;
        }
    }
}
