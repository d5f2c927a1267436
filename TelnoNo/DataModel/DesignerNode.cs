//
// Title:	DesignerNode.mm
//
// Description: Base class of Designer's data model tree.
//
using System;

namespace TelnoNo.DataModel
{
    using NextStep;
    using static NextStep.Constants_DI;

    /// <summary>
    /// Contract for every node of the design tree: type, parent, name, category tests, child lookup
    /// and the parse, format and evaluate passes that are forwarded to attributes.
    /// </summary>
    public interface IDesignerNodeProtocol
    {
        NSObject initAsType(Int32 type, DesignerNode parent);
        void setDocument(DesignerDocument document);
        DesignerNode initWithinDocument(DesignerDocument document);
        void copyCommonBitsTo(NSObject newObject);
        NSString shortClassName_(Type stype);
        void setName(NSString name);
        DesignerDocument document();
        void setKey(NSString key);
        void setType(int type);
        NSUndoManager undoManager();
        DesignerDocumentData documentData();
        DesignerUnitsManager unitsManager();
        NSString keyForChild(int child);
        NSString key();
        NSString name();
        Boolean isPseudoConstantAttribute(DesignerAttribute attribute);
        Boolean isDimensionalAttribute(DesignerAttribute attribute);
        Boolean isText();
        Boolean isPositionalAttribute(DesignerAttribute attribute);
        Boolean isOriginAttribute(DesignerAttribute attribute);
        Boolean isExtentAttribute(DesignerAttribute attribute);
        Boolean isRestrictorAttribute(DesignerAttribute attribute);
        Boolean isAuthoredAttribute(DesignerAttribute attribute);
        Boolean containsAttribute(DesignerAttribute attribute);
        Boolean dimensionsAreAllowed();
        Boolean isGraphic();
        Boolean is2DGraphic();
        Boolean is3DGraphic();
        Boolean isBlock();
        Boolean isCylinder();
        Boolean isGroup();
        Boolean isBOMItem();
        Boolean isFollower();
        Boolean isSmartObject();
        Boolean isRepeat();
        Boolean isRepeater();
        Boolean isDocument();
        Boolean isDimension();
        Boolean isFace();
        Boolean isAttribute();
        Boolean isExpression();
        Boolean isAuthored();
        Boolean isNumber();
        Boolean isResizeHandle();
        void setParent(DesignerNode parent, Boolean recursively);
        DesignerGraphic parentGraphic();
        DesignerNode parent();
        DesignerNode actualParent();
        Int32 numberOfChildrenOfChild(Int32 child, IDesignerRenderingProtocol view);
        Int32 numberOfChildrenInView(IDesignerRenderingProtocol view);
        Int32 numberOfAttributesInView(IDesignerRenderingProtocol view);
        NSObject childAtIndex(Int32 index, Int32 child, IDesignerRenderingProtocol view);
        NSObject childAtIndex(Int32 index, IDesignerRenderingProtocol view);
        NSObject attributeAtIndex(Int32 index, IDesignerRenderingProtocol view);
        Int32 indexOfChildAttribute(NSObject attribute);
        Boolean hasAllAncestors();
        NSString objectValueUsing(DesignerUnitsManager unitsManager);
        void applyFormatter(DesignerUnitsManager unitsManager);
        void willChange();
        void didChange();
        Boolean isLockedRegardingExpressions(Boolean forExpressions);
        void setLockLevel(Int32 level, Boolean forExpressions);
        void toggleLockLevelRegardingExpressions(Boolean forExpressions);
        void incrementValueLockLevel(Boolean isIncrementValueLockLevel);
        void incrementValueLockLevel(Int32 isIncrementValueLockLevel);
        void incrementExpressionLockLevel(Boolean isIncrementExpressionLockLevel);
        void incrementExpressionLockLevel(Int32 isIncrementExpressionLockLevel);
        void setNeedsFormatting(Int32 needsFormatting);
        void propagate();
        Boolean evaluate();
        Boolean objectValueIsMutable();
        DesignerGroup shrinkToFitUpward();
        void updateRepeater();
        void setObjectValue(NSString value);
        void updateForChanges();
        NSString objectValue();
        Boolean parse();
        Boolean unparse(DesignerUnitsManager unitsManager);
        void prepareToParse(Int32 parsingPreparationState);
        void setAttributeSearchesObjectFirst(Boolean flag);
        void setNeedsUnparsing(Boolean needsUnparsing);
        void reverseParseGraphic();
        void reverseParseContents();
        void reverseParseGroup();
        void reverseParse();
        void reparse();
        void setIdentifier(Int32 identifier);
        Int32 identifier();
    }

    /// <summary>
    /// class DesignerNode implements Designer's basic tree fabric.
    /// Each node has a type, parent, and name. Provisions for expression
    /// propagation and writing into the DOM are decoupled from the basic tree structure.
    /// </summary>
    public class DesignerNode : NSObject, IDesignerNodeProtocol
    {
        protected NSMutableString		_name;						// NSString holds name of node (potentially overridden by objectValue method)
        protected DesignerNode			_parent;					// dont retain parent since we dont need it with ObjC garbage collection
        protected DesignerDocument		_document;					// the document to which this node is attached (used during loading & saving)
        public Definitions.__nodeFlags _nodeFlags;					// node flags are nicely packaged in a structure

		/// <summary>
		/// Packages some of the above into a single initializer
		/// </summary>
		/// <param name="type">Node type (always unique).</param>
		/// <param name="parent">Parent pointer (or nil for Document).</param>
		/// <returns>initialized instance</returns>
        public virtual NSObject initAsType(int type, DesignerNode parent)
        {
            // Sets the count to -1 so the first objectValue() call never matches a real child
            // count and always builds a name.
            init();
            _nodeFlags.type = type;
            _nodeFlags.count = -1;
            _parent = parent;
            // The name stays null until setName() or objectValue() fills it.
            _name = null;

            return this;
        }

        /// <summary>
        /// Writes a debugging line to the log. Subclasses put what identifies them in front of the
        /// reason and pass it on.
        /// </summary>
        public void logWithReason(NSString reason)
        {
            Methods_NS.NSLog("{0}", reason);
        }

        /// <summary>
        /// Writes a debugging line with a 2D rectangle, e.g. "move x 10.00 y 20.00 w 30.00 h 40.00".
        /// </summary>
        public void logWithReason(string reason, NextStep.Definitions.DPRect bounds)
        {
            Methods_NS.NSLog("{0} x {1:f2} y {2:f2} w {3:f2} h {4:f2}", reason, bounds.origin.x, bounds.origin.y, bounds.size.width, bounds.size.height);
        }

		/// <summary>
		/// Sets reference to document for use during parsing: this is the only place it's set
		/// </summary>
		/// <param name="document">Designer's document object</param>
		public virtual void setDocument(DesignerDocument document)
        {
            _document = document;
        }

		/// <summary>
		/// Sets up state needed when document is present: this is the only place setDocument is called
		/// </summary>
		/// <param name="document">Designer's document object</param>
		/// <returns>initialized instance</returns>
        public virtual DesignerNode initWithinDocument(DesignerDocument document)
        {
            // The document is attached only when init() succeeds. Otherwise the reference stays
            // null and document() looks for it through the parents.
            if (init())
            {
                setDocument(document);
            }
            return this;
        }

		/// <summary>
		/// Hook for copying common state to a new instance; does nothing here.
		/// </summary>
		/// <param name="newObject">New instance to be created (or anything else)</param>
		public virtual void copyCommonBitsTo(NSObject newObject)
        {
        }

        /// <summary>
        /// returns class name with "Designer" prefix deleted:
        /// </summary>
        /// <param name="stype"></param>
        /// <returns></returns>
        public static NSString shortClassName(System.Type stype)
        {
            // Removes the DesignerPreambleKey prefix when it is present. A name without that
            // prefix is returned unchanged.
            NSString longName = Methods_NS.NSStringFromClass(stype);
            if ( longName.hasPrefix(DesignerPreambleKey) )
            {
                return longName.substringFromIndex(DesignerPreambleKey.length());
            }

            return longName;
        }

        public NSString shortClassName_( System.Type stype )
        {
            return shortClassName(stype);
        }

		/// <summary>
		/// Setter for name through which top-level name should be set
		/// </summary>
		/// <param name="name">name for this node</param>
        public virtual void setName(NSString name)
        {
            // Stores a mutable copy, so later changes to the caller's string do not change the
            // node's name. A null name is not checked here.
            _name = name.mutableCopy();
        }

		/// <summary>
		/// Hierarchicaly search for Document
		/// </summary>
		/// <returns>DesignerDocument or null</returns>
        public virtual DesignerDocument document()
        {
            // Looks for the document lazily and only once. A result that is found is cached in
            // _document. A null result is not cached, so the search runs again on the next call.
            if (_document == null && _parent != null)
            {
                DesignerNode node = _parent;
                for (; node != null && !node.isDocument();)
                {
                    DesignerNode newNode = node.parent();
                    // A node that returns itself as its own parent ends the search, which avoids
                    // an endless loop.
                    if (node != newNode)
                    {
                        node = newNode;
                    }
                    else
                    {
                        node = null;
                    }
                }
                if (node != null)
                {
                    // Takes the document stored on the document node. If no ancestor is a
                    // document, _document stays null.
                    _document = node._document;
                }
            }
            return _document;
        }

        public virtual void setKey(NSString key)
        {

        }

		public virtual void setType(int type)
        {
            _nodeFlags.type = type;
        }

		/// <summary>
		/// Search upward for document.undoManager()
		/// </summary>
		/// <returns>NextStep.NSUndoManager or null</returns>
		public virtual NSUndoManager undoManager()
        {
            DesignerDocument document = this.document();
            if (document != null)
            {
                return document.undoManager();
            }
            return null;
        }

		/// <summary>
		/// Search upward for document.documentData()
		/// </summary>
		/// <returns>DesignerDocumentData or null</returns>
		public virtual DesignerDocumentData documentData()
        {
            DesignerDocument document = this.document();
			if (document != null)
			{
				return document.documentData();
			}
            return null;

        }

		/// <summary>
		/// Search upward for document.unitsManager()
		/// </summary>
		/// <returns>DesignerUnitsManager or null</returns>
        public virtual DesignerUnitsManager unitsManager()
        {
            DesignerDocument document = this.document();
			if (document != null)
			{
				return document.unitsManager();
			}
            return null;

        }

		/// <summary>
		/// Name of key node for child (see tables in headers).
		/// </summary>
		/// <param name="child">child being queried</param>
		/// <returns>NextStep.NSString</returns>
		public virtual NSString keyForChild(int child)
        {
            // Each node forwards this to its parent, so a node higher in the tree must override
            // it. The root's _parent is null and would otherwise throw.
            return _parent.keyForChild(child);
        }

		/// <summary>
		/// See above: could be asking about generic data structure, more constant name, or dynamically-generated name.
		/// </summary>
		/// <returns>NextStep.NSString</returns>
        public virtual NSString key()
        {
            // A node's key is the name its parent gives to children of this node's type.
            return _parent.keyForChild(_nodeFlags.type);
        }

		/// <summary>
		/// The name of this node.
		/// </summary>
		/// <returns>NSString</returns>
        public virtual NSString name()
        {
            return _name;
        }

		#region Node Categories
		/// <summary>
		/// True if attribute has a constant, self-calculating value.
		/// </summary>
		/// <param name="attribute">DesignerAttribute attribute</param>
		/// <returns>Boolean success</returns>
		public virtual Boolean isPseudoConstantAttribute(DesignerAttribute attribute)
        {
            return false;
        }

		/// <summary>
		/// Returns true if attribute pertains to a display dimension, which has both
		/// repositioning and resizing functionality.
		/// </summary>
		/// <param name="attribute">DesignerAttribute attribute</param>
		/// <returns>Boolean</returns>
		public virtual Boolean isDimensionalAttribute(DesignerAttribute attribute)
        {
            return false;
        }

		/// <summary>
		/// Returns true if self is a text data object.
		/// </summary>
		/// <returns>Boolean</returns>
		public virtual Boolean isText()
        {
            return false;
        }

		/// <summary>
		/// True if attribute pertains to positional (as opposed to extent) screen dimensons.
		/// </summary>
		/// <param name="attribute">DesignerAttribute attribute</param>
		/// <returns>Boolean</returns>
		public virtual Boolean isPositionalAttribute(DesignerAttribute attribute)
        {
            return false;
        }

		/// <summary>
		/// True if attribute pertains to the contained graphic's ownCoordinateOrigin.
		/// </summary>
		/// <param name="attribute">DesignerAttribute attribute</param>
		/// <returns>Boolean</returns>
		public virtual Boolean isOriginAttribute(DesignerAttribute attribute)
        {
            return false;
        }

		/// <summary>
		/// True if attribute pertains to the contained graphic's own extensions.
		/// </summary>
		/// <param name="attribute">DesignerAttribute attribute</param>
		/// <returns>Boolean</returns>
		public virtual Boolean isExtentAttribute(DesignerAttribute attribute)
        {
            return false;
        }

		/// <summary>
		/// True if attribute is a restrictor.
		/// </summary>
		/// <param name="attribute">DesignerAttribute attribute</param>
		/// <returns>Boolean</returns>
		public virtual Boolean isRestrictorAttribute(DesignerAttribute attribute)
        {
            return false;
        }

		/// <summary>
		/// True if attribute is an authored attribute.
		/// </summary>
		/// <param name="attribute">DesignerAttribute attribute</param>
		/// <returns>Boolean success</returns>
		public virtual Boolean isAuthoredAttribute(DesignerAttribute attribute)
        {
            return false;
        }

		/// <summary>
		/// True if attribute is directly contained by self, or if self is a container of any attribute.
		/// </summary>
		/// <param name="attribute">DesignerAttribute attribute</param>
		/// <returns>Boolean success</returns>
		public virtual Boolean containsAttribute(DesignerAttribute attribute)
        {
            return false;
        }

		/// <summary>
		/// Critical check before dragging.
		/// </summary>
		/// <returns>Boolean</returns>
		public virtual Boolean dimensionsAreAllowed()
        {
            return false;
        }

		/// <summary>
		/// True if self is derives from DesignerGraphic class.
		/// </summary>
		/// <returns>Boolean</returns>
		public virtual Boolean isGraphic()
        {
            return false;
        }

		/// <summary>
		/// True for DesignerGraphic is3DType==0.
		/// </summary>
		/// <returns>Boolean</returns>
		public virtual Boolean is2DGraphic()
        {
            return false;
        }

		/// <summary>
		/// True for DesignerGraphic is3DType!=0.
		/// </summary>
		/// <returns>Boolean</returns>
		public virtual Boolean is3DGraphic()
        {
            return false;
        }

		/// <summary>
		/// True if Designer "Block" (not "Box").
		/// </summary>
		/// <returns>Boolean</returns>
		public virtual Boolean isBlock()
        {
            return false;
        }

		/// <summary>
		/// True if Designer "cylinder".
		/// </summary>
		/// <returns>Boolean</returns>
		public virtual Boolean isCylinder()
        {
            return false;
        }

		/// <summary>
		/// True if Designer "group".
		/// </summary>
		/// <returns>Boolean</returns>
		public virtual Boolean isGroup()
        {
            return false;
        }

		/// <summary>
		/// True if _nodeFlags.isFollower and !isDocument (so cutting diagrams return false)
		/// </summary>
		/// <returns>Boolean</returns>
		public virtual Boolean isBOMItem()
        {
            return false;
        }

		/// <summary>
		/// True if BOMItem, root graphic of a cutting diagram or follower flag is true.
		/// </summary>
		/// <returns>Boolean</returns>
		public virtual Boolean isFollower()
        {
            return false;
        }

		/// <summary>
		/// True if Designer "smart object".
		/// </summary>
		/// <returns>Boolean</returns>
		public virtual Boolean isSmartObject()
        {
            return false;
        }

		/// <summary>
		/// True if DesignerResourceRepetition.
		/// </summary>
		/// <returns>Boolean</returns>
		public virtual Boolean isRepeat()
        {
            return false;
        }

		/// <summary>
		/// True if DesignerRepeater.
		/// </summary>
		/// <returns>Boolean</returns>
		public override Boolean isRepeater()
        {
            return false;
        }

		/// <summary>
		/// True if DesignerDocument.
		/// </summary>
		/// <returns>Boolean</returns>
		public virtual Boolean isDocument()
        {
            return false;
        }

		/// <summary>
		/// True if Designer "dimension".
		/// </summary>
		/// <returns>Boolean</returns>
		public virtual Boolean isDimension()
        {
            return false;
        }

		/// <summary>
		/// True if Designer "polygon face" (not "plane face").
		/// </summary>
		/// <returns>Boolean</returns>
		public virtual Boolean isFace()
        {
            return false;
        }

		/// <summary>
		/// True if Designer "attribute".
		/// </summary>
		/// <returns>Boolean</returns>
		public virtual Boolean isAttribute()
        {
            return false;
        }

		/// <summary>
		/// True if Designer "expression".
		/// </summary>
		/// <returns>Boolean</returns>
		public virtual Boolean isExpression()
        {
            return false;
        }

		/// <summary>
		/// True for isAuthoredAttribute.
		/// </summary>
		/// <returns>Boolean</returns>
		public virtual Boolean isAuthored()
        {
            return false;
        }

		/// <summary>
		/// True if Designer "number".
		/// </summary>
		/// <returns>Boolean</returns>
		public virtual Boolean isNumber()
        {
            return false;
        }

		/// <summary>
		/// True if Designer "resize handle".
		/// </summary>
		/// <returns>Boolean</returns>
		public virtual Boolean isResizeHandle()
        {
            return false;
        }
        #endregion

        #region Structural Support

        /// <summary>
		/// Sets the parent node.
        /// </summary>
		/// <param name="parent">Parent</param>
		/// <param name="recursively">True == walk tree.</param>
		public virtual void setParent(DesignerNode parent, Boolean recursively)
        {
            _parent = parent;
        }

		/// <summary>
		/// Returns the parent as a DesignerGraphic.
		/// </summary>
		/// <returns>DesignerGraphic</returns>
        public virtual DesignerGraphic parentGraphic()
        {
            // The cast throws if the parent is not a DesignerGraphic.
            return ((DesignerGraphic)_parent);
        }

		/// <summary>
		/// Simple getter (exposed so that derived classes can override the setter, too.
		/// </summary>
		/// <returns>DesignerNode</returns>
		public virtual DesignerNode parent()
        {
            return _parent;
        }

		/// <summary>
		/// Virtual version of above (attributes return graphics).
		/// </summary>
		/// <returns>DesignerNode</returns>
		public virtual DesignerNode actualParent()
        {
            return _parent;
        }

		/// <summary>
		/// Total number of type child, as seen in view.
		/// </summary>
		/// <param name="child">Designer name node</param>
		/// <param name="view">Widget with node not hidden by view</param>
		/// <returns>count</returns>
		public virtual Int32 numberOfChildrenOfChild(Int32 child, IDesignerRenderingProtocol view)
        {
            // Forwarded up the tree in the same way as keyForChild. The answer comes from the
            // nearest ancestor that overrides it.
            return _parent.numberOfChildrenOfChild(child, view);
        }

		/// <summary>
		/// As seen in view, view must be actual view.
		/// </summary>
		/// <param name="view">Widget with node not hidden by view</param>
		/// <returns>count</returns>
		public virtual Int32 numberOfChildrenInView(IDesignerRenderingProtocol view)
        {
            // Counts the parent's children of this node's type, which means this node and its
            // siblings of the same type.
            return _parent.numberOfChildrenOfChild(_nodeFlags.type, view);
        }

		/// <summary>
		/// Returns -1 if not an attributes owner.
		/// </summary>
		/// <param name="view">Widget with node not hidden by view</param>
		/// <returns>count</returns>
		public virtual Int32 numberOfAttributesInView(IDesignerRenderingProtocol view)
        {
            // -1 means "not an attributes owner" and is different from 0 attributes.
            return -1;
        }

		/// <summary>
		/// Returns the indexed projection of index as seen in view.
		/// </summary>
		/// <param name="index">Desired index (zero based)</param>
		/// <param name="child">Designer name node</param>
		/// <param name="view">Widget with node not hidden by view</param>
		/// <returns>child object</returns>
		public virtual NSObject childAtIndex(Int32 index, Int32 child, IDesignerRenderingProtocol view)
        {
            return _parent.childAtIndex(index, child, view);
        }

		/// <summary>
		/// As seen in view, view must be actual view.
		/// </summary>
		/// <param name="index">Desired index (zero based)</param>
		/// <param name="view">Widget with node not hidden by view</param>
		/// <returns>Child object</returns>
		public virtual NSObject childAtIndex(Int32 index, IDesignerRenderingProtocol view)
        {
            // Index among the parent's children of this node's type.
            return _parent.childAtIndex(index, _nodeFlags.type, view);
        }

		/// <summary>
		/// Attribute at index as seen in view; null if not an attributes owner.
		/// </summary>
		/// <param name="index">Desired index (zero based)</param>
		/// <param name="view">Widget with node not hidden by view</param>
		/// <returns>Child object</returns>
		public virtual NSObject attributeAtIndex(Int32 index, IDesignerRenderingProtocol view)
        {
            return null;
        }

		/// <summary>
		/// Returns int.MaxValue if not found.
		/// </summary>
		/// <param name="attribute">DesignerAttribute</param>
		/// <returns>index</returns>
		public virtual Int32 indexOfChildAttribute(NSObject attribute)
        {
            // Returns int.MaxValue rather than -1 to mean "not found", so callers must test
            // against int.MaxValue.
            int max = int.MaxValue;
            return max;

        }

		/// <summary>
		/// True if ancestor chain returns true in isDocument method
		/// </summary>
		/// <returns>Boolean</returns>
		public virtual Boolean hasAllAncestors()
        {
            DesignerNode n = _parent;
            // Walks up until it reaches a document or runs out of parents. The result is true only
            // when a document ancestor exists.
            for (; n && !n.isDocument(); n = n.parent()) ;
            return (n != null);
        }
        #endregion
        #region Interfaces to Super Classes

        /// <summary>
		/// Special ObjC API to handle object with mutable state.
		/// </summary>
		/// <param name="unitsManager">Formatter object (or null)</param>
		/// <returns>NSString model of object</returns>
		public virtual NSString objectValueUsing(DesignerUnitsManager unitsManager)
        {
            return objectValue();
        }

		/// <summary>
		/// Sends message to attributes owner.
		/// </summary>
		/// <param name="unitsManager">Formatter object (or null)</param>
		public virtual void applyFormatter(DesignerUnitsManager unitsManager)
        {
            // All four propagation flags are true here. prepareToParse,
            // setAttributeSearchesObjectFirst, reverseParse and the lock-level methods clear the
            // third flag instead.
            Definitions.PropagatingFlags flags = new Definitions.PropagatingFlags(true, true, true, true);
            this.attributesPerformSelector(
                new SEL("applyFormatter:"),
                unitsManager,
                flags
            );
        }

		/// <summary>
		/// Called before any change, including formatting and setName in Attribute.
		/// </summary>
		public virtual void willChange()
        {

        }

		/// <summary>
		/// Called after any change, including formatting and setName in Attribute.
		/// </summary>
		public virtual void didChange()
        {

        }

		/// <summary>
		/// Find out if object is locked, usually asked regarding name.  forExpressions: true=test contents; false=test value.
		/// </summary>
		/// <param name="forExpressions">Boolean regarding name</param>
		/// <returns>Boolean</returns>
		public virtual Boolean isLockedRegardingExpressions(Boolean forExpressions)
        {
            return false;
        }

		/// <summary>
		/// Directly set lockLevelof object.
		/// </summary>
		/// <param name="level">new level</param>
		/// <param name="forExpressions">Boolean regarding name</param>
		public virtual void setLockLevel(Int32 level, Boolean forExpressions)
        {

        }

		/// <summary>
		/// Toggle lock level of object (to zero or one, only), usually asked regarding name.  forExpressions: true=test contents; false=test value.
		/// </summary>
		/// <param name="forExpressions">Boolean regarding name</param>
		public virtual void toggleLockLevelRegardingExpressions(Boolean forExpressions)
        {
            Boolean lockedRegardingName = isLockedRegardingExpressions(forExpressions);
            // Any locked state becomes 0 and any unlocked state becomes 1. For example, a level of
            // 2 is toggled to 0, not to 1.
            setLockLevel(lockedRegardingName ? 0 : 1, forExpressions);
        }

		/// <summary>
		/// Accessor for all attributes; does not actually inc any node.
		/// </summary>
		/// <param name="incrementValueLockLevel">Boolean yes or no</param>
		public virtual void incrementValueLockLevel(Boolean incrementValueLockLevel)
        {
            Definitions.PropagatingFlags flags = new Definitions.PropagatingFlags(true, true, false, true);
            this.attributesPerformSelector(
                new SEL("incrementValueLockLevel:"),
                (int)(Definitions.BOOL)incrementValueLockLevel,
                flags
            );
        }

		/// <summary>
		/// Same as above with number instead of bool.
		/// </summary>
		/// <param name="incrementValueLockLevel">Int32 number</param>
		public virtual void incrementValueLockLevel(Int32 incrementValueLockLevel)
        {
            Definitions.PropagatingFlags flags = new Definitions.PropagatingFlags(true, true, false, true);
            this.attributesPerformSelector(
                new SEL("incrementValueLockLevel:"),
                incrementValueLockLevel,
                flags
            );
        }

		/// <summary>
		/// Accessor for all attributes; does not actually inc any node.
		/// </summary>
		/// <param name="isIncrementExpressionLockLevel">Boolean yes or no</param>
		public virtual void incrementExpressionLockLevel(Boolean isIncrementExpressionLockLevel)
        {
            Definitions.PropagatingFlags flags = new Definitions.PropagatingFlags(true, true, false, true);
            this.attributesPerformSelector(
                new SEL("incrementExpressionLockLevel:"),
                (int)(Definitions.BOOL)isIncrementExpressionLockLevel,
                flags
            );
        }

		/// <summary>
		/// Same as above with number instead of bool.
		/// </summary>
		/// <param name="isIncrementExpressionLockLevel">Int32 number</param>
		public virtual void incrementExpressionLockLevel(Int32 isIncrementExpressionLockLevel)
        {
            Definitions.PropagatingFlags flags = new Definitions.PropagatingFlags(true, true, false, true);
            this.attributesPerformSelector(
                new SEL("incrementExpressionLockLevel:"),
                isIncrementExpressionLockLevel,
                flags
            );
        }

		/// <summary>
		/// Accessor for all attributes; does not actually set any node.
		/// </summary>
		/// <param name="needsFormatting">BOOL value for needsFormatting; used during initialization</param>
		public virtual void setNeedsFormatting(Int32 needsFormatting)
        {
            Definitions.PropagatingFlags flags = new Definitions.PropagatingFlags(true, true, true, true);
            this.attributesPerformSelector(
                new SEL("setNeedsFormatting:"),
                needsFormatting,
                flags
            );
        }

		/// <summary>
		/// Called when an attribute changes.
		/// </summary>
        public virtual void propagate()
        {
            Definitions.PropagatingFlags flags = new Definitions.PropagatingFlags(true, true, true, true);
            this.attributesPerformSelector(
                new SEL("propagate"),
                null,
                flags
            );
        }

		/// <summary>
		/// Called by document after propagation of modified attributes, to evaluate dependent attributes.
		/// </summary>
		/// <returns>Boolean (always false)</returns>
		public virtual Boolean evaluate()
        {
            Definitions.PropagatingFlags flags = new Definitions.PropagatingFlags(true, true, true, true);
            this.attributesPerformSelector(
                new SEL("evaluate"),
                null,
                flags
            );
            // Always returns false, whatever the attributes report.
            return false;
        }

        /// <summary>
        /// Special ObjC API to handle object with mutable state.
        /// </summary>
        /// <returns></returns>
        public virtual bool objectValueIsMutable()
        {
            return false;
        }

        /// <summary>
        /// Shrinks the enclosing group to fit; nothing to do here.
        /// </summary>
        /// <returns></returns>
        public virtual DesignerGroup shrinkToFitUpward()
        {
            return null;
        }

		/// <summary>
		/// Designer precondition for propagation.
		/// </summary>
		public virtual void updateRepeater()
        {

        }

        /// <summary>
        /// Sets the object value; does nothing here.
        /// </summary>
        /// <param name="value"></param>
        public virtual void setObjectValue(NSString value)
        {
        }

        public virtual void updateForChanges()
        {

        }

        /// <summary>
        /// Special ObjC API to handle object with mutable state.
        /// </summary>
        /// <returns></returns>
        public virtual NSString objectValue()
        {
            // The name is the count of same-type siblings, counted with a null view. For example,
            // three such children give the name "3".
            int count = numberOfChildrenInView(null);
            // The name is rebuilt only when the count changes. A name given through setName()
            // stays until the count changes, and is then overwritten.
            if (_nodeFlags.count != count)
            {
                _nodeFlags.count = count;
                this.setName(NSString.stringWithFormat("{0}", _nodeFlags.count));
            }
            return _name;
        }

        #endregion

        #region Relationship To File Format

        /// <summary>
		/// Tells the attributes to parse.
		/// </summary>
		/// <returns>Boolean done</returns>
		public virtual Boolean parse()
        {
            Definitions.PropagatingFlags flags = new Definitions.PropagatingFlags(true, true, true, true);
			// Returns whatever the attribute dispatch reports.
			return this.attributesPerformSelector(new SEL("parse"), null, flags);
        }

		/// <summary>
		/// Tells the attributes to unparse.
		/// </summary>
		/// <param name="unitsManager">Designer's current units dictionary</param>
		/// <returns>Boolean done</returns>
		public virtual Boolean unparse(DesignerUnitsManager unitsManager)
        {
            Definitions.PropagatingFlags flags = new Definitions.PropagatingFlags(true, true, true, true);
			return this.attributesPerformSelector(new SEL("unparse:"), unitsManager, flags);
        }

		/// <summary>
		/// Sets ivars & types or instantiate new owned objects homed in the document -- cannot have side effects extrinsic in document.
		/// </summary>
		/// <param name="parsingPreparationState">NPT_CREATION or NPT_LOADING, see headers</param>
		public virtual void prepareToParse(Int32 parsingPreparationState)
        {
			// The third propagation flag is false here, unlike parse and unparse.
			Definitions.PropagatingFlags flags = new Definitions.PropagatingFlags(true, true, false, true);
			this.attributesPerformSelector(new SEL("prepareToParse:"), parsingPreparationState, flags);
        }

		/// <summary>
		/// If true, then attribute searches object first.
		/// </summary>
		/// <param name="flag">Boolean new state</param>
		public virtual void setAttributeSearchesObjectFirst(Boolean flag)
        {
			Definitions.PropagatingFlags flags = new Definitions.PropagatingFlags(true, true, false, true);
			this.attributesPerformSelector(new SEL("setAttributeSearchesObjectFirst:"), flag, flags);
        }

		/// <summary>
		/// Used during setup to have all attributes with expressions to parse.
		/// </summary>
		/// <param name="needsUnparsing">Boolean new state</param>
		public virtual void setNeedsUnparsing(Boolean needsUnparsing)
        {
			Definitions.PropagatingFlags flags = new Definitions.PropagatingFlags(true, true, true, true);
			this.attributesPerformSelector(new SEL("setNeedsUnparsing:"), needsUnparsing, flags);
        }

		/// <summary>
		/// Inspectors call, responder chain adds.
		/// </summary>
		public virtual void reverseParseGraphic()
        {
			Definitions.PropagatingFlags flags = new Definitions.PropagatingFlags(false, false, false, true);
			// The four reverseParse variants send the same selector with argument 1 and differ
			// only in their propagation flags.
			this.attributesPerformSelector(new SEL("reverseParse"), 1, flags);
        }

		/// <summary>
		/// Inspectors call, responder chain adds.
		/// </summary>
		public virtual void reverseParseContents()
        {
			Definitions.PropagatingFlags flags = new Definitions.PropagatingFlags(true, true, false, false);
			this.attributesPerformSelector(new SEL("reverseParse"), 1, flags);
        }

		/// <summary>
		/// Inspectors call, responder chain adds.
		/// </summary>
		public virtual void reverseParseGroup()
        {
			Definitions.PropagatingFlags flags = new Definitions.PropagatingFlags(true, false, false, true);
			this.attributesPerformSelector(new SEL("reverseParse"), 1, flags);
        }

		/// <summary>
		/// Inspectors call this, professional menu adds - never call on graphic because subgraphics may own expressions;
		/// tell attributes owner just to set its selected attributes.
		/// </summary>
		public virtual void reverseParse()
        {
			Definitions.PropagatingFlags flags = new Definitions.PropagatingFlags(true, true, false, true);
			this.attributesPerformSelector(new SEL("reverseParse"), 1, flags);
        }

		/// <summary>
		/// Tells the attributes to reparse.
		/// </summary>
		public virtual void reparse()
        {
			Definitions.PropagatingFlags flags = new Definitions.PropagatingFlags(true, true, true, true);
			this.attributesPerformSelector(new SEL("reparse"), 1, flags);
        }

		/// <summary>
		/// Used to communicate group identity in cutting lists, etc.
		/// </summary>
		/// <param name="identifier">New identifier</param>
		public virtual void setIdentifier(Int32 identifier)
        {
            // The identifier is stored in the node flags together with type and count.
            _nodeFlags.identifier = identifier;
        }

		/// <summary>
		/// Used to communicate group identity in cutting lists, etc.
		/// </summary>
		/// <returns>Int32 identifier</returns>
		public virtual Int32 identifier()
        {
            return _nodeFlags.identifier;
        }
        #endregion
    }
}
