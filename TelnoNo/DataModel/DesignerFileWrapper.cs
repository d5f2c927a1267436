/*
 * One node of a file tree, holding a path, a display name without extension, an optional checkbox
 * and, for folders, child wrappers. initWithPath builds the whole subtree at once: setupFiles
 * creates a wrapper for each child, and each child fills in its own children. Every child shares
 * the parent's delegate and checkbox setting. A checkbox click is forwarded to the delegate's
 * checkboxAction: with this wrapper as argument.
 */
using NextStep;
using NextStep.Definitions;
using TelnoNo.DataModel;

namespace TelnoNo.DataModel
{
	public class DesignerFileWrapper : NSFileWrapper {
		protected NSString _path;
		protected NSString _displayName;
		protected NSButton _checkbox;
		protected NSArray _files;
		protected bool _hasCheckbox;
		protected NSObject _delegate;

		public void setupFiles() {
			// Rereads the folder on each call and replaces the children with a new array, skipping
			// rejected names.
			NSArray array = NSFileManager.defaultManager().directoryContentsAtPath(_path);
			int i = 0;
			int count = array.count();
			NSMutableArray files = NSMutableArray.arrayWithCapacity(count);
			while(i < count) {
				NSString nsstring = (NSString) array.objectAtIndex(i++);
				if(!DesignerFileManager.isReject(nsstring)) {
					NSString resourcesPath = _path.stringByAppendingPathComponent(nsstring);
					DesignerFileWrapper item = new DesignerFileWrapper().initWithPath(resourcesPath, _delegate, _hasCheckbox);
					files.addObject(item);
				}
			}
			_files = NSArray.arrayWithArray(files);
		}

		/// <summary>
		/// Only folders get children; a file keeps _files null.
		/// </summary>
		public void setupFilesWithPath(NSString path, bool isDirectory) {
			_files = null;
			if(isDirectory) {
				this.setupFiles();
			}
		}

		/// <summary>
		/// A file of a manager with checkboxes gets one whose action goes to checkboxAction:.
		/// </summary>
		public void setupCheckbox(bool setupCheckbox) {
			if(!setupCheckbox)
				_checkbox = null;
			else {
				_checkbox = new NSButton(new System.Windows.Forms.CheckBox(), null);
				_checkbox.setTarget(this);
				_checkbox.setAction(new SEL("checkboxAction:"));
			}
		}

		public DesignerFileWrapper initWithPath(NSString path, NSObject delegate_, bool hasCheckbox) {
		    base.initWithPath(path);
			bool flag = base.isDirectory();
			_path = path;
			_delegate = delegate_;
			_displayName = base.fileName().stringByDeletingPathExtension();
			_hasCheckbox = hasCheckbox;
			// Only files get a checkbox, and only when the manager asked for checkboxes.
			this.setupCheckbox(hasCheckbox && (!flag));
			this.setupFilesWithPath(path, flag);
			return this;
		}

		public override void dealloc() {
			base.dealloc();
		}

		public NSString path() {
			return _path;
		}

		public NSString displayName() {
			return _displayName;
		}

		/// <summary>
		/// A file returns an empty array, so it reports zero children to the outline view.
		/// </summary>
		public NSArray files() {
			if(_files == null)
				return new NSArray();
			return _files;
		}

		public NSButton checkbox() {
			return _checkbox;
		}

		public void checkboxAction(NSObject sender) {
			_delegate.call(new SEL("checkboxAction:"), this);
		}
	}
}
