/*
 * Models a drawable box-shaped design object whose geometry lives in a ThreeDBlock of origin, size
 * and extent attributes, and derives from it everything the editor shows: projected 2D bounds, six
 * dimension annotations, six faces, a name label and eight resize handles. Edits made in a 2D view
 * flow back into the 3D block through the view's DesignerGeometry, and cached 2D, drawing and
 * label bounds are recomputed on demand. Most objects also own a follower twin that sits in the
 * document's cutting list; rotations, attribute operations, bounds updates and saving are
 * forwarded to it, and it can take over translation and scale when drawing in a cutting diagram.
 * initWithinDocument must run before the other members, because it creates the block, vectors,
 * child nodes, dimensions, angles, faces and follower that they all read.
 */
using System;

using NextStep;
using NextStep.Definitions;

namespace TelnoNo.DataModel
{
    public class Designer3DGraphic : DesignerGraphic
    {
        /// <summary>
        /// Static slot that no method here reads or writes; defaultDimensionsForDocument builds a
        /// fresh vector on every call instead.
        /// </summary>
        private static Vector defaultDimensions_ = null;

        /// <summary>
        /// The authoritative 3D geometry; 2D bounds, hierarchy children, attribute queries and the
        /// description transforms are all derived from it.
        /// </summary>
        protected ThreeDBlock _bounds3D;
        /// <summary>
        /// Six DesignerDimension objects, each stored at the slot DesignerDimension.indexForFace
        /// gives for its face and axis, so a slot always matches one face/axis pairing.
        /// </summary>
        protected Vector _dimensions;
        /// <summary>
        /// Three ThreeDAngle objects indexed by axis 0–2, created in setupAngles and folded into
        /// _quaternion by computeRotation.
        /// </summary>
        protected Vector _angles;
        /// <summary>
        /// Face objects created by setupFacesWithinDocument, one per index below numberOfFaces().
        /// </summary>
        Vector _faces;
        /// <summary>
        /// Linked twin kept in the cutting list; it is null for followers themselves and for
        /// groups, and it is set to null again by removeFollowerWithinDocument.
        /// </summary>
        protected Designer3DGraphic _follower;
        /// <summary>
        /// Temporary dimension used only as the third slot when rotateDimensionsInView swaps the
        /// rotation-specific data of two real dimensions.
        /// </summary>
        protected DesignerDimension _scratchpadDimension;
        protected DesignerBOMQualifier _qualifier;
        /// <summary>
        /// Grouping nodes for the outline hierarchy; their type codes (0, 1, 2, -3, -4) are the
        /// same child codes that keyForChild, numberOfChildrenOfChild and childAtIndex switch on.
        /// </summary>
        protected DesignerNode _facesAndDimensionsNode;
        protected DesignerNode _authoredNode;
        protected DesignerNode _elementsNode;
        protected DesignerNode _dimensionsNode;
        protected DesignerNode _facesNode;
        /// <summary>
        /// Node for the name label; describeNamesInView pushes it and tags the text description
        /// with it so the label can be picked separately.
        /// </summary>
        protected DesignerText _textNode;
        /// <summary>
        /// Rotation as four floats, set to (1, 0, 0, 0) by initWithinDocument and computeRotation
        /// before any angle is applied.
        /// </summary>
        protected float[] _quaternion = new float[4];
        /// <summary>
        /// Scratch storage for the pivot point; rotateForDescriptionInView overwrites it with half
        /// the current size on every call.
        /// </summary>
        protected float[] _rotationCenter = new float[3];
        /// <summary>
        /// 3x3 grid of reusable handle descriptions addressed as [h + 1][i + 1] with h and i in
        /// -1..1; the slots hold nothing usable until init fills them.
        /// </summary>
        protected Designer3DHandleDescription[][] _handleDescriptions = (Designer3DHandleDescription[][])ExtraMethods.Create2DJaggedArrayOfType(typeof(Designer3DHandleDescription), 3, 3);
        /* @selector(init) */

        public override NSObject init()
        {
            // The base class is initialised first so this object is ready before the handle
            // descriptions are attached to it.
            base.init();
            // Both loops count down from 3 to 0, filling all nine slots so describeHandlesInView
            // finds a Designer3DHandleDescription in each one it reads.
            for (int length = 3; length-- > 0;)
                for (int width = 3; width-- > 0;)
                    _handleDescriptions[length][width] = (Designer3DHandleDescription)(new Designer3DHandleDescription().init());
            return this;
        }
        /* enddef */
        /* @selector(distanceInDirectionOfView:) */

        public override double distanceInDirectionOfView(IDesignerRenderingProtocol view)
        {
            // Depth sorting asks the view how far the whole 3D block lies along its viewing
            // direction.
            return (double)view.distanceTo3DBounds(_bounds3D);
        }
        /* enddef */
        /* @selector(distanceToCenterOfGraphic:inView:) */
 
        public override double distanceToCenterOfGraphic(DesignerGraphic graphic, IDesignerRenderingProtocol view)
        {
            // Both rectangles are projected in the same view, so the result is the straight-line
            // distance between their centres in that view's 2D space.
            DPRect f = bounds2DInView(view);
            DPRect g = graphic.bounds2DInView(view);
            double x = Methods_di.DPMidX(g) - Methods_di.DPMidX(f);
            double y = Methods_di.DPMidY(g) - Methods_di.DPMidY(f);
            // Worked example: centres 3 apart in x and 4 apart in y give sqrt(9 + 16) = 5.
            return Math.Sqrt(x * x + y * y);
        }
        /* enddef */
        /* @selector(setSizeFromLengthAndMoveToCenter:) */
 
        public override void setSizeFromLengthAndMoveToCenter(double length)
        {
            // The size, origin and extent objects are changed in place, so anything else sharing
            // this block sees the new cube immediately.
            ThreeDSize size = _bounds3D.size();
            ThreeDPoint origin = _bounds3D.origin();
            ThreeDExtent extent = _bounds3D.extent();
            // Builds a cube of side length centred on (0, 0, 0); for length 10, l is 5, the size
            // is 10 on every axis, the origin is -5 and the extent is 5 on x, y and z.
            double l = length / 2.0;
            size.setWidth(length);
            size.setDepth(length);
            size.setHeight(length);
            origin.setX(-l);
            origin.setY(-l);
            origin.setZ(-l);
            extent.setMaxX(l);
            extent.setMaxY(l);
            extent.setMaxZ(l);
        }
        /* enddef */
        /* @selector(applyMask:to:rightShift:leftShift:) */
 
        public virtual double applyMask(long mask, DesignerAttribute value, int rightShift, int leftShift)
        {
            // Packs a field of an attribute's value into a long and returns it as a double: the
            // value is scaled by 2 << leftShift, truncated to a long, bits 52–62 are kept
            // unchanged, bits 0–51 are shifted right by rightShift and cut down to mask, and the
            // two parts are ORed.
            long pes;
            long nes;
            long bits;
            double sizeIndex;
            pes = (long)2;
            nes = (long)0x7ff0000000000000;
            bits = (long)0xfffffffffffff;
            sizeIndex = value.doubleValue();
            // The factor 2 << leftShift is converted to float before multiplying; 2 << 34 is 2^35,
            // which float holds exactly.
            pes <<= leftShift;
            sizeIndex *= (float)pes;
            // Truncates toward zero; the fraction left after scaling is dropped here.
            pes = (long)sizeIndex;
            nes &= pes;
            bits &= pes;
            bits >>= rightShift;
            // Worked example with leftShift 0, rightShift 0 and mask 0x1ffff: a value of 3.0 is
            // scaled to 6.0, becomes 6, has no bits 52–62 set, and returns 6 & 0x1ffff = 6.
            pes = nes | (bits & mask);
            sizeIndex = pes;
            return sizeIndex;
        }
        /* enddef */
        /* @selector(sizeIndexFromSortedSize3D:) */
 
        public virtual double sizeIndexFromSortedSize3D(Vector sorted)
        {
            // Each of the three sorted sizes is masked into its own bit range: the first into bits
            // 40–51, the second into bits 22–33 and the third into bits 0–16. Adding the three
            // parts then gives one sortable number.
            double[] items = new double[3];
            // Scaling by 2^35 and keeping mask 0xfff0000000000 places the largest sorted entry in
            // bits 40–51.
            items[0] = applyMask((long)0xfff0000000000, (DesignerAttribute)(sorted.objectAtIndex(0)), 0, 17+17);
            // Scaling by 2^18 and then shifting right by 18 leaves the value at twice its size
            // before it is masked to bits 22–33.
            items[1] = applyMask((long)0x3ffc00000, (DesignerAttribute)(sorted.objectAtIndex(1)), 18+0, 17);
            // No extra scaling beyond the factor 2; shifting right by 35 keeps only the high part
            // of the value for bits 0–16.
            items[2] = applyMask((long)0x1ffff, (DesignerAttribute)(sorted.objectAtIndex(2)), 17+17+1, 0);
            return items[0] + items[1] + items[2];
        }
        /* enddef */
        /* @selector(set2DBoundsNeedUpdating:recursivelyDown:recursivelyUp:) */
 
        public override bool set2DBoundsNeedUpdating(
            bool bounds2DNeedUpdating, bool recursivelyDown, bool recursivelyUp)
        {
            // The base call is made without recursion so this class controls the order in which
            // dimensions, faces, follower and parent are notified.
            bool was2DBoundsNeedUpdating = false;
            was2DBoundsNeedUpdating = base.set2DBoundsNeedUpdating(bounds2DNeedUpdating, false, false);
            // The children, follower and parent are only notified when the base call returns true,
            // which keeps repeated calls from spreading through the whole tree again.
            if (was2DBoundsNeedUpdating != false)
            {
                DesignerFollower follower = (this.follower())as DesignerFollower;

                int index;
                /*STRONG*/ DesignerDimension dimension;
                /*STRONG*/ DesignerFace face;
                // Dimensions and faces receive recursivelyDown but never recursivelyUp, so they
                // cannot push the change back up into this graphic.
                index = _dimensions.count();
                while (index-- > 0)
                    ((dimension = (DesignerDimension)(_dimensions.objectAtIndex(index)))).set2DBoundsNeedUpdating(bounds2DNeedUpdating, recursivelyDown, false);

                index = _faces.count();
                while (index-- > 0)
                    ((face = (DesignerFace)(_faces.objectAtIndex(index)))).set2DBoundsNeedUpdating(bounds2DNeedUpdating, recursivelyDown, false);

                // A follower does not forward to its own follower, so the graphic/follower pair
                // cannot bounce the notification between them.
                if (follower != null)
                {
                    if (!isFollower())
                        follower.set2DBoundsNeedUpdating(bounds2DNeedUpdating, false, recursivelyUp);
                }

                // The parent is reached through a selector call with recursivelyDown false, so it
                // does not walk back down into this graphic.
                if (recursivelyUp && _parent != null)
                    _parent.call(new SEL("set2DBoundsNeedUpdating:recursivelyDown:recursivelyUp:"),
                        bounds2DNeedUpdating, false, true);
            }

            return was2DBoundsNeedUpdating;
        }
        /* enddef */
        /* @selector(transferIntoFollower3DBounds) */
 
        public override void transferIntoFollower3DBounds()
        {
            DesignerFollower f;
            // The cast is checked for truth, so nothing happens when there is no follower;
            // otherwise the follower's block receives this graphic's current values.
            if ((f = (DesignerFollower)(follower())))
            {
                ThreeDBlock bounds = f.bounds3D();
                ThreeDBlock my = bounds3D();
                bounds.setValuesFrom(my);
            }
        }
        /* enddef */
        /* @selector(authoritative2DBoundsInView:) */
 
        public override DPRect authoritative2DBoundsInView(IDesignerRenderingProtocol view)
        {
            int orientation;
            ThreeDBlock b3b;
            DPRect bounds;
            // With no view or no geometry the result is a default DPRect, so callers always get a
            // rectangle back; orientation 0 is used when no view is given.
            var geom = view != null ? view.geometry() : null;
            var center = geom != null ? geom.centerOfZoom() : new DPPoint() ;
            orientation = (view == null) ? 0 : view.orientation();
            b3b = bounds3D();
            var proj = geom != null ? geom.projectOnto2DFrom3DBounds(b3b, center, (char)(orientation)) : new DPRect();
            bounds = proj;
            return bounds;
        }
        /* enddef */
        /* @selector(set2DBounds:forOrientation:inView:) */
 
        public virtual void set2DBounds_forOrientation_inView(DPRect bounds2D, char orientation, IDesignerRenderingProtocol view)
        {
            // Converts a 2D rectangle drawn in the given orientation back into the 3D block around
            // the view's centre of zoom; the view must not be null here.
            DesignerGeometry geom = view.geometry();
            geom.update3DBounds(_bounds3D, bounds2D, geom.centerOfZoom(), orientation);
        }
        /* enddef */
        /* @selector(update3DBoundsFrom2DBounds:inView:) */
 
        public virtual void update3DBoundsFrom2DBounds(DPRect bounds2D, IDesignerRenderingProtocol view)
        {
            // Nothing changes without a view, because the 2D-to-3D mapping needs the view's
            // geometry and orientation.
            if (view == null)
                return;
            set2DBounds_forOrientation_inView(bounds2D, view.orientation(), view);
        }
        /* enddef */
        /* @selector(set2DBounds:inView:) */
 
        public override void set2DBounds_inView(DPRect bounds2D, IDesignerRenderingProtocol view)
        {
            // The 3D block is updated first, then the per-view cache is overwritten with the given
            // rectangle, so later reads in that view return it without projecting again.
            update3DBoundsFrom2DBounds(bounds2D, view);
            if (view != null)
                cacheForView(view).set2DBounds(bounds2D);
        }
        /* enddef */
        /* @selector(set2DBounds:andInvalidateInView:) */

        public override void set2DBounds_andInvalidateInView(DPRect bounds2D, IDesignerRenderingProtocol view)
        {
            // Only acts when the 3D block exists and the new rectangle differs from the current 2D
            // bounds.
            if (_bounds3D)
            {
                DPRect save = bounds2DInView(view);
                if (!(Methods_di.DPEqualRects(bounds2D, save)))
                {
                    // invalidate before the change and didChange after it bracket the edit so that
                    // both the old and the new area are handled; both are skipped while
                    // manipulating2DBounds is set.
                    if (!_graphicFlags.manipulating2DBounds)
                        invalidate();
                    set2DBounds_inView(bounds2D, view);
                    if (!_graphicFlags.manipulating2DBounds)
                        didChange();
                }
            }
        }
        /* enddef */
        /* @selector(safetyMargin) */

        public override double safetyMargin()
        {
            // When object snapping is on, the margin grows to at least the snap radius; for
            // example, a base margin of 2 with a radius of 5 gives 5, and a base margin of 8 stays
            // 8.
            double safetyMargin = base.safetyMargin();
            DesignerPreferences prefs = DesignerPreferences.sharedPreferences();

            if (prefs.objectSnapEnabled())
            {
                double objectSnapRadius = prefs.objectSnapRadius();
                if (safetyMargin < objectSnapRadius)
                    safetyMargin = objectSnapRadius;
            }

            return safetyMargin;
        }
        /* enddef */
        /* @selector(authoritativeDrawing2DBoundsInView:) */
 
        public override DPRect authoritativeDrawing2DBoundsInView(IDesignerRenderingProtocol view)
        {
            // Starts from the base drawing bounds and adds the bounds of every dimension that is
            // selectable and visible in this view, but only when the view shows dimensions and
            // this graphic shows them or the view also shows hidden ones.
            DesignerViewingData viewingData = view.viewingData();
            DPRect bounds = base.drawing2DBoundsInView(view);
            if (viewingData.showsDimensions())
                if (showsDimensions() || viewingData.showsHiddenDimensions())
                {
                    // Only the first drawableDimensions() slots (six) are scanned, from the
                    // highest index down.
                    int count = drawableDimensions();
                    while (count-- > 0)
                    {
                        DesignerDimension dimension = (DesignerDimension)(_dimensions.objectAtIndex(count));
                        if (dimension.isSelectableInView(view))
                            if (dimension.isVisibleForView(view))
                                bounds = Methods_di.DPUnionRect(bounds, dimension.bounds2DInView(view));
                    }
                }
            return bounds;
        }
        /* enddef */
        /* @selector(drawing2DBoundsInView:) */
 
        public override DPRect drawing2DBoundsInView(IDesignerRenderingProtocol view)
        {
            // Cached per view: the expensive authoritative bounds are recomputed only when the
            // cache reports they need updating.
            DesignerDataCache c = cacheForView(view);
            if (c.drawing2DBoundsNeedUpdating())
                c.setDrawing2DBounds(authoritativeDrawing2DBoundsInView(view));
            return c.drawing2DBounds();
        }
        /* enddef */
        /* @selector(authoritativeLabel2DBoundsInView:) */
 
        public virtual DPRect authoritativeLabel2DBoundsInView(IDesignerRenderingProtocol view)
        {
            // The label is the object's value measured in the view's dimension font and centred on
            // the 2D bounds; a bounds midpoint of (100, 50) and a text size of 40x10 give the
            // rectangle (80, 45, 40, 10).
            NSSize size = objectValue().sizeWithAttributes((NSDictionary)view.viewingData().dimensionsFontAttributes());
            DPRect bounds = bounds2DInView(view);
            double x = Methods_di.DPMidX(bounds) - size.width / 2;
            double y = Methods_di.DPMidY(bounds) - size.height / 2;
            return Methods_di.DPMakeRect(x, y, size.width, size.height);
        }
        /* enddef */
        /* @selector(label2DBoundsInView:) */
 
        public override DPRect label2DBoundsInView(IDesignerRenderingProtocol view)
        {
            // Same caching pattern as drawing2DBoundsInView, here for the label rectangle.
            DesignerDataCache c = cacheForView(view);
            if (c.label2DBoundsNeedUpdating())
                c.setLabel2DBounds(authoritativeLabel2DBoundsInView(view));
            return c.label2DBounds();
        }
        /* enddef */
        /* @selector(qualifier) */
 
        public override DesignerBOMQualifier qualifier()
        {
            return _qualifier;
        }
        /* enddef */
        /* @selector(updateQualifier) */
 
        public override DesignerBOMQualifier updateQualifier()
        {
            // Re-initialises the existing qualifier in place from this graphic's current state
            // rather than making a new one.
            return (DesignerBOMQualifier)_qualifier.initWithGraphic(this);
        }
        /* enddef */
        /* @selector(follower) */
 
        public override NSObject follower()
        {
            return _follower;
        }
        /* enddef */
        /* @selector(setFollower:) */
 
        public override void setFollower(Designer3DGraphic follower)
        {
            _follower = follower;
        }
        /* enddef */
        /* @selector(setFollowerNeedsShrinkToFitUpward:) */

        public override void setFollowerNeedsShrinkToFitUpward(bool needsShrinkToFitUpwardFromHere)
        {
            // The shrink flag is only passed on when a follower exists and that object reports
            // itself as a follower.
            if (_follower && _follower.isFollower())
                ((DesignerFollower)_follower).setNeedsShrinkToFitUpward(needsShrinkToFitUpwardFromHere);
        }
        /* enddef */
        /* @selector(drawableDimensions) */
 
        public override int drawableDimensions()
        {
            // All six dimension slots can be drawn; several loops use this count as the number of
            // entries to scan in _dimensions.
            return 6;
        }
        /* enddef */
        /* @selector(dimensionalIndices:with:on:) */
 
        public virtual int dimensionalIndices(int[] array, bool on, int axis)
        {
            // Scans the six dimension slots from index 5 down to 0 and writes into array the slots
            // whose axis equals axis (on true) or differs from it (on false). Returns how many
            // were written, and array must have room for them.
            int count;
            int size;
            count = 6;
            size = 0;
            while (count-- > 0)
            {
                DesignerDimension dimension;

                dimension = (DesignerDimension)(_dimensions.objectAtIndex(count));
                // With the default set of dimensions, each axis appears on two of them, so on =
                // true yields two indices and on = false yields four.
                if ((on != false && dimension.axis() == axis) || (on == false && dimension.axis() != axis))
                    array[size++] = count;
            }
            return size;
        }
        /* enddef */
        /* @selector(isVerticalAxis:with:) */
 
        public virtual bool isVerticalAxis(int axis, char orientation)
        {
            // For the 'T' and 'U' orientations the vertical screen axis is axis 1; for every other
            // orientation it is axis 2.
            switch (orientation)
            {
                case 'T':
                case 'U':
                    return (axis == 1);
                default:
                    return (axis == 2);
            }
        }
        /* enddef */
        /* @selector(isHorizontalAxis:with:) */
 
        public virtual bool isHorizontalAxis(int axis, char orientation)
        {
            // For 'L' and 'R' the horizontal screen axis is axis 1; for every other orientation it
            // is axis 0.
            switch (orientation)
            {
                case 'L':
                case 'R':
                    return (axis == 1);
                default:
                    return (axis == 0);
            }
        }
        /* enddef */
        /* @selector(axisForOrientation:with:) */
 
        public virtual int axisForOrientation(char orientation)
        {
            // Gives the axis a view looks along: 'B' and 'F' map to 1, 'L' and 'R' to 0, and
            // anything else, including 'T' and 'U', to 2.
            switch (orientation)
            {
                case 'B':
                case 'F':
                    return 1;
                case 'L':
                case 'R':
                    return 0;
                default:
                    return 2;
            }
        }
        /* enddef */
        /* @selector(isReversedClockwise:with:) */
 
        public virtual bool isReversedClockwise(bool clockwise, char orientation)
        {
            // 'F', 'R' and 'U' keep the turning direction as given; every other orientation flips
            // it, so rotations look consistent from opposite sides.
            switch (orientation)
            {
                case 'F':
                case 'R':
                case 'U':
                    return clockwise;
                default:
                    return !(clockwise);
            }
        }
        /* enddef */
        /* @selector(rotateDimensionsInView:with:with:) */
 
        public virtual void rotateDimensionsInView(IDesignerRenderingProtocol view, char orientation, bool clockwise)
        {
            // Only two indices fit in array, so this relies on no more than two dimensions sharing
            // the viewing axis; fewer than two leaves the dimensions untouched.
            int[] array = new int[2];
            int count;
            count = dimensionalIndices(array, true, axisForOrientation(orientation));
            if (count > 1)
            {
                /*STRONG*/ DesignerDimension dimA;
                /*STRONG*/ DesignerDimension dimB;
                /*STRONG*/DesignerDimension scratchpad;
                dimA = (DesignerDimension)(_dimensions.objectAtIndex(array[0]));
                dimB = (DesignerDimension)(_dimensions.objectAtIndex(array[1]));
                scratchpad = _scratchpadDimension;
                // The direction is adjusted for the orientation before it is used to tweak the
                // copied bits.
                clockwise = isReversedClockwise(clockwise, orientation);
                // Three-way swap through the scratchpad: A's bits are saved, A takes B's bits, and
                // B takes the saved copy of A. The copy must happen first or A's data would be
                // lost.
                scratchpad.copyRotationSpecificBitsFrom(dimA);
                dimA.copyAndTweakRotationSpecificBitsFrom(dimB, clockwise);
                dimB.copyAndTweakRotationSpecificBitsFrom(scratchpad, clockwise);
                /* scratchpad is done (STRONG) */
                /* dimB is done (STRONG) */
                /* dimA is done (STRONG) */
            }
        }
        /* enddef */
        /* @selector(rotateParseTreesForAuthoredAttibutesForOrientation:with:) */

        public virtual void rotateParseTreesForAuthoredAttibutesForOrientation(char orientation, bool clockwise)
        {
            int index;
            /*STRONG*/ DesignerAttribute attribute;
            // For each authored attribute the parse tree is asked for its new axis after the turn;
            // -1 means the tree is left alone, and an attribute with no tree gets axis 0 and keeps
            // a null tree.
            index = _authoredAttributes.count();
            while (index-- > 0)
            {
                attribute = (DesignerAttribute)(_authoredAttributes.objectAtIndex(index));
                DesignerOperand parseTree = attribute.parseTree();
                int axis = (parseTree != null) ?
                    parseTree.newAxisFromOrientation(orientation, clockwise) : 0;
                if (axis != -1)
                {
                    parseTree = (parseTree != null) ?
                        parseTree.swapAttributes(true, axis, true) : null;
                    attribute.setParseTree(parseTree);
                }
            }
        }
        /* enddef */
        /* @selector(rotateAroundPoint:andRotateDimensions:inView:with:with:) */
 
        public override void rotateAroundPoint(DPPoint point, bool rotateDimensions,
            IDesignerRenderingProtocol view, char orientation, bool clockwise)
        {
            // The follower is read before anything is rotated, because this graphic's own state is
            // changed below.
            DesignerFollower follower = (DesignerFollower)(this.follower());
            bool isFollower = this.isFollower();
            // The current 2D rectangle in the given orientation is turned 90 degrees about point
            // and later written back through set2DBounds_forOrientation_inView.
            DPRect bounds2D = bounds2DInView(view, orientation);
            if (clockwise != false)
                bounds2D = Methods_di.DPRotateRectClockwiseNinetyDegreesAroundPoint(bounds2D, point);
            else
                bounds2D = Methods_di.DPRotateRectCounterClockwiseNinetyDegreesAroundPoint(bounds2D, point);
            // Only a non-follower rewrites its authored expressions and block parse trees; a
            // follower instead marks itself as needing rotation and rotates the size expressions
            // about the axis.
            if (isFollower == false)
            {
                rotateParseTreesForAuthoredAttibutesForOrientation(orientation, clockwise);
                _bounds3D.rotateParseTreesInView(view, orientation, clockwise, containsSmartAttributes());
            }
            if (rotateDimensions != false)
                rotateDimensionsInView(view, orientation, clockwise);
            // Applying the rotated rectangle converts it back into the 3D block in the given
            // orientation.
            set2DBounds_forOrientation_inView(bounds2D, orientation, view);
            if (isFollower != false)
            {
                setNeedsRotating(true);
                _bounds3D.size().rotateExpressionsAroundAxis(orientation);
            }

            // The follower is rotated about its own centre in the controller's cutting diagram
            // view, without rotating dimensions. The call is skipped when already in a cutting
            // diagram, which keeps the pair from rotating each other again.
            if (follower != null && isFollower == false && !(isEqualTo(follower)) && !view.isCuttingDiagram())
            {
                view = view.controller().cuttingDiagramView();
                bounds2D = follower.bounds2DInView(view, orientation);
                point = Methods_di.DPMakePoint(Methods_di.DPMidX(bounds2D), Methods_di.DPMidY(bounds2D));
                follower.rotateAroundPoint(point, false, view, orientation, clockwise);
                // updateFollowerOrientationNow is called with false and then with true; this order
                // is kept when the follower is re-oriented.
                follower.updateFollowerOrientationNow(false);
                follower.updateFollowerOrientationNow(true);
            }
            //follower is done (STRONG)
        }
        /* enddef */
        /* @selector(log:with:) */
 
        public virtual void xlogWithReason(NSString reason)
        {
            // The log line is the reason followed by the parent's name and this graphic's name,
            // joined as "reason parent.name"; it needs a parent.
            base.logWithReason(
                NSString.stringWithFormat("{0} {1}.{2}", reason, parent().name(), name())
            );
        }
        /* enddef */
        /* @selector(is3DGraphic) */
 
        public override bool is3DGraphic()
        {
            return true;
        }
        /* enddef */
        /* @selector(text) */
 
        public override DesignerText text()
        {
            return _textNode;
        }
        /* enddef */
        /* @selector(setObjectValue:) */
 
        public override void setObjectValue(NSString name)
        {
            // Inside a repeater that allows propagation, the new value is applied to every repeat
            // through the repeater and this object's own base call is skipped; in all other cases
            // the value is set directly.
            DesignerNode parent = _parent;
            bool expandingRepeaterChildWasClicked = true;
            if (parent != null && parent.isRepeater() &&
                ((DesignerRepeater)(parent)).okayToPropagateChange())
            {
                expandingRepeaterChildWasClicked = false;
                ((DesignerRepeater)(parent)).applySelectorToRepeats(new SEL("setObjectValue:"), name);
            }
            if (expandingRepeaterChildWasClicked)
                base.setObjectValue(name);
        }
        /* enddef */
        /* @selector(setExpressionsAndValuesFrom:) */
 
        public virtual void setExpressionsAndValuesFrom(ThreeDBlock bounds3D)
        {
            // Delegates to the 3D block; setExpressionsAndValuesFrom is the variant
            // copyCommonBitsTo uses when duplicating a graphic.
            _bounds3D.setExpressionsAndValuesFrom(bounds3D);
        }
        /* enddef */
        /* @selector(shareExpressionsAndValuesFrom:) */
 
        public virtual void shareExpressionsAndValuesFrom(ThreeDBlock bounds3D)
        {
            _bounds3D.shareExpressionsAndValuesFrom(bounds3D);
        }
        /* enddef */
        /* @selector(set3DBounds:) */
 
        public override bool set3DBounds(ThreeDBlock bounds3D)
        {
            // Returns true only when the values actually changed, so callers can skip invalidation
            // when the new block equals the old.
            if (!_bounds3D.isEqualTo(bounds3D))
            {
                _bounds3D.setValuesFrom(bounds3D);
                return true;
            }
            else
                return false;
        }
        /* enddef */
        /* @selector(bounds3D) */
 
        public override ThreeDBlock bounds3D()
        {
            return _bounds3D;
        }
        /* enddef */
        /* @selector(dimensions) */
 
        public override Vector dimensions()
        {
            return _dimensions;
        }
        /* enddef */
        /* @selector(angles) */
 
        public override Vector angles()
        {
            return _angles;
        }
        /* enddef */
        /* @selector(faces) */
 
        public override Vector faces()
        {
            return _faces;
        }
        /* enddef */
        /* @selector(showsDimensions) */
 
        public override bool showsDimensions()
        {
            return _graphicFlags.showsDimensions;
        }
        /* enddef */
        /* @selector(setShowsDimensions:) */
 
        public override void setShowsDimensions(bool showsDimensions)
        {
            _graphicFlags.showsDimensions = showsDimensions;
        }
        /* enddef */

        public static float[][] makeBasicLine(int line)
        {
            var result = ExtraMethods.Create2DJaggedFloat(2, 3);
            int p0 = line & 3;//03=11
            int p1 = line >> 2;//2 zeroes
            int p2 = (p1 + 1) % 3;
            int p3 = (p1 + 2) % 3;

            for (int i = 0; i < 2; i++)
            {
                result[i][p1] = i;
                result[i][p2] = p0 & 1;
                result[i][p3] = p0 >> 1;
            }
            return result;
        }

        public static float[] makeBasicPoint(int point)
        {
            // Bits 0, 1 and 2 of point become x, y and z of a unit-cube corner; for example, 6
            // gives (0, 1, 1).
            float[] rt = new float[] { point & 1, point >> 1 & 1, point >> 2 & 1 };
            return rt;
        }
        /* @selector(axisOfFace:) */

        public virtual int axisOfFace(char face)
        {
            // 'T' and 'U' lie on axis 2, 'B' and 'F' on axis 1, and 'L' and 'R' on axis 0; any
            // other character returns -1.
            switch (face)
            {
                case 'T':
                case 'U':
                    return 2;
                case 'B':
                case 'F':
                    return 1;
                case 'L':
                case 'R':
                    return 0;
                default:
                    return -1;
            }
        }
        /* enddef */
        /* @selector(signOfFace:) */

        public virtual float signOfFace(char face)
        {
            // 'B', 'R' and 'T' are the positive side of their axis and 'F', 'L' and 'U' the
            // negative side; unknown characters give 0.
            switch (face)
            {
                case 'B':
                case 'R':
                case 'T':
                    return 1.0f;
                case 'F':
                case 'L':
                case 'U':
                    return -1.0f;
                default:
                    return 0.0f;
            }
        }
        /* enddef */
        /* @selector(translateForDescriptionInView:) */

        public virtual void translateForDescriptionInView(IDesigner3DRenderingProtocol view)
        {
            ThreeDPoint origin;
            float[] translate = new float[3];
            // In a cutting diagram the follower's origin is used, so the box is drawn where the
            // follower sits rather than where the graphic sits.
            if (view.isCuttingDiagram() && follower())
                origin = ((DesignerFollower)follower()).bounds3D().origin();
            else
                origin = _bounds3D.origin();
            translate[0] = (float)(origin.x());
            translate[1] = (float)(origin.y());
            translate[2] = (float)(origin.z());
            view.translate(translate);
        }
        /* enddef */
        /* @selector(scaleForDescriptionInView:) */
 
        public virtual void scaleForDescriptionInView(IDesigner3DRenderingProtocol view)
        {
            ThreeDSize size;
            float[] scale = new float[3];
            // Same choice as the translation: a cutting diagram scales by the follower's size.
            // Width, depth and height map to axes 0, 1 and 2.
            if (view.isCuttingDiagram() && follower())
                size = ((DesignerFollower)follower()).bounds3D().size();
            else
                size = _bounds3D.size();
            scale[0] = (float)size.width();
            scale[1] = (float)size.depth();
            scale[2] = (float)size.height();
            view.scale(scale);
        }
        /* enddef */
        /* @selector(rotateForDescriptionInView:) */

        public virtual void rotateForDescriptionInView(IDesigner3DRenderingProtocol view)
        {
            // Rotation pivots about half the graphic's own size on each axis, using this graphic's
            // size even in a cutting diagram, by translating to the pivot, rotating by _quaternion
            // and translating back.
            ThreeDSize size = _bounds3D.size();
            _rotationCenter[0] = (float)(size.width() / 2.0);
            _rotationCenter[1] = (float)(size.depth() / 2.0);
            _rotationCenter[2] = (float)(size.height() / 2.0);
            view.translate(_rotationCenter);
            view.rotate(_quaternion);
            float[] translate = new float[3];
            translate[0] = -_rotationCenter[0];
            translate[1] = -_rotationCenter[1];
            translate[2] = -_rotationCenter[2];
            view.translate(translate);
        }
        /* enddef */

        public virtual void transformForDescriptionInView(IDesigner3DRenderingProtocol view)
        {
            // Scroll bounds are expanded first, then the transforms are pushed as translate,
            // rotate, scale; the pivot is computed in size units, so changing this order moves the
            // box.
            view.expandScrollBoundsWith(bounds3D());
            translateForDescriptionInView(view);
            rotateForDescriptionInView(view);
            scaleForDescriptionInView(view);
        }

        /* @selector(describeDimensionsInView:) */

        public virtual void describeDimensionsInView(IDesigner3DRenderingProtocol view)
        {
            // Picks, for each of three axes, the face of the box turned most toward the viewer and
            // stores the matching dimension slot's face, axes and sign. Afterwards only the chosen
            // slots are drawn, so at most three dimensions appear at once.
            bool[] hasFace = new bool[6];
            /*STRONG*/char[][] faceArray = ExtraMethods.Create2DJaggedChar(3, 4);
            /*STRONG*/char[] zArray = new char[] { 'R', 'F', 'U' };
            /*STRONG*/float[] faceSigns = new float[6];
            /*STRONG*/int[] zAxii = new int[6];
            /*STRONG*/int[] faces = new int[6];
            /*STRONG*/int[] xyAxii = new int[6];
            int i;
            int j;
            int index;
            float[] facing;
            int face;
            for (index = 0; index < 6; index++)
                hasFace[index] = false;
            // Each row lists the four candidate faces around one axis: row 0 is viewed past 'R'
            // and so looks at front/back and top/bottom, row 1 past 'F', and row 2 past 'U'.
            faceArray[0][0] = 'F'; faceArray[0][1] = 'B'; faceArray[0][2] = 'T'; faceArray[0][3] = 'U';
            faceArray[1][0] = 'R'; faceArray[1][1] = 'L'; faceArray[1][2] = 'T'; faceArray[1][3] = 'U';
            faceArray[2][0] = 'F'; faceArray[2][1] = 'B'; faceArray[2][2] = 'R'; faceArray[2][3] = 'L';
            for (i = 0; i < 3; i++)
            {
                facing = new float[4];
                for (j = 0; j < 4; j++)
                    facing[j] = (float)(((Designer3DView)(view)).facingOfFace(faceArray[i][j]));
                /* Find the maximum element */
                index = facing[1] > facing[0] ? 1 : 0;
                index = facing[2] > facing[index] ? 2 : index;
                index = facing[3] > facing[index] ? 3 : index;
                face = faceArray[i][index];
                /* Now replace that element in zArray with the original axis */

                index = DesignerDimension.indexForFace(zArray[i], axisOfFace((char)face));
                faces[index] = face;
                xyAxii[index] = axisOfFace(zArray[i]);
                zAxii[index] = axisOfFace((char)face);
                faceSigns[index] = signOfFace((char)face);
                hasFace[index] = true;
            }

            // Slots not chosen above keep hasFace false and are skipped, so their dimensions are
            // not described in this pass.
            for (j = 0; j < 6; j++)
            {
                /*STRONG*/DesignerDimension dimension;
                /*STRONG*/int face2;
                int zAxis;
                int xyAxis;
                float faceSign;

                if (!(hasFace[j]))
                    continue;

                dimension = (DesignerDimension)(dimensions().objectAtIndex(j));
                face2 = faces[j];
                zAxis = zAxii[j];
                xyAxis = xyAxii[j];
                faceSign = faceSigns[j];
                dimension.setDimensionFace((char)face2);
                dimension.describeDimensionInDirection(faceSign, (char)face2, zAxis, xyAxis, view);
                //dimension is done (STRONG)
            }
            //zArray is done (STRONG)
            //xyAixs is done (STRONG)
            //zAxii is done (STRONG)
            //hasFace is done (STRONG)
            //faces is done (STRONG)
            //faceSigns is done (STRONG)
            //faceArray is done (STRONG)
        }
        /* enddef */
        /* @selector(describeHandlesInView:) */
 
        public virtual void describeHandlesInView(IDesigner3DRenderingProtocol view)
        {
            // Draws the eight resize handles on the face the view is looking at: a 3x3 grid minus
            // the centre, placed in a -1..1 square on that face and mapped into the unit cube.
            char face = view.orientation();
            float[] p = new float[3];
            float[] u = new float[] { 0.5f, 0.5f, 0.5f };
            float[] z = new float[] { 0.5f, 0.5f, 0.5f };
            int zAxis;
            int xAxis;
            int yAxis;
            int h;
            int i;
            int number;
            /*STRONG*/int[][] pattern;
            /*STRONG*/int[][] faces;
            int[] f;
            // The face's axis gives the handle plane's other two axes, x = axis + 1 and y = axis +
            // 2, each modulo 3.
            zAxis = view.axisForFace(face);
            xAxis = (zAxis + 1) % 3;
            yAxis = (zAxis + 2) % 3;
            view.getNormal(p, face);
            // Translating by 0.5, scaling by 0.5 and then translating by the face normal maps
            // offsets from -1..1 into 0..1 and moves them onto the viewed face. popTransform below
            // undoes all three.
            view.pushTransform();
            view.translate(u);
            view.scale(z);
            view.translate(p);
            view.setAlpha(1.0f);
            view.setFeatureSize(0.6f);
            view.setFeatureColor(NSColor.blackColor());
            view.setColor(NSColor.grayColor());
            // pattern gives the resize handle number for each grid cell: 1–9 row by row, with 5 in
            // the skipped centre.
            pattern = ExtraMethods.Create2DJaggedInt(3, 3);
            pattern[0][0] = 1; pattern[0][1] = 2; pattern[0][2] = 3;
            pattern[1][0] = 4; pattern[1][1] = 5; pattern[1][2] = 6;
            pattern[2][0] = 7; pattern[2][1] = 8; pattern[2][2] = 9;
            // Each row, chosen by the view face, holds the signs that turn (h, i) into plane
            // offsets: offset[y] = f0*h + f1*i and offset[x] = f2*h + f3*i.
            faces = ExtraMethods.Create2DJaggedInt(6, 4);
            faces[0][0] = 1; faces[0][1] = 0; faces[0][2] = 0; faces[0][3] = -1;
            faces[1][0] = -1; faces[1][1] = 0; faces[1][2] = 0; faces[1][3] = -1;
            faces[2][0] = 0; faces[2][1] = -1; faces[2][2] = -1; faces[2][3] = 0;
            faces[3][0] = 0; faces[3][1] = -1; faces[3][2] = 1; faces[3][3] = 0;
            faces[4][0] = 0; faces[4][1] = -1; faces[4][2] = 1; faces[4][3] = 0;
            faces[5][0] = 0; faces[5][1] = 1; faces[5][2] = 1; faces[5][3] = 0;
            switch (face)
            {
                case 'F':
                    number = 0;
                    break;
                case 'B':
                    number = 1;
                    break;
                case 'L':
                    number = 2;
                    break;
                case 'R':
                    number = 3;
                    break;
                case 'T':
                    number = 4;
                    break;
                case 'U':
                    number = 5;
                    break;
                // Unknown orientations fall back to the 'F' row.
                default:
                    number = 0;
                    break;
            }
            f = new int[4];
            f[0] = faces[number][0]; f[1] = faces[number][1]; f[2] = faces[number][2]; f[3] = faces[number][3];
            for (h = -1; h <= 1; h++)
                for (i = -1; i <= 1; i++)
                {
                    /*STRONG*/NSObject handle;
                    /*STRONG*/Designer3DHandleDescription hdesc;
                    float[] offset;
                    int number2;
                    if (h == 0 && i == 0)
                        continue;
                    offset = new float[3];
                    // Worked example for 'F', where f = (1, 0, 0, -1): h = 1, i = -1 gives handle
                    // pattern[0][2] = 3 and offsets y = 1, x = 1.
                    number2 = pattern[(i + 1)][(h + 1)];
                    offset[yAxis] = f[0] * h + f[1] * i;
                    offset[xAxis] = f[2] * h + f[3] * i;
                    // Handle numbers 1–9 index into the ten resize handles created by
                    // setupResizeHandles.
                    handle = _resizeHandles.objectAtIndex(number2);
                    var hdesc2 = _handleDescriptions[h + 1][i + 1];
                    // A slot that is not a handle description is only logged and skipped, so the
                    // other handles are still drawn.
                    if (!hdesc2.isKindOfClass(typeof(Designer3DHandleDescription))) {
                      NSString String = new NSString("bad handle {0}");
                      Methods_NS.NSLog(String, hdesc2);
                    }
                    else {
                      hdesc = (Designer3DHandleDescription)hdesc2;
                      view.pushObject(handle);
                      // Descriptions are reused, so each one is reset before getting its point,
                      // size 12, name tag, and the current and eye transforms.
                      hdesc.reset();
                      hdesc.setPoint(offset, 12.0f);
                      hdesc.setNameTag(handle);
                      hdesc.transformed(view.currentTransform());
                      hdesc.transformed(view.eyeTransform());
                      ((IDesignerDescriptionProtocol)(view)).describe(hdesc, true);
                      view.popObject();
                      //hdesc is done (STRONG)
                      //offset is done
                    }
                }
            view.popTransform();
            //pattern is done (STRONG)
            //faces is done (STRONG)
            //handle is (DONE) (STRONG)
        }
        /* enddef */
        /* @selector(computeFaceBoundsFromPoints:inView:) */
 
        public static NSRect computeFaceBoundsFromPoints(float[][] points, IDesigner3DRenderingProtocol view)
        {
            // Runs exactly four corners through the current transform, the eye transform and the
            // projection, and returns their 2D bounding rectangle. The points array must hold at
            // least four points of three floats each.
            float[] min = new float[2];
            float[] max = new float[2];
            int i;
            bool first = true;
            for (i = 0; i < 4; i++) {
                float[] p = new float[3];
                float[] pNew = new float[3];
                // The corner is copied so that applying the transforms does not change the
                // caller's points.
                Methods_NS.memcpy(p, points[i], p.Length);
                view.currentTransform().applyTo(p);
                view.eyeTransform().applyTo(p);
                view.projectPoint(p, pNew);
                // The first corner sets both min and max, so the rectangle has zero size if all
                // four corners project to the same spot.
                if (first) {
                    min[0] = max[0] = pNew[0];
                    min[1] = max[1] = pNew[1];
                    first = false;
                }
                else {
                    min[0] = Math.Min(min[0], pNew[0]);
                    min[1] = Math.Min(min[1], pNew[1]);
                    max[0] = Math.Max(max[0], pNew[0]);
                    max[1] = Math.Max(max[1], pNew[1]);
                }
            }
            return Methods_NS.NSMakeRect(min[0], min[1], max[0] - min[0], max[1] - min[1]);
        }
        /* enddef */
        /* @selector(nameColorInView:) */
 
        public virtual NSColor nameColorInView(IDesignerRenderingProtocol view)
        {
            // The hidden-dimensions colour is used only when the view shows invisible objects and
            // this object is invisible or has its name turned off.
            DesignerViewingData viewingData = view.viewingData();
            if ((!isVisible() || !showsName()) && viewingData.showsInvisibleObjects())
                return viewingData.hiddenDimensionsColor();
            return viewingData.dimensionsColor();
        }
        /* enddef */
        /* @selector(describeNamesInView:) */
 
        public virtual void describeNamesInView(
            IDesigner3DRenderingProtocol view, RenderingFlags renderWith)
        {
            NSColor color = nameColorInView(view);
            char face = view.orientation();
            int count = 6;
            // Only the face whose face code matches the view orientation gets the label, so at
            // most one name is described per view.
            while (count-- > 0)
                if (DesignerFace.faceForIndexOfFace(count) == face)
                {
                    /*STRONG*/float[][] points;
                    /*STRONG*/Designer3DQuadDescription quad;
                    NSRect quadBounds;
                    float[] set;
                    /*STRONG*/Designer3DTextDescription textDescription;
                    points = DesignerFace.makeBasicQuad(count);
                    quad = (Designer3DQuadDescription)((new Designer3DQuadDescription()).initWithVertexA(
                        points[0], points[1], points[2], points[3]));
                    quadBounds = computeFaceBoundsFromPoints(points, view);
                    set = new float[3];
                    // The text is anchored at the midpoint of quad vertices A and C, the middle of
                    // the face, and fitted into the face's projected bounds.
                    FloatMath.ofLength_addVec_toVec_into(3, quad.vertexA(), quad.vertexC(), set);
                    FloatMath.ofLength_scaleVec_by_into(3, set, 0.5f, set);
                    // Render settings are saved and restored around the colour change so later
                    // descriptions keep the graphic's own colours.
                    view.saveRenderSettings();
                    view.setFeatureColor(color);
                    textDescription = Designer3DTextDescription.makeWithText(
                        objectValue(), set);
                    textDescription.setGraphicToRecordPositionFor(this);
                    // When names are not being drawn the description still records where the label
                    // sits for this graphic, without drawing it.
                    textDescription.setOnlyRecordsPositionForGraphic(!(renderWith.names));
                    textDescription.setFitBounds(quadBounds);
                    textDescription.setNameTag(_textNode);
                    textDescription.transformed(view.currentTransform());
                    textDescription.transformed(view.eyeTransform());
                    view.pushObject(_textNode);
                    ((IDesignerDescriptionProtocol)view).describe(textDescription, true);
                    view.popObject();
                    view.restoreRenderSettings();
                    //face is done
                    //quad is done (string)
                    //textDescription is done (string)
                    //set is done
                    //points is done (STRONG)
                }
        }
        /* enddef */
        /* @selector(describeEdgesInView:) */
 
        public virtual void describeEdgesInView(IDesigner3DRenderingProtocol view)
        {
        }
        /* enddef */
        /* @selector(describeDizzyLinesInView:) */
 
        public virtual void describeDizzyLinesInView(IDesigner3DRenderingProtocol view)
        {
        }
        /* enddef */
        /* @selector(describeFacesInView:) */

        public virtual void describeFacesInView(IDesigner3DRenderingProtocol view, RenderingFlags renderWith)
        {
            int count = _faces.count();
            while (count-- > 0)
            {
                /*STRONG*/DesignerFace face;
                // Each face is pushed as the current object while it describes itself, so what it
                // produces is tied to that face.
                view.pushObject((face = (DesignerFace)(_faces.objectAtIndex(count))));
                face.describeInView(view, renderWith);
                view.popObject();
                //face is done (STRONG)
            }
        }
        /* enddef */
        /* @selector(setupDescriptionInView:with:) */

        public virtual void setupDescriptionInView(
            IDesigner3DRenderingProtocol view, RenderingFlags renderWith)
        {
            // Invisible objects shown on request are drawn at a quarter of the requested alpha,
            // then scaled by the object's opacity.
            if (!isVisible() && view.viewingData().showsInvisibleObjects())
                renderWith.alpha = renderWith.alpha / 4.0f;
            view.setAlpha((float)(opacity() * renderWith.alpha));
            view.setFeatureSize((float)(strokeLineWidth()));
            view.setFeatureColor(strokeColor());
            view.setColor(fillColor());
        }
        /* enddef */
        /* @selector(describeInView:with:) */
 
        public override void describeInView(
            IDesigner3DRenderingProtocol view, RenderingFlags renderWith)
        {
            // One pass draws faces and edges and the other draws dizzy lines, names, dimensions
            // and handles, chosen by onlyRotationInvariant; invisible objects count as visible
            // when the view shows them.
            bool showsInvisibleObjects = view.viewingData().showsInvisibleObjects();
            bool inCuttingDiagram = view.isCuttingDiagram() && appearsOnlyInCuttingDiagrams();
            bool visible = isVisible() ? true : showsInvisibleObjects;

            setupDescriptionInView(view, renderWith);
            if (renderWith.onlyRotationInvariant)
            {
                if (!(renderWith.onlyResizeHandles))
                {
                    // Faces are filled only when the object draws a fill and is visible or appears
                    // only in cutting diagrams while the view is a cutting diagram; hit testing
                    // still gets the edges.
                    renderWith.visible = ((visible || inCuttingDiagram) && drawsFill());
                    describeFacesInView(view, renderWith);
                    if (renderWith.hitTest || (visible && (drawsStroke() || inCuttingDiagram)))
                        describeEdgesInView(view);
                }
            }
            else
            {
                if (!(renderWith.onlyResizeHandles))
                {
                    if (renderWith.hitTest || (visible && (drawsStroke() || inCuttingDiagram)))
                        describeDizzyLinesInView(view);
                    if (showsName() || showsInvisibleObjects)
                        describeNamesInView(view, renderWith);
                    if (renderWith.dimensions && showsDimensions())
                        describeDimensionsInView(view);
                }
                {
                    // A repeat seen in a cutting diagram checks its parent's selection, so handles
                    // appear when the repeater is selected.
                    DesignerGraphic graphic = (DesignerGraphic)(object)
                        ((isRepeat() && view.isCuttingDiagram()) ? _parent : this);
                    if (view.viewManager().isShowingAsSelectedGraphic(graphic))
                        describeHandlesInView(view);
                }
            }
        }
        /* enddef */
        /* @selector(getTranslucentFaces:with:with:) */
 
        public virtual void getTranslucentFaces(
            Vector faces, double alpha, bool showsInvisibleObjects)
        {
            // Faces are collected only when the combined alpha is not exactly 1.0. Each face gets
            // that alpha before it is added to the shared list.
            alpha *= opacity();
            if (alpha != 1.0)
                if (isVisible() || showsInvisibleObjects)
                {
                    int count = _faces.count();
                    while (count-- > 0)
                    {
                        /*STRONG*/DesignerFace face;
                        (face = (DesignerFace)(_faces.objectAtIndex(count))).setAlpha(alpha);
                        faces.addObject(face);
                        //face is done (STRONG)
                    }
                }
        }
        /* enddef */
        /* @selector(quaternion) */
 
        public virtual float[] quaternion()
        {
            return _quaternion;
        }
        /* enddef */
        /* @selector(threeDAngleForAxis:) */
 
        public virtual ThreeDAngle threeDAngleForAxis(int axis)
        {
            return (ThreeDAngle)(_angles.objectAtIndex(axis));
        }
        /* enddef */
        /* @selector(computeRotation) */

        public virtual void computeRotation()
        {
            // axii[1] keeps its default of 0, so the angles are applied for axes 1, 0 and 2 in
            // that order, starting from the identity quaternion.
            int[] axii = new int[3];
            int count;
            /*STRONG*/ThreeDAngle angle;
            axii[0] = 1;
            axii[2] = 2;

            Methods_NS.memcpy(_quaternion, new float[] { 1.0f, 0.0f, 0.0f, 0.0f }, _quaternion.Length);
            for (count = 0; count < 3; count++)
            {
                int axis;
                axis = axii[count];
                angle = (ThreeDAngle)(_angles.objectAtIndex(axis));
                angle.applyRotationToQuaternion(_quaternion);
            }
            //angle is done (STRONG)
        }
        /* enddef */
        /* @selector(setAngle:forAxis:) */
 
        public virtual void setAngle(float angle, int axis)
        {
            // Changing one angle rebuilds the whole quaternion from all three, then invalidates so
            // the object is redrawn.
            ThreeDAngle real = (ThreeDAngle)(_angles.objectAtIndex(axis));
            real.setAngle(angle);
            computeRotation();
            invalidate();
            //real is done
        }
        /* enddef */
        /* @selector(addInterestedDocument:) */
 
        public override bool addInterestedDocument(DesignerDocument document)
        {
            // Dimensions only register the document when the base call succeeds, and the same
            // result is returned.
            if (base.addInterestedDocument(document) != false)
            {
                int index;
                index = _dimensions.count();
                while (index-- > 0)
                    ((DesignerGraphic)(_dimensions.objectAtIndex(index)))
                        .addInterestedDocument(document);
                return true;
            }
            return false;
        }
        /* enddef */
        /* @selector(removeInterestedDocument:) */
 
        public override void removeInterestedDocument(DesignerDocument document)
        {
            // The count is read before the base call, and the dimensions are told after it.
            int index;
            index = _dimensions.count();
            base.removeInterestedDocument(document);
            while (index-- > 0)
                ((DesignerGraphic)(_dimensions.objectAtIndex(index)))
                    .removeInterestedDocument(document);
        }
        /* enddef */
        /* @selector(storeDimension:) */
 
        public virtual void storeDimension(DesignerDimension dimension)
        {
            // The slot comes from the dimension's face and axis, so loading a second dimension
            // with the same pair replaces the first.
            int index = DesignerDimension.indexForFace(dimension.face(), dimension.axis());
            dimension.setOwningGraphic(this);
            _dimensions.setObject(dimension, index);
        }
        /* enddef */
        /* @selector(initDimensionsFromArray:) */
 
        public virtual void initDimensionsFromArray(NSArray array, DesignerDocument document)
        {
            int index;
            int count = array.count();
            for (index = 0; index < count; index++)
            {
                /*STRONG*/NSMutableDictionary dict;
                dict = (NSMutableDictionary)(array.objectAtIndex(index));
                // Each dictionary becomes a new dimension inside the document and is stored in its
                // face/axis slot.
                storeDimension((DesignerDimension)(((DesignerGraphic)(new DesignerDimension().initWithinDocument(document)))
                    .initFromPropertyListRepresentation(dict, document)));
                //dict is done (STRONG)
            }
        }
        /* enddef */
        /* @selector(initDimensionsFromOldStyleArray:) */

        public virtual void initDimensionsFromOldStyleArray(NSArray array, DesignerDocument document)
        {
            int index;
            int count = array.count();
            for (index = 0; index < count; index++)
                if (index % 4 < 2)
                {
                    NSMutableDictionary dict = (NSMutableDictionary)(array.objectAtIndex(index));
                    storeDimension((DesignerDimension)((DesignerDimension)(new DesignerDimension().init()))
                        .initFrom_Pre_1_3_PropertyListRepresentation(dict, document, index));
                    //dict is done (STRONG)
                }
        }
        /* enddef */
        /* @selector(propertyListRepresentation) */
 
        public override NSMutableDictionary propertyListRepresentation()
        {
            NSMutableDictionary rep = base.propertyListRepresentation();
            rep.setObject(bounds3D().propertyListRepresentation(), 
                Constants_DI.Designer3DBoundsKey);
            // The flag is written as the strings YES or NO, which
            // initFromPropertyListRepresentation compares against YES.
            rep.setObject(showsDimensions() ? NSObject.ns("YES") : NSObject.ns("NO"), 
                Constants_DI.DesignerShowsDimensionsKey);
            // Only a non-follower writes its follower's representation, so the pair is stored once
            // from the graphic side.
            if (!isFollower() && follower() != null)
                rep.setObject(((DesignerGraphic)follower()).propertyListRepresentationForFollower(), 
                    Constants_DI.DesignerFollowerKey);
            if (_dimensions)
            {
                // The dimensions key is written only when the persistent array is non-empty.
                NSArray array = persistentArrayForDimensions();
                if (array.count() != 0)
                    rep.setObject(array, Constants_DI.DesignerDimensionsKey);//saves in rep.
                //array is done
            }
            return rep;
        }
        /* enddef */
        /* @selector(initFromPropertyListRepresentation:withDocument:) */

        public override NSObject initFromPropertyListRepresentation(NSMutableDictionary dict, DesignerDocument document)
        {
            // The base state is restored first; the block then needs the document and this parent
            // before reading its values, and its attributes are then registered in this graphic's
            // dictionary.
            base.initFromPropertyListRepresentation(dict, document);
            /*STRONG*/NSObject obj;
            if ((obj = dict.objectForKey(Constants_DI.Designer3DBoundsKey)))
            {
                _bounds3D.setDocument(document);
                _bounds3D.setParent(this, true);
                _bounds3D.initFromPropertyListRepresentation((NSMutableDictionary)(obj));
                _bounds3D.addAttributesToAttributesDictionary(attributesDictionary());

            }
            // Old-style dimensions are loaded before new-style ones, so entries from both keys
            // that share a face/axis slot end up with the new-style data.
            if ((obj = dict.objectForKey(Constants_DI.DesignerOldDimensionsKey)))
                initDimensionsFromOldStyleArray((NSArray)(obj), document);
            if ((obj = dict.objectForKey(Constants_DI.DesignerDimensionsKey)))
                initDimensionsFromArray((NSArray)(obj), document);
            if ((obj = dict.objectForKey(Constants_DI.DesignerShowsDimensionsKey)))
                setShowsDimensions(((NSString)(obj)).isEqualToString(NSObject.ns("YES")));
            // Outside cutting diagram mode the saved follower data is loaded into the existing
            // follower; when the key is absent, the follower instead receives this graphic's 3D
            // bounds.
            if (!document.isInCuttingDiagramMode())
                if ((obj = dict.objectForKey(Constants_DI.DesignerFollowerKey)))
                {
                    DesignerFollower follower = (DesignerFollower)(this.follower());
                    if(follower!=null)
                    follower.initFromPropertyListRepresentation((NSMutableDictionary)(obj), document);
                    //follower is done (STRONG)
                }
                else
                    transferIntoFollower3DBounds();
        // obj is done (STRONG)
            return this;
        }
        /* enddef */
        /* @selector(processPathsFromDictionary:with:) */
 
        public override void processPathsFromDictionary(NSDictionary dict, DesignerDocument document)
        {
            // dict is replaced by the follower's sub-dictionary, and the paths are processed only
            // when that entry exists.
            if ((dict = (NSDictionary)(dict.objectForKey(Constants_DI.DesignerFollowerKey))))
                ((DesignerFollower)((follower()))).processPathsFromDictionary(dict, document);
        }
        /* enddef */
        /* @selector(setDimension:inArray:) */
 
        public static void setDimension(DesignerDimension dimension, Vector defaultDimensions)
        {
            // The dimension is stored at its face/axis slot and then released, so the vector is
            // what keeps it.
            int index = DesignerDimension.indexForFace(dimension.face(), dimension.axis());
            defaultDimensions.setObject(dimension, index);
            dimension.release();
        }
        /* enddef */
        /* @selector(defaultDimensionsForDocument:) */

        public static Vector defaultDimensionsForDocument(DesignerDocument document)
        {
            Vector defaultDimensions;
            // Builds six dimensions, two per axis (0, 1, 1, 2, 0, 2), on the 'U', 'L' and 'F'
            // faces, each stored at the slot indexForFace gives it.
            defaultDimensions = Vector.vectorWithCapacity(6);
            setDimension(DesignerDimension.dimensionWithinDocument(document, 'U', 'B', 0), defaultDimensions);
            setDimension(DesignerDimension.dimensionWithinDocument(document, 'U', 'B', 1), defaultDimensions);
            setDimension(DesignerDimension.dimensionWithinDocument(document, 'L', 'B', 1), defaultDimensions);
            setDimension(DesignerDimension.dimensionWithinDocument(document, 'L', 'B', 2), defaultDimensions);
            setDimension(DesignerDimension.dimensionWithinDocument(document, 'F', 'B', 0), defaultDimensions);
            setDimension(DesignerDimension.dimensionWithinDocument(document, 'F', 'B', 2), defaultDimensions);
            return defaultDimensions;
        }
        /* enddef */
        /* @selector(setupAngles) */
 
        public virtual void setupAngles()
        {
            for (int axis = 0; axis < 3; axis++)
            {
                /*STRONG*/ThreeDAngle angle;
                // One angle per axis 0–2, stored at its axis index and released after storing.
                angle = (ThreeDAngle)(ThreeDAngle.newForAxisOfRotation(axis));
                _angles.setObject(angle, axis);
                angle.release();
                //angle is done (STRONG)
            }
        }
        /* enddef */
        /* @selector(setupDimensionsWithinDocument:) */
 
        public virtual void setupDimensionsWithinDocument(DesignerDocument document)
        {
            // Visibility comes from the preference for new dimensions; each default dimension is
            // owned by this graphic and copied into the slot of the same index.
            bool shows = DesignerPreferences.sharedPreferences().newDimensionsAreVisible();
            Vector defaultDimensions = defaultDimensionsForDocument(document);
            for (int count = 0; count < 6; count++)
            {
                DesignerDimension dimension = ((DesignerDimension)(
                    defaultDimensions.objectAtIndex(count)));
                dimension.setIsHidden(!shows);
                dimension.setOwningGraphic(this);
                _dimensions.setObject(dimension, count);
            }
        }
        /* enddef */
        /* @selector(numberOfFaces) */

        public virtual int numberOfFaces()
        {
            return 6;
        }
        /* enddef */
        /* @selector(setupFacesWithinDocument:) */
 
        public virtual void setupFacesWithinDocument(DesignerDocument document)
        {
            int index = numberOfFaces();
            // The faces vector is created only if missing, then filled from numberOfFaces() - 1
            // down to 0; each face takes the attribute index for its face code and is parented to
            // this graphic.
            if (!(_faces))
                _faces = Vector.vectorWithCapacity(index);
            while (index-- > 0)
            {
                char face;
                int attribute;
                /*STRONG*/DesignerFace newOne;
                face = DesignerFace.faceForIndexOfFace(index);
                attribute = DesignerFace.indexOfAttributeForFace(face);
                _faces.setObject((newOne = (DesignerFace)(
                    (new DesignerFace()).initWithinDocument(document, face, attribute))), index);
                newOne.setParent(this, true);
                //newOne is done (STRONG)
            }
        }
        /* enddef */
        /* @selector(clear3DGraphic) */
 
        public virtual void clear3DGraphic()
        {
        }
        /* enddef */
        /* @selector(dealloc) */

        public override void dealloc()
        {
            // clear3DGraphic is empty here and runs before the base teardown, so a subclass can
            // clear its state while the base is still intact.
            clear3DGraphic();
            base.dealloc();
        }
        /* enddef */
        /* @selector(removeFollowerWithinDocument:recursively:) */

        public override void removeFollowerWithinDocument(DesignerDocument document, bool recursively)
        {
            /*STRONG*/DesignerGroup group = null;
            // The follower is removed from its parent group when that parent is a graphic;
            // otherwise the document's cutting list is used. The link is then cleared.
            if(_follower!=null)
            if (_follower.parent() is DesignerGraphic)
                group = (DesignerGroup)(_follower.parent());
            if (group==null)
                group = document.documentData().cuttingList();
            group.removeGraphic((DesignerNode)_follower);
            setFollower(null);
            //group is done (STRONG)
        }
        /* enddef */
        /* @selector(createFollowerWithinDocument:recursively:) */
 
        public override void createFollowerWithinDocument(DesignerDocument document, bool recursively)
        {
            // Nothing is created in cutting diagram mode. Otherwise the follower is linked back to
            // this graphic and added to the cutting list before its expressions are set up.
            if (!document.isInCuttingDiagramMode())
            {
                setFollower((DesignerFollower)((new DesignerFollower()).initWithinDocument(document)));
                _follower.setGraphic(this);
                document.documentData().cuttingList().addGraphic(_follower);
                ((DesignerFollower)(_follower)).setupExpressionsAsFollower();
            }
        }
        /* enddef */
        /* @selector(initWithinDocument:) */
 
        public override DesignerNode initWithinDocument(DesignerDocument document)
        {
            // The base is initialised first; the block, qualifier, vectors, grouping nodes, text
            // node and scratchpad must all exist before the setup calls below read them.
            base.initWithinDocument(document);
            _bounds3D = (ThreeDBlock)new ThreeDBlock().init();
            _qualifier = (DesignerBOMQualifier)new DesignerBOMQualifier().initWithGraphic(this);
            _angles = Vector.vectorWithCapacity(3);
            _dimensions = Vector.vectorWithCapacity(6);
            _authoredNode = (DesignerNode)new DesignerNode().initAsType(1, this);
            _facesAndDimensionsNode = (DesignerNode)new DesignerNode().initAsType(2, this);
            _elementsNode = (DesignerNode)new DesignerNode().initAsType(0, this);
            _dimensionsNode = (DesignerNode)new DesignerNode().initAsType(-3, _facesAndDimensionsNode);
            _facesNode = (DesignerNode)new DesignerNode().initAsType(-4, _facesAndDimensionsNode);
            _textNode = (DesignerText)new DesignerText().initWithParent(this);
            // The scratchpad dimension has no document, face code 'N' and axis -1, so it never
            // appears among the real dimensions.
            _scratchpadDimension = DesignerDimension.dimensionWithinDocument(null, 'N', 'B', -1);

            Methods_NS.memcpy(_quaternion, new float[] { 1.0f, 0.0f, 0.0f, 0.0f }, _quaternion.Length);
            _rotationCenter = new[] { 0.5f, 0.5f, 0.5f };
            // The block's attributes are registered before the dimensions, angles and faces are
            // set up, and the follower is created last, only for non-follower, non-group graphics.
            bounds3D().addAttributesToAttributesDictionary(attributesDictionary());
            set2DBoundsNeedUpdating(true, true, false);
            setupDimensionsWithinDocument(document);
            setupAngles();
            setupFacesWithinDocument(document);
            if (!isFollower() && !isGroup())
                createFollowerWithinDocument(document, false);
            return this;
        }
        /* enddef */
        /* @selector(copyDimensionValuesFrom:) */
 
        public virtual void copyDimensionValuesFrom(Vector dimensions)
        {
            // Copying a vector onto itself is skipped; otherwise the dimensions are paired by
            // index and each source copies its common data into the matching slot here.
            if (_dimensions != dimensions)
            {
                int index = _dimensions.count();
                while (index-- > 0)
                {
                    /*STRONG*/DesignerDimension dimension, newOne;
                    dimension = (DesignerDimension)(dimensions.objectAtIndex(index));
                    newOne = (DesignerDimension)(_dimensions.objectAtIndex(index));
                    dimension.copyCommonBitsTo(newOne);
                    //newOne is done (STRONG)
                    //dimension is done (STRONG)
                }
            }
        }
        /* enddef */
        /* @selector(copyCommonBitsTo:) */
 
        public override void copyCommonBitsTo(NSObject newObject)
        {
            // Copies the base data, the shows-dimensions flag, the dimension values and the
            // block's expressions into newObject, which must be a Designer3DGraphic; the follower
            // copies into the new follower when both exist.
            Designer3DGraphic newOne = (Designer3DGraphic)(newObject);
            base.copyCommonBitsTo(newOne);
            newOne.setShowsDimensions(showsDimensions());
            newOne.copyDimensionValuesFrom(dimensions());
            newOne.setExpressionsAndValuesFrom(_bounds3D);
            if (!isFollower() && !isGroup() && newOne.follower())
                _follower.copyCommonBitsTo(newOne.follower());
            //newOne is done (STRONG)
        }
        /* enddef */
        /* @selector(attributesPerformSelector:with:with:) */

        public override bool attributesPerformSelector(SEL sel, NSObject obj, PropagatingFlags propagateTo)
        {
            int count;
            bool follower2;
            bool found;
            /*STRONG*/DesignerDimension dimension;
            // Runs sel over the block, the base, the follower (when propagateTo.followers is set
            // and this is not a follower) and the six dimensions. Every part runs even after one
            // returns true, and the result is true if any did.
            count = drawableDimensions();
            follower2 = isFollower();
            found = false;
            // For a follower performing reverseParse only origin and extent are visited, so its
            // size attributes are not reverse-parsed.
            if (follower2 == false || sel != new SEL("reverseParse"))
            {
                if (_bounds3D.attributesPerformSelector((SEL)(sel), obj, propagateTo))
                    found = true;
            }
            else
            {
                if (_bounds3D.origin().attributesPerformSelector((SEL)(sel), obj, propagateTo))
                    found = true;
                if (_bounds3D.extent().attributesPerformSelector((SEL)(sel), obj, propagateTo))
                    found = true;
            }
            if (base.attributesPerformSelector(sel, obj, propagateTo))
                found = true;
            if (propagateTo.followers != false)
            {
                Designer3DGraphic followerGraphic;
                followerGraphic = (Designer3DGraphic)(follower());
                if ((follower2 == false) && followerGraphic &&
                    followerGraphic.attributesPerformSelector((SEL)(sel), obj, propagateTo))
                    found = true;
            }
            while (count-- > 0)
                if (((dimension = (DesignerDimension)(_dimensions.objectAtIndex(count))))
                    .attributesPerformSelector((SEL)(sel), obj, propagateTo)) found = true;
            return found;
        }
        /* enddef */
        /* @selector(attributesPerformSelector:with:with:) */

        public override void attributesPerformSelector(SEL sel, int value, PropagatingFlags propagateTo)
        {
            int count;
            bool following;
            /*STRONG*/DesignerDimension dimension;
            count = drawableDimensions();
            following = isFollower();
            // This variant narrows to origin and extent only when followers are not propagated to,
            // this is a follower and sel is reverseParse; otherwise the whole block is visited.
            if ((propagateTo.followers == false) && (following != false) && sel == new SEL("reverseParse"))
            {
                _bounds3D.origin().attributesPerformSelector((SEL)(sel), value, propagateTo);
                _bounds3D.extent().attributesPerformSelector((SEL)(sel), value, propagateTo);
            }
            else
                _bounds3D.attributesPerformSelector((SEL)(sel), value, propagateTo);
            base.attributesPerformSelector(sel, value, propagateTo);
            if (propagateTo.followers != false)
            {
                DesignerFollower follower2;
                follower2 = follower() as DesignerFollower;
                if (!(following) && follower2)
                    follower2.attributesPerformSelector((SEL)(sel), value, propagateTo);
            }
            while (count-- > 0)
                ((dimension = (DesignerDimension)(_dimensions.objectAtIndex(count))))
                    .attributesPerformSelector((SEL)(sel), value, propagateTo);
            //dimension is done (STRONG)
        }
        /* enddef */
        /* @selector(components) */
 
        public override Vector components()
        {
            return _dimensions;
        }
        /* enddef */
        /* @selector(containsAttribute:) */
 
        public override bool containsAttribute(DesignerAttribute attribute)
        {
            return _bounds3D.containsAttribute(attribute);
        }
        /* enddef */
        /* @selector(isOriginAttribute:) */
 
        public override bool isOriginAttribute(DesignerAttribute attribute)
        {
            return _bounds3D.isOriginAttribute(attribute);
        }
        /* enddef */
        /* @selector(isExtentAttribute:) */
 
        public override bool isExtentAttribute(DesignerAttribute attribute)
        {
            return _bounds3D.isExtentAttribute(attribute);
        }
        /* enddef */
        /* @selector(isDimensionalAttribute:) */
 
        public override bool isDimensionalAttribute(DesignerAttribute attribute)
        {
            return _bounds3D.isDimensionalAttribute(attribute);
        }
        /* enddef */
        /* @selector(isPositionalAttribute:) */
 
        public override bool isPositionalAttribute(DesignerAttribute attribute)
        {
            return _bounds3D.isPositionalAttribute(attribute);
        }
        /* enddef */
        /* @selector(isAuthoredAttribute:) */
 
        public override bool isAuthoredAttribute(DesignerAttribute attribute)
        {
            // int.MaxValue is the not-found value for indexOfObject here; restrictor attributes
            // never count as authored.
            return (authoredAttributes().indexOfObject(attribute) != int.MaxValue
                    && !(isRestrictorAttribute(attribute)));
        }
        /* enddef */
        /* @selector(updateAttributeCorrespondingTo:) */
 
        public override void updateAttributeCorrespondingTo(DesignerAttribute attribute)
        {
            // int.MaxValue means the attribute is not in that part; origin is checked first, then
            // extent, then size, for the axis index.
            int origin;
            int extent;
            int size;
            int index;
            origin = _bounds3D.origin().indexOfObject(attribute);
            extent = _bounds3D.extent().indexOfObject(attribute);
            size = _bounds3D.size().indexOfObject(attribute);
            index = (origin != int.MaxValue) ? origin : (extent != int.MaxValue) ? extent : size;
            if (index != int.MaxValue)
            {
                double newSize;
                DesignerAttribute newAttribute;
                newSize = (double)(_bounds3D.size().objectAtIndex(index).call(new SEL("doubleValue")));
                newAttribute = null;
                // If an extent changed, the origin becomes extent minus size; otherwise the extent
                // becomes origin plus size. With size 5, a changed extent of 20 sets the origin to
                // 15, and a changed origin of 10 sets the extent to 15.
                if (extent != int.MaxValue)
                {
                    (newAttribute = ((DesignerAttribute)(_bounds3D.origin().objectAtIndex(index))))
                        .setDoubleValue(((DesignerAttribute)(_bounds3D.extent()
                            .objectAtIndex(index))).doubleValue() - newSize);
                }
                else
                {
                    (newAttribute = ((DesignerAttribute)(_bounds3D.extent().objectAtIndex(index))))
                        .setDoubleValue(((DesignerAttribute)(_bounds3D.origin()
                            .objectAtIndex(index))).doubleValue() + newSize);
                }
                //newAttribute is done (STRONG)
            }
        }
        /* enddef */
        /* @selector(setupResizeHandles) */
 
        public override void setupResizeHandles()
        {
            // Creates ten handles numbered 0–9; describeHandlesInView uses numbers 1–9 of them.
            for (int index = 0; index < 10; index++)
            {
                /*STRONG*/DesignerResizeHandle newOne;
                newOne = (DesignerResizeHandle)(DesignerResizeHandle.newForHandleNumber(index));
                _resizeHandles.setObject(newOne, index);

                //newOne is done (STRONG)
            }
        }
        /* enddef */
        /* @selector(setParent:recursively:) */
 
        public override void setParent(DesignerNode parent, bool recursively)
        {
            // On a recursive call with a non-null parent, the block and the ten handles are
            // parented to this graphic, not to the new parent; with a null parent they get null.
            base.setParent(parent, recursively);
            if (recursively)
            {
                int index = 10;
                if (parent)
                    parent = this;
                _bounds3D.setParent(parent, recursively);
                while (index-- > 0)
                {
                    /*STRONG*/DesignerResizeHandle handle;
                    handle = (DesignerResizeHandle)(_resizeHandles.objectAtIndex(index));
                    handle.setParent(parent, recursively);
                    //handle is done(STRONG)
                }
            }
        }
        /* enddef */
        /* @selector(keyForChild:) */
 
        public override NSString keyForChild(int child)
        {
            // Labels for the hierarchy grouping codes used by the child nodes; any code not listed
            // is shown as Vertices.
            switch (child) {
            case 0:
                return NSObject.ns("Elements");
            case -3:
                return NSObject.ns("Dimensions");
            case 2:
                return NSObject.ns(("Faces & Dimensions"));
            case 1:
                return NSObject.ns("Authored Attributes");
            case -4:
                return NSObject.ns("Faces");
            case -2:
                return NSObject.ns("Edges");
            default:
                return NSObject.ns("Vertices");
            }
        }
        /* enddef */
        /* @selector(numberOfAttributesInView:) */
 
        public override int numberOfAttributesInView(IDesignerRenderingProtocol view)
        {
            return numberOfChildrenOfChild(0, view);
        }
        /* enddef */
        /* @selector(numberOfChildrenInView:) */
 
        public override int numberOfChildrenInView(IDesignerRenderingProtocol view)
        {
            // The top level shows three grouping nodes when the preference is on, otherwise the
            // flat attribute list, plus one entry when _indices is set.
            int number = DesignerPreferences.sharedPreferences().showsElementsInHierarchy()
                ? 3 : numberOfAttributesInView(view);
            int size = (_indices == null) ? 0 : 1;
            return number + size;
        }
        /* enddef */
        /* @selector(numberOfChildrenOfChild:inView:) */

        public override int numberOfChildrenOfChild(int child, IDesignerRenderingProtocol view)
        {
            bool showsElementsInHierarchy = DesignerPreferences.sharedPreferences()
                .showsElementsInHierarchy();
            // Authored attributes count as zero when there is no view or the view is a cutting
            // diagram.
            int authoredAttributesCount = 0;
            if (view != null)
                authoredAttributesCount = (view.isCuttingDiagram())
                    ? 0 : authoredAttributes().count();

            switch (child) {
            case 0:
                return _bounds3D.numberOfChildrenInView(view) + (showsElementsInHierarchy == true ? 0 : authoredAttributesCount);
            case 1:
                // An empty authored group reports -1 rather than 0.
                return (authoredAttributesCount != 0 ? authoredAttributesCount : -1);
            case 2:
                // Faces & Dimensions always has two children, which childAtIndex maps to the faces
                // and dimensions nodes.
                return 2;
            case -3:
                return _bounds3D.size().numberOfChildrenInView(view);
            case -4:
                return (_bounds3D.origin().numberOfChildrenInView(view) +
                        _bounds3D.extent().numberOfChildrenInView(view));
            default:
                return base.numberOfChildrenOfChild(child, view);
            }
        }
        /* enddef */
        /* @selector(childAtIndex:inView:) */
 
        public override NSObject childAtIndex(int index, IDesignerRenderingProtocol view)
        {
            // Without the elements preference, attributes come first; later indices are moved down
            // by the attribute count plus one for _indices. With 9 attributes and _indices set,
            // index 9 becomes -1 and returns _indices, and index 10 becomes 0, the elements node.
            if (!(DesignerPreferences.sharedPreferences().showsElementsInHierarchy()))
            {
                int number = numberOfAttributesInView(view);
                int size = (_indices == null) ? 0 : 1;
                if (index < number)
                    return attributeAtIndex(index, view);
                index -= number + size;
            }
            switch (index)
            {
                case 0:
                    return _elementsNode;
                case -3:
                    return _dimensionsNode;
                case 1:
                    return _authoredNode;
                case 2:
                    return _facesAndDimensionsNode;
                case -4:
                    return _facesNode;
                default:
                    return ((_indices) ? _indices : base.childAtIndex(index, view));
            }
        }
        /* enddef */
        /* @selector(attributeAtIndex:inView:) */
 
        public override NSObject attributeAtIndex(int index, IDesignerRenderingProtocol view)
        {
            return childAtIndex(index, 0, view);
        }
        /* enddef */
        /* @selector(childAtIndex:ofChild:inView:) */
 
        public override NSObject childAtIndex(int index, int child, IDesignerRenderingProtocol view)
        {
            // int.MaxValue is treated as no index and gives null.
            if (index == int.MaxValue)
                return null;
            switch (child)
            {
                case 0:
                    int size;
                    size = _bounds3D.numberOfChildrenInView(view);
                    // The elements group lists the block's children first, then the authored
                    // attributes; with 9 block children, index 10 is authored attribute 1.
                    if (index >= size)
                    {
                        index -= size;
                        return authoredAttributes().objectAtIndex(index);
                    }
                    return _bounds3D.childAtIndex(index, view);
                case -3:
                    return _bounds3D.size().objectAtIndex(index);
                case 2:
                    // Children of Faces & Dimensions are shifted by -4; with the elements
                    // preference on, index 0 reaches _facesNode (-4) and index 1 _dimensionsNode
                    // (-3).
                    return childAtIndex(index + -4, view);
                case -4:
                    return _faces.objectAtIndex(index);
                default:
                    return base.childAtIndex(index, child, view);
            }
        }
        /* enddef */
        /* @selector(indexOfChildAttribute:) */
 
        public override int indexOfChildAttribute(NSObject attribute)
        {
            int index;
            // Origin attributes are 0–2, size attributes 3–5 and extent attributes 6–8; a size
            // attribute at 1 gives 4, and int.MaxValue is returned when none matches.
            if ((index = _bounds3D.origin().indexOfChildAttribute(attribute)) != int.MaxValue) { }
            else if ((index = _bounds3D.size().indexOfChildAttribute(attribute)) != int.MaxValue)
                index += 3;
            else if ((index = _bounds3D.extent().indexOfChildAttribute(attribute)) != int.MaxValue)
                index += 6;
            return index;
        }
        /* enddef */
        /* @selector(bounds2DInView:orientation:) */
 
        public virtual DPRect bounds2DInView(IDesignerRenderingProtocol view, char orientation)
        {
            // Unlike authoritative2DBoundsInView, the caller picks the orientation and the view
            // must have a geometry; rotateAroundPoint uses this to read bounds in the orientation
            // it rotates about.
            DesignerGeometry geom = view.geometry();
            DPPoint center = geom.centerOfZoom();
            ThreeDBlock bounds3D = this.bounds3D();
            DPRect proj = geom.projectOnto2DFrom3DBounds(bounds3D, center, orientation);
            return (proj);
        }
        /* enddef */
    }
}
