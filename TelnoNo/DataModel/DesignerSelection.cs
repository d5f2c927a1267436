/*
 * Tracks what is selected in the designer, kept in four lists by node kind: dimensions, faces,
 * graphics and attributes. Nodes can arrive as items or as their followers. itemForFollower maps
 * each one back to its item through performSelector_toGetObjectCorrespondingTo before it is looked
 * up, added or removed, so a node and its follower count as one selection. selectedOfClass picks
 * the list by walking the item's type chain, and Int32.MaxValue serves as the "not found" index.
 * The follower accessors map stored items the other way.
 */
using System;
using NextStep;

namespace TelnoNo.DataModel
{
    public class DesignerSelection : NSObject
	{
		/// <summary>
		/// Each list is created in init and released in dealloc; selectedOfClass is the usual route
		/// to them.
		/// </summary>
		protected Vector _selectedDimensions;
		protected Vector _selectedAttributes;
		protected Vector _selectedGraphics;
		protected Vector _selectedFaces;

        /// <summary>
        /// A direct child of the document data maps to the document's cutting list. Other graphics
        /// map to their follower, unless they appear only in cutting diagrams, in which case they
        /// come back unchanged.
        /// </summary>
        public DesignerGraphic followerForGraphic(DesignerGraphic graphic)
        {
            var documentData = graphic.documentData();
            if ((bool)graphic.parent() && graphic.parent().isEqualTo(documentData))
                graphic = documentData.cuttingList();
            else if (!graphic.appearsOnlyInCuttingDiagrams())
                graphic = (DesignerGraphic)graphic.follower();
            return graphic;
        }
        /// <summary>
        /// Reverse of followerForGraphic: a direct child of the document data maps to the document
        /// object, a follower maps to its graphic, and anything else is returned as is.
        /// </summary>
        public DesignerGraphic graphicForFollower(DesignerGraphic obj)
        {
            var documentData = obj.documentData();
            if (obj.parent() != null && obj.parent().isEqualTo(documentData))
                obj = documentData.documentObject();
            else if (obj.isFollower())
                obj = obj.graphic();
            return obj;
        }
        /// <summary>
        /// sel names one of the two graphic mappings above. Graphics go straight through sel.
        /// Attributes and faces are mapped by sending their parent through sel and then taking the
        /// child at the matching position in the mapped parent. Null returns null. When the mapped
        /// parent is null or equal to the original parent, the node is returned unchanged.
        /// </summary>
        public DesignerNode performSelector_toGetObjectCorrespondingTo(SEL sel, DesignerNode obj)
        {
            if (obj == null)
                return null;
            // Dimensions are handled inside the face branch, so they are remapped only when isFace
            // reports true for them.
            var isFace = obj.isFace();
            if (!isFace && obj.isGraphic())
                obj = (DesignerNode)this.performSelector(sel, obj);
            else
            {
                Int32 indexOfAttribute;
                char face;
                DesignerNode parent;
                DesignerGraphic parentGraphic;
                if (obj.isAttribute())
                {
                    parent = obj.actualParent();
                    if ((bool)parent)
                    {
                        // The attribute keeps its child index in the mapped parent; Int32.MaxValue
                        // (not found) leaves it unmapped.
                        indexOfAttribute = parent.indexOfChildAttribute(obj);
                        parentGraphic = (DesignerGraphic)this.performSelector(sel, parent);
                        if (parentGraphic != null && !parent.isEqualTo(parentGraphic) && indexOfAttribute != Int32.MaxValue)
                            obj = (DesignerNode)parentGraphic.childAtIndex(indexOfAttribute, null);
                    }
                }
                else if (isFace)
                {
                    parent = obj.parent();
                    parentGraphic = (DesignerGraphic)this.performSelector(sel, parent);
                    if (parentGraphic != null && !parent.isEqualTo(parentGraphic))
                    {
                        if (!obj.isDimension())
                        {
                            // The face's position comes from the attribute index it belongs to,
                            // converted into an index into the mapped parent's faces list.
                            indexOfAttribute = ((DesignerFace)obj).indexOfAttribute();
                            indexOfAttribute = DesignerFace.indexOfFaceForAttribute(indexOfAttribute);
                            obj = (DesignerNode)parentGraphic.faces().objectAtIndex(indexOfAttribute);
                        }
                        else
                        {
                            face = ((DesignerDimension)obj).face();
                            var axis = ((DesignerDimension)obj).axis();
                            // Dimensions are located by their face and axis rather than by
                            // attribute.
                            indexOfAttribute = DesignerDimension.indexForFace(face, axis);
                            obj = (DesignerNode)parentGraphic.dimensions().objectAtIndex(indexOfAttribute);
                        }
                    }
                }
            }
            return obj;
        }
        public DesignerNode itemForFollower(DesignerNode obj)
        {
            return performSelector_toGetObjectCorrespondingTo(new SEL("graphicForFollower:"), obj);
        }
        public DesignerNode followerForItem(DesignerNode obj)
        {
            return performSelector_toGetObjectCorrespondingTo(new SEL("followerForGraphic:"), obj);
        }
        /// <summary>
        /// Items whose follower is null are skipped, so the result can be shorter than the input.
        /// </summary>
        public Vector vectorOfFollowersCorrespondingTo(Vector vector)
        {
            var vectorCount = vector.count();
            var returnVector = Vector.vectorWithCapacity(vectorCount);
            for (Int32 i = 0; i < vectorCount; i++)
            {
                var obj = (DesignerNode)vector.objectAtIndex(i);
                var follower = followerForItem((DesignerNode)obj);
                if (follower != null)
                    returnVector.addObject(follower);
            }
            return returnVector;
        }
        /// <summary>
        /// Flips membership: removes the item if present and returns false, otherwise adds it and
        /// returns true. Presence is decided by identity, not equality.
        /// </summary>
        public bool toggle(DesignerNode obj)
		{
            var toggled = false;
            // obj is replaced by its item here, so the list is chosen by the item's class, not the
            // follower's.
            if ((obj = itemForFollower(obj)) != null)
            {
                var vector = this.selectedOfClass(obj.class_);
                var index = vector.indexOfObjectIdenticalTo(obj);
                if (index != Int32.MaxValue)
                    vector.removeObjectAtIndex(index);
                else if (obj != null)
                {
                    vector.addObject(obj);
                    toggled = true;
                }
            }
            return toggled;
		}
		/// <summary>
		/// Adds the item only if it is not already selected, and returns whether it was unselected
		/// before the call.
		/// </summary>
		public bool select(DesignerNode obj)
		{
			var selected = false;
            if ((obj = itemForFollower(obj)) != null)
			{
				selected = !isSelected(obj);
                if (selected && obj != null && selectedOfClass(obj.class_) != null)
                {
                    selectedOfClass(obj.class_).addObject(obj);
                }
			}
			return selected;
		}
		/// <summary>
		/// Returns whether the item was found; the index from indexOf refers to the same list, so
		/// the removal hits the right slot.
		/// </summary>
		public bool deselect(DesignerNode obj)
		{
			var deselected = false;
            if ((obj = itemForFollower(obj)) != null)
			{
				var index = indexOf(obj);
				deselected = !(index == Int32.MaxValue);
                if (deselected && obj != null)
                {
                    selectedOfClass(obj.class_).removeObjectAtIndex(index);
                }
			}
			return deselected;
		}
		/// <summary>
		/// Returns the identical item's position in its kind's list, or Int32.MaxValue when it is
		/// absent, null, or of a kind with no list.
		/// </summary>
		public Int32 indexOf(DesignerNode obj)
		{
			var index = Int32.MaxValue;
            if ((obj = itemForFollower(obj)) != null)
            {
                var selected = selectedOfClass(obj.class_);
                if (selected != null)
                    index = selected.indexOfObjectIdenticalTo(obj);
            }
			return index;
		}
		public bool isSelected(DesignerNode obj)
		{
			return !(indexOf(obj) == Int32.MaxValue);
		}
		public void selectObjectsFromVector(Vector vector, System.Type class_)
		{
            selectedOfClass(class_).addObjectsFromVector(vector);
		}
		public void deselectAllForClass(System.Type class_)
		{
            selectedOfClass(class_).removeAllObjects();
		}
		/// <summary>
		/// A negative index counts from the end: with 3 items, −1 gives 2, while −4 gives −1 and
		/// returns null. Indexes at or past count also return null.
		/// </summary>
		public DesignerNode objectAtIndex(Int32 index, Vector selectedItems)
		{
			var count = selectedItems.count();
			if (index >= count)
				return null;
			if (index < 0)
				index = index + count;
			if (index < 0)
				return null;
			return (DesignerNode)selectedItems.objectAtIndex(index);
		}
		public DesignerNode objectAtIndex(Int32 index, System.Type class_)
		{
			return objectAtIndex(index, selectedOfClass(class_));
		}
		/// <summary>
		/// Repeats objectAtIndex's negative-index conversion, so the item removed is the same one
		/// returned.
		/// </summary>
		public DesignerNode deselectAtIndex(Int32 index, System.Type class_)
		{
			var obj = objectAtIndex(index, class_);
            if (obj != null)
            {
                if (index < 0)
                    index = index + selectedOfClass(class_).count();
                selectedOfClass(class_).removeObjectAtIndex(index);
            }
			return obj;
		}
        public override NSObject init()
        {
            if (base.init() != null)
            {
                // A capacity of 1 is only the starting size; each list is retained until dealloc.
                _selectedFaces = (Vector)Vector.vectorWithCapacity(1).retain();
                _selectedGraphics = (Vector)Vector.vectorWithCapacity(1).retain();
                _selectedAttributes = (Vector)Vector.vectorWithCapacity(1).retain();
                _selectedDimensions = (Vector)Vector.vectorWithCapacity(1).retain();
            }
            return this;
        }
        public void deselectAll()
        {
            _selectedFaces.removeAllObjects();
            _selectedGraphics.removeAllObjects();
            _selectedAttributes.removeAllObjects();
            _selectedDimensions.removeAllObjects();
        }
        /// <summary>
        /// Empties the lists before releasing them, then lets the base finish.
        /// </summary>
        public override void dealloc()
        {
            deselectAll();
            _selectedFaces.release();
            _selectedGraphics.release();
            _selectedAttributes.release();
            _selectedDimensions.release();
            base.dealloc();
        }
        /// <summary>
        /// Walks the BaseType chain upward from class_, comparing each type with
        /// possibleSuperclass. The walk stops before NSObject is compared, so NSObject matches only
        /// when class_ is NSObject itself. For example, a class two levels below DesignerFace
        /// matches DesignerFace on the third comparison.
        /// </summary>
        public virtual bool classPossibleSuperClass(System.Type class_, System.Type possibleSuperclass)
        {
            var rootClass = typeof(NSObject);
            while (true)
            {
                if (class_ == possibleSuperclass)
                    return true;
                class_ = class_.BaseType;
                if (class_ == null || class_ == rootClass)
                    break;
            }
            return false;
        }
        /// <summary>
        /// Tests run in this order, so a type whose chain holds more than one of these classes gets
        /// the first matching list. Types outside all four get null.
        /// </summary>
        public Vector selectedOfClass(System.Type class_)
        {
            if (classPossibleSuperClass(class_, typeof(DesignerDimension)))
                return _selectedDimensions;
            if (classPossibleSuperClass(class_, typeof(DesignerFace)))
                return _selectedFaces;
            if (classPossibleSuperClass(class_, typeof(DesignerGraphic)))
                return _selectedGraphics;
            if (classPossibleSuperClass(class_, typeof(DesignerAttribute)))
                return _selectedAttributes;
            return null;
        }
        public Vector selectedFaces() { return _selectedFaces; }
        public Vector selectedGraphics() { return _selectedGraphics; }
        public Vector selectedAttributes() { return _selectedAttributes; }
        public Vector selectedDimensions() { return _selectedDimensions; }
        public Vector selectedFollowerFaces() { return vectorOfFollowersCorrespondingTo(_selectedFaces); }
        public Vector selectedFollowerGraphics() { return vectorOfFollowersCorrespondingTo(_selectedGraphics); }
        public Vector selectedFollowerAttributes() { return vectorOfFollowersCorrespondingTo(_selectedAttributes); }
        public Vector selectedFollowerDimensions() { return vectorOfFollowersCorrespondingTo(_selectedDimensions); }
        /// <summary>
        /// Sums the four stored lists; followers are not counted separately.
        /// </summary>
        public Int32 fullSelectionCount() { return selectedDimensions().count() + selectedFaces().count() + selectedGraphics().count() + selectedAttributes().count(); }
        /// <summary>
        /// Selects the face and the dimensions that belong to an attribute in its parent 3D
        /// graphic. Returns true if any of them was newly selected, and false when the attribute
        /// has no parent.
        /// </summary>
        public bool selectSubstructuresForAttribute(DesignerNode attribute)
        {
            var graphic = (Designer3DGraphic)attribute.actualParent();
            if (!(bool)graphic)
                return false;
            
            var dimensions = graphic.dimensions();
            var faces = graphic.faces();
            var index = graphic.indexOfChildAttribute(attribute);
            // Converts the attribute's child position into a face index; Int32.MaxValue means the
            // attribute has no face.
            var indexOfFaceForAttribute = DesignerFace.indexOfFaceForAttribute(index);
            var didSelect = false;
            if (indexOfFaceForAttribute != Int32.MaxValue)
            {
                var face = (DesignerFace)faces.objectAtIndex(indexOfFaceForAttribute);
                if (select(face))
                    didSelect = true;
            }
            // Counts down from drawableDimensions to 0, so only the first drawableDimensions
            // entries of the dimensions list are examined.
            for (indexOfFaceForAttribute = graphic.drawableDimensions(); indexOfFaceForAttribute-- > 0; )
            {
                var dimension = (DesignerDimension)dimensions.objectAtIndex(indexOfFaceForAttribute);
                if (dimension.correspondingAttribute().isEqualTo(attribute) && select(dimension))
                    didSelect = true;
            }
            return didSelect;
        }
        /// <summary>
        /// Toggles the attribute, then sets its face and matching dimensions to the attribute's new
        /// state: all selected if it became selected, all deselected otherwise.
        /// </summary>
        public bool toggleAttributeAndCorrespondingSubstructuresInGraphic(DesignerGraphic graphic, DesignerAttribute attribute)
        {
            var dimensions = graphic.dimensions();
            var faces = graphic.faces();
            var index = graphic.indexOfChildAttribute(attribute);
            var indexOfFaceForAttribute = DesignerFace.indexOfFaceForAttribute(index);
            // toggle returns true only when the attribute is now selected, and that value drives
            // select versus deselect below.
            var didSelect = toggle(attribute);
            
            if (indexOfFaceForAttribute != Int32.MaxValue)
            {
                var face = (DesignerFace)faces.objectAtIndex(indexOfFaceForAttribute);
                if (didSelect)
                    select(face);
                else
                    deselect(face);
            }

            for (indexOfFaceForAttribute = graphic.drawableDimensions(); indexOfFaceForAttribute-- > 0; )
            {
                var dimension = (DesignerDimension)dimensions.objectAtIndex(indexOfFaceForAttribute);
                if (dimension.correspondingAttribute().isEqualTo(attribute))
                {
                    if (didSelect)
                        select(dimension);
                    else
                        deselect(dimension);
                }
            }
            return didSelect;
        }
    }
}
