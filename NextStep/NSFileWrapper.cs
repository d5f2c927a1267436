using System.IO;

namespace NextStep {
    /// <summary>A file or folder on disk, named by its path.</summary>
    public class NSFileWrapper : NSObject {
        private string _path;

        public NSFileWrapper initWithPath(NSString path) {
            _path = NSFileManager.nativePath(path);
            return this;
        }

        public NSString fileName() { return ns(Path.GetFileName(_path.TrimEnd(Path.DirectorySeparatorChar))); }
        public bool isDirectory() { return Directory.Exists(_path); }
    }
}
