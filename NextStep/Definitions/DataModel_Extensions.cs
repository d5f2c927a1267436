/*
 * Declares plain value types and enums shared across the designer data model. These cover
 * description drawing settings, character-coded enums for description shapes and text placement,
 * float ranges, platform and query states, and many flag records made of booleans and small
 * integers. None of these types has behaviour. Because each struct is a value type, changing a
 * copy read from a field leaves the stored record unchanged, so the change must be written back. A
 * default instance has every bool false, every number zero and every char '\0'.
 */
namespace NextStep.Definitions
{
	/// <summary>
	/// When default-constructed, alpha is 0.0f and the names, dimensions and selected switches are
	/// all false, so a caller has to set each one it needs.
	/// </summary>
	public struct DescriptionParams 
	{
		public float alpha;
		public bool names;
		public bool dimensions;
		public bool selected;
	}
	
	/// <summary>
	/// Each value is the character code of the lowercase letter noted beside it, so a char can be
	/// cast straight to the enum: (DescriptionTextPlacement)'q' gives InQuad. A char with no
	/// matching member still casts, yielding an unnamed value.
	/// </summary>
	public enum DescriptionTextPlacement 
	{
		InQuad = 113, // 'q'
		CenteredOnPoint = 99, // 'c',
		PlacedOnScreen = 115 // 's',
	}
	
	/// <summary>
	/// Uses the same character-code scheme with uppercase letters, so 'L' (76) casts to
	/// DescriptionLine. A default instance of this enum is 0, which matches no member.
	/// </summary>
	public enum DesignerDescriptionType
	{
		DescriptionPoint = 80, // 'P',
		DescriptionLine = 76, // 'L',
		DescriptionTriangle = 84, // 'T',
		DescriptionText = 88, // 'X',
		DescriptionBoundsPoint = 66, // 'B',
		DescriptionQuad = 81, // 'Q',
		DescriptionCompound = 67 // 'C'
	}
	
	/// <summary>
	/// Holds one span as two floats; nothing here requires start to be less than or equal to end.
	/// </summary>
	public struct Limits
	{
		public float start;
		public float end;
	}
	
	/// <summary>
	/// Members take the implicit values 0, 1 and 2 in declaration order, so a default MachineType
	/// is iMacintosh.
	/// </summary>
	public enum MachineType
	{
		iMacintosh,
		iWindows,
		iLinux
	}
	
	/// <summary>
	/// Numbering starts at 1, so the following members are 2 through 6 (qsNewPasswordRequest is 6)
	/// and a default QueryState of 0 names no member.
	/// </summary>
	public enum QueryState
	{
		qsNoQuery = 1,
		qsRegisterRequest, 
		qsDecommissionRequest,
		qsActivationRequest,
		qsPingRequest,
		qsNewPasswordRequest
	}
	
	
	/// <summary>
	/// Describes a rectangular range as two independent spans, one horizontal and one vertical.
	/// </summary>
	public struct Values
	{
		public Limits horizontal;
		public Limits vertical;
	}
	
	public struct __attrFlags
	{
		public bool isKeyEditable;
		public bool searchesObjectFirst;
		public bool dependenciesAreAlreadyResolved;
		public bool oneTimeOverrideOfExpressionLock;
		public uint pad;
	}
	public struct __cacheFlags
	{
		public bool bounds2DNeedUpdating;
		public bool drawing2DBoundsNeedUpdating;
		public bool label2DBoundsNeedUpdating;
		public int identifier;
	}
	public struct __dFlags
	{
		public bool dimensionLineIsHorizontal;
		public bool cachedLabelNeedsUpdating;
		public bool sameContactFace;
		public bool isDetatchable;
		public bool unregistered;
		public bool isHidden;
		public int axis;
	}
	public struct __dimensionCacheFlags
	{
		public bool witness2DBoundsNeedUpdating;
	};
	public struct __drawingFlags
	{
		public bool circles;
		public bool sides;
		public bool caps;
		public bool thick;
		public bool tangents;
	}
	/// <summary>
	/// The two texture fields are named after the OpenGL rectangle-texture extensions; computed is
	/// a separate flag stored next to them.
	/// </summary>
	public struct __extensionSupport
	{
		public bool computed;
		public bool EXT_texture_rectangle;
		public bool ARB_texture_rectangle;
	}
	public struct __geoFlags
	{
		public bool scaleIsExact;
		/// <summary>
		/// Stored as a char, the same type that IDesignerRenderingProtocol.orientation() returns.
		/// </summary>
		public char orientation;
		public bool isCanonicallyOriented;
		public uint pad;
	}
	public struct __graphicFlags
	{
		public bool visible;
		public bool drawsFill;
		public bool showsName;
		public bool selectable;
		public bool deleteable;
		public bool drawsStroke;
		public bool showsDimensions;
		public bool manipulating2DBounds;
		public bool containsSmartAttributes;
		public bool appearsOnlyInCuttingDiagrams;
		public char followerOrientation;
		public int knob;
	}
	public struct __graphicNeeds
	{
		public bool dependentsEvaluated;
		public bool rotating;
	}
	public struct __grpFlags
	{
		public bool containedObjectSelectability;
		public bool showsContainedDimensions;
		public bool snapsToContainedObjects;
		public bool showsContainedObjects;
		public bool showAsOneObjectInBOM;
		public bool showsContainedNames;
		public int preferredRepeater;
		public bool propagatesFill;
		public bool propagatesLine;
		public bool cachedBoolean;
		public int identifier;
	}
	public struct __gvFlags
	{
		public bool originIsMoving;
		public bool fastPerformance;
		public bool okayToUpdateForScroll;
		public uint pad;
	}
	public struct __icFlags
	{
		public bool showsExpressions;
		public bool showsExpressionForms;
		public bool autoSwitchInspectors;
		public bool allowAttributeDeletion;
		public bool allowAttributePromotion;
		public bool needsUpdateForAttributes;
		public bool needsUpdateForObjects;
		public bool needsUpdateForLibrary;
		public bool needsUpdateForColors;
		public bool needsUpdateForLayout;
		public bool needsUpdateForRotate;
		public bool needsUpdateForRepeat;
		public short selectedTool;
	}
	public struct __mfFlags
	{
		public bool showsLargerUnits;
		public bool usesDecimals;
		public uint decimalDigits;
	}
	public struct __needs
	{
		public bool unparsing;
		public bool evaluation;
		public uint pad;
	}
	public struct __nodeFlags
	{
		public int type;
		public int count;
		public int identifier;
	}
	public struct __oFlags
	{
		public bool isNegative;
		public bool showsUnitsunsigned;
		public bool hasParentheses;
		public bool needsFormatting;
		public uint pad;
	}
	public struct __pcFlags
	{
		public bool needsUpdateForPreferences;
		public bool needsUpdateForStationery;
		public bool stupidWorkaroundPreventingFalseTextFieldActivities;
		public bool autoHideInspectorAndControls;
		public uint pad;
	}
	public struct __repeaterNeeds
	{
		public bool initializingFromFile;
		public bool reordering;
	}
	public struct __rptFlags
	{
		public bool okayToPropagateChange;
		public bool okayToRecomputeStairCount;
		public bool spacingIsCenterToCenter;
		public bool orientOnCenterline;
		public bool extraSpaceAtStart;
		public bool layoutFromCenter;
		public bool extraSpaceAtEnd;
		public bool countIsLocked;
		public bool exactlyFits;
		public bool hasPartials;
		public bool isTiling;
		/// <summary>
		/// The repetition counts, skip counts and axis fields are plain ints rather than enums, so
		/// any range checks fall to the code that reads or writes this record.
		/// </summary>
		public int maximumRepetitions;
		public int highRepetitions;
		public int lowRepetitions;
		public int skipsFirstFew;
		public int skipsLastFew;
		public int repeaterAxis;
		public int columnAxis;
		public int rowAxis;
	}
	public struct __vdFlags
	{
		public bool showsNames;
		public bool showsRuler;
		public bool snapsToGrid;
		public bool showsOrigin;
		public bool showsFineGrid;
		public bool showsPrintArea;
		public bool unitsAreLocked;
		public bool showsDimensions;
		public bool showsCoarseGrid;
		public bool showsHiddenDimensions;
		public bool showsInvisibleObjects;
		public bool showsCuttingDiagram;
		public uint pad;
	};
	/// <summary>
	/// Copying this struct copies the reference held in object_, so every copy points at the same
	/// object while each copy gets its own depth value.
	/// </summary>
	public struct objectAndDepthRecord_t
	{
		public float depth;
		public NSObject object_;
	};

    
	/// <summary>
	/// This enum is distinct from QueryState above, because C# names are case-sensitive. Its
	/// members start at 0, so DT_Idle is the default value.
	/// </summary>
	public enum queryState {
		DT_Idle,
		DT_PendingQueryAborted,
		DT_PendingFailedWithReason,
		DT_PendingCompleted
	}	
}
