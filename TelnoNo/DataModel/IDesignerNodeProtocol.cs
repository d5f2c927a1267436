/*
 * Defines the members a designer node type must implement, grouped as retrieval, stabilization,
 * rendering support, housekeeping, attribute checking, parsing and evaluation, and parsing
 * support. Callers use the kind queries such as isGraphic, isGroup and isDimension to branch on
 * node type. They walk the tree through parent and child accessors, whose counts and children are
 * taken relative to a given rendering view. A node's value moves between string and evaluated form
 * through parse, evaluate and unparse, and lock levels are kept separately for values and
 * expressions.
 */
using NextStep;
using NextStep.Definitions;
using TelnoNo.Definitions;
using Microsoft.Win32;

namespace TelnoNo.DataModel 
{
	public interface IDesignerNodeProtocol
	{
		// MARK: RETRIEVAL 
		bool isResizeHandle ();
		/// <summary>
		/// The node's value is carried as a string in both directions; objectValueIsMutable lets a
		/// caller check whether setting it is allowed before calling the setter.
		/// </summary>
		NSString objectValue ();
		void setObjectValue (NSString value);
		void setKey (NSString key);
		void setName (NSString name);
		bool objectValueIsMutable ();
		NSString keyForChild (int child);
		NSString name ();
		NSString key ();
		bool dimensionsAreAllowed ();
		bool isGraphic ();
		bool is2DGraphic ();
		bool is3DGraphic ();
		bool isBlock ();
		bool isCylinder ();
		bool isGroup ();
		bool isBOMItem ();
		bool isFollower ();
		bool isSmartObject ();
		bool isRepeat ();
		bool isDocument ();
		bool isDimension ();
		bool isFace ();
		bool isNumber ();
		bool isAttribute ();
		bool isExpression ();
		int identifier ();
		// MARK: STABILIZATION 
		void setIdentifier (int identifier);
		void setDocument (DesignerDocument document);
		void willChange ();
		void didChange ();
		// MARK: RENDERING SUPPORT 
		int numberOfChildrenOfChild (int child, IDesignerRenderingProtocol view);
		int numberOfChildrenInView (IDesignerRenderingProtocol view);
		int numberOfAttributesInView (IDesignerRenderingProtocol view);
		NSObject childAtIndex (int index, int child, IDesignerRenderingProtocol view);
		NSObject childAtIndex (int index, IDesignerRenderingProtocol view);
		NSObject attributeAtIndex (int index, IDesignerRenderingProtocol view);
		int indexOfChildAttribute (NSObject attribute);
		void setParent (DesignerNode parent, bool flag);
		/// <summary>
		/// parent, parentGraphic and actualParent are three separate accessors, so an
		/// implementation may return different nodes from each.
		/// </summary>
		DesignerNode parent ();
		DesignerGraphic parentGraphic ();
		DesignerNode actualParent ();
		void updateRepeater ();
		// MARK: HOUSEKEEPING 
		void setAttributeSearchesObjectFirst (bool flag);
		void toggleLockLevelRegardingExpressions (bool forExpressions);
		void setLockLevel (int lockLevel, bool forExpressions);
		bool isLockedRegardingExpressions (bool forExpressions);
		// MARK: ATTRIBUTE CHECKING 
		bool containsAttribute (DesignerAttribute attribute);
		bool isDimensionalAttribute (DesignerAttribute attribute);
		bool isOriginAttribute (DesignerAttribute attribute);
		bool isExtentAttribute (DesignerAttribute attribute);
		bool isPositionalAttribute (DesignerAttribute attribute);
		bool isAuthoredAttribute (DesignerAttribute attribute);
		bool isRestrictorAttribute (DesignerAttribute attribute);
		bool isPseudoConstantAttribute (DesignerAttribute attribute);
		// MARK: PARSING AND EVALUATION 
		bool parse ();
		bool evaluate ();
		/// <summary>
		/// unparse and objectValueUsing both take a units manager, so the string produced for the
		/// same value can differ with the units in use.
		/// </summary>
		bool unparse (DesignerUnitsManager unitsManager);
		NSString objectValueUsing (DesignerUnitsManager unitsManager);
		DesignerGroup shrinkToFitUpward ();
		void setNeedsUnparsing (bool needsUnparsing);
		void setNeedsFormatting (int needsFormatting);
		/// <summary>
		/// C# has no implicit conversion between bool and int, so a bool argument always binds to
		/// the bool overload and an integer argument to the int overload. The expression-lock pair
		/// below resolves the same way.
		/// </summary>
		void incrementValueLockLevel (bool incrementValueLockLevel);
		void incrementValueLockLevel (int incrementValueLockLevel);
		void incrementExpressionLockLevel (bool incrementExpressionLockLevel);
		void incrementExpressionLockLevel (int incrementExpressionLockLevel);
		void applyFormatter (DesignerUnitsManager unitsManager);
		
		// MARK: PARSING SUPPORT 
		void prepareToParse (int parsingPreparationState);
		void reverseParseContents ();
		void reverseParseGroup ();
		void reverseParseGraphic ();
		void updateForChanges ();
		void reverseParse ();
		void propagate ();
		void reparse ();
	}
}
