/*
 * Holds the designer's user preferences as one shared instance and mirrors each stored setting in
 * a field. On the class's first use, a static initializer gives the boolean, float and colour keys
 * their starting values and then builds and fills the shared instance. After that, init() copies
 * every key into its field, getters read the fields directly, and setters pass the field by
 * reference with its key to the base class's setPointer_with…_forKey helpers. Toggle methods flip
 * a field through its setter and report the field afterwards. fullyQualifiedNameFromParent
 * combines the naming flags to build dotted element names.
 */
using NextStep;

namespace TelnoNo.DataModel
{
	/// <summary>
	/// Preferences for Designer framework.
	/// </summary>
	public class DesignerPreferences : DesignerPersistentPreferences
	{
			#region Instance Variables (internal)

		/// <summary>
		/// Each field below holds the value read for its key in init(), so getters never go back to
		/// the defaults store.
		/// </summary>
		protected NSColor _instructionsColor;
		protected NSColor _objectSnapColor;
		protected NSColor _rulerTicksColor;
		protected NSColor _rulerColor;
		
		protected NSString _stationeryPath;
		protected NSString _installationPath;
		protected NSString _lastSavedFile;
		protected NSString _ownerName;
		
		protected double _objectSnapRadius;
		protected double _listItemColorSaturation;
		protected double _defaultDistanceToDimensionLine;
		
		protected bool _enabledForAuthoring;
		
		protected bool _newDimensionsAreVisible;
		
		protected bool _useAquaWindowStyle;
		
		protected bool _opensLastSavedFileOnRelaunch;
		protected bool _showNewDocumentDialog;
		protected bool _dialogAffectsDefaultStationery;
		protected bool _objectSnapEnabled;
		protected bool _elementsAreNamedMathematically;
		protected bool _experimental3DRendering;
		protected bool _fullyQualifyNames;
		protected bool _mentionDocument;
		protected bool _mentionDocumentByName;
		protected bool _firstTimeUser;
		protected bool _showsElementsInHierarchy;
		protected bool _autoHideInspectorAndControls;
		protected bool _windowSnap;
		protected bool _autoTileWindows;
		
		protected char _windowArrangement;
		
			#endregion

			#region STATIC VARIABLES/STATIC METHODS
			
		/// <summary>
		/// Field initializers run in the order they are written, so this false is set before the
		/// next line calls initialize(), and the guard there sees it.
		/// </summary>
		private static bool preferencesClassIsInitialize = false;
		/// <summary>
		/// Storing the result only forces initialize() to run while the type is being set up; the
		/// null it returns is never used.
		/// </summary>
		private static object callInitialize = initialize();
		/// <summary>
		/// An explicit static constructor means the field initializers run exactly when the class
		/// is first used, not at a time the runtime picks, so sharedPreferences() is ready on its
		/// first call.
		/// </summary>
		static DesignerPreferences() { } // an explicit class constructor runs initialize() at the class's first use
		/// <summary>
		/// This field must keep no initializer: one here would run after the line that calls
		/// initialize() and would overwrite the instance made there.
		/// </summary>
		private static DesignerPreferences _sharedPreferences;

		protected static DesignerPreferences _designerPreferences;
		/// <summary>
		/// Returns the instance built during static set-up and does no lazy creation of its own.
		/// </summary>
		public static DesignerPreferences sharedPreferences() { return _sharedPreferences; }
		
		/// <summary>
		/// Gives the preference keys their starting values once, then creates the shared instance
		/// and fills it with init(). The keys are set up before init() reads them. Some keys that
		/// init() reads, such as AuthoringModeKey, ShowsElementsInHierarchyKey, AutoTileWindowsKey
		/// and WindowArrangementKey, get no starting value here.
		/// </summary>
		private static object initialize()
		{
			// The flag is set to true before the instance is built, so a second call adds nothing
			// and returns null.
			if (!preferencesClassIsInitialize)
			{
				NSUserDefaults defaults = NSUserDefaults.standardUserDefaults();
				
				// Initial settings
				initializeKey_withBoolean(Constants_DI.WindowSnapKey, true);
				initializeKey_withBoolean(Constants_DI.FirstTimeUserKey, true);
				initializeKey_withBoolean(Constants_DI.ObjectSnapEnabledKey, true);
				initializeKey_withBoolean(Constants_DI.ShowNewDocumentDialogKey, true);
				initializeKey_withBoolean(Constants_DI.NewDimensionsAreVisibleKey, true);
				initializeKey_withBoolean(Constants_DI.OpensLastSavedFileOnRelaunchKey, true);
				initializeKey_withBoolean(Constants_DI.AutoHideInspectorAndControlsKey, true);
				initializeKey_withBoolean(Constants_DI.DialogAffectsDefaultStationeryKey, true);
				
				// Starting values for the three numeric settings that init() reads into double
				// fields: snap radius 13, list colour saturation 0.09, and dimension distance 48.
				initializeKey_withFloat(Constants_DI.ObjectSnapRadiusKey, 13.0f);
				initializeKey_withFloat(Constants_DI.ListItemColorSaturationKey, 0.09f);
				initializeKey_withFloat(Constants_DI.DefaultDistanceToDimensionsKey, 48.0f);

				initializeKey_withColor(Constants_DI.InstructionsColorKey, NSColor.colorWithCalibratedRed_green_blue_alpha(0.0f, 0.62745f, 0.59216f, 1.0f));
			    initializeKey_withColor(Constants_DI.ObjectSnapColorKey, NSColor.orangeColor());
				initializeKey_withColor(Constants_DI.RulerTicksColorKey, NSColor.whiteColor());
				initializeKey_withColor(Constants_DI.RulerColorKey, NSColor.orangeColor());
						
				preferencesClassIsInitialize = true;

				// The instance is made last, after every starting value is in place, so its init()
				// sees them.
				_sharedPreferences = new DesignerPreferences();
				_sharedPreferences.init();
			}

			return null;			
		}
			#endregion
		
			#region Initial methods.
		
		/// <summary>
		/// Fills every field from its key through the base class readers, after base.init() has
		/// run. It returns this so the call can be chained, as initialize() does.
		/// </summary>
		public override NSObject init()
		{
			// Mask booleans
			base.init();
			_enabledForAuthoring = booleanForKey(Constants_DI.AuthoringModeKey);
			_newDimensionsAreVisible = booleanForKey(Constants_DI.NewDimensionsAreVisibleKey);
			_showsElementsInHierarchy = booleanForKey(Constants_DI.ShowsElementsInHierarchyKey);
			_windowSnap = booleanForKey(Constants_DI.WindowSnapKey);
			_autoTileWindows = booleanForKey(Constants_DI.AutoTileWindowsKey);
			_autoHideInspectorAndControls = booleanForKey(Constants_DI.AutoHideInspectorAndControlsKey);
			_elementsAreNamedMathematically = booleanForKey(Constants_DI.ElementsAreNamedMathematicallyKey);
			_experimental3DRendering = booleanForKey(Constants_DI.Experimental3DRenderingKey);
			_fullyQualifyNames = booleanForKey(Constants_DI.FullyQualifyNamesKey);
			_mentionDocument = booleanForKey(Constants_DI.MentionDocumentInFullyQualifiedNameKey);
			_mentionDocumentByName = booleanForKey(Constants_DI.MentionDocumentByNameInFullyQualifiedNameKey);
			_useAquaWindowStyle = booleanForKey(Constants_DI.UseAquaWindowStyleKey);
			_opensLastSavedFileOnRelaunch = booleanForKey(Constants_DI.OpensLastSavedFileOnRelaunchKey);
			_showNewDocumentDialog = booleanForKey(Constants_DI.ShowNewDocumentDialogKey);
			_dialogAffectsDefaultStationery = booleanForKey(Constants_DI.DialogAffectsDefaultStationeryKey);
			_objectSnapEnabled = booleanForKey(Constants_DI.ObjectSnapEnabledKey);
			_firstTimeUser = booleanForKey(Constants_DI.FirstTimeUserKey);

			// The integer is cast to char, which keeps only its low 16 bits; a stored 65 comes
			// back as 'A'.
			_windowArrangement = (char)integerForKey(Constants_DI.WindowArrangementKey);					
			
			// Mask floats
			_defaultDistanceToDimensionLine = floatForKey(Constants_DI.DefaultDistanceToDimensionsKey);
			_objectSnapRadius = floatForKey(Constants_DI.ObjectSnapRadiusKey);
			_listItemColorSaturation = floatForKey(Constants_DI.ListItemColorSaturationKey);
			
			// Mask strings
			_ownerName = stringForKey(Constants_DI.OwnerNameKey);
			_stationeryPath = stringForKey(Constants_DI.DefaultStationeryKey);
			_installationPath = stringForKey(Constants_DI.InstallationPathKey);
			_lastSavedFile = stringForKey(Constants_DI.LastSavedFileKey);
			
			// Mask colors
			_objectSnapColor = colorForKey(Constants_DI.ObjectSnapColorKey);
			_rulerTicksColor = colorForKey(Constants_DI.RulerTicksColorKey);
			_rulerColor = colorForKey(Constants_DI.RulerColorKey);
			_instructionsColor = colorForKey(Constants_DI.InstructionsColorKey);
			
			
			return this;
		}
			#endregion
		
		/// <summary>
		/// Return the fully qualified name for parent, prepended to the name accumulated so far.
		/// </summary>
		public string fullyQualifiedNameFromParent(NSObject parent, string nameAccumulatedSoFar)
		{
			// The && stops on a null parent before the selector call, and the call's result is
			// unboxed to bool, so it must return a boolean.
			if (parent != null && (bool)parent.call(new SEL("isGraphic")))
			{
				DesignerGraphic p = (DesignerGraphic)parent;
				NSString pName = null;
				bool prependPName = false;
				
				// Decide what possibilities there are for further accumulating the name by examining the parent.
				if (p.parent() != null && !p.parent().isDocument())
				{
					prependPName = true;
				}
				else
				{
					// With mention off, pName stays null and the method returns the name without a
					// prefix. With mention on but by-name off, the fixed constant ShortDocNameKey
					// is used as the prefix.
					if (_mentionDocument)
					{
						if (_mentionDocumentByName)
						{
							prependPName = true;
						}
						else
						{
							pName = Constants_DI.ShortDocNameKey;
						}
					}
				}
				
				if (prependPName)
				{
					// The parent's own fully qualified name becomes the prefix, so the dotted path
					// grows from that parent upward through each level.
					pName = p.fullyQualifiedName();
				} 
				
				// A null here means no prefix was chosen, and the name passed in is returned as it
				// is.
				if (pName != null)
				{
					// The format "{0}.{1}" joins prefix and name with a single dot; "Doc" and
					// "Circle1" give "Doc.Circle1".
					return (string)NSString.stringWithFormat("{0}.{1}", pName, nameAccumulatedSoFar);
				} 
			}
		
			return nameAccumulatedSoFar;
		}
			#region Setters and Getters...
		
		public NSColor objectSnapColor() { return _objectSnapColor; }
		/// <summary>
		/// Each setter hands its field by reference, the new value and the field's key to a base
		/// helper and returns that helper's bool.
		/// </summary>
		public bool setObjectSnapColor(NSColor objectSnapColor) { return setPointer_withColor_forKey(ref _objectSnapColor, objectSnapColor, Constants_DI.ObjectSnapColorKey); }
		public NSColor rulerTicksColor() { return _rulerTicksColor; }
		public bool setRulerTicksColor(NSColor rulerTicksColor) { return setPointer_withColor_forKey(ref _rulerTicksColor, rulerTicksColor, Constants_DI.RulerTicksColorKey); }
		public NSColor rulerColor() { return _rulerColor; }
		public bool setRulerColor(NSColor rulerColor) { return setPointer_withColor_forKey(ref _rulerColor, rulerColor, Constants_DI.RulerColorKey); }
		public NSColor instructionsColor() { return _instructionsColor; }		
		public bool setInstructionsColor(NSColor instructionsColor) { return setPointer_withColor_forKey(ref _instructionsColor, instructionsColor, Constants_DI.InstructionsColorKey); }

		public NSString stationeryPath() { return _stationeryPath; }
		public bool setStationeryPath(NSString stationeryPath)	{ return setPointer_withString_forKey(ref _stationeryPath, stationeryPath, Constants_DI.DefaultStationeryKey); }
		public string installationPath() { return (string)_installationPath; }
		/// <summary>
		/// The plain string is converted to NSString so it can share the NSString field and the
		/// string helper; the getters convert it back.
		/// </summary>
		public bool setInstallationPath(string installationPath) { return setPointer_withString_forKey(ref _installationPath, (NSString)installationPath, Constants_DI.InstallationPathKey); }
		public string ownerName() { return (string)_ownerName; }

		/// <summary>
		/// Sets the preferred name for the user.
		/// </summary>
		public bool setOwnerName(string ownerName) { return setPointer_withString_forKey(ref _ownerName, (NSString)ownerName, Constants_DI.OwnerNameKey); }
		public string lastSavedFile() { return (string)_lastSavedFile; }

		public  bool setLastSavedFile(string lastSavedFile)			{ return setPointer_withString_forKey(ref _lastSavedFile, (NSString)lastSavedFile, Constants_DI.LastSavedFileKey); }

		public double objectSnapRadius() { return _objectSnapRadius; }
		/// <summary>
		/// The double setters use the float helper with the field by reference, matching the float
		/// reader used in init().
		/// </summary>
		public bool setObjectSnapRadius(double objectSnapRadius) { return setPointer_withFloat_forKey(ref _objectSnapRadius, objectSnapRadius, Constants_DI.ObjectSnapRadiusKey); }

		public double listItemColorSaturation() { return _listItemColorSaturation; }
		public bool setListItemColorSaturation(double listItemColorSaturation) { return setPointer_withFloat_forKey(ref _listItemColorSaturation, listItemColorSaturation, Constants_DI.ListItemColorSaturationKey); }
		public double defaultDistanceToDimensionLine() { return _defaultDistanceToDimensionLine; }
		public bool setDefaultDistanceToDimensionLine(double defaultDistanceToDimensionLine) { return setPointer_withFloat_forKey(ref _defaultDistanceToDimensionLine, defaultDistanceToDimensionLine, Constants_DI.DefaultDistanceToDimensionsKey); }
		
		public char windowArrangement() { return _windowArrangement; }
		/// <summary>
		/// A char field cannot be passed where the helper needs a ref int, so it is copied into a
		/// local int and written back after the call. The argument widens to int without loss, and
		/// the cast back keeps the low 16 bits.
		/// </summary>
		public bool setWindowArrangement(char windowArrangement)
		{
			int a = _windowArrangement;
			bool result = setPointer_withInteger_forKey(ref a, windowArrangement, Constants_DI.WindowArrangementKey);
			_windowArrangement = (char)a;
			return result;
		}
		
		public bool showNewDocumentDialog() { return _showNewDocumentDialog; }
		public bool setShowNewDocumentDialog(bool showNewDocumentDialog) { return setPointer_withBoolean_forKey(ref _showNewDocumentDialog, showNewDocumentDialog, Constants_DI.ShowNewDocumentDialogKey); }
		/// <summary>
		/// Returns the field after the setter has run, not the setter's bool, so the caller learns
		/// the new state.
		/// </summary>
		public bool toggleShowNewDocumentDialog()
		{
			// Flips by negating the current field. Every toggle below follows this same pattern
			// with its own field and setter.
			setShowNewDocumentDialog(!_showNewDocumentDialog);
			return _showNewDocumentDialog;
		}
		
		public bool dialogAffectsDefaultStationery() { return _dialogAffectsDefaultStationery; }
		public bool setDialogAffectsDefaultStationery(bool dialogAffectsDefaultStationery) { return setPointer_withBoolean_forKey(ref _dialogAffectsDefaultStationery, dialogAffectsDefaultStationery, Constants_DI.DialogAffectsDefaultStationeryKey); }
		public bool toggleDialogAffectsDefaultStationery()
		{
			setDialogAffectsDefaultStationery(!_dialogAffectsDefaultStationery);
			return _dialogAffectsDefaultStationery;
		}
		
		public bool objectSnapEnabled() { return _objectSnapEnabled; }
		public bool setObjectSnapEnabled(bool objectSnapEnabled) { return setPointer_withBoolean_forKey(ref _objectSnapEnabled, objectSnapEnabled, Constants_DI.ObjectSnapEnabledKey); }
		public bool toggleObjectSnapEnabled()
		{
			setObjectSnapEnabled(!_objectSnapEnabled);
			return _objectSnapEnabled;
		}
		
		public bool firstTimeUser() { return _firstTimeUser; }
		public bool setFirstTimeUser(bool firstTimeUser) { return setPointer_withBoolean_forKey(ref _firstTimeUser, firstTimeUser, Constants_DI.FirstTimeUserKey); }
		public bool toggleFirstTimeUser()
		{
			setFirstTimeUser(!_firstTimeUser);
			return _firstTimeUser;
		}
		
		public bool useAquaWindowStyle() { return _useAquaWindowStyle; }
		public bool setUseAquaWindowStyle(bool useAquaWindowStyle) { return setPointer_withBoolean_forKey(ref _useAquaWindowStyle, useAquaWindowStyle, Constants_DI.UseAquaWindowStyleKey); }
		public bool toggleUseOfAquaWindowStyle()
		{
			setUseAquaWindowStyle(!_useAquaWindowStyle);
			return _useAquaWindowStyle;
		}

		public bool opensLastSavedFileOnRelaunch() { return _opensLastSavedFileOnRelaunch; }
		public bool setOpensLastSavedFileOnRelaunch(bool opensLastSavedFileOnRelaunch) { return setPointer_withBoolean_forKey(ref _opensLastSavedFileOnRelaunch, opensLastSavedFileOnRelaunch, Constants_DI.OpensLastSavedFileOnRelaunchKey); }
		public bool toggleOpensLastSavedFileOnRelaunch()
		{
			setOpensLastSavedFileOnRelaunch(!_opensLastSavedFileOnRelaunch);
			return _opensLastSavedFileOnRelaunch;
		}
		
		public bool newDimensionsAreVisible() { return _newDimensionsAreVisible; }
		public bool setNewDimensionsAreVisible(bool newDimensionsAreVisible) { return setPointer_withBoolean_forKey(ref _newDimensionsAreVisible, newDimensionsAreVisible, Constants_DI.NewDimensionsAreVisibleKey); }
		public bool toggleNewDimensionsAreVisible()
		{
			setNewDimensionsAreVisible(!_newDimensionsAreVisible);
			return _newDimensionsAreVisible;
		}
		
		public bool enabledForAuthoring() { return true; }
		public bool setEnabledForAuthoring(bool enabledForAuthoring) { return true; }
		public bool toggleBetweenDrawingAndAuthoringMode()
		{
			setEnabledForAuthoring(!_enabledForAuthoring);
			return _enabledForAuthoring;
		}
		
		public bool elementsAreNamedMathematically() { return _elementsAreNamedMathematically; }
		public bool setElementsAreNamedMathematically(bool elementsAreNamedMathematically) { return setPointer_withBoolean_forKey(ref _elementsAreNamedMathematically, elementsAreNamedMathematically, Constants_DI.ElementsAreNamedMathematicallyKey); }
		public bool toggleElementsAreNamedMathematically()
		{
			setElementsAreNamedMathematically(!_elementsAreNamedMathematically);
			return _elementsAreNamedMathematically;
		}
		
		public bool experimental3DRendering() { return _experimental3DRendering; }
		public bool setExperimental3DRendering(bool experimental3DRendering) { return setPointer_withBoolean_forKey(ref _experimental3DRendering, experimental3DRendering, Constants_DI.Experimental3DRenderingKey); }
		public bool toggleExperimental3DRendering()
		{
			setExperimental3DRendering(!_experimental3DRendering);
			return _experimental3DRendering;
		}
		
		public bool fullyQualifyNames() { return _fullyQualifyNames; }
		/// <summary>
		/// Unlike most setters, the name begins with "setFor", which matters when calling it by
		/// name.
		/// </summary>
		public bool setForFullyQualifyingNames(bool fullyQualifyNames) { return setPointer_withBoolean_forKey(ref _fullyQualifyNames, fullyQualifyNames, Constants_DI.FullyQualifyNamesKey); }
		public bool toggleFullyQualifyNames()
		{
			setForFullyQualifyingNames(!_fullyQualifyNames);
			return _fullyQualifyNames;
		}
		
		public bool mentionDocumentByName() { return _mentionDocumentByName; }
		/// <summary>
		/// Stores the by-name flag that fullyQualifiedNameFromParent checks only when document
		/// mention is on.
		/// </summary>
		public bool setMentionDocumentByNameInFullyQualifiedName(bool mentionDocumentByName) { return setPointer_withBoolean_forKey(ref _mentionDocumentByName, mentionDocumentByName, Constants_DI.MentionDocumentByNameInFullyQualifiedNameKey); }
		public bool toggleMentionDocumentByNameInFullyQualifiedName()
		{
			setMentionDocumentByNameInFullyQualifiedName(!_mentionDocumentByName);
			return _mentionDocumentByName;
		}
		
		public bool mentionDocument() { return _mentionDocument; }
		/// <summary>
		/// Sets the outer flag that fullyQualifiedNameFromParent checks before the by-name choice.
		/// </summary>
		public bool setMentionDocumentInFullyQualifiedName(bool mentionDocument) { return setPointer_withBoolean_forKey(ref _mentionDocument, mentionDocument, Constants_DI.MentionDocumentInFullyQualifiedNameKey); }
		public bool toggleMentionDocumentInFullyQualifiedName()
		{
			setMentionDocumentInFullyQualifiedName(!_mentionDocument);
			return _mentionDocument;
		}
		
		public bool showsElementsInHierarchy() { return _showsElementsInHierarchy; }
		public bool setShowsElementsInHierarchy(bool showsElementsInHierarchy) { return setPointer_withBoolean_forKey(ref _showsElementsInHierarchy, showsElementsInHierarchy, Constants_DI.ShowsElementsInHierarchyKey); }
		public bool toggleShowsElementsInHierarchy()
		{
			setShowsElementsInHierarchy(!_showsElementsInHierarchy);
			return _showsElementsInHierarchy;
		}
		
		public bool windowSnap() { return _windowSnap; }
		public bool setWindowSnap(bool windowSnap) { return setPointer_withBoolean_forKey(ref _windowSnap, windowSnap, Constants_DI.WindowSnapKey); }
		public bool toggleWindowSnap()
		{
			setWindowSnap(!_windowSnap);
			return _windowSnap;
		}

		public bool autoTileWindows() { return _autoTileWindows; }
		/// <summary>
		/// Writes AutoTileWindowsKey, a key with no starting value in initialize(), so before this
		/// setter first runs the field holds whatever the base reader gave back.
		/// </summary>
		public bool setAutoTileWindows(bool autoTileWindows) { return setPointer_withBoolean_forKey(ref _autoTileWindows, autoTileWindows, Constants_DI.AutoTileWindowsKey); }
		public bool toggleAutoTilingOfWindows()
		{
			setAutoTileWindows(!_autoTileWindows);
			return _autoTileWindows;
		}

		public bool autoHideInspectorAndControls() { return _autoHideInspectorAndControls; }
		/// <summary>
		/// Its starting value is true, from initialize().
		/// </summary>
		public bool setAutoHideInspectorAndControls(bool autoHideInspectorAndControls) { return setPointer_withBoolean_forKey(ref _autoHideInspectorAndControls, autoHideInspectorAndControls, Constants_DI.AutoHideInspectorAndControlsKey); }
		public bool toggleAutoHideInspectorAndControls()
		{
			setAutoHideInspectorAndControls(!_autoHideInspectorAndControls);
			return _autoHideInspectorAndControls;
		}
			#endregion
	}
}
