/*
 * Models a 3D block as three attribute vectors, origin, size and extent, each holding one
 * DesignerAttribute per axis at indices 0 to 2, plus a center vector that is recomputed on demand.
 * init must run first: it creates all four vectors, and most methods then use them without null
 * checks. Once the vectors exist, the setters copy into them rather than replacing them. Bulk
 * operations, serialization, child enumeration and parenting fan out to origin, size and extent in
 * turn, while the rotation helpers move expressions and lock levels between axes.
 */
using NextStep;

namespace TelnoNo.DataModel
{
	public class ThreeDBlock : DesignerNode
	{
		private ThreeDPoint _origin;
		/// <summary>
		/// Derived: center() overwrites it, and it is not serialized, copied or compared with the
		/// other three vectors.
		/// </summary>
		private ThreeDPoint _center;
		private ThreeDExtent _extent;
		private ThreeDSize _size;

		public ThreeDPoint origin() { return this._origin; }
		public ThreeDSize size() { return this._size; }
		public ThreeDExtent extent() { return this._extent; }
		/// <summary>
		/// Sets each axis of _center to (origin + extent) / 2 before returning it, for example
		/// origin 2 and extent 10 give 6; the loop runs i = 2, 1, 0. If _center is null, nothing is
		/// written and null is returned.
		/// </summary>
		public ThreeDPoint center()
		{
			int i = 3;
			while (i-- > 0)
				if (this._center != null) ((DesignerAttribute)this._center.objectAtIndex(i)).setDoubleValue((((DesignerAttribute)this._origin.objectAtIndex(i)).doubleValue() + ((DesignerAttribute)this._extent.objectAtIndex(i)).doubleValue()) / 2.0);
			return this._center;
		}

		/// <summary>
		/// Works on a copy of this origin, so the result is this origin minus the other block's
		/// origin and this block is unchanged.
		/// </summary>
		public ThreeDPoint subtractOriginFrom(ThreeDBlock block)
		{
			return (ThreeDPoint)((ThreeDPoint)this._origin.copy()).subtract(block.origin());
		}

		/// <summary>
		/// Before a vector exists the argument itself is adopted; after that its expressions and
		/// values are copied into the existing vector, so earlier references stay live. setExtent
		/// and setSize follow the same rule.
		/// </summary>
		public void setOrigin(ThreeDPoint origin)
		{
			if (!this._origin) this._origin = origin;
			else this._origin.setExpressionsAndValuesFrom(origin);
		}

		public void setExtent(ThreeDExtent extent)
		{
			if (!this._extent) this._extent = extent;
			else this._extent.setExpressionsAndValuesFrom(extent);
		}

		public void setSize(ThreeDSize size)
		{
			if (!this._size) this._size = size;
			else this._size.setExpressionsAndValuesFrom(size);
		}

		/// <summary>
		/// No null checks here: both blocks must be initialized. _center is not touched.
		/// </summary>
		public void shareExpressionsAndValuesFrom(ThreeDBlock block)
		{
			_origin.shareExpressionsAndValuesFrom(block.origin());
			_size.shareExpressionsAndValuesFrom(block.size());
			_extent.shareExpressionsAndValuesFrom(block.extent());
		}

		public void setExpressionsAndValuesFrom(ThreeDBlock block)
		{
			_origin.setExpressionsAndValuesFrom(block.origin());
			_size.setExpressionsAndValuesFrom(block.size());
			_extent.setExpressionsAndValuesFrom(block.extent());
		}

		/// <summary>
		/// Unlike the two methods above, this skips any vector that does not exist yet.
		/// </summary>
		public void setValuesFrom(ThreeDBlock block)
		{
			if (this._origin != null) this._origin.setValuesFrom(block.origin());
			if (this._size != null) this._size.setValuesFrom(block.size());
			if (this._extent != null) this._extent.setValuesFrom(block.extent());
		}

		/// <summary>
		/// Compares exact doubles for origin, size and extent on every axis and returns false at
		/// the first mismatch; center is ignored.
		/// </summary>
		public bool isEqualTo(ThreeDBlock block)
		{
			int i = 3;
			while (i-- > 0)
			{
				double origin = ((DesignerAttribute)this._origin.objectAtIndex(i)).doubleValue();
				double size = ((DesignerAttribute)this._size.objectAtIndex(i)).doubleValue();
				double extent = ((DesignerAttribute)this._extent.objectAtIndex(i)).doubleValue();
				double blockOrigin = ((DesignerAttribute)block.origin().objectAtIndex(i)).doubleValue();
				double blockSize = ((DesignerAttribute)block.size().objectAtIndex(i)).doubleValue();
				double blockExtent = ((DesignerAttribute)block.extent().objectAtIndex(i)).doubleValue();
				if (origin != blockOrigin || size != blockSize || extent != blockExtent)
					return false;
			}
			return true;
		}

		public void addAttributesToAttributesDictionary(NSMutableDictionary attributesDictionary)
		{
			_origin.addAttributesToAttributesDictionary(attributesDictionary);
			_size.addAttributesToAttributesDictionary(attributesDictionary);
			_extent.addAttributesToAttributesDictionary(attributesDictionary);
		}

		/// <summary>
		/// Uses |= so all three vectors receive the selector even after one reports a change;
		/// returns true if any changed.
		/// </summary>
		public override bool attributesPerformSelector(SEL sel, NSObject obj, NextStep.Definitions.PropagatingFlags propagateTo)
		{
			bool changed = false;
			changed = _origin.attributesPerformSelector(sel, obj, propagateTo);
			changed |= _size.attributesPerformSelector(sel, obj, propagateTo);
			changed |= _extent.attributesPerformSelector(sel, obj, propagateTo);
			return changed;
		}

		public override void attributesPerformSelector(SEL sel, int value, NextStep.Definitions.PropagatingFlags propagateTo)
		{
			_origin.attributesPerformSelector(sel, value, propagateTo);
			_extent.attributesPerformSelector(sel, value, propagateTo);
			_size.attributesPerformSelector(sel, value, propagateTo);
		}

		/// <summary>
		/// init calls this before creating fresh vectors, and dealloc calls it before the base
		/// teardown.
		/// </summary>
		public void clear3DBlock()
		{
			conditionalRelease(_origin);
			conditionalRelease(_extent);
			conditionalRelease(_size);
		}

		public override void dealloc()
		{
			clear3DBlock();
			base.dealloc();
		}

		public override NSObject init()
		{
			base.init();
			clear3DBlock();
			// Identifiers 0 to 3 tell the four vectors apart; size and origin get expression form
			// 's', extent and center 'd'.
			_size = (ThreeDSize)DesignerAttributeVector.newWithIdentifier(typeof(ThreeDSize), 0, 's');
			_origin = (ThreeDPoint)DesignerAttributeVector.newWithIdentifier(typeof(ThreeDPoint), 1, 's');
			_extent = (ThreeDExtent)DesignerAttributeVector.newWithIdentifier(typeof(ThreeDExtent), 2, 'd');
			_center = (ThreeDPoint)DesignerAttributeVector.newWithIdentifier(typeof(ThreeDPoint), 3, 'd');
			return this;
		}

		public void setToZero()
		{
			_origin.setToZero();
			_size.setToZero();
			_extent.setToZero();
		}

		/// <summary>
		/// The new block gets copies of origin, size and extent through the setters; center is not
		/// copied.
		/// </summary>
		public NSObject copyWithZone(NSZone zone)
		{
			ThreeDBlock block = new ThreeDBlock();
			block.setOrigin((ThreeDPoint)this._origin.copyWithZone(zone));
			block.setSize((ThreeDSize)this._size.copyWithZone(zone));
			block.setExtent((ThreeDExtent)this._extent.copyWithZone(zone));
			return block;
		}

		/// <summary>
		/// Grows this block on each axis to cover the other block and sets size to extent minus
		/// origin. Example: this block has origin 2 and extent 10, the other has origin 0 and
		/// extent 12; the result is origin 0, extent 12, size 12. If the other block has origin 5
		/// and extent 15, the result is origin 2, extent 15, size 13. An axis where the other block
		/// lies inside is left unchanged.
		/// </summary>
		public void unionWith(ThreeDBlock block)
		{
			int i = 3;
			while (i-- > 0)
			{
				double origin = ((DesignerAttribute)this._origin.objectAtIndex(i)).doubleValue();
				double extent = ((DesignerAttribute)this._extent.objectAtIndex(i)).doubleValue();
				double blockOrigin = ((DesignerAttribute)block.origin().objectAtIndex(i)).doubleValue();
				double blockExtent = ((DesignerAttribute)block.extent().objectAtIndex(i)).doubleValue();
				if (blockOrigin < origin)
				{
					((DesignerAttribute)this._origin.objectAtIndex(i)).setDoubleValue(blockOrigin);
					if (blockExtent > extent)
					{
						// Keeps the local copy current so the size set below uses the enlarged
						// extent.
						extent = blockExtent;
						((DesignerAttribute)this._extent.objectAtIndex(i)).setDoubleValue(blockExtent);
					}
					((DesignerAttribute)this._size.objectAtIndex(i)).setDoubleValue(extent - blockOrigin);
				}
				else if (blockExtent > extent)
				{
					((DesignerAttribute)this._size.objectAtIndex(i)).setDoubleValue(blockExtent - origin);
					((DesignerAttribute)this._extent.objectAtIndex(i)).setDoubleValue(blockExtent);
				}
			}
		}

		public override NSString description()
		{
			NSString description =
				NSString.stringWithFormat(
					"{0} {1} {2}"
					, _origin.description()
					, _size.description()
					, _extent.description());
			return description;
		}

		/// <summary>
		/// Only origin, extent and size are saved; center is rebuilt from them.
		/// </summary>
		public override NSMutableDictionary propertyListRepresentation()
		{
			NSMutableDictionary representation = NSMutableDictionary.dictionary();

			representation.setObject(_origin.propertyListRepresentation(), Constants_DI.Designer3DBlockOriginKey);

			representation.setObject(_extent.propertyListRepresentation(), Constants_DI.Designer3DBlockExtentKey);

			representation.setObject(_size.propertyListRepresentation(), Constants_DI.Designer3DBlockSizeKey);

			return representation;
		}

		/// <summary>
		/// Sets extent = origin + size on each axis, for example origin 3 and size 4 give extent 7.
		/// </summary>
		public void setExtentFromOriginAndSize()
		{
			int count = 3;
			while (count-- > 0)
				((DesignerAttribute)_extent.objectAtIndex(count)).setDoubleValue(((DesignerAttribute)_origin.objectAtIndex(count)).doubleValue() + ((DesignerAttribute)_size.objectAtIndex(count)).doubleValue());
		}

		public override void setDocument(DesignerDocument document)
		{
			_origin.setDocument(document);
			_size.setDocument(document);
			_extent.setDocument(document);
		}

		/// <summary>
		/// Each key is optional, and a missing key leaves that vector as it is. Size and origin are
		/// loaded before extent so that, when the extent key is absent, extent is derived from the
		/// loaded values.
		/// </summary>
		public override NSObject initFromPropertyListRepresentation(NSDictionary dict)
		{
			NSObject obj;

			if ((obj = dict.objectForKey(Constants_DI.Designer3DBlockSizeKey)))
				_size.initFromPropertyListRepresentation((NSDictionary)obj);

			if ((obj = dict.objectForKey(Constants_DI.Designer3DBlockOriginKey)))
				_origin.initFromPropertyListRepresentation((NSDictionary)obj);

			if ((obj = dict.objectForKey(Constants_DI.Designer3DBlockExtentKey)))
				_extent.initFromPropertyListRepresentation((NSDictionary)obj);
			else setExtentFromOriginAndSize();

			return this;
		}

		public override bool isOriginAttribute(DesignerAttribute attribute)
		{
			return _origin.containsAttribute(attribute);
		}

		public override bool isExtentAttribute(DesignerAttribute attribute)
		{
			return _extent.containsAttribute(attribute);
		}

		public override bool isDimensionalAttribute(DesignerAttribute attribute)
		{
			return _size.containsAttribute(attribute);
		}

		/// <summary>
		/// Positional means origin or extent and dimensional means size; containsAttribute covers
		/// all three but not center.
		/// </summary>
		public override bool isPositionalAttribute(DesignerAttribute attribute)
		{
			return isOriginAttribute(attribute) || isExtentAttribute(attribute);
		}

		public override bool containsAttribute(DesignerAttribute attribute)
		{
			return isPositionalAttribute(attribute) || isDimensionalAttribute(attribute);
		}

		/// <summary>
		/// Swaps size's value and expression lock levels between axes a and b. For origin and
		/// extent it cycles four slots: origin[a] takes origin[b], origin[b] takes extent[a],
		/// extent[a] takes extent[b], and extent[b] takes the saved origin[a]. Example with value
		/// levels origin a=1, b=2 and extent a=3, b=4: afterwards origin a=2, b=3 and extent a=4,
		/// b=1. Each slot is read before it is overwritten, so the order of statements matters.
		/// </summary>
		public void rotateLockLevelsBetweenAxisA(int a, int b)
		{
			int blockLockLevel = ((DesignerAttribute)this._size.objectAtIndex(a)).expressionLockLevel();
			int locklevel = ((DesignerAttribute)this._size.objectAtIndex(a)).valueLockLevel();
			((DesignerAttribute)this._size.objectAtIndex(a)).setValueLockLevel(((DesignerAttribute)this._size.objectAtIndex(b)).valueLockLevel());
			((DesignerAttribute)this._size.objectAtIndex(b)).setValueLockLevel(locklevel);
			((DesignerAttribute)this._size.objectAtIndex(a)).setExpressionLockLevel(((DesignerAttribute)this._size.objectAtIndex(b)).expressionLockLevel());
			((DesignerAttribute)this._size.objectAtIndex(b)).setExpressionLockLevel(blockLockLevel);
			locklevel = ((DesignerAttribute)this._origin.objectAtIndex(a)).valueLockLevel();
			blockLockLevel = ((DesignerAttribute)this._origin.objectAtIndex(a)).expressionLockLevel();
			((DesignerAttribute)this._origin.objectAtIndex(a)).setValueLockLevel(((DesignerAttribute)this._origin.objectAtIndex(b)).valueLockLevel());
			((DesignerAttribute)this._origin.objectAtIndex(b)).setValueLockLevel(((DesignerAttribute)this._extent.objectAtIndex(a)).valueLockLevel());
			((DesignerAttribute)this._extent.objectAtIndex(a)).setValueLockLevel(((DesignerAttribute)this._extent.objectAtIndex(b)).valueLockLevel());
			((DesignerAttribute)this._extent.objectAtIndex(b)).setValueLockLevel(locklevel);
			((DesignerAttribute)this._origin.objectAtIndex(a)).setExpressionLockLevel(((DesignerAttribute)this._origin.objectAtIndex(b)).expressionLockLevel());
			((DesignerAttribute)this._origin.objectAtIndex(b)).setExpressionLockLevel(((DesignerAttribute)this._extent.objectAtIndex(a)).expressionLockLevel());
			((DesignerAttribute)this._extent.objectAtIndex(a)).setExpressionLockLevel(((DesignerAttribute)this._extent.objectAtIndex(b)).expressionLockLevel());
			((DesignerAttribute)this._extent.objectAtIndex(b)).setExpressionLockLevel(blockLockLevel);
		}

		/// <summary>
		/// 'T' clockwise or 'U' counter-clockwise selects axes (0,1), and the opposite directions
		/// select (1,0); 'R'/'L' use axes 1 and 2, and 'F'/'B' use axes 0 and 2. Any other char
		/// changes nothing. Order matters because the cycle is not symmetric in a and b.
		/// </summary>
		public void rotateLockLevelsInView(IDesignerRenderingProtocol view, char orientation, bool clockwise)
		{
			if ((orientation == 'T' && clockwise != false) || (orientation == 'U' && !clockwise))
				rotateLockLevelsBetweenAxisA(0, 1);
			else if ((orientation == 'T' && !clockwise) || (orientation == 'U' && clockwise != false))
				rotateLockLevelsBetweenAxisA(1, 0);
			else if ((orientation == 'R' && clockwise != false) || (orientation == 'L' && !clockwise))
				rotateLockLevelsBetweenAxisA(1, 2);
			else if ((orientation == 'R' && !clockwise) || (orientation == 'L' && clockwise != false))
				rotateLockLevelsBetweenAxisA(2, 1);
			else if ((orientation == 'F' && clockwise != false) || (orientation == 'B' && !clockwise))
				rotateLockLevelsBetweenAxisA(0, 2);
			else if ((orientation == 'F' && !clockwise) || (orientation == 'B' && clockwise != false))
				rotateLockLevelsBetweenAxisA(2, 0);
		}

		/// <summary>
		/// Swaps origin and extent; any other vector, including size, is returned unchanged.
		/// </summary>
		public DesignerAttributeVector getOtherVectorThan(DesignerAttributeVector vector)
		{
			return (vector == _origin) ? _extent : ((vector == _extent) ? _origin : vector);
		}

		/// <summary>
		/// Moves each attribute's parse tree, searchesObjectFirst flag and expression form in the
		/// same pattern as the lock levels: size swaps a and b, while origin and extent cycle four
		/// slots. The second setParseTree argument is true only when a tree crosses between origin
		/// and extent. Each changed attribute is then passed to prepareToParse.
		/// </summary>
		public void rotateParseTreesBetweenAxisA(int a, int b)
		{
			DesignerAttribute attr = (DesignerAttribute)this._size.objectAtIndex(a);
			DesignerAttribute blockAttr = (DesignerAttribute)this._size.objectAtIndex(b);
			DesignerOperand parseTree = attr.parseTree();
			bool searchesObjectFirst = attr.searchesObjectFirst();
			int expressionForm = attr.expressionForm();
			attr.setParseTree(blockAttr.parseTree(), false);
			attr.setAttributeSearchesObjectFirst(blockAttr.searchesObjectFirst());
			attr.setExpressionForm(blockAttr.expressionForm());
			attr.prepareToParse(0x49);
			attr = blockAttr;
			attr.setParseTree(parseTree, false);
			attr.setAttributeSearchesObjectFirst(searchesObjectFirst);
			attr.setExpressionForm((char)expressionForm);
			attr.prepareToParse(0x49);
			// The saved origin[a] state ends the cycle in extent[b].
			attr = (DesignerAttribute)this._origin.objectAtIndex(a);
			blockAttr = (DesignerAttribute)this._origin.objectAtIndex(b);
			expressionForm = attr.expressionForm();
			parseTree = attr.parseTree();
			searchesObjectFirst = attr.searchesObjectFirst();
			attr.setParseTree(blockAttr.parseTree(), false);
			attr.setAttributeSearchesObjectFirst(blockAttr.searchesObjectFirst());
			attr.setExpressionForm(blockAttr.expressionForm());
			attr.prepareToParse(0x49);
			attr = blockAttr;
			blockAttr = (DesignerAttribute)this._extent.objectAtIndex(a);
			attr.setParseTree(blockAttr.parseTree(), true);
			attr.setAttributeSearchesObjectFirst(blockAttr.searchesObjectFirst());
			attr.setExpressionForm(blockAttr.expressionForm());
			attr.prepareToParse(0x49);
			attr = blockAttr;
			blockAttr = (DesignerAttribute)this._extent.objectAtIndex(b);
			attr.setParseTree(blockAttr.parseTree(), false);
			attr.setAttributeSearchesObjectFirst(blockAttr.searchesObjectFirst());
			attr.setExpressionForm(blockAttr.expressionForm());
			attr.prepareToParse(0x49);
			attr = blockAttr;
			attr.setParseTree(parseTree, true);
			attr.setAttributeSearchesObjectFirst(searchesObjectFirst);
			attr.setExpressionForm((char)expressionForm);
			attr.prepareToParse(0x49);
		}

		/// <summary>
		/// Uses the same orientation-to-axis-pair mapping as rotateLockLevelsInView.
		/// </summary>
		public void rotateParseTreesInView(IDesignerRenderingProtocol view, char orientation, bool clockwise)
		{
			if ((orientation == 'T' && clockwise != false) || (orientation == 'U' && clockwise == false))
				rotateParseTreesBetweenAxisA(0, 1);
			else if ((orientation == 'T' && !clockwise) || (orientation == 'U' && clockwise != false))
				rotateParseTreesBetweenAxisA(1, 0);
			else if ((orientation == 'R' && clockwise != false) || (orientation == 'L' && clockwise == false))
				rotateParseTreesBetweenAxisA(1, 2);
			else if ((orientation == 'R' && !clockwise) || (orientation == 'L' && clockwise != false))
				rotateParseTreesBetweenAxisA(2, 1);
			else if ((orientation == 'F' && clockwise != false) || (orientation == 'B' && clockwise == false))
				rotateParseTreesBetweenAxisA(0, 2);
			else if ((orientation == 'F' && !clockwise) || (orientation == 'B' && clockwise != false))
				rotateParseTreesBetweenAxisA(2, 0);
		}

		/// <summary>
		/// Lock levels are always rotated; expressions are rotated only when
		/// containsSmartAttributes is set. In that case the trees move first, and then the block is
		/// unparsed (with the units manager, or null when there is no document), reparsed and
		/// evaluated so the values follow the moved expressions.
		/// </summary>
		public void rotateParseTreesInView(IDesignerRenderingProtocol view, char orientation, bool clockwise, bool containsSmartAttributes)
		{
			if (containsSmartAttributes)
			{
				rotateParseTreesInView(view, orientation, clockwise);
				unparse(document() != null ? document().unitsManager() : null);
				reparse();
				evaluate();
			}
			rotateLockLevelsInView(view, orientation, clockwise);
		}

		public override int numberOfChildrenInView(IDesignerRenderingProtocol view)
		{
			return this._origin.numberOfChildrenInView(view) + this._size.numberOfChildrenInView(view) + this._extent.numberOfChildrenInView(view);
		}

		/// <summary>
		/// Indexes run through origin, then size, then extent. With three children in each, index 4
		/// gives size child 1 and index 7 gives extent child 1; any index past origin and size goes
		/// to extent.
		/// </summary>
		public override NSObject childAtIndex(int index, IDesignerRenderingProtocol view)
		{
			int count = this._origin.numberOfChildrenInView(view);
			if (index < count)
				return this._origin.childAtIndex(index, view);
			index -= count;
			count = this._size.numberOfChildrenInView(view);
			if (index < count)
				return this._size.childAtIndex(index, view);
			index -= count;
			return this._extent.childAtIndex(index, view);
		}

		/// <summary>
		/// Origin and extent always take the given parent. Size does too unless the parent is a
		/// follower; in that case size is parented to the follower's graphic, or to its first
		/// repeat when that graphic is a repeater, with the flag forced to true, and
		/// setActualParent records the follower.
		/// </summary>
		public override void setParent(DesignerNode parent, bool flag)
		{
			_origin.setParent(parent, flag);
			_extent.setParent(parent, flag);
			if (parent == null || !parent.isFollower())
				_size.setParent(parent, flag);
			else
			{
				DesignerGraphic parentGraphic = null;
				if ((parent))
				{
					parentGraphic = ((DesignerGraphic)parent).graphic();
					if ((parentGraphic) && parentGraphic.isRepeater())
						parentGraphic = ((DesignerRepeater)parentGraphic).firstRepeat();
				}
				_size.setParent(parentGraphic, true);
				_size.setActualParent((DesignerGraphic)parent);
			}
		}
	}
}
