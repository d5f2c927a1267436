/*
 * Installs bundled resource folders into an installation folder and serves that folder tree to an
 * outline view. resolvedInstallationPath caches a path taken from preferences, or creates a
 * default one under the app folder and stores it back. installResourcesForKey copies a subtree of
 * the bundle's resources into that path. The two static flags change how it copies: one replaces
 * existing files, the other removes the target first. Each instance builds a DesignerFileWrapper
 * tree rooted at the installation path plus the subclass's resourceKey, and the outline-view data
 * source methods treat a null item as that root. The factory reset and clear buttons set the
 * static flags only while a reinstall runs.
 */
using System;
using System.Windows.Forms;


using NextStep;
using NextStep.Definitions;
using TelnoNo.DataModel;

namespace TelnoNo.DataModel
{
	// Managers are objects that create and maintain the directories that contain the documents.
	// Managers design the structure of the OutlineView
	public class DesignerFileManager : NSObject, NextStep.Definitions.INSOutlineViewDataSource {
		public DesignerPreferencesController preferencesController;
		protected DesignerPreferences _preferences;
		protected DesignerFileWrapper _resource;
		protected bool _hasCheckbox;
		protected bool _allowFactoryReset;
        public NSOutlineView outlineView;

        /// <summary>
        /// Read by copyResourcesFromPath and installResourcesForKey; the factory buttons set them
        /// to true only for the duration of one reinstall.
        /// </summary>
        protected static bool _replaceFactoryDefaults = false;
		protected static bool _clearLibrary = false;
		/// <summary>
		/// Cached result of resolvedInstallationPath; it becomes null when resolveInstallationPath
		/// fails to create the directories.
		/// </summary>
		public static NSString ResolvedInstallationPath = null;
		public static NSString DefaultInstallationPath = (NSString) @"\\InstallationPath";
		public static NSString ResourceRelativePath = (NSString) @"\\Contents\\Resources";

		private static object callInitialize = initialize();
		static DesignerFileManager() { } // an explicit class constructor runs initialize() at the class's first use

		static object initialize() {
			// Prefixes the app folder to the relative default path, once per process.
			DefaultInstallationPath = (NSString) (NextStep.Definitions.ExtraMethods.GetAppFolder() + (string) DefaultInstallationPath);
			return null;
		}

		/// <summary>
		/// Compares the whole name, so only an entry named exactly "DS_Store" is skipped.
		/// </summary>
		public static bool isReject(NSString file) {
			return file.isEqualTo(NSObject.ns("DS_Store"));
		}

		/// <summary>
		/// Instances passed to NSFileManager copy and remove calls receive errors here; the error
		/// is shown in a message box, and returning true lets the operation go on.
		/// </summary>
		public virtual bool fileManager_shouldProceedAfterError(NSFileManager manager, NSDictionary errorInfo) {
			NSString str = (NSString) "An unexpected installation problem occured";
			NSString nsstring2 = errorInfo.description();
		    NSString nsstring3 =
		        NSString.stringWithFormat(
		            "Using drag-select and copy, please email the following information to development@vendor.example:\r{0}", nsstring2);
			MessageBox.Show(nsstring3, str);
			return true;
		}

		/// <summary>
		/// Entries are visited from last to first.
		/// </summary>
		public static void copyResourcesFromPath(NSString resourcesPath, NSString installationAbsolutePath) {
			NSFileManager defaultManager = NSFileManager.defaultManager();
			NSArray nsarray = defaultManager.directoryContentsAtPath(resourcesPath);
			int num = nsarray.count();

			// Creates the destination before copying into it; the result is not checked.
			defaultManager.createDirectoryAtPath(installationAbsolutePath, null);
			while(num-- > 0) {
				bool flag = false;
				NSString str = (NSString) nsarray.objectAtIndex(num);
				NSString str2 = resourcesPath.stringByAppendingPathComponent(str);
				NSString str3 = installationAbsolutePath.stringByAppendingPathComponent(str);
				bool exists = defaultManager.fileExistsAtPath(str3, ref flag);
				bool isMacFinderFileThatCausesDeadlock = DesignerFileManager.isReject(str);
				// flag describes the destination. An existing destination folder is merged
				// recursively, while a source folder with no destination is copied whole by
				// copyPath below.
				if(flag) {
					copyResourcesFromPath(str2, str3);
					continue;
				}
				// Existing files are kept unless a factory reset is running, in which case they
				// are removed and copied fresh; rejected names are never copied.
				if((!exists || _replaceFactoryDefaults) && !isMacFinderFileThatCausesDeadlock) {
					if(exists && _replaceFactoryDefaults)
						defaultManager.removeFileAtPath(str3, new DesignerFileManager());
					defaultManager.copyPath(str2, str3, new DesignerFileManager());
				}
			}
		}

		/// <summary>
		/// Creates the parent and then the folder itself if missing; the result is true only if
		/// every creation needed succeeded. The outcome, or null on failure, is also written to the
		/// shared preferences.
		/// </summary>
		public static bool resolveInstallationPath(NSString installationPath) {
			NSFileManager defaultManager = NSFileManager.defaultManager();
			NSString str = installationPath.stringByDeletingLastPathComponent();
			bool flag2 = false;
			bool flag = true;
			if(!defaultManager.fileExistsAtPath(str, ref flag2))
				flag &= defaultManager.createDirectoryAtPath(str, null);
			if(!defaultManager.fileExistsAtPath(installationPath, ref flag2))
				flag &= defaultManager.createDirectoryAtPath(installationPath, null);
			ResolvedInstallationPath = flag ? installationPath : null;
			DesignerPreferences.sharedPreferences().setInstallationPath(ResolvedInstallationPath);
			return flag;
		}

		public static NSString resolvedInstallationPath() {
			// Falls back to the default path when neither the cache nor the preferences give a
			// non-empty path.
			if(ResolvedInstallationPath == null) {
				ResolvedInstallationPath = (NSString) DesignerPreferences.sharedPreferences().installationPath();
				if(ResolvedInstallationPath == null) {
					resolveInstallationPath(DefaultInstallationPath);
				}
				else if(ResolvedInstallationPath.isEqualTo(Constants_DI.EmptyString)) {
					resolveInstallationPath(DefaultInstallationPath);
				}
			}
			else if(ResolvedInstallationPath.isEqualTo(Constants_DI.EmptyString)) {
				resolveInstallationPath(DefaultInstallationPath);
			}
			// May still be null if the default folder could not be created.
			return ResolvedInstallationPath;
		}

		/// <summary>
		/// The source is the bundle path plus ResourceRelativePath plus the key; the destination is
		/// the installation path plus the same key.
		/// </summary>
		public static void installResourcesForKey(NSString resourceKey) {
			NSFileManager defaultManager = NSFileManager.defaultManager();
			NSString bundlePath = NSBundle.mainBundle().bundlePath();
			NSString str2 = bundlePath.stringByAppendingPathComponent(ResourceRelativePath);
			NSString str3 = resolvedInstallationPath();
			NSString path = str3.stringByAppendingPathComponent(resourceKey);
			NSString str5 = str2.stringByAppendingPathComponent(resourceKey);
			// When clearing, the whole target is removed first, so the copy starts from nothing
			// and leaves no user files behind.
			if(_clearLibrary) {
				bool flag = false;
				if(defaultManager.fileExistsAtPath(path, ref flag))
					defaultManager.removeFileAtPath(path, new DesignerFileManager());
			}
			copyResourcesFromPath(str5, path);
		}

		/// <summary>
		/// The argument is used directly as the path to remove; uninstall passes the whole
		/// installation path.
		/// </summary>
		public static void uninstallResourcesForKey(NSString resourceKey) {
			NSFileManager.defaultManager().removeFileAtPath(resourceKey, new DesignerFileManager());
		}

		public static void uninstall() {
			NSString a = resolvedInstallationPath();
			uninstallResourcesForKey(a);
		}

		public static void install() {
			installResourcesForKey(Constants_DI.EmptyString);
		}

		/// <summary>
		/// The subclass's resourceKey picks the subfolder that becomes the root of the tree.
		/// </summary>
		public virtual NSObject initWithCheckbox(bool hasCheckbox) {
			base.init();
			_preferences = DesignerPreferences.sharedPreferences();
			_hasCheckbox = hasCheckbox;
			_allowFactoryReset = false;
			NSString resourcesPath = resolvedInstallationPath().stringByAppendingPathComponent(this.resourceKey());
			_resource = new DesignerFileWrapper().initWithPath(resourcesPath, this, _hasCheckbox);
			return this;
		}

		public override void awakeFromNib() {
			outlineView.setIndentationPerLevel(10.0f);
		}

		public virtual NSString resourceKey() {
			return null;
		}

		public virtual NSString resourcePath() {
			return _resource.path();
		}

		public virtual void updateOutlineView() {
			int num;
			int num2 = this.outlineView_numberOfChildrenOfItem(this.outlineView, null);
            for(num = 0; num < num2; num++) {
            }
            outlineView.setNeedsDisplay(true);
        }

		/// <summary>
		/// The signature matches the callback selector given to the save panel in saveDocumentAs.
		/// </summary>
		public virtual void reloadOutlineView(NSDocument doc, bool didSave, object contextInfo) {
			reloadOutlineView();
		}

		public virtual void reloadOutlineView() {
			// Rescans the root folder before reloading, so changes on disk show up in the view.
			_resource.setupFiles();
            outlineView.reloadData();
            outlineView.setNeedsDisplay(true);
		}

		public virtual void updateView() {
			updateOutlineView();
		}

		/// <summary>
		/// Scans the rows currently in the view from the bottom up, so with duplicate names the
		/// lowest matching row wins; every row item must be a DesignerFileWrapper.
		/// </summary>
		public virtual NSObject itemWithTitle(NSString title) {
			int num = this.outlineView.numberOfRows();
			while(num-- > 0) {
				DesignerFileWrapper item = (DesignerFileWrapper)this.outlineView.itemAtRow(num);
				if(item.displayName().isEqualToString(title)) {
					return item;
				}
			}
			return null;
		}

		public virtual void expandItemWithTitle(NSString title) {
			NSObject item = this.itemWithTitle(title);
			if(item) {
				this.outlineView.expandItem(item);
			}
		}

		public virtual IBAction refreshButtonAction(NSObject sender) {
			reloadOutlineView();
			return null;
		}

		public virtual IBAction enableFactoryResetCheckboxAction(NSObject sender) {
			// The checkbox arms the reset and clear buttons; both do nothing while it is off.
			_allowFactoryReset = ((NSButton) sender).state() == eButtonStates.NSOnState;
			updateView();
			return null;
		}

		/// <summary>
		/// Only the stationery and smart-object managers reinstall anything; afterwards the flag is
		/// reset and the buttons are disarmed again.
		/// </summary>
		public virtual IBAction factoryResetButtonAction(NSObject sender) {
			if(_allowFactoryReset) {
				_replaceFactoryDefaults = true;
				if(this is DesignerStationeryManager) {
					DesignerStationeryManager.install();
				}
				else if(this is DesignerSmartObjectsManager) {
					DesignerSmartObjectsManager.install();
				}
				_replaceFactoryDefaults = false;
				reloadOutlineView();
				_allowFactoryReset = false;
				updateView();
			}
			return null;
		}

		/// <summary>
		/// Runs the reset with _clearLibrary also set, so each installed folder is removed before
		/// it is copied again.
		/// </summary>
		public virtual IBAction factoryClearButtonAction(NSObject sender) {
			if(_allowFactoryReset) {
				_clearLibrary = true;
				this.factoryResetButtonAction(sender);
				_clearLibrary = false;
			}
			return null;
		}

		/// <summary>
		/// Proposes a file under the manager's root named after the document; when the panel
		/// closes, reloadOutlineView shows the result.
		/// </summary>
		public virtual void saveDocumentAs(DesignerDocument document) {
			NSString displayName = document.displayName();
			NSString resourcesPath = _resource.path();
			resourcesPath = resourcesPath.stringByAppendingPathComponent(displayName);
			document.prepareForPantherSheetBug();
			document.setFileType(Constants_DI.HOFDocumentType);
			document.setFileName(resourcesPath);
			document.runModalSavePanelForSaveOperation(NSSaveOperationType.NSSaveAsOperation, this, new NextStep.SEL("reloadOutlineView:didSave:contextInfo:"), null);
		}

		public virtual void checkboxAction(DesignerFileWrapper file) {
			updateOutlineView();
		}

		/// <summary>
		/// Only files can be selected; folders can only be expanded.
		/// </summary>
		public virtual bool outlineView_shouldSelectItem(NSOutlineView outlineView, NSObject item) {
			DesignerFileWrapper file = fileForItem(item);
			bool isDir = file.isDirectory();
			return !isDir;
		}

		/// <summary>
		/// A null item stands for the root folder.
		/// </summary>
		public virtual DesignerFileWrapper fileForItem(NSObject item) {
			return item ? (DesignerFileWrapper) item : _resource;
		}

        public virtual int outlineView_numberOfChildrenOfItem(NSOutlineView outlineView, NSObject item)
        {
            try
            {
                DesignerFileWrapper file = fileForItem(item);
                int count = file.files().count();
                return count;
            }
            catch (Exception e)
            {
                throw e;
            }
		}

		public virtual bool outlineView_isItemExpandable(NSOutlineView outlineView, NSObject item) {
			DesignerFileWrapper file = fileForItem(item);
			return file.isDirectory();
		}

		public virtual NSObject outlineView_child_ofItem(NSOutlineView outlineView, int child, NSObject item) {
			DesignerFileWrapper file = fileForItem(item);
			NSObject obj2 = file.files().objectAtIndex(child);
			return obj2;
		}

		/// <summary>
		/// Colors folders and files differently through the data cell and shows the display name,
		/// which has no extension.
		/// </summary>
		public virtual NSObject outlineView_objectValueForTableColumn_byItem(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item) {
			DesignerPreferencesController sharedPreferencesController = DesignerPreferencesController.sharedPreferencesController();
			NSTextFieldCell dataCell = (NSTextFieldCell) tableColumn.dataCell();
			DesignerFileWrapper file = fileForItem(item);
			dataCell.setDrawsBackground(true);
			dataCell.setBackgroundColor(file.isDirectory() ? sharedPreferencesController.otherColor() : sharedPreferencesController.graphicColor());
			return file.displayName();
		}

		/// <summary>
		/// Accepts every row drag without writing anything to the pasteboard.
		/// </summary>
		public virtual bool tableView(NSTableView tableView, NSArray rows, NSPasteboard pasteboard) {
			return true;
		}
    }
}
