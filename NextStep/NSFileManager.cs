using System;
using System.Collections.Generic;
using System.IO;

namespace NextStep {
    /// <summary>
    /// File operations over System.IO. Paths may use '\' (the code builds Windows-style paths);
    /// it is read as the platform's separator. Failures return false rather than throw, as in
    /// Cocoa; the handler arguments are not consulted.
    /// </summary>
    public class NSFileManager : NSObject {
        private static NSFileManager defaultManager_;

        public static NSFileManager defaultManager() { return defaultManager_ ?? (defaultManager_ = new NSFileManager()); }

        /// <summary>The platform form of a path given as NSString.</summary>
        public static string nativePath(NSString path) { return path.winString.Replace('\\', Path.DirectorySeparatorChar); }

        public bool fileExistsAtPath(NSString path, ref bool isDir) {
            string p = nativePath(path);
            isDir = Directory.Exists(p);
            return isDir || File.Exists(p);
        }

        /// <summary>Creates one folder; false when it exists already or its parent does not.</summary>
        public bool createDirectoryAtPath(NSString path, NSDictionary attrs) {
            string p = nativePath(path), parent = Path.GetDirectoryName(p);
            if (Directory.Exists(p) || File.Exists(p) || (parent != null && parent.Length > 0 && !Directory.Exists(parent))) return false;
            return attempt(() => Directory.CreateDirectory(p));
        }

        /// <summary>Removes a file, or a folder with everything in it.</summary>
        public bool removeFileAtPath(NSString path, NSObject handler) {
            string p = nativePath(path);
            if (Directory.Exists(p)) return attempt(() => Directory.Delete(p, true));
            return File.Exists(p) && attempt(() => File.Delete(p));
        }

        /// <summary>Copies a file, or a folder with everything in it; false when dst exists.</summary>
        public bool copyPath(NSString src, NSString dst, NSObject handler) {
            string s = nativePath(src), d = nativePath(dst);
            if (File.Exists(d) || Directory.Exists(d)) return false;
            if (File.Exists(s)) return attempt(() => File.Copy(s, d));
            return Directory.Exists(s) && attempt(() => copyDirectory(s, d));
        }

        /// <summary>The names of the entries of a folder, sorted; null when it is not a folder.</summary>
        public NSArray directoryContentsAtPath(NSString path) {
            string p = nativePath(path);
            if (!Directory.Exists(p)) return null;
            List<string> names = new List<string>();
            foreach (string entry in Directory.GetFileSystemEntries(p)) names.Add(Path.GetFileName(entry));
            names.Sort(StringComparer.Ordinal);
            NSMutableArray array = NSMutableArray.arrayWithCapacity(names.Count);
            foreach (string name in names) array.addObject(ns(name));
            return array;
        }

        private static void copyDirectory(string s, string d) {
            Directory.CreateDirectory(d);
            foreach (string f in Directory.GetFiles(s)) File.Copy(f, Path.Combine(d, Path.GetFileName(f)));
            foreach (string sub in Directory.GetDirectories(s)) copyDirectory(sub, Path.Combine(d, Path.GetFileName(sub)));
        }

        private static bool attempt(Action action) {
            try {
                action();
                return true;
            } catch (IOException) {
                return false;
            } catch (UnauthorizedAccessException) {
                return false;
            }
        }
    }
}
