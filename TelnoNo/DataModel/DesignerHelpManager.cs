/*
 * Opens help pages in the system's default web browser by joining a fixed base address with a page
 * path. A single shared instance is created on first request and registered once; the other help
 * entry points do nothing and their underscore-prefixed variants return 0.
 */
using NextStep;

namespace TelnoNo.DataModel
{

	public class DesignerHelpManager : NSObject
    {
        const string _baseUrl = "http://help.vendor.example";

        /// <summary>
        /// Holds the lazily created shared instance that sharedHelpManager returns.
        /// </summary>
        static DesignerHelpManager _sharedHelpManager = null;

        /// <summary>
        /// Only the first call creates the instance and calls registerBook; later calls return the
        /// same object, typed as NSObject, so callers cast it to reach goToPage.
        /// </summary>
        public static NSObject sharedHelpManager()
        {
            if (_sharedHelpManager == null)
            {
                _sharedHelpManager = new DesignerHelpManager();
                _sharedHelpManager.registerBook();
            }

            return _sharedHelpManager;
        }

        public void goToUserHelpCenter() { }

        public void goToDeveloperHelpCenter() { }

        public void registerBook() { }

        public void goToTableOfContents() { }

        public void goToPage(NSString pagePath)
        {
            // The path is inserted as given after one slash, so "guide/start.html" becomes the
            // base address followed by "/guide/start.html".
            var url = string.Format("{0}/{1}", _baseUrl, pagePath.winString);
            // The workspace hands the URL to the system's default web browser.
            NSWorkspace.sharedWorkspace().openURL(NSURL.URLWithString(url));
        }

        public void goToAnchorNamed(NSString anchorName) { }

        public void goToAnchorNamed(NSString anchorName, NSString pagePath) { }

        public void _reportError(int err, NSString methodName, NSString data) { }

        public int _gotoHelpToc(short theTOC) { return 0; }

        public int _registerMyHelpBook() { return 0; }

        public int _goToAnchorNamed(NSString anchorName, NSString pagePath) { return 0; }

        public int _goToAnchorNamed(NSString anchorName) { return 0; }
    }
}
