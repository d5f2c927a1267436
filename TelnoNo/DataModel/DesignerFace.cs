/*
 * Models one face of a box-shaped parent graphic in a 3D designer, identified by a face letter (T,
 * U, F, B, L, R) and linked to one attribute of the parent by index. Static tables convert between
 * face letters, face indices 0–5 and attribute indices; makeBasicQuad turns a face index into a
 * unit-cube quad that describeInView copies into a reusable 3D description. In 2D views the face
 * takes its parent's bounds, either whole when seen face-on or collapsed to a zero-width or
 * zero-height edge. Reading or setting the face's value goes through the corresponding attribute,
 * which is looked up from the parent lazily and cached.
 */
using Enums = NextStep.Enums;
using NextStep;
using NextStep.Definitions;
using System.Windows.Forms;
using static NextStep.Methods_di;
using static NextStep.Constants_DI;

namespace TelnoNo.DataModel
{
    public class DesignerFace : DesignerGraphic
    {
        /// <summary>
        /// Property-list keys for the face letter and the attribute index.
        /// </summary>
        protected static NSString DesignerFaceKey = (NSString)"F";
        protected static NSString DesignerIndexOfAttributeKey = (NSString)"I";
        /// <summary>
        /// Created by the three-argument initWithinDocument, which must run before describeInView
        /// uses this description.
        /// </summary>
        protected Designer3DQuadDescription _faceDescription = null;
        /// <summary>
        /// Cache filled by correspondingAttribute; setting it to null forces the next call to look
        /// the attribute up again.
        /// </summary>
        protected DesignerAttribute _attribute = null;
        
        protected double _alpha;
        protected double _distanceToEye;
        protected int _indexOfAttribute;
        protected char _face;
        #region class methods

        /// <summary>
        /// Swaps two axes based on the viewing orientation: 0 and 2 for B or F, 1 and 2 for L or R,
        /// and 0 and 1 for every other letter. The axis that is not part of the pair, and -1, come
        /// back unchanged; for example, axis 0 with orientation 'R' stays 0.
        /// </summary>
        public static int rotateAxis(int axis, char orientation)
        {
            if (axis != -1) {
                switch (orientation) {
                case 'B':
                case 'F':
                    switch (axis) {
                    case 0:
                        axis = 2;
                        break;
                    case 2:
                        axis = 0;
                        break;
                    }
                    break;

                case 'L':
                case 'R':
                    switch (axis) {
                    case 1:
                        axis = 2;
                        break;
                    case 2:
                        axis = 1;
                        break;
                    }
                    break;

                default:
                    switch (axis) {
                    case 0:
                        axis = 1;
                        break;
                    case 1:
                        axis = 0;
                        break;
                    }
                    break;

                }
            }
            return axis;
        }

        /// <summary>
        /// Inverse of indexOfAttributeForFace expressed in face indices, so
        /// indexOfFaceForAttribute(indexOfAttributeForFace(f)) equals indexOfFace(f) for all six
        /// letters; for example, 'R' gives 6, then 4. Attribute indices without a face (3, 4, 5 and
        /// others) give int.MaxValue.
        /// </summary>
        public static int indexOfFaceForAttribute(int index)
        {
            int result;

            switch (index) {
            case 0:
                result = 5;
                break;

            case 1:
                result = 2;
                break;

            case 2:
                result = 1;
                break;

            case 6:
                result = 4;
                break;

            case 7:
                result = 3;
                break;

            case 8:
                result = 0;
                break;

            default:
                result = int.MaxValue;
                break;
            }
            return result;
        }

        /// <summary>
        /// Any letter other than L, F, U, R or B, including 'T', falls to attribute 8.
        /// </summary>
        public static int indexOfAttributeForFace(char face)
        {
            switch (face) {
            case 'L':
                return 0;

            case 'F':
                return 1;

            case 'U':
                return 2;

            case 'R':
                return 6;

            case 'B':
                return 7;

            default:
                return 8;
            }
        }

        /// <summary>
        /// Pairs opposite faces on neighbouring indices: T/U at 0/1, F/B at 2/3, R/L at 4/5.
        /// Unknown letters map to 1, the same as 'U'.
        /// </summary>
        public static int indexOfFace(char face)
        {
            switch (face) {
            case 'T':
                return 0;

            case 'R':
                return 4;

            case 'L':
                return 5;

            case 'F':
                return 2;

            case 'B':
                return 3;

            default:
                return 1;
            }
        }

        /// <summary>
        /// Inverse of indexOfFace; any index outside 0, 2, 3, 4 and 5 gives 'U'.
        /// </summary>
        public static char faceForIndexOfFace(int index)
        {
            switch (index) {
            case 0:
                return 'T';

            case 2:
                return 'F';

            case 4:
                return 'R';

            case 5:
                return 'L';

            case 3:
                return 'B';

            default:
                return 'U';
            }
        }

        /// <summary>
        /// Accepts either a face letter or a numeric face index as text; for example, "R" returns
        /// 'R' and "4" also returns 'R' through faceForIndexOfFace.
        /// </summary>
        public static char faceForString(NSString string_)
        {
            switch ((char)string_.characterAtIndex(0)) {
            case 'B':
            case 'F':
            case 'L':
            case 'R':
            case 'T':
            case 'U':
                return (char)string_.characterAtIndex(0);
            }
            return faceForIndexOfFace(string_.intValue());
        }

        /// <summary>
        /// True when the face lies on the right edge as seen from the orientation;
        /// authoritative2DBoundsInView checks this first.
        /// </summary>
        public static bool face(char face, char orientation)
        {
            return face == 'B' && orientation == 'R'
                || face == 'F' && orientation == 'L'
                || face == 'R' && orientation == 'F'
                || face == 'L' && orientation == 'B'
                || face == 'R' && orientation == 'T'
                || face == 'R' && orientation == 'U';
        }

        public static bool face_isAtLeftWhenViewedFromOrientation(char face, char orientation)
        {
            return face == 'F' && orientation == 'R' || face == 'B' && orientation == 'L' || face == 'L' && orientation == 'F' || face == 'R' && orientation == 'B' || face == 'L' && orientation == 'T' || face == 'L' && orientation == 'U';
        }

        public static bool face_isAtBottomWhenViewedFromOrientation(char face, char orientation)
        {
            return face == 'U' && orientation == 'R' || face == 'U' && orientation == 'L' || face == 'U' && orientation == 'F' || face == 'U' && orientation == 'B' || face == 'F' && orientation == 'T' || face == 'B' && orientation == 'U';
        }

        public static bool face_isAtTopWhenViewedFromOrientation(char face, char orientation)
        {
            return face == 'T' && orientation == 'R' || face == 'T' && orientation == 'L' || face == 'T' && orientation == 'F' || face == 'T' && orientation == 'B' || face == 'B' && orientation == 'T' || face == 'F' && orientation == 'U';
        }

        #endregion

        #region instance methods

        /// <summary>
        /// Clears the cached attribute so a reused object never keeps a stale lookup.
        /// </summary>
        public override DesignerNode initWithinDocument(DesignerDocument document)
        {
            base.initWithinDocument(document);
            _attribute = null;
            return this;
        }

        /// <summary>
        /// The face is stored on the description as its name tag, and describeInView sets it again
        /// on every pass.
        /// </summary>
        public NSObject initWithinDocument(DesignerDocument document, char face, int index)
        {
            initWithinDocument(document);
            _face = face;
            _indexOfAttribute = index;
            _faceDescription = new Designer3DQuadDescription().init() as Designer3DQuadDescription;
            _faceDescription.setNameTag(this);
            return this;
        }

        public override void dealloc()
        {
            base.dealloc();
        }

        /// <summary>
        /// Copies only the face and attribute index; setIndexOfAttribute also clears the copy's
        /// cached attribute.
        /// </summary>
        public override void copyCommonBitsTo(NSObject newObject)
        {
            var newFace = (DesignerFace)newObject;
            newFace.setFace(_face);
            newFace.setIndexOfAttribute(_indexOfAttribute);
        }

        /// <summary>
        /// Fills ten handles, indexed 0–9; setParent walks the same ten.
        /// </summary>
        public override void setupResizeHandles()
        {
            for (int index = 0; index < 10; ++index) {
                var newResizeHandle = (DesignerResizeHandle)DesignerResizeHandle.newForHandleNumber(index);
                _resizeHandles.setObject(newResizeHandle, index);
            }
        }

        /// <summary>
        /// Writes only the face letter, which faceForString reads back.
        /// </summary>
        public override NSMutableDictionary propertyListRepresentation()
        {
            var result = NSMutableDictionary.dictionary();
            result.setObject(NSString.stringWithFormat("{0}", _face), DesignerFaceKey);
            return result;
        }

        public override NSObject initFromPropertyListRepresentation(NSMutableDictionary dict, DesignerDocument document)
        {
            NSObject obj;

            base.initFromPropertyListRepresentation(dict, document);
            // Missing keys leave the current values in place; the face may be stored as a letter
            // or as a numeric index.
            if ((bool)(obj = dict.objectForKey(DesignerFaceKey)))
                _face = faceForString((NSString)obj);
            if ((bool)(obj = dict.objectForKey(DesignerIndexOfAttributeKey)))
                _indexOfAttribute = (int)obj.call(new SEL("intValue"), new object[0]);
            return this;
        }

        public char face()
        {
            return _face;
        }

        public void setFace(char face)
        {
            _face = face;
        }

        public int indexOfAttribute()
        {
            return _indexOfAttribute;
        }

        public void setIndexOfAttribute(int indexOfAttribute)
        {
            _indexOfAttribute = indexOfAttribute;
            _attribute = null;
        }

        /// <summary>
        /// The first call after a reset asks the parent for the attribute at _indexOfAttribute and
        /// caches it; later calls return the cached object.
        /// </summary>
        public DesignerAttribute correspondingAttribute()
        {
            if (!(bool)(NSObject)_attribute)
                _attribute = (DesignerAttribute)_parent.attributeAtIndex(_indexOfAttribute, null);
            return _attribute;
        }

        public override bool underPoint(DPPoint point, IDesignerRenderingProtocol view)
        {
            // Hit tests only when the face is both selectable and visible, converting the point
            // and selectable bounds to view coordinates for the mouse test.
            return isSelectableInView(view) && isVisibleForView(view) && ((NSView)view).mouse(DPConvertDPToNSPoint(point), DPConvertDPToNSRect(selectable2DBoundsInView(view)));
        }

        public override double selectionInsetForView(IDesignerRenderingProtocol view)
        {
            // Positive inset when the face is seen face-on, negative when it appears edge-on.
            return view.orientation() == _face ? 3.5f : -3.5f;
        }

        /// <summary>
        /// Puts all four vertices on the plane where axis dir equals depth, and fills the other two
        /// axes, cycling from dir, with the corners (0,0),(1,0),(1,1),(0,1). For example, face 4
        /// (R) has dir 0 and depth 1, giving (1,0,0),(1,1,0),(1,1,1),(1,0,1). Indices outside 0–5
        /// keep the defaults, the same as face 5.
        /// </summary>
        public static float[][] makeBasicQuad(int face)
        {
            int[] xs = { 0, 1, 1, 0 };
            int[] ys = { 0, 0, 1, 1 };
            float[][] quad = ExtraMethods.Create2DJaggedFloat(4, 3);

            int depth = 0;
            int dir = 0;
            switch (face) {
            case 5:
                depth = 0;
                dir = 0;
                break;

            case 4:
                depth = 1;
                dir = 0;
                break;

            case 2:
                depth = 0;
                dir = 1;
                break;

            case 3:
                depth = 1;
                dir = 1;
                break;

            case 1:
                depth = 0;
                dir = 2;
                break;

            case 0:
                depth = 1;
                dir = 2;
                break;

            }
            for (int i = 0; i < 4; ++i) {
                quad[i][dir] = depth;
                quad[i][(dir + 1) % 3] = xs[i];
                quad[i][(dir + 2) % 3] = ys[i];
            }

            return quad;
        }

        public void setAlpha(double alpha)
        {
            _alpha = alpha;
        }

        public double alpha()
        {
            return _alpha;
        }

        public override void describeInView(IDesigner3DRenderingProtocol view, RenderingFlags renderWith)
        {
            // The selection check is made against the corresponding attribute, not the face object
            // itself.
            float[][] quad = makeBasicQuad(indexOfFace(_face));
            bool isSelected = view.selectedItems().isSelected(this.correspondingAttribute());

            _faceDescription.setNameTag(this);
            _faceDescription.reset();
            // The description is reset and refilled from a fresh quad on every call, so earlier
            // vertices never carry over.
            Methods_NS.memcpy(_faceDescription.verticesFloatArrayPointer(), quad);
            // Save and restore bracket the colour and alpha changes so they do not leak into later
            // drawing. Only selected faces are forced to full opacity with the selected-faces
            // colour.
            if (isSelected || renderWith.hitTest || renderWith.visible) {
                view.saveRenderSettings();
                if (isSelected) {
                    view.setAlpha(1f);
                    view.setColor(view.viewingData().selectedFacesColor());
                }
                ((IDesignerDescriptionProtocol)view).describe((Designer3DDescription) _faceDescription);
                view.restoreRenderSettings();
            }

        }

        public override NSString description()
        {
            // Lists the parent's value, the face key and the eye distance to three decimals.
            return NSString.stringWithFormat("{0} {1} {2:f3}", (object) _parent.objectValue(), (object) key(), (object) _distanceToEye);
        }


        public override bool isFace()
        {
            return true;
        }

        /// <summary>
        /// Masking with -2 clears the low bit, so paired faces share a value: T/U give 0, F/B give
        /// 2, R/L give 4. For example, face 'F' (2) viewed from 'B' (3) gives 2 for both, so it
        /// returns false: the face is parallel to the view and shows no edge.
        /// </summary>
        public bool isVisibleOnEdgeForOrientation(char orientation)
        {
            int a = indexOfFace(orientation);
            int b = indexOfFace(_face);
            uint c = (uint)(a & -2);
            uint d = (uint)(b & -2);
            return !(d == c);
        }

        public override DPRect authoritative2DBoundsInView(IDesignerRenderingProtocol view)
        {
            var graphic = (DesignerGraphic)this.parent();
            var bounds = graphic.bounds2DInView(view);
            var orientation = view.orientation();
            // Viewed face-on, the face keeps its parent's full bounds. Otherwise a parallel face
            // gets the zero rect, and a perpendicular face collapses to a zero-width line at the
            // right or left side, or a zero-height line at the top or bottom, checked in that
            // order.
            if (_face != orientation) {
                if (!isVisibleOnEdgeForOrientation(orientation))
                    bounds = DPZeroRect;
                else if (face(_face, orientation))
                    bounds = DPMakeRect(DPMaxX(bounds), DPMinY(bounds), 0, DPHeight(bounds));
                else if (face_isAtLeftWhenViewedFromOrientation(_face, orientation))
                    bounds = DPMakeRect(DPMinX(bounds), DPMinY(bounds), 0, DPHeight(bounds));
                else if (face_isAtTopWhenViewedFromOrientation(_face, orientation))
                    bounds = DPMakeRect(DPMinX(bounds), DPMaxY(bounds), DPWidth(bounds), 0);
                else if (face_isAtBottomWhenViewedFromOrientation(_face, orientation))
                    bounds = DPMakeRect(DPMinX(bounds), DPMinY(bounds), DPWidth(bounds), 0);
            }
            return bounds;
        }

        public override void setParent(DesignerNode parent, bool recursively)
        {
            base.setParent(parent, recursively);
            // Handles are reparented to this face when a parent is given, and to null when it is
            // not; they are walked from index 9 down to 0.
            if (recursively) {
                int index = 10;
                if ((bool)(NSObject)parent)
                    parent = this;
                while (index-- > 0) {
                    var resizeHandle = (DesignerResizeHandle)_resizeHandles.objectAtIndex(index);
                    resizeHandle.setParent(parent, recursively);
                }
            }
        }

        public override NSString key()
        {
            return DesignerGeometry.stringFromOrientation(_face);
        }

        public override NSString objectValueUsing(DesignerUnitsManager unitsManager)
        {
            return correspondingAttribute().objectValueUsing(unitsManager);
        }

        /// <summary>
        /// The base class stores the value first, then it is forwarded to the attribute, which
        /// holds the face's real value as read by objectValueUsing.
        /// </summary>
        public override void setObjectValue(NSString value)
        {
            base.setObjectValue(value);
            DesignerAttribute attribute = this.correspondingAttribute();
            attribute.setObjectValue(value);
        }

        public DesignerGraphic owningGraphic()
        {
            return (DesignerGraphic) _parent;
        }
        #endregion
    }
}
