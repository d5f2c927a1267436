/*
 * Keeps the model of one design document: a design root group, a cutting-diagram root group, a
 * units manager, a selection, a bill of materials and identifier counters, and forwards most node
 * operations to both roots. initWithinDocument must run first, because it creates every root and
 * helper that the other methods use. Loading runs loadDataRepresentation,
 * documentDictionaryFromData, initFromPropertyListRepresentation and then
 * finalizeInitFromPropertyListRepresentation. Saving runs HOFRepresentation,
 * documentDictionaryFromDocument, propertyListRepresentation and saveControllers, and writes an
 * ASCII text property list. Attribute edits register undo, reparse, and end in synchronizeAllWith,
 * which updates repeaters, units and palettes and then invalidates the view of each window
 * controller.
 */
using System;
using System.ComponentModel;
using NextStep;
using NextStep.Definitions;
using NextStep.Delegates;
using GLExtras;


namespace TelnoNo.DataModel
{
/// <summary>
/// Sits at the top of the node tree above the two root groups. That is why parent, parentGraphic
/// and identifier return null or 0, and why the tree and attribute queries are forwarded to the
/// root object of whichever view asks.
/// </summary>
public class DesignerDocumentData : DesignerNode
{
	/// <summary>
	/// Controller that serves operations with no view argument: the scripting accessors, default
	/// sizing, and saving when the document has no window controllers. It stays null until
	/// setCurrentController is called, for example by finishOpeningAndNeedsDisplay.
	/// </summary>
	private DesignerDocumentWindowController	_currentController = null;
	/// <summary>
	/// Taken from the shared document controller in initWithinDocument. Used to register this
	/// document and to tile and snap its windows when it opens.
	/// </summary>
	private DesignerApplicationController	_applicationController = null;
	/// <summary>
	/// Shared banners controller. Used to refresh palettes, units displays and the window title
	/// after synchronisation, stationery or renaming.
	/// </summary>
	private DesignerBannersController		_banners = null;
	/// <summary>
	/// Created blank in initWithinDocument and filled from the file by
	/// initFromPropertyListRepresentation. applyStationeryWithPath replaces it with a blank one
	/// before reading, so the stationery's units stay in place afterwards.
	/// </summary>
	private DesignerUnitsManager				_unitsManager = null;
	/// <summary>
	/// The design root group. It is the default prototype, it is saved under the group key, and
	/// graphics() reads its top-level children.
	/// </summary>
	private DesignerSmartObject					_documentObject = null;		// holds the document-specific object
	/// <summary>
	/// Set to the parsed file contents on load, and set to a new dictionary on every save. It is
	/// also where the saved window-controller array lives.
	/// </summary>
	private NSMutableDictionary				_documentDictionary = null;		//the dictionary thats read in from the file
	/// <summary>
	/// Selection set that smartObjectFromContentsOfFile adds newly placed graphics to.
	/// </summary>
	private DesignerSelection						_selectedItems = null;
	private DesignerGridRect						_gridRect = null;
	/// <summary>
	/// Stays null for a blank document and for a file without a version entry. When set, it decides
	/// whether expressions are parsed relaxed or strict.
	/// </summary>
	private DesignerVersion						_versionData = null;
	/// <summary>
	/// Graphic used as the prototype. setPrototypeGraphic falls back to the design root for null,
	/// so after init this field is never null.
	/// </summary>
	private DesignerGraphic							_prototypeGraphic = null;
	/// <summary>
	/// The second root group. It is marked to appear only in cutting diagrams, it is parented to
	/// this object, and it is saved in simplified form under the cutting-diagram key.
	/// </summary>
	private DesignerGroup							_cuttingList = null;
	/// <summary>
	/// Refilled by redrawBOMShowingCuttingDiagram from whichever root group is being shown.
	/// </summary>
	private DesignerBOM								_billOfMaterials = null;
	/// <summary>
	/// Becomes true only in finalizeInitFromPropertyListRepresentation, so it tells a document read
	/// from a file apart from a blank one.
	/// </summary>
	private bool							_wasInitedFromFile = false;
	/// <summary>
	/// Plain flag. setIsInCuttingDiagramMode returns the previous value so the caller can restore
	/// it later.
	/// </summary>
	private bool							_isInCuttingDiagramMode = false;
	/// <summary>
	/// Starts at 1 and only grows through bumpIdentifier. titleName appends it in brackets once it
	/// exceeds 1.
	/// </summary>
	private uint						_identifier;
	/// <summary>
	/// Starts at 1 and is handed out with post-increment by nextViewIdentifier.
	/// </summary>
	private uint						_nextViewIdentifier;
	/// <summary>
	/// Starts at 0, so the first window numbered through nextWindowIdentifier gets 0.
	/// finishOpeningAndNeedsDisplay treats that value as the window to make current.
	/// </summary>
	private uint						_nextWindowIdentifier;
	/// <summary>
	/// Starts at 1 and is restored from the file. nextObjectIdentifier spells each value out as a
	/// word-based name.
	/// </summary>
	private uint						_nextObjectIdentifier;
	
	//----------------------------------------------------------------------------------
	// xlogWithReason
	//----------------------------------------------------------------------------------
	public void xlogWithReason(NSString reason)
	{
		// Forwards the reason to the cutting-list root's logger. The cutting list is created in
		// initWithinDocument, so this needs init to have run.
		_cuttingList.logWithReason(reason);
	}
		
	//----------------------------------------------------------------------------------
	// versionData
	//----------------------------------------------------------------------------------
	public DesignerVersion versionData()
	{
		return _versionData;
	}
		
	//----------------------------------------------------------------------------------
	// bounds2DForGraphics
	//----------------------------------------------------------------------------------
	public virtual DPRect bounds2DForGraphics(Vector graphics, char orientation, IDesignerRenderingProtocol view)
	{
		// Unions the 2D bounds of all graphics in the given orientation. Walks from the last
		// element to the first, and the first visited rectangle seeds the result, so the default
		// rectangle is never merged in. An empty vector returns default(DPRect). Each element is
		// cast to Designer3DGraphic.
		uint						count = (uint)graphics.count();
		bool						first = true;
		DPRect						bounds = default(DPRect);
		DPRect						ebounds;

		// With an unsigned count the test happens before the decrement. A count of 3 visits
		// indices 2, 1 and 0, and a count of 0 skips the body.
		while (count-- > 0)
		{
			ebounds = ((Designer3DGraphic)graphics.objectAtIndex((int)count)).bounds2DInView(view, orientation);
			bounds = first ? ebounds : Methods_di.DPUnionRect(bounds, ebounds);
			first = false;
		}
		return bounds;
	}
	
	//----------------------------------------------------------------------------------
	// smartObjectFromContentsOfFile
	//----------------------------------------------------------------------------------
	public DesignerSmartObject smartObjectFromContentsOfFile(NSString fileName, DPPoint point, IDesignerRenderingProtocol view)
	{
		// Only an existing file with the hof extension is imported. Any other path returns null at
		// the end without changing this document.
		if (fileName.pathExtension().isEqualToString(NSObject.ns("hof")) && System.IO.File.Exists((string)fileName))
		{
			// The file is opened as a separate document through the open-files list. Its parsed
			// dictionary is the source for the graphic and the cutting diagram.
			var								importDocument = (DesignerDocument)DesignerOpenFilesList.openFile(fileName);

			if (importDocument != null)		//there is a hof in the path specified by fileName
			{
				var		vdoc = importDocument.documentData();
				// The imported document's group-key entry is the design root that its
				// propertyListRepresentation saved. It is unflattened into a new smart object that
				// belongs to this document.
				var		value = (NSMutableDictionary)((NSDictionary)vdoc.documentDictionary()).objectForKey(Constants_DI.DesignerGroupKey);
				DesignerSmartObject graphicPlaced = (DesignerSmartObject) DesignerGraphic.unflattenGraphic(value, (DesignerDocument)document().retain());
				// The parsing scope follows the imported file's version, not this document's. A
				// missing version gives strict parsing.
				DefinitionForParserScope	scope =  (vdoc.versionData() != null && vdoc.versionData().predatesExpressionForms())
													? DefinitionForParserScope.RELAXED_PARSING : DefinitionForParserScope.STRICT_PARSING;
				
				// If unflattening fails, the method returns before anything is inserted or
				// selected, so the document is left as it was.
				if (graphicPlaced == null)
					return null;
				graphicPlaced.setIsSelectable(true);
				graphicPlaced.setIsDeleteable(true);
				// The expressions and the 3D bounds are prepared with different scopes. Bounds
				// always use BOUNDS_PARSING, whatever the file's version.
				graphicPlaced.prepareToParse(scope);
				graphicPlaced.bounds3D().prepareToParse(DefinitionForParserScope.BOUNDS_PARSING);
				// The new graphic goes in front of the design root's children, even when the view
				// is a cutting diagram. It then becomes part of the selection.
				_documentObject.insertGraphic(graphicPlaced, 0);
				_selectedItems.select(graphicPlaced);
				// The view must be a Designer3DOrientationView; the cast fails for any other
				// rendering view.
				if (((Designer3DOrientationView)view).isCuttingDiagram())
				{
					// In a cutting diagram the placed object is marked cutting-only and set as its
					// own graphic. Its follower orientation is then updated at once rather than
					// later.
					graphicPlaced.setAppearsOnlyInCuttingDiagrams(true);
					graphicPlaced.setGraphic(graphicPlaced);
					graphicPlaced.updateFollowerOrientationNow(true);
				}
				else
				{
					// Outside cutting diagrams, the imported file's cutting-diagram entry, if it
					// has one, re-initialises this document's cutting list. The follower's bounds
					// and the graphic's paths are then prepared from the imported data.
					var	docOriginal = (NSMutableDictionary)((NSDictionary)vdoc.documentDictionary()).objectForKey(Constants_DI.DesignerCuttingDiagramKey);
					if (docOriginal != null)			//to accomodate old hof's which might not have cutting diagrams
					{
						_cuttingList.initFromPropertyListRepresentation(docOriginal, _document);
						_cuttingList.prepareToParse(scope);
						Designer3DGraphic	follower = (Designer3DGraphic)graphicPlaced.follower();
						if (follower != null)
							follower.bounds3D().prepareToParse(DefinitionForParserScope.BOUNDS_PARSING);
						graphicPlaced.processPathsFromDictionary(value, _document);
					}
				}

				_cuttingList.setParent(this, true);		//in case we loaded from an old file, to eliminate the nil parent
														//connection; fixes a crash in SmartObjects menu in hierarchy window
				graphicPlaced.addInterestedDocument(_document);
				_documentObject.addInterestedDocument(importDocument);
				// The whole document is parsed after the graphic and the cutting list are in
				// place. This happens before the move, so the move and synchronisation work on
				// parsed values.
				this.parse();
												// point consists of data relative to upper left corner; convert to relative
												// to center of graphic position:
				graphicPlaced.moveTo2D(point, view);
				// Synchronises against the root of the view that received the drop, then rebuilds
				// the bill of materials for whichever root the shared inspector is currently
				// showing.
				this.synchronizeAllWith(graphicPlaced, (DesignerGroup)view.rootObject(), false);
				this.redrawBOMShowingCuttingDiagram(DesignerInspectorController.sharedInspectorController().viewingData().showsCuttingDiagram());
				
				return graphicPlaced;
			}
		}
		return null;
	}
	
	//----------------------------------------------------------------------------------
	// loadPrinterInfoFromDictionary
	//----------------------------------------------------------------------------------
	public void loadPrinterInfoFromDictionary(NSDictionary dict)
	{
		// Builds a print info in two passes. Keys handed to initWithDictionary are gathered in
		// shortDict. The rest are applied through setters afterwards, so they override anything
		// initWithDictionary set. Missing keys are left at their defaults.
		var	shortDict = NSMutableDictionary.dictionary();
		var	shortInfo = (NSPrintInfo)new NSPrintInfo().init();
		NSObject	val;

		if ((val = dict.objectForKey(NSObject.ns("NSPrintAllPages"))) != null)
			shortDict.setObject(NSNumber.numberWithInt(((NSString)val).intValue()), NSObject.ns("NSPrintAllPages"));
		if ((val = dict.objectForKey(NSObject.ns("NSSavePath"))) != null)
			shortDict.setObject((NSString)val.retain(), NSObject.ns("NSSavePath"));
		if ((val = dict.objectForKey(NSObject.ns("NSCopies"))) != null)
			shortDict.setObject(NSNumber.numberWithInt(((NSString)val).intValue()), NSObject.ns("NSCopies"));
		if ((val = dict.objectForKey(NSObject.ns("NSScalingFactor"))) != null)
			shortDict.setObject(NSNumber.numberWithInt(((NSString)val).intValue()), NSObject.ns("NSScalingFactor"));
		if ((val = dict.objectForKey(NSObject.ns("NSFirstPage"))) != null)			
			shortDict.setObject(NSNumber.numberWithInt(((NSString)val).intValue()), NSObject.ns("NSFirstPage"));
		if ((val = dict.objectForKey(NSObject.ns("NSLastPage"))) != null)
			shortDict.setObject(NSNumber.numberWithInt(((NSString)val).intValue()), NSObject.ns("NSLastPage"));
		if ((val = dict.objectForKey(NSObject.ns("NSMustCollate"))) != null)
			shortDict.setObject(NSNumber.numberWithInt(((NSString)val).intValue()), NSObject.ns("NSMustCollate"));
		// Must come before the setters below, or initWithDictionary could reset what they apply.
		shortInfo.initWithDictionary(shortDict);

		if ((val = dict.objectForKey(NSObject.ns("NSJobDisposition"))) != null)
			shortInfo.setJobDisposition((NSString)val.retain());
		if ((val = dict.objectForKey(NSObject.ns("NSPrintPaperName"))) != null)
			shortInfo.setPaperName((NSString)val.retain());
		if ((val = dict.objectForKey(NSObject.ns("NSOrientation"))) != null)
			shortInfo.setOrientation((NSPrintingOrientation)((NSString)val).intValue());
		if ((val = dict.objectForKey(NSObject.ns("NSHorizonalPagination"))) != null)
			shortInfo.setHorizontalPagination((NSPrintingPaginationMode)((NSString)val).intValue());
		if ((val = dict.objectForKey(NSObject.ns("NSVerticalPagination"))) != null)
			shortInfo.setVerticalPagination((NSPrintingPaginationMode)((NSString)val).intValue());
		if ((val = dict.objectForKey(NSObject.ns("NSHorizontallyCentered"))) != null)
			shortInfo.setHorizontallyCentered(((NSString)val).intValue() != 0 ? true : false);
		if ((val = dict.objectForKey(NSObject.ns("NSVerticallyCentered"))) != null)
			shortInfo.setVerticallyCentered(((NSString)val).intValue() != 0 ? true : false);
		if ((val = dict.objectForKey(NSObject.ns("NSBottomMargin"))) != null)
			shortInfo.setBottomMargin(((NSString)val).floatValue());
		if ((val = dict.objectForKey(NSObject.ns("NSRightMargin"))) != null)
			shortInfo.setRightMargin(((NSString)val).floatValue());
		if ((val = dict.objectForKey(NSObject.ns("NSLeftMargin"))) != null)
			shortInfo.setLeftMargin(((NSString)val).floatValue());
		if ((val = dict.objectForKey(NSObject.ns("NSTopMargin"))) != null)
			shortInfo.setTopMargin(((NSString)val).floatValue());
			
		// Replaces the document's print info as a whole instead of changing the existing one.
		_document.setPrintInfo(shortInfo);
	}

	//----------------------------------------------------------------------------------
	// init
	//----------------------------------------------------------------------------------
	public DesignerDocumentData()
	{
	}
	
	//----------------------------------------------------------------------------------
	// finalizeInitFromPropertyListRepresentation
	//----------------------------------------------------------------------------------
	//here we set the parents, the documents for the two important SOs
	//and the format additions
	public virtual void finalizeInitFromPropertyListRepresentation()
	{
		//adopt the documentObject
		setParent(null, true);
		// Both roots report changes to the owning document from here on.
		_documentObject.addInterestedDocument(_document);
		_cuttingList.addInterestedDocument(_document);
		// Sets both roots' 3D bounds to search the object for attributes first.
		_documentObject.bounds3D().setAttributeSearchesObjectFirst(true);
		_cuttingList.bounds3D().setAttributeSearchesObjectFirst(true);
		// A file without a version entry skips this parse, but synchronisation below still runs.
		if (_versionData != null)
		{
			// Files whose version predates expression forms are parsed relaxed, newer ones strict.
			prepareToParse(_versionData.predatesExpressionForms() ? DefinitionForParserScope.RELAXED_PARSING : DefinitionForParserScope.STRICT_PARSING);
			parse();
		}
		// Synchronises the design root against itself without haste, so formatting, palettes and
		// all windows are refreshed.
		synchronizeAllWith(_documentObject, _documentObject, false);
		_wasInitedFromFile = true;//needed cause it is only called when opening file
	}

	//----------------------------------------------------------------------------------
	// initFromPropertyListRepresentation
	//----------------------------------------------------------------------------------
	public override NSObject initFromPropertyListRepresentation(NSDictionary dict)
	{
		NSObject	value;
		// The counter is saved as a decimal string by propertyListRepresentation and read back
		// with intValue. "42" restores 42, and a missing key keeps the 1 set in init.
		if ((value = dict.objectForKey(Constants_DI.DesignerNextIdentifierKey)) != null)
			_nextObjectIdentifier = (uint)((NSString)value).intValue();
		// A missing version key leaves _versionData null, which turns off the parse in
		// finalizeInitFromPropertyListRepresentation.
		if ((value = dict.objectForKey(Constants_DI.DesignerDocumentVersionKey)) != null)
			_versionData = new DesignerVersion().initWithVersion((NSString)value);
		// Units are read from the units-manager key. If that key is absent, the viewing-data key
		// is read instead.
		if ((value = dict.objectForKey(Constants_DI.DesignerUnitsManagerKey)) != null)
			_unitsManager.initFromPropertyListRepresentation((NSMutableDictionary)value);
		else if ((value = dict.objectForKey(Constants_DI.DesignerViewingDataKey)) != null)
			_unitsManager.initFromPropertyListRepresentation((NSMutableDictionary)value);		//3.0b3 change
		// The cutting list is loaded before the design root. Both load into the objects created in
		// initWithinDocument, so init must have run.
		if ((value = dict.objectForKey(Constants_DI.DesignerCuttingDiagramKey)) != null)
			_cuttingList.initFromPropertyListRepresentation((NSMutableDictionary)value, _document);
		if ((value = dict.objectForKey(Constants_DI.DesignerGroupKey)) != null)
			_documentObject.initFromPropertyListRepresentation((NSMutableDictionary)value, _document);
		// Print settings are rebuilt from their string values rather than taken as stored.
		if ((value = dict.objectForKey(Constants_DI.DesignerPrintInfoKey)) != null)
			loadPrinterInfoFromDictionary((NSMutableDictionary)value);

		// Runs even when the dictionary has none of the keys, so parents, interest and
		// synchronisation are always set up.
		finalizeInitFromPropertyListRepresentation();
		return this;
	}

	
	//----------------------------------------------------------------------------------
	// loadDataRepresentation
	//called from DesignerDocument.readFromFile
	//----------------------------------------------------------------------------------
	public bool loadDataRepresentation(NSData data, NSString type)
	{
		// Only the HOF type is understood. Any other type returns false and leaves every field
		// unchanged.
		if (type.isEqualToString(Constants_DI.HOFDocumentType))
		{
			// The parsed dictionary is kept in the field so controllersArrayFromDocumentDictionary
			// can later find the saved window controllers.
			_documentDictionary = documentDictionaryFromData(data);
			this.initFromPropertyListRepresentation(_documentDictionary);
			return true;
		}
		return false;
	}

	//----------------------------------------------------------------------------------
	// stripNSPrintTimeFromString
	//----------------------------------------------------------------------------------
	public NSString stripNSPrintTimeFromString(NSString string_)
	{
		// Splits the text on the NSPrintTime key. For "a\nb NSPrintTime = x;\nc" the parts are
		// "a\nb " and " = x;\nc", which become "a" and "c" and are appended into the result.
		NSArray	messedUp = string_.componentsSeparatedByString(NSObject.ns("NSPrintTime"));

		// Exactly two parts means one occurrence. With no occurrence or several, the string is
		// returned unchanged.
		if (messedUp.count() == 2)
		{
			NSString		newline = NSObject.ns("\n");
			NSString		before = (NSString)messedUp.objectAtIndex(0);
			NSString		after = (NSString)messedUp.objectAtIndex(1);
			NSRange		crop = new NSRange(0, 0);

			 messedUp = before.componentsSeparatedByString(newline);   
			// Keeps every line of the first part except its last, which is the partial line
			// holding the start of the entry.
			crop.length = messedUp.count() - 1;
			messedUp = messedUp.subarrayWithRange(crop);
			string_ = messedUp.componentsJoinedByString(newline);

			messedUp = after.componentsSeparatedByString(newline);
			// Skips the first line of the second part, the rest of that entry's line, and keeps
			// the lines after it.
			crop.location = 1;
			crop.length = messedUp.count() - 1;
			messedUp = messedUp.subarrayWithRange(crop);
			string_ = string_.stringByAppendingString((string)messedUp.componentsJoinedByString(newline));
		}
		return string_;
	}

	//----------------------------------------------------------------------------------
	// documentDictionaryFromData
	//----------------------------------------------------------------------------------
	public NSMutableDictionary documentDictionaryFromData(NSData data)
	{
		var	str = new NSString();
		// The saved text is read as ASCII, matching the encoding HOFRepresentation writes.
		str.initWithData(data, NSStringEncoding.NSASCIIStringEncoding);
		str = stripNSPrintTimeFromString(str);//hack to fix bad parsing when file is saved with that name
		// The cleaned text is parsed as a property list and returned as the document dictionary.
		var	doc = str.propertyList();
		return doc;
	}
	
	//----------------------------------------------------------------------------------
	// finishOpeningAndNeedsDisplay
	//----------------------------------------------------------------------------------
	public NSObject finishOpeningAndNeedsDisplay(bool display)
	{
		// Controllers are made and the document registered with the application controller before
		// any window is shown.
		_document.makeWindowControllers();
		_applicationController.addDocument(_document);
		// The bill of materials starts from the design root, not from the cutting list.
		_billOfMaterials.addObjectsFromGroup(documentObject());
		if (display)
		{
		int							index;
		NSArray						controllers = _document.windowControllers();
		int							count = controllers.count();
		// With no window controllers, the loop runs once and uses the current controller instead,
		// which may also be null.
		bool						hasNoControllerViewingData = (count == 0);
		DesignerDocumentWindowController	controller = null;
		NSWindow						window = null;

		if (hasNoControllerViewingData)
			count = 1;			//test once
		for (index = 0; index < count; index++)			//iterate through all controllers
		{
			if (hasNoControllerViewingData)				//current controller loop
			{
				controller = (DesignerDocumentWindowController)this.currentController();
				if (controller != null)
					window = controller.window();
			}
			else if (controllers.count() > index)
			{
				controller = (DesignerDocumentWindowController)controllers.objectAtIndex(index);
				// The controller's window can be null. Such a controller is skipped by the window
				// test below.
				window = controller.window();		//sometimes NULL
			}

			if (window != null)
			{
				controller.showWindow(this);
				// Tiling and snapping are done without animation for each window that is shown.
				_applicationController.tileDocumentWindow(window, false);	//don't animate 'cause file is just opened
				_applicationController.snapWindow(window, false);		//don't animate
				// A controller numbered 0 or less, such as the first one numbered by
				// nextWindowIdentifier or stored at slot 0 by saveControllers, becomes current and
				// triggers a full synchronisation.
				if (controller.identifier() <= 0)
				{
					setCurrentController(controller);
					this.synchronizeAllWith(_documentObject, _documentObject, false);
				}
			}
		}
		}
		// Undo history is cleared so nothing done while opening can be undone.
		_document.undoManager().removeAllActions();
		return _document;
	}

	//----------------------------------------------------------------------------------
	// applyStationeryWithPath
	//----------------------------------------------------------------------------------
	public void applyStationeryWithPath(NSString path)
	{
		// The file name is saved first because reading the stationery goes through the document's
		// file reading, and the name is restored afterwards.
		NSString		_filename = _document.fileName();
			// Save old values for objects we are going to lose. After the read they
			// will be overridden.
		DesignerSmartObject	oldGraphic = _documentObject;
		DesignerGroup			oldCuttingList = _cuttingList;
		DesignerGraphic		prototype = _prototypeGraphic;
			// Read in the new stationery, which will lose the objects we
			// were holding on to - better clean this up! It is read into this data, which
			// the document keeps, with the fresh root objects and units of a blank one.
		DesignerDocumentData	blank = (DesignerDocumentData)new DesignerDocumentData().initWithinDocument(_document);
		setDocumentObject(blank.documentObject());
		setCuttingList(blank.cuttingList());
		_unitsManager = blank.unitsManager();
		// Reads the stationery as a HOF file into the document, through the loading path that
		// fills the roots installed just above.
		_document.readFromFile(path, Constants_DI.HOFDocumentType);
			// OK, we have the new stationery set up, carry over old values.
		setDocumentObject(oldGraphic);
		// The original design root and cutting list go back in place, which drops the roots just
		// read. The units manager read from the stationery stays.
		setCuttingList(oldCuttingList);
		setPrototypeGraphic(prototype);
			// Now things should be back to the way they were before stationery was applied,
			// once they are synchronized again (the read synchronized the blank's objects)
		synchronizeAllWith(_documentObject, _documentObject, false);
		
		// Restores the name saved at the start so the document keeps its own file name.
		_document.setFileName(_filename);
			// A bit of a hack to make things be right sized.
		if (_currentController != null)
		{
			// The current controller reloads its cached values and handles a resize with a null
			// notification, so its views fit the restored content.
			_currentController.initFromCachedValues();
			_currentController.windowDidResize(null);
		}
			// The design and the controls are shown in the stationery's units.
		_banners.setupUnitsManager();
		// Palettes and unit displays are refreshed after the banners pick up the new units
		// manager.
		_banners.updateAllPalettes();
		_banners.updateForUnitsChange();
		
			//this is done on invalidate... this is for the other flags
		setAllowsRedraw(true);
	}

	
	//----------------------------------------------------------------------------------
	// insertPropertyListRepresentationForController
	//----------------------------------------------------------------------------------
	public void insertPropertyListRepresentationForController(DesignerDocumentWindowController controller, NSMutableArray array, int index)
	{
		int		count = array.count();
		// The controller is renumbered to its slot, and its title updated, only when the two
		// differ.
		if (index != controller.identifier())
		{
			controller.setIdentifier(index);
			controller.updateTitle();
		}

		NSDictionary	dict = controller.propertyListRepresentation();
		
		// An index equal to the array's count appends. A smaller index replaces the entry in that
		// slot. With 2 entries, index 2 appends and index 0 overwrites the first, so the index
		// must not exceed the count.
		if (index == count)
			array.insertObject(dict, index);
		else
			array.replaceObjectAtIndex(index, dict);
	}

	//----------------------------------------------------------------------------------
	// controllersArrayFromDocumentDictionary
	//----------------------------------------------------------------------------------
	public NSMutableArray controllersArrayFromDocumentDictionary()
	{
		// Looks up the saved controller array in the current document dictionary.
		NSMutableArray	controllers = (_documentDictionary != null)
									? (NSMutableArray)_documentDictionary.objectForKey(Constants_DI.DesignerControllersKey) : null;

		// When missing, an empty array is created and stored under the controllers key. If there
		// is no dictionary at all, the new array is returned without being stored.
		if (controllers == null)
		{
			controllers = NSMutableArray.array();
			if (_documentDictionary != null)
				_documentDictionary.setObject(controllers, Constants_DI.DesignerControllersKey);
		}
		return controllers;
	}

	//----------------------------------------------------------------------------------
	// saveControllers
	//----------------------------------------------------------------------------------
	public void saveControllers()
	{
		NSMutableArray	controllers = controllersArrayFromDocumentDictionary();
		NSArray			controllers1 = _document.windowControllers();
		int					count = controllers1.count();
		
		// With no window controllers, the current controller is stored at slot 0 of the array.
		if (count == 0)
		{
			insertPropertyListRepresentationForController(_currentController, controllers, 0);		// the 0 is bogus, but
																							// willy nilly cause we need the count to be zero
		}
		else
		{
			// Controllers are written in window-controller order, and their identifiers are
			// renumbered 0 to count-1 to match their slots.
			for (int index = 0; index < count; index++)
			{
				DesignerDocumentWindowController	controller = (DesignerDocumentWindowController)controllers1.objectAtIndex(index);
				insertPropertyListRepresentationForController(controller, controllers, index);
			}
		}
	}

	//----------------------------------------------------------------------------------
	// propertyListRepresentation
	//----------------------------------------------------------------------------------
	public override NSMutableDictionary propertyListRepresentation()
	{
		// A new dictionary replaces the previous one on every call. Anything not written here,
		// such as stale controller entries, is dropped.
		_documentDictionary = NSMutableDictionary.dictionary();					// Purge old representation, if any
		_documentDictionary.setObject(_unitsManager.propertyListRepresentation(), Constants_DI.DesignerUnitsManagerKey);
		_documentDictionary.setObject(_documentObject.propertyListRepresentation(), Constants_DI.DesignerGroupKey);
		// The cutting list is saved in simplified form, while the design root is saved in full.
		_documentDictionary.setObject(_cuttingList.simplifiedPropertyListRepresentation(), Constants_DI.DesignerCuttingDiagramKey);
		// The empty array placed here is the one saveControllers fills through
		// controllersArrayFromDocumentDictionary.
		_documentDictionary.setObject(NSMutableArray.array(), Constants_DI.DesignerControllersKey);		// to accomodate crash in -initFromPLR:, will be reassigned in saveControllers
		// Every save stamps the current version constant. On reload this makes the file count as
		// not predating expression forms.
		_documentDictionary.setObject(Constants_DI.DesignerCurrentDocumentVersion, Constants_DI.DesignerDocumentVersionKey);
		_documentDictionary.setObject(_document.printInfo().dictionary(), Constants_DI.DesignerPrintInfoKey);
		// Stored as a decimal string so initFromPropertyListRepresentation can read it back with
		// intValue.
		_documentDictionary.setObject(NSString.stringWithFormat("{0}", _nextObjectIdentifier),
														Constants_DI.DesignerNextIdentifierKey);

		// Must run after the dictionary above exists, because it writes into that dictionary's
		// controllers array.
		saveControllers();

		return _documentDictionary;
	}

	//----------------------------------------------------------------------------------
	// documentDictionaryFromDocument
	//----------------------------------------------------------------------------------
	public NSMutableDictionary documentDictionaryFromDocument()
	{
												// Ensure that unitsManager has been parsed
		this.unparse(_unitsManager);
		
		// The unparse above runs first so the units manager's state is up to date before the
		// dictionary is built.
		return this.propertyListRepresentation();
	}

	//----------------------------------------------------------------------------------
	// documentDictionary
	//----------------------------------------------------------------------------------
	public NSMutableDictionary documentDictionary()
	{
		return _documentDictionary;
	}

	//----------------------------------------------------------------------------------
	// description
	//----------------------------------------------------------------------------------
	public override NSString description()
	{
		// Describes the dictionary from the last load or save, not the live objects.
		return _documentDictionary.description();
	}
	
	//----------------------------------------------------------------------------------
	// HOFRepresentation
	//----------------------------------------------------------------------------------
	public NSData HOFRepresentation()
	{
		NSMutableDictionary	doc = documentDictionaryFromDocument();
		// The dictionary's description is its text property-list form, the same form
		// documentDictionaryFromData parses.
		NSString					propertyListString = doc.description();

		// Encoded as ASCII to match the decoding in documentDictionaryFromData.
		return propertyListString.dataUsingEncoding(NSStringEncoding.NSASCIIStringEncoding);
	}
	
	//----------------------------------------------------------------------------------
	// TIFFRepresentation
	//----------------------------------------------------------------------------------
	public NSData TIFFRepresentation()
	{
		Vector						graphics = this.graphics();
		// Bounds come from the drawing bounds of the top-level graphics, computed with a null
		// view.
		NSRect						bounds = Methods_di.DPConvertDPToNSRect(drawing2DBoundsForGraphics(graphics, null));
		uint						count = (uint)graphics.count();
		
		// An empty bounding rectangle, for example with no graphics, gives null instead of an
		// image.
		if (Methods_NS.NSIsEmptyRect(bounds))
			return null;
			
		// The image is exactly the size of the bounds and flipped, so its y axis runs downward
		// like the bounds.
		var	image = new NSImage().initWithSize(bounds.size);
		image.setFlipped(true);
		image.lockFocus();
		NSData	result;

		{
		DesignerGraphic					graphic;
		NSAffineTransform				transform;
		NSGraphicsContext					gc = NSGraphicsContext.currentContext();
		transform = NSAffineTransform.transform();	//ie Matrix.forTranslation
		// Translating by minus the origin moves the bounds' corner to the image's (0,0). Bounds at
		// origin (50,20) put a point at (60,25) at (10,5) in the image.
		transform.translateXBy(-bounds.origin.x,-bounds.origin.y);
		transform.concat();			//ie Matrix.concat
		// Visits the graphics from last to first. Each step saves the graphics state, clips to
		// that graphic's drawing bounds and restores the state.
		while (count-- > 0)
		{
			graphic = (DesignerGraphic)graphics.objectAtIndex((int)count);
			gc.saveGraphicsState();
			NSBezierPath.clipRect(Methods_di.DPConvertDPToNSRect(graphic.drawing2DBoundsInView(null)));
			gc.restoreGraphicsState();
		}
		}
		image.unlockFocus();
		// Focus is unlocked before the TIFF data is taken, and the image is released afterwards
		// because this method created it.
		result = image.TIFFRepresentation();
		image.release();
		return result;
	}

	//----------------------------------------------------------------------------------
	// PDFRepresentation
	//----------------------------------------------------------------------------------
	public NSData PDFRepresentation()
	{
		return new NSData();
	}
	
	//----------------------------------------------------------------------------------
	// dataRepresentationOfType
	//----------------------------------------------------------------------------------
	public NSData dataRepresentationOfType(NSString type)
	{
		// Chooses the encoder by type: HOF text, TIFF or PDF. Any other type returns null.
		if (type.isEqualToString(Constants_DI.HOFDocumentType))
			return HOFRepresentation();
		else if (type.isEqualToString(Constants_NS.NSTIFFPboardType))
			return TIFFRepresentation();
		else if (type.isEqualToString(Constants_NS.NSPDFPboardType))
			return PDFRepresentation();
		else
			return null;
	}
	
	//----------------------------------------------------------------------------------
	// initWithinDocument - this initializes a blank document
	//----------------------------------------------------------------------------------
	public override DesignerNode initWithinDocument(DesignerDocument document)
	{
		// Sets up a blank document. The other fields and methods depend on what is created here.
		base.init();
		// The document must be set before the roots below are created, because several are
		// initialised within it.
		_document = (DesignerDocument)document.retain();		//document should be assigned before allocation and init. Other ivars.
		//set up the required ivars
		_gridRect = (DesignerGridRect)(new DesignerGridRect().init().retain());
		_cuttingList = (DesignerGroup)new DesignerGroup().initWithinDocument(_document).retain();
		_unitsManager = (DesignerUnitsManager)new DesignerUnitsManager().init().retain();
		_selectedItems = (DesignerSelection)new DesignerSelection().init().retain();
		_documentObject = (DesignerSmartObject)new DesignerSmartObject().initAsDoc(_document).retain();
		// The bill of materials is created here but not retained, unlike the other helpers.
		// dealloc still releases it.
		_billOfMaterials = (DesignerBOM)new DesignerBOM().init();
		
		_applicationController = (DesignerApplicationController)NSDocumentController.sharedDocumentController();
		_banners = DesignerBannersController.sharedBannersController();
		// A blank document's prototype is its design root.
		_prototypeGraphic = _documentObject;
		// The cutting list is made a root of the document, limited to cutting diagrams, and named
		// with the cutting-diagram key as its object value.
		_cuttingList.setupAsRootObjectOfDocument(_document);
		_cuttingList.setAppearsOnlyInCuttingDiagrams(true);
		_cuttingList.setObjectValue(Constants_DI.DesignerCuttingDiagramKey);
		// Both roots get this object as their parent, the same link the setParent override keeps.
		_cuttingList.setParent(this, true);
		_documentObject.setParent(this, true);
		_isInCuttingDiagramMode = false;
		_wasInitedFromFile = false;

		// Title numbering, view ids and object names start at 1, while window ids start at 0. With
		// this, the first window numbered through nextWindowIdentifier gets 0 and becomes current
		// on open.
		_identifier = 1;
		_nextViewIdentifier = 1;
		_nextObjectIdentifier = 1;
		_nextWindowIdentifier = 0;

		return this;
	}
	
	//----------------------------------------------------------------------------------
	// dealloc
	//----------------------------------------------------------------------------------
	public override void dealloc()
	{
		// Stops notifications to this object before the retained roots and helpers are released.
		NSNotificationCenter.defaultCenter().removeObserver(this);

		_cuttingList.release();
		_billOfMaterials.release();
		_documentObject.release();
		_selectedItems.release();
		_gridRect.release();
		base.dealloc();
	}
	
	//----------------------------------------------------------------------------------
	// setDefaultSizeForRootObjects
	//----------------------------------------------------------------------------------
	public void setDefaultSizeForRootObjects()
	{
		// Only a document with no top-level graphics is resized. A non-empty one is left alone.
		if (this.graphics().count() == 0)
		{
			// The size is 72 times the zoom factor of the current controller's 2D view, so a zoom
			// of 1.5 gives 108. A current controller must be set.
			var	managableSize = _currentController.relevant2DView().geometry().zoomFactor()*72;
			_documentObject.setSizeFromLengthAndMoveToCenter(managableSize);
			// Both roots get the same size and are centred.
			_cuttingList.setSizeFromLengthAndMoveToCenter(managableSize);			
		}
	}

	//----------------------------------------------------------------------------------
	// unitsManager
	//----------------------------------------------------------------------------------
	public override DesignerUnitsManager unitsManager()
	{
		return _unitsManager;
	}
	
	//----------------------------------------------------------------------------------
	// cuttingList
	//----------------------------------------------------------------------------------
	public DesignerGroup cuttingList()
	{
		return _cuttingList;
	}
	
	//----------------------------------------------------------------------------------
	// setCuttingList
	//----------------------------------------------------------------------------------
	public void setCuttingList(DesignerGroup cuttingList)
	{
		_cuttingList = cuttingList;
	}
	
	//----------------------------------------------------------------------------------
	// setIsInCuttingDiagramMode
	//----------------------------------------------------------------------------------
	public bool setIsInCuttingDiagramMode(bool isInCuttingDiagramMode)
	{
		// Returns the previous mode so a caller can switch temporarily and then restore it.
		bool		prior = _isInCuttingDiagramMode;
		
		_isInCuttingDiagramMode = isInCuttingDiagramMode;
		return prior;
	}
	
	//----------------------------------------------------------------------------------
	// isInCuttingDiagramMode
	//----------------------------------------------------------------------------------
	public bool isInCuttingDiagramMode()
	{
		return _isInCuttingDiagramMode;
	}

	//----------------------------------------------------------------------------------
	// bounds3DForGraphics
	//----------------------------------------------------------------------------------
	public ThreeDBlock bounds3DForGraphics(Vector graphics)
	{
		// Starts from a fresh block. With no graphics, that block is the result.
		var					bounds = (ThreeDBlock)new ThreeDBlock().init();
		uint				count = (uint)graphics.count();
		bool				first = true;
		
		while (count-- > 0)
		{
			var	graphic = (DesignerGraphic)graphics.objectAtIndex((int)count);
			var	graphicbounds = graphic.bounds3D();
			// The first graphic visited, the last in the vector, seeds the block by having its
			// values copied in. The others are merged with unionWith, so no graphic's own bounds
			// object is changed.
			if (first)
			{
				bounds.setValuesFrom(graphicbounds);
				first = false;
			}
			else
				bounds.unionWith(graphicbounds);
		}
		return bounds;
	}
	
	//----------------------------------------------------------------------------------
	// bounds2DForGraphics_forOrientation_inView
	//----------------------------------------------------------------------------------
	public DPRect bounds2DForGraphics_forOrientation_inView(Vector graphics, char orientation, IDesignerRenderingProtocol view)
	{
		// Same last-to-first walk and seeding as bounds2DForGraphics. Each element must be a
		// Designer3DGraphic, and an empty vector returns default(DPRect).
		uint						count = (uint)graphics.count();
		bool						first = true;
		DPRect						bounds = default(DPRect);
		DPRect						ebounds;

		while (count-- > 0)
		{
			ebounds = ((Designer3DGraphic)graphics.objectAtIndex((int)count)).bounds2DInView(view, orientation);
			bounds = first ? ebounds : Methods_di.DPUnionRect(bounds, ebounds);
			first = false;
		}
		return bounds;
	}
	
	//----------------------------------------------------------------------------------
	// bounds2DForGraphics_inView
	//----------------------------------------------------------------------------------
	public DPRect bounds2DForGraphics_inView(Vector graphics, IDesignerRenderingProtocol view)
	{
		// Unions bounds2DInView without an orientation, so elements only need to be
		// DesignerGraphic. An empty vector returns default(DPRect).
		uint						count = (uint)graphics.count();
		bool						first = true;
		DPRect						bounds = default(DPRect);
		DPRect						ebounds;

		while (count-- > 0)
		{
			ebounds = ((DesignerGraphic)graphics.objectAtIndex((int)count)).bounds2DInView(view);
			bounds = first ? ebounds : Methods_di.DPUnionRect(bounds, ebounds);
			first = false;
		}
		return bounds;
	}
	
	//----------------------------------------------------------------------------------
	// drawing2DBoundsForGraphics
	//----------------------------------------------------------------------------------
	public DPRect drawing2DBoundsForGraphics(Vector graphics, IDesignerRenderingProtocol view)
	{
		// Unions each graphic's drawing bounds, which is what TIFFRepresentation sizes its image
		// from. An empty vector returns default(DPRect).
		uint						count = (uint)graphics.count();
		bool						first = true;
		DPRect						bounds = default(DPRect);
		DPRect						ebounds;

		while (count-- > 0)
		{
			ebounds = ((DesignerGraphic)graphics.objectAtIndex((int)count)).drawing2DBoundsInView(view);
			bounds = first ? ebounds : Methods_di.DPUnionRect(bounds, ebounds);
			first = false;
		}
		return bounds;
	}
	
	//----------------------------------------------------------------------------------
	// appropriateWindowForDocModalOperations
	//----------------------------------------------------------------------------------
	public NSWindow appropriateWindowForDocModalOperations()
	{
		NSArray						controllers = _document.windowControllers();
		uint						count, index;
		NSWindow						window = null;

		count = (uint)controllers.count();
		// Returns the window of the first controller that has one, or null when no controller has
		// a window.
		for (index = 0; index < count; index++)
			if ((window = ((NSWindowController)controllers.objectAtIndex((int)index)).window()) != null)
				break;
		return window;
	}
	
	//----------------------------------------------------------------------------------
	// printWithController
	//----------------------------------------------------------------------------------
	public void printWithController(DesignerDocumentWindowController controller, bool showPrintPanel)
	{
		char							type = '0';
		bool							is2D_View = false, is3D_View = false;
		DesignerGroup						printThis = null;
		NSWindow						window = null;
		DesignerViewingData				uicc_vd = null;
		// Printing runs only while the active license is valid; otherwise the method does nothing.
		if (DesignerLicensesManager.activeLicenseIsValid())
		{

		if (controller != null)
		{
			uicc_vd = controller.viewingData();
			// The viewing data's view type picks what gets printed: '2' and '3' for the design
			// views, 'M' for materials, 'D' for the hierarchy.
			type = uicc_vd.viewType();
			is2D_View = (type == '2');
			is3D_View = (type == '3');
			// A cutting-diagram view prints the cutting list, except in 3D, where the design root
			// is printed.
			printThis = (uicc_vd.showsCuttingDiagram() && type != '3') ? _cuttingList : _documentObject;
			window = controller.window();
		}
		NSPrintInfo	info = _document.printInfo();
		NSScrollView	sv = null;
		NSView			view = null;
		DesignerPrintable3DView	doc = null;

		// With a null controller the type stays '0'. No case matches, so no view is created.
		switch(type)
		{
			case '2':
			case '3':  //conversion to new C# Panel class
				// For 2D and 3D a separate printable view is built on a new panel, and vertical
				// pagination is set to clip.
				view = new DesignerPrintable3DView(new System.Windows.Forms.Panel(), (NSWindow)null);
				info.setVerticalPagination(NSPrintingPaginationMode.NSPrintingPaginationModeClip);
				break;
			case 'M':
				// The materials and hierarchy views are printed in place with automatic vertical
				// pagination, since their content can run long.
				view = controller.materialsController().billOfMaterialsView();
				info.setVerticalPagination(NSPrintingPaginationMode.NSPrintingPaginationModeAutomatic);
				break;
			case 'D':
				view = controller.objectHierarchyController().objectHierarchyView();
				info.setVerticalPagination(NSPrintingPaginationMode.NSPrintingPaginationModeAutomatic);
				break;
		}
		// Horizontal pagination is set to clip for every type.
		info.setHorizontalPagination(NSPrintingPaginationMode.NSPrintingPaginationModeClip);
		NSRect			paperSize;			//Careful if we ever print something that prints to multiple pages!
		NSSize			size = info.imageablePageBounds().size;
		// The page's imageable area, placed at (0,0), is the frame for the printable view.
		paperSize = Methods_NS.NSMakeRect(0, 0, size.width, size.height);
		if (view != null)
			sv = view.enclosingScrollView();

		if (is2D_View || is3D_View)			//this code 'simulates' printing in the document
		{
			doc = (DesignerPrintable3DView)view;
			switch(type)
			{
				case '2':
					// The printable view is initialised with the paper frame, the 3D view's pixel
					// format and the view class that does the drawing.
					doc.initWithFrame(paperSize, controller.threeDView().pixelFormat(), typeof(Designer2DView));
					break;
				case '3':
					doc.initWithFrame(paperSize, controller.threeDView().pixelFormat(), typeof(Designer3DView));
					break;
			}
			doc.setIdentifier(0);		//avoids log message for unhit identifier by simulated document window
			if (controller != null)
				doc.setGeometry(controller.geometry());
			if (uicc_vd != null)		// sometimes uicc_vd is null?
				doc.setViewingData(uicc_vd);
			doc.setDocument(_document);
			if (is2D_View)
				printThis.set2DBoundsNeedUpdating(true, true, false);
		}
		
		NSPrintOperation	printOp;
			
		printOp = NSPrintOperation.printOperationWithView (view, info);
		printOp.setShowPanels(showPrintPanel);
		// With a window, the print runs modally for that window. Without one, it runs as a
		// standalone operation.
		printOp.setCanSpawnSeparateThread(true);
		if (window != null)
			printOp.runOperationModalForWindow (window, this, null, (NSObject)view);
		else
			printOp.runOperation();
		if (sv != null)
			sv.setDocumentView(view);
		if (is2D_View || is3D_View)	//if reinitialized, more has to be undone than setting paperSize back
		{
			// The printable view built above is released once printing is done.
			view.release();
			if (is2D_View)
				printThis.set2DBoundsNeedUpdating(true, true, true);
		}
		}
	}
	
	//----------------------------------------------------------------------------------
	// wasInitedFromFile
	//----------------------------------------------------------------------------------
	public bool wasInitedFromFile()
	{
		return _wasInitedFromFile;
	}
	
	//----------------------------------------------------------------------------------
	// gridRect
	//----------------------------------------------------------------------------------
	public DesignerGridRect gridRect()
	{
		return _gridRect;
	}
	
	//----------------------------------------------------------------------------------
	// dimensionsAreAllowed
	//----------------------------------------------------------------------------------
	public override bool dimensionsAreAllowed()
	{
		return true;
	}
	
	//----------------------------------------------------------------------------------
	// isSelectable
	//----------------------------------------------------------------------------------
	public bool isSelectable()
	{
		return false;
	}
	
	//----------------------------------------------------------------------------------
	// selectedItems
	//----------------------------------------------------------------------------------
	public DesignerSelection selectedItems()
	{
		return _selectedItems;
	}
	
	//----------------------------------------------------------------------------------
	// shrinkGroupToFit
	//----------------------------------------------------------------------------------
	public bool shrinkGroupToFit()
	{
		// Both roots are always shrunk, because |= evaluates its right side even when result is
		// already true. The document is then evaluated.
		bool	result = _documentObject.shrinkGroupToFit();

		result |= _cuttingList.shrinkGroupToFit();
		evaluate();
		return result;
	}
	
	//----------------------------------------------------------------------------------
	// set2DBoundsNeedUpdating
	//----------------------------------------------------------------------------------
	public bool set2DBoundsNeedUpdating(bool bounds2DNeedUpdating, bool recursivelyDown, bool recursivelyUp)
	{
		// recursivelyUp is not passed on, because nothing sits above the two roots. The result is
		// true if either root reports true.
		bool	result = _documentObject.set2DBoundsNeedUpdating(bounds2DNeedUpdating, recursivelyDown, false);

		result |= _cuttingList.set2DBoundsNeedUpdating(bounds2DNeedUpdating, recursivelyDown, false);
		return result;
	}

	//this does what this implies over the document, _cuttingList, _documentObject - direct change (like
	//an outlet changing the representation doesn't work on those). asks for viewing mode change
	//----------------------------------------------------------------------------------
	// updateForChanges
	//----------------------------------------------------------------------------------
	public override void updateForChanges()
	{
		_documentObject.updateForChanges();
		_cuttingList.updateForChanges();
	}
	
	//----------------------------------------------------------------------------------
	// setParent
	//----------------------------------------------------------------------------------
	public override void setParent(DesignerNode parent, bool flag)
	{
		// The parent argument is ignored. Both roots are always parented to this object with the
		// given flag.
		_documentObject.setParent(this,flag);
		_cuttingList.setParent(this,flag);
	}

	//----------------------------------------------------------------------------------
	// attributesPerformSelector
	//----------------------------------------------------------------------------------
	public override bool attributesPerformSelector(SEL sel, NSObject obj, PropagatingFlags propagateTo)
	{
		// The selector is applied to both roots, and the result is true if either reports true.
		bool		result = _documentObject.attributesPerformSelector(sel, obj, propagateTo);

		result |= _cuttingList.attributesPerformSelector(sel, obj, propagateTo);
		return result;
	}
	
	//----------------------------------------------------------------------------------
	// attributesPerformSelector
	//----------------------------------------------------------------------------------
	public override void attributesPerformSelector(SEL sel, int value, PropagatingFlags propagateTo)
	{
		_documentObject.attributesPerformSelector(sel, value, propagateTo);
		_cuttingList.attributesPerformSelector(sel, value, propagateTo);
	}

	//there are no parents!
	//----------------------------------------------------------------------------------
	// shrinkToFitUpward
	//----------------------------------------------------------------------------------
	public override DesignerGroup shrinkToFitUpward()
	{
		// Reverse-parses the document and returns null, since there is no parent group to shrink
		// into.
		this.reverseParse();
		return null;
	}

	//----------------------------------------------------------------------------------
	// display
	//----------------------------------------------------------------------------------
	public void display()
	{
		// Walks the window controllers from last to first and acts only on those that are document
		// window controllers.
		NSArray	controllers = _document.windowControllers();
		int			num = controllers.count();
		
		while (num-- > 0)
		{
			NSObject			controller = controllers.objectAtIndex(num);
			if (controller.isKindOfClass(typeof(DesignerDocumentWindowController)))
			{
				DesignerDocumentWindowController doc = (DesignerDocumentWindowController)controller;
				doc.display();
			}
		}
	}
	
	//----------------------------------------------------------------------------------
	// setNeedsDisplay
	//----------------------------------------------------------------------------------
	public void setNeedsDisplay(bool flag)
	{
		NSArray	controllers = _document.windowControllers();
		int			num = controllers.count();
		
		while (num-- > 0)
		{
			NSObject			controller = controllers.objectAtIndex(num);
			if (controller.isKindOfClass(typeof(DesignerDocumentWindowController)))
			{
				DesignerDocumentWindowController doc = (DesignerDocumentWindowController)controller;
				doc.setNeedsDisplay(flag);
			}
		}
	}
	
	//----------------------------------------------------------------------------------
	// setAllowsRedraw
	//----------------------------------------------------------------------------------
	public void setAllowsRedraw(bool flag)
	{
		NSArray	controllers =  _document.windowControllers();
		int			num = controllers.count();
		
		while (num-- > 0)
		{
			NSObject			controller = controllers.objectAtIndex(num);
			if (controller.isKindOfClass(typeof(DesignerDocumentWindowController)))
			{
				DesignerDocumentWindowController doc = (DesignerDocumentWindowController)controller;
				doc.setAllowsRedraw(flag);
			}
		}
	}
		
	//----------------------------------------------------------------------------------
	// invalidateCaches
	//----------------------------------------------------------------------------------
	public virtual void invalidateCaches()
	{
		NSArray						controllers = _document.windowControllers();
		int							count = controllers.count();
		DesignerDocumentWindowController	controller;

		while (count-- > 0)
		{
			// Unlike the methods above, every controller is cast without a type check.
			controller = (DesignerDocumentWindowController)controllers.objectAtIndex(count);
			controller.invalidateCaches();
		}
	}
		
	//----------------------------------------------------------------------------------
	// updateOrigin2D
	//----------------------------------------------------------------------------------
	public void updateOrigin2D()
	{
		NSArray	controllers = _document.windowControllers();
		int			num = controllers.count();
		
		while (num-- > 0)
		{
			NSObject			controller = controllers.objectAtIndex(num);
			if (controller.isKindOfClass(typeof(DesignerDocumentWindowController)))
			{
				DesignerDocumentWindowController doc = (DesignerDocumentWindowController)controller;
				doc.updateOrigin2D();
			}
		}
	}
	
	//----------------------------------------------------------------------------------
	// invalidateGraphic
	//----------------------------------------------------------------------------------
	public void invalidateGraphic(DesignerNode graphic)
	{
		// Graphics from other documents are ignored.
		if (graphic.document() == _document)
		{
			NSArray	controllers = _document.windowControllers();
			int							num = controllers.count();
			
			while (num-- > 0)
			{
				NSObject			controller = controllers.objectAtIndex(num);
				if (controller.isKindOfClass(typeof(DesignerDocumentWindowController)))
				{
					DesignerDocumentWindowController doc = (DesignerDocumentWindowController)controller;
					doc.invalidateGraphic(graphic);
				}
			}
		}
	}
	
	//our invalidations need to stop the views if they're not necessary, in optimization
	//----------------------------------------------------------------------------------
	// invalidateAllDesignWindowsWithHaste
	//----------------------------------------------------------------------------------
	public void invalidateAllDesignWindowsWithHaste(bool haste)
	{
		NSArray	controllers = _document.windowControllers();
		int			num = controllers.count();
		DesignerDocumentWindowController			controller;
		IDesignerRenderingProtocol		rootView;
		while (num-- > 0)
		{
			controller = (DesignerDocumentWindowController)controllers.objectAtIndex(num);
			rootView = controller.relevantView();
			// Without haste, each controller's 2D frame is updated and the bill of materials
			// rebuilt for that controller's cutting-diagram setting.
			if (!haste)
			{
				controller.relevant2DView().updateFrame();
				this.redrawBOMShowingCuttingDiagram(controller.viewingData().showsCuttingDiagram());
			}//this says to invalidate the graphic without asking... nothing else used to do this
			// Each controller's relevant view invalidates its own root object, passing the haste
			// flag on.
			rootView.invalidateGraphic((DesignerGraphic)rootView.rootObject(), haste);
		}
	}

	//----------------------------------------------------------------------------------
	// synchronizeAllWith
	//----------------------------------------------------------------------------------
	//ok, we're synchronizing the controllers views, we're setting rootObject (doc), etc...
	//with mostly parses and reverse parses... reverse parsing the given graphic should
	//change positions of smart points or ask for an invalidate redraw, etc...
	//haste flag skips the formatting and palette updates and is passed on to the invalidation
	public void	synchronizeAllWith(DesignerGraphic graphic, DesignerGroup rootObject, bool haste)
	{
		// With a null graphic, only the repeaters, units, formatting, palettes and invalidation
		// steps below run.
		if (graphic != null)
		{
				// if this call has been done while we're under resizing of repeaters inside the graphic..
				// no problem, since when system will resize all the ops, will check for the graphi
				// in tree horizontally (not reverseparsing anymore?)
			graphic.reverseParseGraphic();					// done first for all views
			graphic.evaluateContainedGraphics();
			graphic.resizeRepeatsToMatchFirstRepeat();			//done second for all views
		}
		_documentObject.updateRepeaters();			// and done last; system has been made robust enough to tolerate
// has to be here, otherwise, some repeated objects with sizes depending in inner stuff are not updated
		if (graphic != null)
			graphic.shrinkToFitUpward();
		// The root's follower orientation is updated. The cutting list's follower groups are
		// shrunk too, unless the root is the cutting list itself.
		if (rootObject != null)
		{
			rootObject.updateFollowerOrientationNow(false);
			if (!rootObject.isEqualTo(_cuttingList))
				_cuttingList.scanAndShrinkGroupsOfFollowersToFitUpward();
		}
		// The units manager is unparsed on every call. Formatting, non-graphic dimension views and
		// the views palette are updated only without haste.
		unparse(_unitsManager);
		if (!haste)
		{
			applyFormatter(_unitsManager);
			if (rootObject != null)
				rootObject.updateDimensionsInNonGraphicsViews();
			_banners.updateViewsPalette();
		}
		if (graphic != null)
			graphic.setOkayToRecomputeStairCount();
		// Invalidation comes last so every window redraws from the fully updated state.
		invalidateAllDesignWindowsWithHaste(haste);
	}
	
	//----------------------------------------------------------------------------------
	// ones
	//----------------------------------------------------------------------------------
	public static NSString ones(int digit)
	{
		// Maps 0 to 18 to capitalised words. Any other value, 19 included, falls through to
		// "Nineteen".
		switch(digit)
		{
			case 0: return NSObject.ns("Zero");
			case 1: return NSObject.ns("One");
			case 2: return NSObject.ns("Two");
			case 3: return NSObject.ns("Three");
			case 4: return NSObject.ns("Four");
			case 5: return NSObject.ns("Five");
			case 6: return NSObject.ns("Six");
			case 7: return NSObject.ns("Seven");
			case 8: return NSObject.ns("Eight");
			case 9: return NSObject.ns("Nine");
			case 10: return NSObject.ns("Ten");
			case 11: return NSObject.ns("Eleven");
			case 12: return NSObject.ns("Twelve");
			case 13: return NSObject.ns("Thirteen");
			case 14: return NSObject.ns("Fourteen");
			case 15: return NSObject.ns("Fifteen");
			case 16: return NSObject.ns("Sixteen");
			case 17: return NSObject.ns("Seventeen");
			case 18: return NSObject.ns("Eighteen");
		}
		return NSObject.ns("Nineteen");
	}

	//----------------------------------------------------------------------------------
	// tens
	//----------------------------------------------------------------------------------
	public static NSString tens(int digit)
	{
		// Maps 1 to 8 to tens words. Any other digit falls through to "Ninety".
		switch(digit)
		{
			case 1: return NSObject.ns("Ten");
			case 2: return NSObject.ns("Twenty");
			case 3: return NSObject.ns("Thirty");
			case 4: return NSObject.ns("Fourty");
			case 5: return NSObject.ns("Fifty");
			case 6: return NSObject.ns("Sixty");
			case 7: return NSObject.ns("Seventy");
			case 8: return NSObject.ns("Eighty");
		}
		return NSObject.ns("Ninety");
	}
	
	//----------------------------------------------------------------------------------
	// spelledOutNumber
	//----------------------------------------------------------------------------------
	public static NSMutableString spelledOutNumber(int value)		//range 0..999
	{
		// Values below 20 go straight to ones. For example, 13 gives "Thirteen".
		if (value < 20)
			return NSMutableString.stringWithFormat("{0}", ones(value));
		else
		{
			// For 357, tensDigit is 35 % 10 = 5 and onesDigit is 7.
			int	tensDigit = value / 10 % 10;
			int	onesDigit = value % 10;
			
			// Two-digit values join the words with no separator: 56 gives "FiftySix", and 30 gives
			// "Thirty".
			if (value < 100)
			{
				if (onesDigit != 0)
					return NSMutableString.stringWithFormat("{0}{1}", tens(tensDigit), ones(onesDigit));
				else
					return NSMutableString.stringWithFormat("{0}", tens(tensDigit));
			}

			if (onesDigit != 0)
				if (tensDigit > 1)
					return NSMutableString.stringWithFormat( "{0}Hundred{1}{2}", ones(value / 100), tens(tensDigit), ones(onesDigit));
				else
					return NSMutableString.stringWithFormat( "{0}Hundred{1}", ones(value / 100), ones(tensDigit*10 + onesDigit));
			else
				if (tensDigit != 0)
					return NSMutableString.stringWithFormat( "{0}Hundred{1}", ones(value / 100), tens(tensDigit));
				else
					return NSMutableString.stringWithFormat( "{0}Hundred", ones(value / 100));
		}
	}
	
	//----------------------------------------------------------------------------------
	// nextObjectIdentifier
	//----------------------------------------------------------------------------------
	public NSMutableString nextObjectIdentifier()
	{
		// Post-increment: a blank document's first call returns "One". The counter then advances,
		// and its value is saved with the document.
		return spelledOutNumber((int)_nextObjectIdentifier++);
	}
	
	//----------------------------------------------------------------------------------
	// documentObject
	//----------------------------------------------------------------------------------
	public DesignerSmartObject documentObject()
	{
		return _documentObject;
	}
	
	//----------------------------------------------------------------------------------
	// setDocumentObject
	//----------------------------------------------------------------------------------
	public void setDocumentObject(DesignerSmartObject documentObject)
	{
		_documentObject = documentObject;
	}
	
	//is very different from DesignerGroup.graphics here
	//----------------------------------------------------------------------------------
	// graphics
	//----------------------------------------------------------------------------------
	public Vector graphics()
	{
		// Only the design root's top-level children; the cutting list's graphics are not included.
		return _documentObject.graphics();
	}

	//returns count--one instead of array which is same thing, was meaning to avoid allocation of array
	//----------------------------------------------------------------------------------
	// deepGraphicsCount
	//----------------------------------------------------------------------------------
	public int deepGraphicsCount()
	{
		// One less than the design root's deep graphics count.
		return _documentObject.deepGraphicsCount() - 1;
	}
	
	//----------------------------------------------------------------------------------
	// prototypeGraphic
	//----------------------------------------------------------------------------------
	public DesignerGraphic prototypeGraphic()
	{
		return _prototypeGraphic;
	}
	
	//----------------------------------------------------------------------------------
	// setPrototypeGraphic
	//----------------------------------------------------------------------------------
	public void setPrototypeGraphic(DesignerGraphic graphic)
	{
		// A null argument resets the prototype to the design root.
		_prototypeGraphic = graphic != null ? graphic : _documentObject;
	}
	
	//----------------------------------------------------------------------------------
	// insertGraphic
	//----------------------------------------------------------------------------------
	public void insertGraphic(DesignerGraphic graphic, int index, IDesignerRenderingProtocol view, bool withUndo)
	{
		// The view's root object decides which root group receives the graphic, so a
		// cutting-diagram view inserts into the cutting list.
		view.rootObject().insertGraphic(graphic, index, view, withUndo);
	}
	
	//----------------------------------------------------------------------------------
	// addGraphic
	//----------------------------------------------------------------------------------
	public void addGraphic(DesignerGraphic graphic, IDesignerRenderingProtocol view, bool withUndo)
	{
		// Adding means inserting at index 0 of the view's root, so the new graphic comes first.
		view.rootObject().insertGraphic(graphic, 0, view, withUndo);
	}
		
	//----------------------------------------------------------------------------------
	// removeGraphic
	//----------------------------------------------------------------------------------
	public bool removeGraphic(DesignerGraphic graphic, IDesignerRenderingProtocol view, bool withUndo)
	{
		DesignerNode					parent = graphic.parent();
		bool						result = false;

		// A graphic with no parent is not touched and returns false. A parent that is neither a
		// group nor the document also returns false.
		if (parent != null)
		if (parent.isGroup())
		{
			((DesignerGroup)parent).removeGraphic(graphic, _document, view, withUndo);
			result = true;
		}
		else if (parent.isDocument())
		{
			// When the document itself is the parent, removeGraphic: is sent to the graphic, with
			// a Vector built from the view root's graphics array as the argument.
			Vector					temp = Vector.vectorWithArray(view.rootObject().graphics().array());

			((DesignerGroup)graphic).performSelector(new SEL("removeGraphic:"), (object)temp);
			result = true;
		}
		return result;
	}

	//**** for now it seems just to be used at DesignerDocument, that doesn't pass withUndo, is
	//assuming it supports undo, maybe should modify the file or make new methods that don't support undo
	//----------------------------------------------------------------------------------
	// removeGraphicAtIndex
	//----------------------------------------------------------------------------------
	public void removeGraphicAtIndex(int index, IDesignerRenderingProtocol view, bool withUndo)
	{
		DesignerGroup						rootObject = view.rootObject();
		// Looks up the graphic at that index in the view's root and removes it from there.
		rootObject.removeGraphic(rootObject.graphicAtIndex(index), view, withUndo);
	}
		
	// shouldn't be implemented in model
	//----------------------------------------------------------------------------------
	// drawing2DBoundsInView
	//----------------------------------------------------------------------------------
	public DPRect drawing2DBoundsInView(IDesignerRenderingProtocol view)
	{
		// Logs a stack trace and returns the zero rectangle, because drawing bounds belong to the
		// views.
		printStackTraceWithReason("shouldn't be calling DesignerDocumentData:drawing2DBoundsInView");
		return Constants_DI.DPZeroRect;
	}
	
	//----------------------------------------------------------------------------------
	// centerObjectsAll
	//----------------------------------------------------------------------------------
	public bool centerObjectsAll(bool all, IDesignerRenderingProtocol view)
	{
		DesignerGroup				rootObject = view.rootObject();
		Vector				isSelected = view.selectedGraphics();
		char					viewType = view.viewingData().viewType();
		bool				result = false;
		
		// Only view types '3' and '2' are handled. Any other type returns false without moving
		// anything.
		if (viewType == '3')
		{
			// Centres either the whole root or the union of the selected graphics' 3D bounds.
			ThreeDBlock				temp = all ? rootObject.bounds3D() : bounds3DForGraphics(isSelected);
			ThreeDPoint					amount = (ThreeDPoint)DesignerAttributeVector.newWithIdentifier(typeof(ThreeDPoint), 1, 'v');
			
			amount.subtract(temp.center());
			// A zero vector means the objects are already in place, so nothing moves and no undo
			// is recorded.
			if (!amount.isZero())
			{
				result = true;
				if (all)
					rootObject.moveUndoablyBy3D(amount, view);
				else
				{
					// Every selected graphic moves by the same amount, so their relative layout is
					// kept.
					int				n = isSelected.count();
					DesignerGraphic		temp1;
					
					while (n-- > 0)
					{
						temp1 = (DesignerGraphic)isSelected.objectAtIndex(n);
						temp1.moveUndoablyBy3D(amount, view);
					}
				}
			}
		}
		else if (viewType == '2')
		{
			DPRect				temp = all ? rootObject.bounds2DInView(view) : bounds2DForGraphics_inView(isSelected, view);
			// The move is the view origin minus the bounds' midpoint. With origin (0,0) and
			// midpoint (40,-10) the move is (-40,10), which puts the midpoint on the origin.
			DPPoint					amount = view.geometry().origin2D();
			amount.x -= Methods_di.DPMidX(temp);
			amount.y -= Methods_di.DPMidY(temp);
			if (amount.x != 0 || amount.y != 0)
			{
				result = true;
				if (all)
					rootObject.moveUndoablyBy2D(amount, false, view);
				else
				{
					int				n = isSelected.count();
					DesignerGraphic		temp1;
					
					while (n-- > 0)
					{
						temp1 = (DesignerGraphic)isSelected.objectAtIndex(n);
						temp1.moveUndoablyBy2D(amount, false, view);
					}
				}
			}
		}
		// One undoable update is registered after all moves, and only when something moved.
		if (result)
			view.undoableUpdate();
		return result;
	}

	//----------------------------------------------------------------------------------
	// updateAttribute_withValueFromString_forViewingData
	//----------------------------------------------------------------------------------
	public void updateAttribute_withValueFromString_forViewingData(DesignerAttribute attribute, NSString value, DesignerViewingData viewingData)
	{
		// The design root's extra parseable attribute is used as a scratch attribute, so the value
		// is tried there before the real attribute changes.
		DesignerAttribute	extra = _documentObject.extraParseableAttribute();
		DesignerGraphic		graph = attribute.parentGraphic();

		if (attribute.showsUnits())
			value = _unitsManager.appendMeasurementUnitsIfMissingFrom(value);
		extra.setExpressionOnly(value);
		extra.prepareToParse(DefinitionForParserScope.STRICT_PARSING);
		// A null result means the text did not parse. The attribute and document are then left
		// unchanged.
		DesignerOperand	result = _documentObject.applyParserTo(extra);
		if (result != null)
		{
			double		doubleValue = result.doubleValue();
			result.release();
								//attribute is good & parseable; assign its (outlet) representation to be the value
			attribute.setDoubleValue(doubleValue);
			attribute.reverseParse();
								//because of potentially more constrained outlet representation, the change may have
								//to be reinterpreted
			attribute.unparse(_unitsManager);
			// After the attribute changes, the whole document is parsed and evaluated so dependent
			// attributes pick up the new value.
			parse();
			evaluate();
			graph.updateAttributeCorrespondingTo(attribute);
		}
	}

	//this gets called on an ok on a dimensionwanted control
	//----------------------------------------------------------------------------------
	// updateAttribute_withValueFromString_inView
	//----------------------------------------------------------------------------------
	public void updateAttribute_withValueFromString_inView(DesignerAttribute attribute, NSString value, IDesignerRenderingProtocol view)
	{

		// Nothing happens without both a view and an attribute, and no notification is posted.
		if (view != null && attribute != null)
		{
		DesignerViewManager				viewManager = view.viewManager();
		DesignerGraphic					graphic = attribute.parentGraphic();
		NSString							oldString = attribute.stringValue();
		
		// A copy of the old text is kept for the undo registration below.
		oldString = (NSString)oldString.copy().retain();
		attribute.clearError();
		// Undo is prepared before any change, with the attribute, its old text and the view cast
		// to Designer3DOrientationView.
		_document.undoManager().prepareWithInvocationTarget(this, attribute,
					oldString, (Designer3DOrientationView)view);
		// An empty value changes nothing. Only the graphic's dimension for this attribute is
		// invalidated, which redraws it with its current value.
		if (value.length() == 0)
		{
			DesignerDimension	temp = graphic.dimensionCorrespondingToAttribute(attribute, view);
			viewManager.performanceSensitiveInvalidateGraphic(temp);
		}
		else
		{
			viewManager.performanceSensitiveInvalidateGraphic(graphic);
			// A non-empty value is parsed and applied, editing ends, and the graphic is
			// synchronised within the view's root before its 2D bounds are marked for update in
			// both directions.
			this.updateAttribute_withValueFromString_forViewingData(attribute, value, view.viewingData());
			viewManager.endEditing();
			this.synchronizeAllWith(graphic, view.rootObject(), false);
			graphic.set2DBoundsNeedUpdating(true, true, true);
		}

		// Posted for both empty and non-empty values, with this object rather than the attribute
		// as the sender.
		NSNotificationCenter.defaultCenter().postNotificationName(Constants_DI.DesignerAttributeDidChange, this);
		}
	}
	
//careful cause we allow formulas now. tradeoff for change in assignment.. it seems a bad
//change after some use, cause the extra character in formulas and constants is weird
//so more parse in errors... the feature is never used and seems useless. then, expressions as formulas
//is the default now, the other parsing just seems to bring more problems than anything else.

	//----------------------------------------------------------------------------------
	// updateAttribute_withExpression_expressionForm_inView
	//----------------------------------------------------------------------------------
	public void updateAttribute_withExpression_expressionForm_inView(DesignerAttribute attribute, NSString expression,
						char expressionForm, IDesignerRenderingProtocol view)
	{
		var						graphic = (DesignerGraphic)attribute.actualParent();
		NSString					oldExpression = (attribute.expression() != null)
														? (NSString)attribute.expression().copy() : null;
		char					oldExpressionForm = attribute.expressionForm();
		// Form 'c' parses with scope 'A'. Every other form parses with scope 'F'.
		char					newForm = (expressionForm == 'c') ? 'A' : 'F';

		_document.undoManager().prepareWithInvocationTarget(this, attribute, oldExpression, oldExpressionForm, view);

		attribute.clearError();
		attribute.setExpressionForm(expressionForm);
		attribute.prepareToParse(newForm);
		// The owning graphic is marked as holding smart attributes before the new expression is
		// set.
		graphic.setContainsSmartAttributes( true);
		attribute.setExpressionOnly(expression);
		// The passed expression is released once it has been handed to the attribute, so the
		// caller gives up its reference by calling this.
		expression.release();

		// The attribute is reparsed, unparsed in document units and evaluated before the graphic,
		// the view's root and the graphic's change handling are updated.
		attribute.reparse();
		attribute.unparse(_unitsManager);
		attribute.evaluate();
		graphic.updateAttributeCorrespondingTo(attribute);
		this.synchronizeAllWith(graphic, view.rootObject(), false);
		graphic.updateForChanges();

		NSNotificationCenter.defaultCenter().postNotificationName(Constants_DI.DesignerAttributeDidChange, attribute);
	}

	//----------------------------------------------------------------------------------
	// updateAttribute4_withKey_inView
	//----------------------------------------------------------------------------------
	public bool updateAttribute4_withKey_inView(DesignerAttribute attribute, NSString key, IDesignerRenderingProtocol view)
	{
		attribute.clearError();
		
		NSNotificationCenter	notCenter = NSNotificationCenter.defaultCenter();
		DesignerGraphic					graphic = attribute.parentGraphic();
		// Looks up any attribute on the same graphic that already uses the new key.
		DesignerAttribute				temp = graphic.attributeForName(key, -1);
		NSString						oldKey = attribute.key();

		// A different attribute with the key is a duplicate. This attribute gets an error, a
		// change notification is posted, and the method returns false without registering undo.
		if (temp != null && temp != attribute)
		{
			attribute.setError(NSString.stringWithFormat("an attribute named '{0}' already exists", temp.key()));
			notCenter.postNotificationName(Constants_DI.DesignerAttributeDidChange, attribute);
			return false;
		}
		
		// Undo is registered with the old key. The old dictionary entry is removed only when the
		// key actually changes.
		_document.undoManager().prepareWithInvocationTarget(this, attribute, oldKey, view);
		if (oldKey != null && !oldKey.isEqualToString(key))
			graphic.fromDictionaryRemoveAtributeForKey(oldKey);
		temp = attribute;
		attribute.setKey(key);
		// The attribute is always stored under the new key, even when it matches the old one.
		graphic.toDictionaryAddAtribute(temp, key);
		// The passed key is released after being stored, so the caller gives up its reference.
		key.release();
		view.invalidateGraphic(graphic);
		notCenter.postNotificationName(Constants_DI.DesignerAttributeDidChange, attribute);
		// Besides the attribute change, both hierarchy data and hierarchy view refreshes are
		// posted, because the name appears there.
		notCenter.postNotificationName(Constants_DI.DesignerRefreshHierarchyDataNotification, null);
		notCenter.postNotificationName(Constants_DI.DesignerRefreshHierarchyViewNotification, null);
		return true;
	}
	
	//----------------------------------------------------------------------------------
	// nextWindowIdentifier
	//----------------------------------------------------------------------------------
	public int nextWindowIdentifier()
	{
		// Post-increment: a blank document's first call returns 0, the next 1.
		return (int)_nextWindowIdentifier++;
	}
	
	//----------------------------------------------------------------------------------
	// setNextWindowIdentifier
	//----------------------------------------------------------------------------------
	public void setNextWindowIdentifier(int nextWindowIdentifier)
	{
		_nextWindowIdentifier = (uint)nextWindowIdentifier;
	}
	
	//----------------------------------------------------------------------------------
	// nextViewIdentifier
	//----------------------------------------------------------------------------------
	public int nextViewIdentifier()
	{
		// Post-increment starting at 1.
		return (int)_nextViewIdentifier++;
	}
	
	//----------------------------------------------------------------------------------
	// bumpIdentifier
	//----------------------------------------------------------------------------------
	public void bumpIdentifier()
	{
		_identifier++;
	}
	
	//----------------------------------------------------------------------------------
	// currentController
	//----------------------------------------------------------------------------------
	public DesignerDocumentWindowController currentController()
	{
		return _currentController;
	}
	
	//----------------------------------------------------------------------------------
	// setCurrentController
	//----------------------------------------------------------------------------------
	public bool setCurrentController(DesignerDocumentWindowController controller)
	{
		// Returns true only when the controller actually changes. Setting the same controller
		// again returns false.
		bool						result = (_currentController != controller);
		
		if (result)
		{
			_currentController = controller;
		}
		return result;
	}
	
	//----------------------------------------------------------------------------------
	// updateIdentifierForWindowController
	//----------------------------------------------------------------------------------
	public void updateIdentifierForWindowController(DesignerDocumentWindowController controller)
	{
		// Gives the controller the next window number from the counter.
		controller.setIdentifier(nextWindowIdentifier());
	}
	
	//----------------------------------------------------------------------------------
	// titleName
	//----------------------------------------------------------------------------------
	public NSString titleName()
	{
		NSString						value = objectValue();
		
		// The counter is appended once it exceeds 1. A document named Deck with counter 3 is
		// titled "Deck [3]".
		if (_identifier > 1)
			value = NSString.stringWithFormat("{0} [{1}]", value, _identifier);
			
		return value;
	}
	
	//----------------------------------------------------------------------------------
	// updateTitle
	//----------------------------------------------------------------------------------
	public void updateTitle()
	{
		NSNotificationCenter		notCenter = NSNotificationCenter.defaultCenter();
		
		// The document name, without its hof extension, is copied into the design root's object
		// value. The window title and hierarchy are then refreshed.
		NSString					name = objectValue();

		_documentObject.setObjectValue(name);
		_banners.synchronizeWindowTitleWithDocumentName();
		notCenter.postNotificationName(Constants_DI.DesignerRefreshHierarchyDataNotification, this);
		notCenter.postNotificationName(Constants_DI.DesignerObjectDidChange, this);
	}
	
	//----------------------------------------------------------------------------------
	// billOfMaterials
	//----------------------------------------------------------------------------------
	public DesignerBOM billOfMaterials()
	{
		return _billOfMaterials;
	}
	
	//----------------------------------------------------------------------------------
	// redrawBOMShowingCuttingDiagram
	//----------------------------------------------------------------------------------
	public void redrawBOMShowingCuttingDiagram(bool showsCuttingDiagram)
	{
		NSNotificationCenter		notCenter = NSNotificationCenter.defaultCenter();
		// Picks the cutting list when the cutting diagram is shown, otherwise the design root.
		DesignerGroup				temp = showsCuttingDiagram ? _cuttingList : _documentObject;

		temp.updateQualifier();
		// The bill is cleared and rebuilt from the chosen root after its qualifier is updated.
		// Three notifications then refresh its data, selection and view.
		_billOfMaterials.clear();
		_billOfMaterials.addObjectsFromGroup(temp);
		notCenter.postNotificationName(Constants_DI.DesignerRefreshBOMDataNotification, this);
		notCenter.postNotificationName(Constants_DI.DesignerSelectionDidChange, this);
		notCenter.postNotificationName(Constants_DI.DesignerRefreshBOMViewNotification, this);
	}
	
	//----------------------------------------------------------------------------------
	// numberOfChildrenOfChild
	//----------------------------------------------------------------------------------
	public override int numberOfChildrenOfChild(int child, IDesignerRenderingProtocol view)
	{
		// These tree queries all go to the root object of the asking view, so each view lists its
		// own root's children.
		return view.rootObject().numberOfChildrenOfChild(child, view);
	}
	
	//----------------------------------------------------------------------------------
	// numberOfChildrenInView
	//----------------------------------------------------------------------------------
	public override int numberOfChildrenInView(IDesignerRenderingProtocol view)
	{
		return view.rootObject().numberOfChildrenInView(view);
	}
	
	//----------------------------------------------------------------------------------
	// numberOfAttributesInView
	//----------------------------------------------------------------------------------
	public override int numberOfAttributesInView(IDesignerRenderingProtocol view)
	{
		// Child 0 stands for the attributes, so attribute counts and lookups use child slot 0.
		return view.rootObject().numberOfChildrenOfChild(0, view);
//	0 is for all attributes as child #, 1 for visible...
	}
	
	//----------------------------------------------------------------------------------
	// childAtIndex
	//----------------------------------------------------------------------------------
	public override NSObject childAtIndex(int index, int child, IDesignerRenderingProtocol view)
	{
		return view.rootObject().childAtIndex(index, child, view);
	}
	
	//----------------------------------------------------------------------------------
	// childAtIndex
	//----------------------------------------------------------------------------------
	public override NSObject childAtIndex(int index, IDesignerRenderingProtocol view)
	{
		return view.rootObject().childAtIndex(index, view);
	}
	
	//----------------------------------------------------------------------------------
	// attributeAtIndex
	//----------------------------------------------------------------------------------
	public override NSObject attributeAtIndex(int index, IDesignerRenderingProtocol view)
	{
		return view.rootObject().childAtIndex(index, 0, view);
	}
	
	//----------------------------------------------------------------------------------
	// indexOfChildAttribute
	//----------------------------------------------------------------------------------
	public override int indexOfChildAttribute(NSObject attribute)
	{
		// Returns int.MaxValue, the same not-found value the collection accessors below test for.
		return int.MaxValue;
	}
	
	//----------------------------------------------------------------------------------
	// setObjectValue
	//----------------------------------------------------------------------------------
	public override void setObjectValue(NSString name)
	{
		// Setting the object value renames the document's file.
		_document.setFileName(name);
	}
	
	//----------------------------------------------------------------------------------
	// objectValue
	//----------------------------------------------------------------------------------
	public override NSString objectValue()
	{
		NSString						value = _document.displayName();
		
		// A display name ending in hof loses that extension. Other display names are returned as
		// they are.
		if (value.pathExtension().isEqualToString("hof"))
		{
			value = (NSString)value.stringByDeletingPathExtension().retain();
		}
		return value;
	}
	
	//----------------------------------------------------------------------------------
	// objectValueIsMutable
	//----------------------------------------------------------------------------------
	public override bool objectValueIsMutable()
	{
		return true;
	}
	
	//----------------------------------------------------------------------------------
	// objectValueUsing
	//----------------------------------------------------------------------------------
	public override NSString objectValueUsing(DesignerUnitsManager unitsManager)
	{
		// Unlike objectValue, this returns the display name unchanged, hof extension included.
		return _document.displayName();
	}
	
	//----------------------------------------------------------------------------------
	// key
	//----------------------------------------------------------------------------------
	public override NSString key()
	{
		// key and name both return the document key. The setters below do nothing, so the
		// document's node name cannot be changed.
		return Constants_DI.DesignerDocumentKey;
	}
	
	//----------------------------------------------------------------------------------
	// name
	//----------------------------------------------------------------------------------
	public override NSString name()
	{
		return Constants_DI.DesignerDocumentKey;
	}
	
	//----------------------------------------------------------------------------------
	// keyForChild
	//----------------------------------------------------------------------------------
	public override NSString keyForChild(int child)
	{
		return NSObject.ns("");
	}
	
	//----------------------------------------------------------------------------------
	// setKey
	//----------------------------------------------------------------------------------
	public override void setKey(NSString key)
	{
	}
	
	//----------------------------------------------------------------------------------
	// setName
	//----------------------------------------------------------------------------------
	public override void setName(NSString name)
	{
	}
	
	//----------------------------------------------------------------------------------
	// willChange
	//----------------------------------------------------------------------------------
	public override void willChange()
	{
	}
	
	//----------------------------------------------------------------------------------
	// didChange
	//----------------------------------------------------------------------------------
	public override void didChange()
	{
	}
	
	//----------------------------------------------------------------------------------
	// parentGraphic
	//----------------------------------------------------------------------------------
	public override DesignerGraphic parentGraphic()
	{
		return null;
	}
	
	//----------------------------------------------------------------------------------
	// parent
	//----------------------------------------------------------------------------------
	public override DesignerNode parent()
	{
		return null;
	}
	
	//----------------------------------------------------------------------------------
	// setIdentifier
	//----------------------------------------------------------------------------------
	public override void setIdentifier(int identifier)
	{
		// nothing
	}
	
	//----------------------------------------------------------------------------------
	// identifier
	//----------------------------------------------------------------------------------
	public override int identifier()
	{
		return 0;
	}

	//----------------------------------------------------------------------------------
	// isPseudoConstantAttribute
	//----------------------------------------------------------------------------------
	public override bool isPseudoConstantAttribute(DesignerAttribute attribute)
	{
		return false;
	}

	//----------------------------------------------------------------------------------
	// isDimensionalAttribute
	//----------------------------------------------------------------------------------
	public override bool isDimensionalAttribute(DesignerAttribute attribute)
	{
		return false;
	}
	
	//----------------------------------------------------------------------------------
	// isPositionalAttribute
	//----------------------------------------------------------------------------------
	public override bool isPositionalAttribute(DesignerAttribute attribute)
	{
		return false;
	}
	
	//----------------------------------------------------------------------------------
	// isOriginAttribute
	//----------------------------------------------------------------------------------
	public override bool isOriginAttribute(DesignerAttribute attribute)
	{
		return false;
	}
	
	//----------------------------------------------------------------------------------
	// isExtentAttribute
	//----------------------------------------------------------------------------------
	public override bool isExtentAttribute(DesignerAttribute attribute)
	{
		return false;
	}
	
	//----------------------------------------------------------------------------------
	// isRestrictorAttribute
	//----------------------------------------------------------------------------------
	public override bool isRestrictorAttribute(DesignerAttribute attribute)
	{
		return false;
	}
	
	//----------------------------------------------------------------------------------
	// isAuthoredAttribute
	//----------------------------------------------------------------------------------
	public override bool isAuthoredAttribute(DesignerAttribute attribute)
	{
		return false;
	}
	
	//----------------------------------------------------------------------------------
	// containsAttribute
	//----------------------------------------------------------------------------------
	public override bool containsAttribute(DesignerAttribute attribute)
	{
		return false;
	}
	
	//----------------------------------------------------------------------------------
	// isDocument
	//----------------------------------------------------------------------------------
	public override bool isDocument()
	{
		// Returns true so removeGraphic and other tree code can tell the document node apart from
		// groups.
		return true;
	}
	
	//rootObject methods on internal model
	//----------------------------------------------------------------------------------
	// addInGraphics
	//----------------------------------------------------------------------------------
	public void addInGraphics(DesignerGraphic graphic)
	{
		// These scripting helpers act through the current controller's 2D view with undo, so a
		// current controller must be set. Adding inserts at index 0.
		insertGraphic(graphic, 0, _currentController.relevant2DView(), true);
	}
	
	//----------------------------------------------------------------------------------
	// insertInGraphics
	//----------------------------------------------------------------------------------
	public void insertInGraphics(DesignerGraphic graphic, int index)
	{
		insertGraphic(graphic, index, _currentController.relevant2DView(), true);
	}
	
	//----------------------------------------------------------------------------------
	// removeFromGraphicsAtIndex
	//----------------------------------------------------------------------------------
	public void removeFromGraphicsAtIndex(int index)
	{
		removeGraphicAtIndex(index, _currentController.relevant2DView(), true);
	}
	
	//now that documents have multiple representations of the same doc (because of multiple views), the root
	//may not be part of graphics, since its what we are looking at...
	//----------------------------------------------------------------------------------
	// graphicsWithClass
	//----------------------------------------------------------------------------------
	public NSArray graphicsWithClass(System.Type theClass)
	{
		// Filters the design root's top-level graphics by isKindOfClass and keeps their order, so
		// subclasses of theClass are included.
		Vector						result = graphics();
		NSMutableArray				temp = NSMutableArray.array();
		uint						n = (uint)result.count();
		uint						N = n;
		NSObject				obj;
		
		n = 0;
		while (n < N)
		{
			obj = result.objectAtIndex((int)n);
			if (obj.isKindOfClass(theClass))
				temp.addObject(obj);
			n++;
		}
		return temp;
	}
	
	//----------------------------------------------------------------------------------
	// rectangles
	//----------------------------------------------------------------------------------
	public NSArray rectangles()
	{
		return graphicsWithClass(typeof(DesignerRectangle));
	}
	
	//----------------------------------------------------------------------------------
	// circles
	//----------------------------------------------------------------------------------
	public NSArray circles()
	{
		return graphicsWithClass(typeof(DesignerCircle));
	}
	
	//----------------------------------------------------------------------------------
	// lines
	//----------------------------------------------------------------------------------
	public NSArray lines()
	{
		return graphicsWithClass(typeof(DesignerLine));
	}
	
	//----------------------------------------------------------------------------------
	// textAreas
	//----------------------------------------------------------------------------------
	public NSArray textAreas()
	{
		return graphicsWithClass(typeof(DesignerTextArea));
	}
	
	//----------------------------------------------------------------------------------
	// images
	//----------------------------------------------------------------------------------
	public NSArray images()
	{
		return graphicsWithClass(typeof(DesignerImage));
	}
	
	//----------------------------------------------------------------------------------
	// setRectangles
	//----------------------------------------------------------------------------------
	public void setRectangles(NSArray rects)
	{
		// Replacing the whole rectangles collection is not supported and always raises.
		NSException.raise(Constants_NS.NSOperationNotSupportedForKeyException, "Setting 'rectangles' key is not supported.");
	}
	
	//----------------------------------------------------------------------------------
	// addInRectangles
	//----------------------------------------------------------------------------------
	public void addInRectangles(DesignerGraphic graphic)
	{
		addInGraphics(graphic);
	}
	
	//----------------------------------------------------------------------------------
	// insertInRectangles
	//----------------------------------------------------------------------------------
	public void insertInRectangles(DesignerGraphic graphic, int index)
	{
		NSArray						rectangles;
		
		rectangles = this.rectangles();
		// An index equal to the number of rectangles adds the graphic at the front of all
		// graphics, as addInGraphics does.
		if (index == rectangles.count())
			addInGraphics(graphic);
		else
		{
			Vector	graphics;
			int		i;
			
			graphics = this.graphics();
			// The index-th rectangle is located in the full list, and the new graphic is inserted
			// at that position, before it. In [circle, rectA, line, rectB], index 1 finds rectB at
			// 3 and inserts at 3.
			i = graphics.indexOfObjectIdenticalTo(rectangles.objectAtIndex(index));
			// int.MaxValue is treated as not found and raises a range exception.
			if (i != int.MaxValue)
				insertGraphic(graphic, (int)i, _currentController.relevant2DView(), true);
			else
				NSException.raise(Constants_NS.NSRangeException, "Could not find the given rectangle in the graphics.");
		}
	}
	
	//----------------------------------------------------------------------------------
	// removeFromRectanglesAtIndex
	//----------------------------------------------------------------------------------
	public void removeFromRectanglesAtIndex(int index)
	{
		NSArray						rectangles;
		Vector						graphics;
		int							i;
		
		rectangles = this.rectangles();
		graphics = this.graphics();
		// The index is turned into a position in the full list the same way before removing.
		i = graphics.indexOfObjectIdenticalTo(rectangles.objectAtIndex(index));
		if (i != int.MaxValue)
			removeGraphicAtIndex((int)i, _currentController.relevant2DView(), true);
		else
			NSException.raise(Constants_NS.NSRangeException, "Could not find the given rectangle in the graphics.");
	}
	
	//----------------------------------------------------------------------------------
	// replaceInRectangles
	//----------------------------------------------------------------------------------
	public void replaceInRectangles(DesignerGraphic graphic, int index)
	{
		Designer2DView				view = _currentController.relevant2DView();
		NSArray						rectangles;
		Vector						graphics;
		int							i;
		
		rectangles = this.rectangles();
		graphics = this.graphics();
		i = graphics.indexOfObjectIdenticalTo(rectangles.objectAtIndex(index));
		if (i == int.MaxValue)
			NSException.raise(Constants_NS.NSRangeException, "Could not find the given rectangle in the graphics.");
		else
		{
			// Removal and insertion use the same view and position, both with undo, so the new
			// graphic takes the old one's place.
			removeGraphicAtIndex((int)i, view, true);
			insertGraphic(graphic, (int)i, view, true);
		}
	}
	
	//----------------------------------------------------------------------------------
	// setCircles
	//----------------------------------------------------------------------------------
	public void setCircles(NSArray circles)
	{
		// Like setRectangles, replacing the whole collection always raises.
		NSException.raise(Constants_NS.NSOperationNotSupportedForKeyException, "Setting 'circles' key is not supported.");
	}
	
	//----------------------------------------------------------------------------------
	// addInCircles
	//----------------------------------------------------------------------------------
	public void addInCircles(DesignerGraphic graphic)
	{
		addInGraphics(graphic);
	}
	
	//----------------------------------------------------------------------------------
	// insertInCircles
	//----------------------------------------------------------------------------------
	public void insertInCircles(DesignerGraphic graphic, int index)
	{
		NSArray						circles;
		
		circles = this.circles();
		// Same mapping as insertInRectangles, counting circles only.
		if (index == circles.count())
			addInGraphics(graphic);
		else
		{
			Vector	graphics;
			int		i;
			
			graphics = this.graphics();
			i = graphics.indexOfObjectIdenticalTo(circles.objectAtIndex(index));
			if (i != int.MaxValue)
				insertGraphic(graphic, (int)i, _currentController.relevant2DView(), true);
			else
				NSException.raise(Constants_NS.NSRangeException, "Could not find the given circle in the graphics.");
		}
	}
	
	//----------------------------------------------------------------------------------
	// removeFromCirclesAtIndex
	//----------------------------------------------------------------------------------
	public void removeFromCirclesAtIndex(int index)
	{
		NSArray						circles;
		Vector						graphics;
		int							i;
		
		circles = this.circles();
		graphics = this.graphics();
		// Circle positions map to full-list positions the same way as rectangles.
		i = graphics.indexOfObjectIdenticalTo(circles.objectAtIndex(index));
		if (i != int.MaxValue)
			removeGraphicAtIndex((int)i, _currentController.relevant2DView(), true);
		else
			NSException.raise(Constants_NS.NSRangeException, "Could not find the given circle in the graphics.");
	}
	
	//----------------------------------------------------------------------------------
	// replaceInCircles
	//----------------------------------------------------------------------------------
	public void replaceInCircles(DesignerGraphic graphic, int index)
	{
		Designer2DView				view = _currentController.relevant2DView();
		NSArray						circles;
		Vector						graphics;
		int							i;
		
		circles = this.circles();
		graphics = this.graphics();
		// Replace removes and then inserts at the same full-list position.
		i = graphics.indexOfObjectIdenticalTo(circles.objectAtIndex(index));
		if (i != int.MaxValue)
		{
			removeGraphicAtIndex((int)i, view, true);
			insertGraphic(graphic, (int)i, view, true);
		}
		else
			NSException.raise(Constants_NS.NSRangeException, "Could not find the given circle in the graphics.");
	}

	//----------------------------------------------------------------------------------
	// setLines
	//----------------------------------------------------------------------------------
	public void setLines(NSArray lines)
	{
		NSException.raise(Constants_NS.NSOperationNotSupportedForKeyException, "Setting 'lines' key is not supported.");
	}
	
	//----------------------------------------------------------------------------------
	// addInLines
	//----------------------------------------------------------------------------------
	public void addInLines(DesignerGraphic graphic)
	{
		addInGraphics(graphic);

	}
	//----------------------------------------------------------------------------------
	// insertInLines
	//----------------------------------------------------------------------------------
	public void insertInLines(DesignerGraphic graphic, int index)
	{
		NSArray						lines;
		
		lines = this.lines();
		// Same count test and position mapping as the other insert helpers, counting lines only.
		if (index == lines.count())
			addInGraphics(graphic);
		else
		{
			Vector	graphics;
			int		i;
			
			graphics = this.graphics();
			i = graphics.indexOfObjectIdenticalTo(lines.objectAtIndex(index));
			if (i != int.MaxValue)
				insertGraphic(graphic, (int)i, _currentController.relevant2DView(), true);
			else
				NSException.raise(Constants_NS.NSRangeException, "Could not find the given line in the graphics.");
		}
	}
	
	//----------------------------------------------------------------------------------
	// removeFromLinesAtIndex
	//----------------------------------------------------------------------------------
	public void removeFromLinesAtIndex(int index)
	{
		NSArray						lines;
		Vector						graphics;
		int							i;
		
		lines = this.lines();
		graphics = this.graphics();
		i = graphics.indexOfObjectIdenticalTo(lines.objectAtIndex(index));
		// The line is removed through the current controller's 2D view with withUndo false.
		if (i != int.MaxValue)
			removeGraphicAtIndex((int)i, _currentController.relevant2DView(), false);
		else
			NSException.raise(Constants_NS.NSRangeException, "Could not find the given line in the graphics.");
	}
	
	
	//----------------------------------------------------------------------------------
	// replaceInLines
	//----------------------------------------------------------------------------------
	public void replaceInLines(DesignerGraphic graphic, int index)
	{
		Designer2DView				view = _currentController.relevant2DView();
		NSArray						lines;
		Vector						graphics;
		int							i;
		
		lines = this.lines();
		graphics = this.graphics();
		// Replace removes and inserts with undo at the found position.
		i = graphics.indexOfObjectIdenticalTo(lines.objectAtIndex(index));
		if (i != int.MaxValue)
		{
			removeGraphicAtIndex((int)i, view, true);
			insertGraphic(graphic, (int)i, view, true);
		}
		else
			NSException.raise(Constants_NS.NSRangeException, "Could not find the given line in the graphics.");
	}

	//----------------------------------------------------------------------------------
	// setTextAreas
	//----------------------------------------------------------------------------------
	public void setTextAreas(NSArray textAreas)
	{
		NSException.raise(Constants_NS.NSOperationNotSupportedForKeyException, "Setting 'textAreas' key is not supported.");
	}
	
	//----------------------------------------------------------------------------------
	// addInTextAreas
	//----------------------------------------------------------------------------------
	public void addInTextAreas(DesignerGraphic graphic)
	{
		addInGraphics(graphic);
	}
	
	//----------------------------------------------------------------------------------
	// insertInTextAreas
	//----------------------------------------------------------------------------------
	public void insertInTextAreas(DesignerGraphic graphic, int index)
	{
		NSArray						textAreas;
		
		textAreas = this.textAreas();
		// Same insertion rule as the other kinds, counting text areas only.
		if (index == textAreas.count())
			addInGraphics(graphic);
		else
		{
			Vector	graphics;
			int		i;
			
			graphics = this.graphics();
			i = graphics.indexOfObjectIdenticalTo(textAreas.objectAtIndex(index));
			if (i != int.MaxValue)
				insertGraphic(graphic, (int)i, _currentController.relevant2DView(), true);
			else
				NSException.raise(Constants_NS.NSRangeException, "Could not find the given text area in the graphics.");
		}
	}
	
	//----------------------------------------------------------------------------------
	// removeFromTextAreasAtIndex
	//----------------------------------------------------------------------------------
	public void removeFromTextAreasAtIndex(int index)
	{
		NSArray						textAreas;
		Vector						graphics;
		int							i;
		
		textAreas = this.textAreas();
		graphics = this.graphics();
		// Text-area positions map onto the full graphics list before removal.
		i = graphics.indexOfObjectIdenticalTo(textAreas.objectAtIndex(index));
		if (i != int.MaxValue)
			removeGraphicAtIndex((int)i, _currentController.relevant2DView(), true);
		else
			NSException.raise(Constants_NS.NSRangeException, "Could not find the given text area in the graphics.");
	}
	
	//----------------------------------------------------------------------------------
	// replaceInTextAreas
	//----------------------------------------------------------------------------------
	public void replaceInTextAreas(DesignerGraphic graphic, int index)
	{
		Designer2DView				view = _currentController.relevant2DView();
		NSArray						textAreas;
		Vector						graphics;
		int							i;
		
		textAreas = this.textAreas();
		graphics = this.graphics();
		i = graphics.indexOfObjectIdenticalTo(textAreas.objectAtIndex(index));
		if (i != int.MaxValue)
		{
			removeGraphicAtIndex((int)i, view, true);
			insertGraphic(graphic, (int)i, view, true);
		}
		else
			NSException.raise(Constants_NS.NSRangeException, "Could not find the given text area in the graphics.");
	}

	//----------------------------------------------------------------------------------
	// setImages
	//----------------------------------------------------------------------------------
	public void setImages(NSArray images)
	{
		NSException.raise(Constants_NS.NSOperationNotSupportedForKeyException, "Setting 'images' key is not supported.");
	}
	
	//----------------------------------------------------------------------------------
	// addInImages
	//----------------------------------------------------------------------------------
	public void addInImages(DesignerGraphic graphic)
	{
		addInGraphics(graphic);
	}
	
	//----------------------------------------------------------------------------------
	// insertInImages
	//----------------------------------------------------------------------------------
	public void insertInImages(DesignerGraphic graphic, int index)
	{
		NSArray						images;
		
		images = this.images();
		// Same insertion rule as the other kinds, counting images only.
		if (index == images.count())
			addInGraphics(graphic);
		else
		{
			Vector	graphics;
			int		i;
			
			graphics = this.graphics();
			i = graphics.indexOfObjectIdenticalTo(images.objectAtIndex(index));
			if (i != int.MaxValue)
				insertGraphic(graphic, (int)i, _currentController.relevant2DView(), true);
			else
				NSException.raise(Constants_NS.NSRangeException, "Could not find the given image in the graphics.");
		}
	}
	
	//----------------------------------------------------------------------------------
	// removeFromImagesAtIndex
	//----------------------------------------------------------------------------------
	public void removeFromImagesAtIndex(int index)
	{
		NSArray						images;
		Vector						graphics;
		int							i;
		
		images = this.images();
		graphics = this.graphics();
		// Image positions map onto the full graphics list before removal.
		i = graphics.indexOfObjectIdenticalTo(images.objectAtIndex(index));
		if (i != int.MaxValue)
			removeGraphicAtIndex((int)i, _currentController.relevant2DView(), true);
		else
			NSException.raise(Constants_NS.NSRangeException, "Could not find the given image in the graphics.");
	}

	//----------------------------------------------------------------------------------
	// replaceInImages
	//----------------------------------------------------------------------------------
	public void replaceInImages(DesignerGraphic graphic, int index)
	{
		Designer2DView				view = _currentController.relevant2DView();
		NSArray						images;
		Vector						graphics;
		int							i;
		
		images = this.images();
		graphics = this.graphics();
		// Replace keeps the image's position in the full list.
		i = graphics.indexOfObjectIdenticalTo(images.objectAtIndex(index));
		if (i != int.MaxValue)
		{
			removeGraphicAtIndex((int)i, view, true);
			insertGraphic(graphic, (int)i, view, true);
		}
		else
			NSException.raise(Constants_NS.NSRangeException, "Could not find the given image in the graphics.");
	}
	
	//----------------------------------------------------------------------------------
	// indicesOfObjectsByEvaluatingRangeSpecifier
	//----------------------------------------------------------------------------------
	public NSArray indicesOfObjectsByEvaluatingRangeSpecifier(NSObject rangeSpec)
	{
		// These three specifier methods return null for every input.
		return null;
	}
	
	//----------------------------------------------------------------------------------
	// indicesOfObjectsByEvaluatingRelativeSpecifier
	//----------------------------------------------------------------------------------
	public NSArray indicesOfObjectsByEvaluatingRelativeSpecifier(NSObject relSpec)
	{
		return null;
	}
	
	//----------------------------------------------------------------------------------
	// indicesOfObjectsByEvaluatingObjectSpecifier
	//----------------------------------------------------------------------------------
	public NSArray indicesOfObjectsByEvaluatingObjectSpecifier(NSObject specifier)
	{
		return null;
	}
}
}
