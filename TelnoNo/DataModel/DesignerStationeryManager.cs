/*
 * Manages a preferences list of stationery files in an outline view. A checkbox column marks the
 * file whose path is stored as the default stationery. Other controls reset or clear the list and
 * apply the selected stationery to the inspector's current document. Static helpers work out the
 * default path, falling back to the first file in the tree when the stored path is unusable, and
 * open new documents from it. DesignerNewDocumentManager reuses the same outline for the
 * new-document dialog, where the chosen row becomes the new document and may also become the
 * default.
 */
using System;
using NextStep;
using NextStep.Definitions;
using System.Windows.Forms;

namespace TelnoNo.DataModel
{

public class DesignerStationeryManager : DesignerFileManager
{
	/* IBOutlets */
	public NSButton enableStationeryFactoryResetCheckbox;
	public NSButton alwaysShowNewDocumentDialogCheckbox;
	public NSButton stationeryFactoryResetButton;
	public NSButton stationeryFactoryClearButton;
	public NSButton enableApplierCheckbox;
	public NSButton applyToFileButton;
	public NSTextField applierExplanationTextField;
	/// <summary>
	/// Holds the row whose path matched the stored stationery path when the default column was last
	/// drawn. awakeFromNib clears it.
	/// </summary>
	protected DesignerFileWrapper _checkedFile;
	/// <summary>
	/// Retained copy of the default column's original text cell, put back for rows that have no
	/// checkbox.
	/// </summary>
	protected NSTextFieldCell _defaultTextFieldCell;
	protected string _defaultFilePath; // Storing
	/// <summary>
	/// Only the applier checkbox turns this on, and one apply turns it off again, so each apply
	/// needs the checkbox ticked again.
	/// </summary>
	protected bool _applyTofileButtonIsEnabled; //  Storing
	/* static */
	public static bool StationeryManagerInitialized = false;
	/// <summary>
	/// Shown while the applier is on but no row is selected.
	/// </summary>
	public static NSString explanation = "Select a row (of stationery below) to apply";

	public override NSString resourceKey()
	{
		return Constants_DI.StationeryResourceKey;
	}

	public override NSObject init()
	{
		return initWithCheckbox(true);
	}

	public override void awakeFromNib()
	{
		NSTableColumn tableColumn;
		
		// The disclosure arrows go in the "Stationery File" column. The default column's own cell
		// is kept here so it can be restored row by row.
		tableColumn = outlineView.tableColumnWithIdentifier("Stationery File");
		outlineView.setOutlineTableColumn(tableColumn);
		tableColumn = outlineView.tableColumnWithIdentifier(Constants_DI.DefaultColumnIdentifier);
		if (tableColumn !=null)
			_defaultTextFieldCell = (NSTextFieldCell)tableColumn.dataCell().retain();
		_checkedFile = null;
		base.awakeFromNib();
	}

	/// <summary>
	/// Depth-first in listing order: returns the first non-directory entry, descending into
	/// subdirectories as it meets them, or null if no file exists anywhere below. For example
	/// [dirA[], dirB[x], y] gives x, because the empty dirA yields null and the scan moves on.
	/// </summary>
	public virtual DesignerFileWrapper findFirstDefaultFileFromDirectory(DesignerFileWrapper directory)
	{
		NSArray _files = 	directory.files();
		int i;
		int count = _files.count();
		for (i=0; i<count; i++)
		{
			DesignerFileWrapper file = (DesignerFileWrapper)_files.objectAtIndex(i);
			if (file.isDirectory() == false)
				return file;
			else
			{
				file = findFirstDefaultFileFromDirectory(file);
				if (file != null)
					return file;
			}
		}
		return null;
	}

	public virtual NSString resetDefaultFilePath()
	{
		// Searches from the entry fileForItem gives for a null item. The preference is written
		// only when a non-empty path is found; otherwise the stored path stays as it is and null
		// is returned.
		DesignerFileWrapper file = findFirstDefaultFileFromDirectory(fileForItem(null));
		NSString newDefaultFilePath =  (file != null)? file.path() : null;
		if ((file != null) && (newDefaultFilePath !=null) && (newDefaultFilePath.length() > 0))
			_preferences.setStationeryPath(newDefaultFilePath);
		return newDefaultFilePath;
	}

	public static NSString defaultFilePath()
	{
		NSString path = DesignerPreferences.sharedPreferences().stationeryPath();
		bool isDirectory = false;
		bool fileExists = NSFileManager.defaultManager().fileExistsAtPath(path, ref isDirectory);
		// A path that is null, no longer exists or names a directory is replaced by the first
		// stationery file. If there is no stationery manager, the unusable path is returned
		// unchanged.
		if (path == null || fileExists == false || isDirectory)
		{
			DesignerStationeryManager stationeryManager = DesignerPreferencesController.sharedPreferencesController().stationeryManager();
			if (stationeryManager != null)
				path = stationeryManager.resetDefaultFilePath();

		}
		return path;
	}

	public static DesignerDocument openNewFile()
	{
		DesignerDocument document = new DesignerDocument();
		NSString path = defaultFilePath();
		// With no usable path the document starts blank through init().
		if (path != null && path.length() > 0)
			return (DesignerDocument)document.initWithContentsOfFile(path, Constants_DI.HOFDocumentType);
		else
			return (DesignerDocument)document.init();
	}

	public static void uninstall()
	{
		DesignerFileManager.uninstallResourcesForKey(Constants_DI.StationeryResourceKey);
	}

	public static void install()
	{
		DesignerFileManager.installResourcesForKey(Constants_DI.StationeryResourceKey);
	}

	/// <summary>
	/// The static field initializer runs initialize() once, when the class is first used. It
	/// installs the stationery resources and resolves the default path, and the flag stops repeat
	/// runs.
	/// </summary>
	static Object callInitialize = initialize();
	static DesignerStationeryManager() { } // an explicit class constructor runs initialize() at the class's first use
	static Object initialize()
	{
		if (StationeryManagerInitialized == false)
		{
			StationeryManagerInitialized = true;
			install();
			defaultFilePath();
		}
		return null;
	}

	public virtual NSObject selectedItem() /*item*/
	{
		// updateView and applyToFileButtonAction treat a null item as no selection.
		int rowIndex = outlineView.selectedRow();
		NSObject item = outlineView.itemAtRow(rowIndex);
		return item;
	}

	public override void updateView()
	{
		NSObject item = selectedItem();
		// Both flags are false while the applier is off. When it is on, hasItem enables the apply
		// button and noItem shows the explanation. For example, applier on with no row selected:
		// the button is disabled and the explanation is shown.
		bool hasItem = (item !=null) && _applyTofileButtonIsEnabled;
		bool noItem = (item == null) && _applyTofileButtonIsEnabled;
		base.updateView();
		if (alwaysShowNewDocumentDialogCheckbox != null)
			alwaysShowNewDocumentDialogCheckbox.setState(_preferences.showNewDocumentDialog());
		if (enableStationeryFactoryResetCheckbox != null)
			enableStationeryFactoryResetCheckbox.setState(_allowFactoryReset?eButtonStates.On:eButtonStates.Off);
		if (stationeryFactoryResetButton !=null)
			stationeryFactoryResetButton.setEnabled(_allowFactoryReset);
		if (stationeryFactoryClearButton !=null)
			stationeryFactoryClearButton.setEnabled(_allowFactoryReset);
		if (enableApplierCheckbox !=null)
			enableApplierCheckbox.setState(_applyTofileButtonIsEnabled?eButtonStates.On:eButtonStates.Off);
		if (applyToFileButton != null)
			applyToFileButton.setEnabled(hasItem);
		if (applierExplanationTextField != null)
			applierExplanationTextField.setStringValue((string)(noItem?explanation:Constants_DI.EmptyString));
	}
	
	/* IBActions */
	public virtual IBAction enableApplierCheckboxAction(NSObject sender)
	{
		_applyTofileButtonIsEnabled = ((NSButton)sender).state() == eButtonStates.On;
		updateView();
		return null;
	}


	public virtual IBAction applyToFileButtonAction(NSObject sender)
	{
		NSObject item = selectedItem();
		bool hasItem = item != null;
		// Acts only when the applier is on and a row is selected. After that the applier switches
		// off and the view refreshes, even if the inspector has no document to apply to.
		if(_applyTofileButtonIsEnabled)
		{
			if (hasItem)
			{
				DesignerDocument currentDocument = (DesignerDocument)DesignerInspectorController.sharedInspectorController().document();
				DesignerDocumentData currentDocumentData = (currentDocument != null)? currentDocument.documentData():null;
				DesignerFileWrapper file = this.fileForItem(item);
				NSString path = file.path();
				if (currentDocumentData != null)
					currentDocumentData.applyStationeryWithPath(path);
				
				_applyTofileButtonIsEnabled = false;
				updateView();
			}
		}
		return null;
	}

	public virtual IBAction alwaysShowNewDocumentDialogCheckboxAction(NSObject sender)
	{
		bool isOn = ((NSButton)sender).state()== eButtonStates.On;
		_preferences.setShowNewDocumentDialog(isOn);
		return null;
	}


	// Notification
	public virtual void outlineViewSelectionDidChange(NSNotification notification)
	{
		updateView();
	}

	/* NSOutlineView delegate method */
	public override NSObject outlineView_objectValueForTableColumn_byItem(NSOutlineView anOutlineView, NSTableColumn tableColumn, NSObject item /*nullable*/)
	{
		DesignerFileWrapper file = this.fileForItem(item);
		// The column is recognised by its header title. Rows whose file has no checkbox get the
		// stored text cell with no background and show no value.
		if (tableColumn.headerCell().stringValue().isEqualToString(Constants_DI.DefaultColumnIdentifier))
		{
			NSCell checkbox = null;
			if (file.checkbox() != null)
				checkbox = file.checkbox().cell();
			if (checkbox == null)
			{
				tableColumn.setDataCell(_defaultTextFieldCell);
				_defaultTextFieldCell.setDrawsBackground(false);
				return null;
			}
			else
			{
				NSString stationeryPath = _preferences.stationeryPath();
				// Compares against the stored preference, so no row is checked if no stationery path
				// has ever been set.
				bool isCheckedFile = stationeryPath != null && stationeryPath.isEqualToString(file.path());
				// The column's shared data cell is swapped for every row, so this row's checkbox
				// cell draws the returned 1 or 0 as its state.
				tableColumn.setDataCell(checkbox);
				if (isCheckedFile)
					_checkedFile = file;
				return NSNumber.numberWithInt(isCheckedFile?1:0);
			}
		}
		else
			return base.outlineView_objectValueForTableColumn_byItem(anOutlineView, tableColumn, item);
	}

	public override void checkboxAction(DesignerFileWrapper file)
	{
		// Stores the clicked file as the default before the base handling and the refresh, so the
		// redraw shows that row as checked.
		_preferences.setStationeryPath(file.path());
		base.checkboxAction(file);
		updateView();
	}

};

/// <summary>
/// Drives the new-document dialog: the chosen row becomes a new document, and the use-as-default
/// preference decides whether it also becomes the default stationery.
/// </summary>
public class DesignerNewDocumentManager : DesignerStationeryManager
{
	static DesignerNewDocumentController _sharedNewDocumentController = null;

	/* Interface Builder */
	public DesignerNewDocumentController newDocumentController;
	public NSButton useAsDefaultCheckbox;
	public NSButton createButton;
	/* static */
	static bool NewDocumentManagerClassIsInitialized = false;
	//Class methods
	static Object callInitialize = initialize();
	/// <summary>
	/// Creates the shared new-document controller once, on the class's first use.
	/// </summary>
	static Object initialize()
	{
		if (NewDocumentManagerClassIsInitialized == false)
		{
			NewDocumentManagerClassIsInitialized = true;
			_sharedNewDocumentController = new DesignerNewDocumentController();
			((NSObject)_sharedNewDocumentController).init();
		}
		return null;
	}

	public static DesignerNewDocumentController sharedNewDocumentController()
	{
		return _sharedNewDocumentController;
	}

	public static DesignerDocument newFileForPath(NSString path)
	{
		DesignerDocument doc = new DesignerDocument();
		if (path != null && path.length() > 0)
		{
			// When this preference is on, opening stationery from the dialog also makes it the
			// default.
			if (DesignerPreferences.sharedPreferences().dialogAffectsDefaultStationery())
				DesignerPreferences.sharedPreferences().setStationeryPath(path);
			return (DesignerDocument)doc.initWithContentsOfFile(path, Constants_DI.HOFDocumentType);
		}
		else
			return (DesignerDocument)doc.init();
	}

	public static DesignerDocument openNewFile()
	{
		NSString path = DesignerStationeryManager.defaultFilePath();
		// With the dialog preference on, the user chooses in the dialog, starting from the default
		// path; otherwise the default is opened directly.
		if (DesignerPreferences.sharedPreferences().showNewDocumentDialog())
			return sharedNewDocumentController().userSelectedFile(path);
		else
			return DesignerNewDocumentManager.newFileForPath(path);
	}

	public DesignerDocument selectedFile()
	{
		int rowIndex = outlineView.selectedRow();
		if (rowIndex != -1)
		{
			NSObject item = outlineView.itemAtRow(rowIndex);
			DesignerFileWrapper file = this.fileForItem(item);
			return DesignerNewDocumentManager.newFileForPath(file.path());
		}
		return null;
	}

	public void selectForPath(NSString path)
	{
		int rows = outlineView.numberOfRows();
		// Scans rows from last to first and selects the first match without extending the
		// selection. A null path selects nothing.
		while(rows-- >0)
		{
			NSObject item = outlineView.itemAtRow(rows);
			DesignerFileWrapper file = fileForItem(item);
			if (path != null && path.isEqualToString(file.path()))
			{
				outlineView.selectRow(rows, false);
				return;
			}
		}
	}

	public void selectDefault()
	{
		this.selectForPath(DesignerPreferences.sharedPreferences().stationeryPath());
	}

	public void expandAllItems()
	{
		int rows = outlineView.numberOfRows();
		// Walks rows from the bottom up, so rows inserted below an expanded item do not shift the
		// indexes still to be visited.
		while (rows-- > 0)
		{
			NSObject item = outlineView.itemAtRow(rows);
			if (outlineView.isExpandable(item) && !outlineView.isItemExpanded(item))
				outlineView.expandItem_expandChildren(item, true);
		}
	}
	
	public override NSObject init()
	{
		// Passes false to initWithCheckbox, where the stationery manager passes true.
		return base.initWithCheckbox(false);
	}

	public override void updateView()
	{
		// Create is enabled whenever any row is selected, and the use-as-default checkbox mirrors
		// the stored preference.
		bool hasItem = outlineView.selectedRow() !=-1;
		base.updateView();
		createButton.setEnabled(hasItem);
		useAsDefaultCheckbox.setState(DesignerPreferences.sharedPreferences().dialogAffectsDefaultStationery());
	}

	public IBAction useAsDefaultCheckboxAction(NSObject sender)
	{
		// Reads the sender's state through a selector call instead of a cast to NSButton.
		bool isOn = ((eButtonStates)sender.call(new SEL("state"))) == eButtonStates.On;
		DesignerPreferences.sharedPreferences().setDialogAffectsDefaultStationery(isOn);
		return null;
	}
};
}
