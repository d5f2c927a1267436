using System;
using NextStep;
using NextStep.Definitions;

namespace TelnoNo.DataModel {
	
	/// <summary>
	/// Each node wraps one picked object and its zNear; children are keyed by the object's pointer,
	/// so repeated hits on the same object share one child node.
	/// </summary>
	public class DesignerHitList : NSObject {

		/********************** OpenGL Selection *************************/
		// assemble the nodes into a hit list based on zNear
		// the root of the tree is always going to be the document
		//
		// This might be slow since we have to build and destroy a hierarchy of hit lists each time a selection is made
		// the key to the children dictionary will be the memory address of the object which NSValue will create for us
		
		protected NSMutableDictionary __children;
		/// <summary>
		/// Sorted cache of the children, rebuilt on demand by children() and dropped whenever a
		/// child may have been added.
		/// </summary>
		protected NSArray __savedChildren;
		// the value represents the	Objective-C class, pointer, or data type of this node
		protected Object __value;
		private float __z;

		// same method used by DesignerHitList to initialize either root or child
		public Object initWithObjectValue(Object object_, float z) {
			__children = new NSMutableDictionary();
			__value = object_;
			__z = z;

			return this;
		}//end initWithObjectValue


		// add a new node to the children 
		// wait for the next pass to sort them
		public void addToChildrenUsingStack(NSArray stack) {
			// Element 0 of the stack is this node's own record; element 1 is the next level down.
			// A stack of one or zero entries adds nothing.
			int count = stack.count();

			if (count > 1) {
				NSDictionary recordDictionary = (NSDictionary) stack.objectAtIndex(1);
				NSObject objectValue_ = recordDictionary.objectForKey(Constants_DI.kDesignerOpenGLHitRecord_designerGraphicKey);
				float zNear = ((NSNumber) recordDictionary.objectForKey(Constants_DI.kDesignerOpenGLHitRecord_zNearKey)).floatValue();
				// Keying by pointer merges hits on the same object; the first zNear seen for an
				// object is kept and later ones are ignored.
				NSValue hashKey = NSValue.valueWithPointer(objectValue_);
				DesignerHitList child = (DesignerHitList) __children.objectForKey(hashKey);

				if (child == null) {
					child = (DesignerHitList) new DesignerHitList().initWithObjectValue(objectValue_, zNear);
					__children.setObject(child, hashKey);
				}//end child is null

				// Recurse with the stack starting at the child's record, so at every level index 1
				// is always the next level down. Example: count 4 passes a range of location 1,
				// length 3.
				if (count > 2)
					child.addToChildrenUsingStack(stack.subarrayWithRange(Methods_NS.NSMakeRange(1, (count-1))));
			}//end stack count greater than one

			// Any call may have added a child, so the sorted cache is always invalidated.
			if (__savedChildren != null)
				__savedChildren = null;  // remember to recache this when it is needed
		}//end addToChildrenUsingStack


		// Comparison function to sort the children by zNear
		protected static int CompareZNearKeys(NSObject a, NSObject b, Object context) {
			// Ascending order by zNear, so the nearest object (smallest zNear) sorts first; equal
			// depths compare as 0 and keep no defined order.
			int result = 0;
			float aZ = ((DesignerHitList) a).zNear();
			float bZ = ((DesignerHitList) b).zNear();

			if (aZ == bZ)
				result = 0;
			else if (aZ > bZ)
				result = 1;
			else // [a zNear] < [b zNear]
				result = -1;

			return result;
		}//end CompareZNearKeys


		/// <summary>
		/// The sorted array is rebuilt only after addToChildrenUsingStack has cleared the cache.
		/// </summary>
		public NSArray children() {
			// sort all the children for each node array
			// be sure to actually sort the new array instead of the old array
			if (__savedChildren == null)
				__savedChildren = __children.allValues().sortedArrayUsingFunction(new SortFunctionEvent(CompareZNearKeys), null);

			return __savedChildren;
		}//end children


		public Object objectValue() {
			return __value;
		}//end objectValue


		public float zNear() {
			return __z;
		}//end zNear


		// just like 2D version except that __value is an object
		// not NSMutableArray so you don't need NSValue
		// ALSO: linear lists and number of hits are gone in 3D version
		public bool containsObject(NSObject object_) {
			// Wrapping the single object lets the tree search reuse firstNodeInCommonWith.
			NSArray arrayValue = NSArray.arrayWithObject(object_);

			return (firstNodeInCommonWith(arrayValue) != null);
		}//end containsObject


		// since the nodes live in two nested trees, not a linear list like in 2D
		// we need to search the children for the first DimensionsGraphic we can find
		public DesignerDimension firstDimension() {
			Object myObjectValue = objectValue();
			DesignerDimension firstDimensionFound = null;

			// Depth-first in zNear order, so the nearest dimension along the first matching branch
			// wins, not the globally nearest one.
			if (!(myObjectValue is DesignerDimension)) {
				NSArray myChildren = this.children();
				int children;  // count and iterator
				int childrenCount = myChildren.count();

				for (children = 0; children < childrenCount; ++children) {
					DesignerHitList child = (DesignerHitList) myChildren.objectAtIndex(children);

					firstDimensionFound = child.firstDimension();

					if (firstDimensionFound != null)
						return firstDimensionFound;
				}//end search children

				return null;
			} else {
				firstDimensionFound = (DesignerDimension) myObjectValue;

				return firstDimensionFound;
			}//end not Dimensions graphic
		}//end firstDimension


		// crawl the tree and place all the nodes in the array in the order they would appear in the order they would appear in a linear
		// list using 2D hit detection.  But be sure to return the index to the requested graphic.
		// also... only enter children nodes which can contain selectable objects or the graphics itself
		// we must have the actual graphic and not a cast copy for it to work with indexOfObject
		public virtual int populateLinearList(NSMutableArray linearList, DesignerGraphic graphic) {
			// Children are walked from the last index down, so the farthest zNear is added to the
			// list first.
			NSArray myChildren = this.children();
			int children = myChildren.count();  // count and iterator
			// int.MaxValue means the graphic was not found; callers must check for it before using
			// the result as an index.
			int index = int.MaxValue;

			while ((children--) > 0) {
				DesignerHitList child = (DesignerHitList) myChildren.objectAtIndex(children);
				DesignerGraphic childGraphic = (child.objectValue()) as DesignerGraphic;

				// Only 3D graphics are considered; anything else is skipped with its whole
				// subtree.
				if (((bool) childGraphic) && childGraphic.is3DGraphic()) {
					bool isEqual = childGraphic.isEqualTo(graphic);  // this will help speed things up a little since objectValue would have to cast to DesignerGraphic

					if (isEqual || childGraphic.isSelectable()) {
						linearList.addObject(childGraphic);

						if (isEqual)
							index = (linearList.count() - 1);
					} else if (child.isKindOfClass(typeof(DesignerHitList)))  // its some other generic object
					{
						// Only the first index found in a subtree is kept, so a later duplicate
						// cannot overwrite it.
						int value = child.populateLinearList(linearList, graphic);

						if (index == int.MaxValue)
							index = value;
					}
				}
			}//end enum all children

			return index;
		}//end populateLinearList


		// if we are lucky, we have logically separated groups and different containers in their own trees
		// this will require more recursion since we will be mostly happy using lists
		public virtual DesignerGraphic nextGraphicAfter(DesignerGraphic graphic) {
			NSMutableArray linearList = NSMutableArray.array();
			NSArray myChildren = children();

			DesignerGraphic returnValue = null;

			// A node whose own value is the graphic returns null instead of cycling.
			if (objectValue() != graphic) {
				int index = populateLinearList(linearList, graphic);
				int count = linearList.count();

				// Wraps to 0 after the last item. Example: index 2 with count 3 gives 0. A graphic
				// that is not in the list has no next graphic.
				if (index != int.MaxValue) {
					index = ((index + 1) % count);  // the next grapic is one greater than this, unless we are at the end, then it is the first one in the list
					returnValue = (DesignerGraphic) linearList.objectAtIndex(index);
				}
			}//end not a group

			return returnValue;
		}//end nextGraphicAfter


		// collect the selectable graphics that are not contained in "array" into "result"
		public void selectableGraphicsNotInCommonWith_placeInto(NSArray array, NSMutableArray result) {
			// A node without a graphic, such as the document root, contributes nothing, even from
			// its children.
			if (!(objectValue() is DesignerGraphic)) return;
			DesignerGraphic graphic = (DesignerGraphic) objectValue();
			NSArray myChildren = this.children();
			int children, childrenCount = myChildren.count();  // count and iterrator

			// A selectable 3D graphic stops the descent; groups are entered only when their
			// contents are selectable.
			if (graphic is Designer3DGraphic && ((Designer3DGraphic)graphic).isSelectable() && !array.containsObject(graphic))
				result.addObject(graphic);
			else if (graphic.isGroup() && ((DesignerGroup) graphic).containedObjectSelectability()) {
				for (children = 0; children < childrenCount; ++children) {
					DesignerHitList child = (DesignerHitList) myChildren.objectAtIndex(children);

					// go down one level to recursively place selectable graphis into the result array
					child.selectableGraphicsNotInCommonWith_placeInto(array, result);
				}
			}//end object is group and contained objects are selectable

		}//end selectableGraphicsNotInCommonWith_placeInto


		// wrapper function around selectableGraphicsNotInCommonWith_placeInto
		public NSArray selectableGraphicsNotInCommonWith(NSArray array) {
			NSMutableArray secondArray = new NSMutableArray();
			
			selectableGraphicsNotInCommonWith_placeInto(array, secondArray);
			
			return secondArray;
		}//end selectableGraphicsNotInCommonWith


		public DesignerGraphic firstNodeInCommonWith(NSArray array) {
			// Checks this node first, then the children in zNear order, so the nearest shallow
			// match is returned.
			NSArray myObjectValue = NSArray.arrayWithObject(objectValue());
			// The cast assumes any match is a DesignerGraphic.
			DesignerGraphic firstNode = (DesignerGraphic) myObjectValue.firstObjectCommonWithArray(array);

			if (firstNode == null) {
				NSArray myChildren = this.children();
				int children, childrenCount = myChildren.count();  // count and iterrator

				for (children = 0; children < childrenCount; ++children) {
					DesignerHitList child = (DesignerHitList) myChildren.objectAtIndex(children);

					firstNode = child.firstNodeInCommonWith(array);

					if (firstNode != null) {
						break;
					}//end firstNodeInCommonWith is valid
				}
			}//end at bottom of tree and no intersection

			return firstNode;
		}//end firstNodeInCommonWith

	}//end DesignerHitList
}//end namespace DataModel
