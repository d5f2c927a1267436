/*
 * Keeps the viewing geometry of a drawing: which of six axis-aligned faces is shown (a letter
 * among T, U, F, B, L and R), the zoom, a 3D offset to the model origin, and free gimbal angles in
 * degrees for the 3D view. The 3D offset is the stored state. The 2D origin is recomputed from it
 * and the center of zoom, and setting a 2D origin writes back into the offset. Zoom is held twice,
 * as a direct magnification and as a logarithmic fine value, and each setter derives the other
 * through the units manager's ruler units. Gimbal moves wrap their angles, snap near-canonical
 * views to exact values and then rederive the face, and the whole state round-trips through a
 * string-valued property list dictionary.
 */
using System;
using NextStep;
using NextStep.Definitions;

namespace TelnoNo.DataModel
{
    /// <summary>
    /// Each orientation switch below handles the letters T, U, F, B, L and R, with U written out as
    /// "Bottom". Any other letter falls to the switch's default branch.
    /// </summary>
    public class DesignerGeometry : NSObject
    {
        /// <summary>
        /// Keys for propertyListRepresentation and initFromPropertyListRepresentation. TypeOfView
        /// is only read, as a fallback when Orientation is absent.
        /// </summary>
        static private NSString DesignerTypeOfViewKey = new NSString("TypeOfView");
        static private NSString DesignerOrientationKey = new NSString("Orientation");
        static private NSString DesignerScaleIsExactKey = new NSString("ScaleIsExact");
        static private NSString DesignerFineZoomFactorKey = new NSString("FineScaling");
        static private NSString DesignerOffset3DToOriginKey = new NSString("Offset3DToOrigin");
        static private NSString DesignerViewingDirectionKey = new NSString("ViewingDirection");
        static private NSString DesignerViewingInclinationKey = new NSString("ViewingInclination");
        static private NSString DesignerViewingRotationKey = new NSString("ViewingRotation");
        static private NSString DesignerPerspectivityFactorKey = new NSString("Perspectivity");
        static private NSString DesignerEyeDistanceKey = new NSString("EyeDistance");

        //Variables

        protected DesignerUnitsManager _unitsManager;  //relationship

        /// <summary>
        /// Offset from the view center to the model origin in 3D model units. Its components
        /// divided by _zoomFactor give the 2D offsets, and _origin2D is derived from it.
        /// </summary>
        protected ThreeDPoint _offset3DToOrigin;
        /// <summary>
        /// Point in 2D view space that the origin and bounds conversions measure from. Changing it
        /// through setCenterOfZoom recomputes _origin2D.
        /// </summary>
        protected DPPoint _centerOfZoom;
        /// <summary>
        /// Cached result of originUsingCenter(_centerOfZoom), refreshed by updateOrigin2D and
        /// setOrigin2D.
        /// </summary>
        protected DPPoint _origin2D;
        /// <summary>
        /// Logarithmic counterpart of _zoomFactor. setZoomFactor and setFineZoomFactor(double) each
        /// derive one from the other, while the two-argument setFineZoomFactor stores both as
        /// given.
        /// </summary>
        protected double _fineZoomFactor;    //logarithmic type zoom level
        protected double _perspectivity;
        /// <summary>
        /// Divisor in every 3D-to-2D conversion and multiplier in the reverse ones. setZoomFactor
        /// ignores values at or below zero.
        /// </summary>
        protected double _zoomFactor;        //real magnification in drawing

        protected float _printFactor;
        /// <summary>
        /// All three gimbal angles are kept in degrees. The tilt, twirl and roll methods wrap them
        /// into 0..360, and only their accessors convert them to radians.
        /// </summary>
        protected float _viewingDirection;     //view angle around the perpendicular axis of the page
        protected float _viewingInclination;   //view angle above view plane
        protected float _viewingRotation;      //if the gimbal was turned around once, then this is 180

        /// <summary>
        /// Derived from perspectivity by setPerspectivity unless set directly. It feeds the z
        /// correction in the offset-plus-eye-distance methods.
        /// </summary>
        protected float _eyeDistance;
        /// <summary>
        /// Holds the face letter, the exact-scale flag and whether the gimbal angles sit exactly on
        /// a canonical view.
        /// </summary>
        protected __geoFlags _geoFlags;

        //Methods


        static public NSString verboseStringFromOrientation(char orientation)
        {
            // Example: 'F' gives "Front View", and an unknown letter gives "Bottom View" through
            // the fallback in stringFromOrientation.
            return NSString.stringWithFormat("{0} View", stringFromOrientation(orientation));
        }

        /// <summary>
        /// Inverse of orientationFromString for the six letters. 'U' and any unmatched letter both
        /// come out as "Bottom", and "Bottom" maps back to 'U'.
        /// </summary>
        static public NSString stringFromOrientation(char orientation)
        {
            switch (orientation)
            {
                case 'T': return (NSString)"Top";
                case 'F': return (NSString)"Front";
                case 'R': return (NSString)"Right";
                case 'L': return (NSString)"Left";
                case 'B': return (NSString)"Back";
            }
            return (NSString)"Bottom";
        }

        static public char orientationFromString(NSString string_)
        {
            // The 'X' start value is always replaced. Unmatched strings, "Bottom" included, yield
            // 'U'.
            char orientation = 'X';
            if (string_.isEqualToString("Top")) orientation = 'T';
            else if (string_.isEqualToString("Front")) orientation = 'F';
            else if (string_.isEqualToString("Right")) orientation = 'R';
            else if (string_.isEqualToString("Left")) orientation = 'L';
            else if (string_.isEqualToString("Back")) orientation = 'B';
            else orientation = 'U';
            return orientation;
        }

        /// <summary>
        /// Builds the view rotation as a unit quaternion, w first. It starts from identity and
        /// multiplies in three single-axis rotations, writing each product back into quaternion:
        /// minus the inclination about x, the direction about z, then the rotation about y. Each
        /// factor uses half the angle in radians, so an inclination of 90 degrees gives the factor
        /// (cos(-45°), sin(-45°), 0, 0). The order of the three products matters, because
        /// quaternion multiplication does not commute.
        /// </summary>
        public virtual void getRotation(ref float[] quaternion)
        {
            float yaw = -viewingInclination() / 2, pitch = viewingDirection() / 2, roll = viewingRotation() / 2;
            FloatMath.ofLength_setVec(4, ref quaternion, 1, 0, 0, 0);
            Designer3DTransform.multiplyQuat(quaternion, new float[4] { (float)Math.Cos(yaw), (float)Math.Sin(yaw), 0, 0 }, quaternion);
            Designer3DTransform.multiplyQuat(quaternion, new float[4] { (float)Math.Cos(pitch), 0, 0, (float)Math.Sin(pitch) }, quaternion);
            Designer3DTransform.multiplyQuat(quaternion, new float[4] { (float)Math.Cos(roll), 0, (float)Math.Sin(roll), 0 }, quaternion);
            return;
        }
        public void clearGeometry() { conditionalRelease(_offset3DToOrigin); }


        public override void dealloc()
        {
            clearGeometry();
            base.dealloc();
        }

        /// <summary>
        /// Sets the defaults in an order the setters rely on: orientation comes before
        /// orientOpenGLSameAsGraphicView, which reads it. With no units manager yet,
        /// setZoomFactor(1) uses a unit value of 1.0, which gives a fine zoom of about 0.8665.
        /// </summary>
        public override NSObject init()
        {
            base.init();
            clearGeometry();
            // A fresh offset object is allocated here. initFromPropertyListRepresentation later
            // loads into this object in place rather than replacing it.
            _offset3DToOrigin = (ThreeDPoint)DesignerAttributeVector.newWithIdentifier(typeof(ThreeDPoint), 1, 'v');
            setOrientation('F');
            setZoomFactor(1);
            setScaleIsExact(true);
            setPrintFactor(1);
            // Perspectivity 0.8 sets the eye distance to 2.5 - 0.8^0.25, about 1.5543.
            setPerspectivity(0.8F);
            orientOpenGLSameAsGraphicView();
            // The gimbal ends at all zeros, the angles of the Front view chosen above.
            _viewingRotation = 0;
            _viewingInclination = 0;
            _viewingDirection = 0;
            return this;
        }
        /// <summary>
        /// Copies what the property list holds and shares the units manager. The print factor,
        /// center of zoom and 2D origin keep the values from init.
        /// </summary>
        public NSObject copyWithZone(Type typeToCreate, NSZone zone)
        {
            // Activator.CreateInstance needs a public parameterless constructor, and the cast
            // needs DesignerGeometry or a subclass.
            DesignerGeometry newObject = (DesignerGeometry)Activator.CreateInstance(typeToCreate);
            newObject.init();
            // The units manager is attached before the property list loads, because the fine zoom
            // key goes through computeZoomFactor, which reads it.
            newObject.setUnitsManager(_unitsManager);
            newObject.initFromPropertyListRepresentation(this.propertyListRepresentation());
            return newObject;
        }

        /// <summary>
        /// True when face is the current orientation or its paired face. The indexes from
        /// DesignerFace.indexOfFace pair as (0,1), (2,3), (4,5): an even index matches the one
        /// above it and an odd index the one below. Example: current index 3 against face index 2
        /// gives true, and index 2 against 4 gives false.
        /// </summary>
        public bool parallelToOrientation(char face)
        {
            if (face != _geoFlags.orientation)
            {
                int myFaceIndex = DesignerFace.indexOfFace(_geoFlags.orientation);
                int newFaceIndex = DesignerFace.indexOfFace(face);
                return ((newFaceIndex & 1) == 0 && (newFaceIndex + 1) == myFaceIndex)
                || ((newFaceIndex & 1) != 0 && (newFaceIndex - 1) == myFaceIndex);
            }
            return true;
        }

        /// <summary>
        /// Index form of nameOfVerticalDimension: 1 (Y) for T and U, and 2 (Z) for every other
        /// letter.
        /// </summary>
        public int verticalAxisForOrientation()
        {
            switch (_geoFlags.orientation)
            {
                case 'F':
                case 'B': return 2;
                case 'T':
                case 'U': return 1;
                default:
                    break;
            }
            return 2;
        }
        /// <summary>
        /// Index form of nameOfHorizontalDimension: 1 (Y) for L and R, and 0 (X) otherwise.
        /// </summary>
        public int horizontalAxisForOrientation()
        {
            switch (_geoFlags.orientation)
            {
                case 'L':
                case 'R': return 1;
                default:
                    break;
            }
            return 0;
        }
        /// <summary>
        /// Projects the 3D offset into view space. Each component is divided by the zoom, the two
        /// axes the face shows are picked, and a sign flips for U (y), B (x) and L (y). Example: a
        /// Top view at zoom 2 with offset (10, 20, 30) and center (100, 50) gives (105, 60), and a
        /// Back view with the same input gives (95, 65). Unknown letters return new DPPoint().
        /// </summary>
        public DPPoint originUsingCenter(DPPoint center)
        {
            double xOffset = _offset3DToOrigin.x() / _zoomFactor;
            double yOffset = _offset3DToOrigin.y() / _zoomFactor;
            double zOffset = _offset3DToOrigin.z() / _zoomFactor;
            double x = center.x;
            double y = center.y;
            DPPoint origin = new DPPoint();
            switch (_geoFlags.orientation)
            {
                case 'T': origin = Methods_di.DPMakePoint(x + xOffset, y + yOffset); break;
                case 'U': origin = Methods_di.DPMakePoint(x + xOffset, y - yOffset); break;
                case 'F': origin = Methods_di.DPMakePoint(x + xOffset, y + zOffset); break;
                case 'B': origin = Methods_di.DPMakePoint(x - xOffset, y + zOffset); break;
                case 'L': origin = Methods_di.DPMakePoint(x - yOffset, y + zOffset); break;
                case 'R': origin = Methods_di.DPMakePoint(x + yOffset, y + zOffset); break;
                default:
                    break;
            }
            return origin;
        }

        /// <summary>
        /// Stores origin with its z raised by eyeDistance × zoomFactor × 864 (72 × 12).
        /// getOffsetTo3DOriginPlusEyeDistance subtracts the same term, so the pair round-trips only
        /// while eye distance and zoom stay unchanged in between. Example: an eye distance of
        /// 1.5543 at zoom 1 adds about 1342.9.
        /// </summary>
        public void setOffsetTo3DOriginPlusEyeDistance(float[] origin)
        {
            _offset3DToOrigin.setX(origin[0]);
            _offset3DToOrigin.setY(origin[1]);
            _offset3DToOrigin.setZ(origin[2] + eyeDistance() * zoomFactor() * 72.0 * 12.0);
        }

        /// <summary>
        /// The array needs at least three elements. Values are cast to float, so large offsets lose
        /// precision.
        /// </summary>
        public void getOffsetTo3DOriginPlusEyeDistance(float[] originPlusEye)
        {
            originPlusEye[0] = (float)_offset3DToOrigin.x();
            originPlusEye[1] = (float)_offset3DToOrigin.y();
            originPlusEye[2] = (float)(_offset3DToOrigin.z() - eyeDistance() * zoomFactor() * 72.0 * 12.0);
        }


        public DesignerUnitsManager unitsManager() { return _unitsManager; }
        public void setUnitsManager(DesignerUnitsManager unitsManager) { _unitsManager = unitsManager; }
        public void setOffset3DToOrigin(ThreeDPoint offset) { _offset3DToOrigin = offset; }
        public ThreeDPoint offset3DToOrigin() { return _offset3DToOrigin; }
        public bool offset3DToOriginIsZero() { return _offset3DToOrigin.isZero(); }
        /// <summary>
        /// Inverse of originUsingCenter. The view-space distance from center to origin2D is
        /// multiplied by the zoom and written into the two offset components the face shows, with
        /// the same sign flips, and the hidden component is left as it was. Example: a Front view
        /// at zoom 2 with center (100, 50) and origin2D (105, 65) sets x to 10 and z to 30. The
        /// return value is rebuilt from the offset, so it matches what originUsingCenter gives
        /// later. Unknown letters write nothing.
        /// </summary>
        public DPPoint alterOffset3DFromOrigin2D(DPPoint origin2D, DPPoint center)
        {
            double x1 = origin2D.x;
            double y1 = origin2D.y;
            double x0 = center.x;
            double y0 = center.y;
            switch (_geoFlags.orientation)
            {
                case 'T':
                    _offset3DToOrigin.setX((x1 - x0) * _zoomFactor);
                    _offset3DToOrigin.setY((y1 - y0) * _zoomFactor);
                    break;
                case 'U':
                    _offset3DToOrigin.setX((x1 - x0) * _zoomFactor);
                    _offset3DToOrigin.setY((y0 - y1) * _zoomFactor);
                    break;
                case 'F':
                    _offset3DToOrigin.setX((x1 - x0) * _zoomFactor);
                    _offset3DToOrigin.setZ((y1 - y0) * _zoomFactor);
                    break;
                case 'B':
                    _offset3DToOrigin.setX((x0 - x1) * _zoomFactor);
                    _offset3DToOrigin.setZ((y1 - y0) * _zoomFactor);
                    break;
                case 'L':
                    _offset3DToOrigin.setY((x0 - x1) * _zoomFactor);
                    _offset3DToOrigin.setZ((y1 - y0) * _zoomFactor);
                    break;
                case 'R':
                    _offset3DToOrigin.setY((x1 - x0) * _zoomFactor);
                    _offset3DToOrigin.setZ((y1 - y0) * _zoomFactor);
                    break;
                default:
                    break;
            }
            _offset3DToOrigin.reverseParse();
            return originUsingCenter(center);
        }
        public DPPoint origin2D() { return _origin2D; }
        public DPPoint centerOfZoom() { return _centerOfZoom; }
        /// <summary>
        /// Moving the center to the rect's midpoint also recomputes the 2D origin.
        /// </summary>
        public void setZoomCenterFromRect(NSRect rect) { setCenterOfZoom(Methods_di.DPMakePoint(Methods_NS.NSMidX(rect), Methods_NS.NSMidY(rect))); }

        /// <summary>
        /// Flags a 2D origin more than 2e7 from zero on either axis. It reads the cached _origin2D,
        /// so it reflects the last updateOrigin2D or setOrigin2D.
        /// </summary>
        public bool offset2DToOriginIsOutOfRange() { return Math.Abs(_origin2D.x) > 2e+007 || Math.Abs(_origin2D.y) > 2e+007; }
        public void updateOrigin2D() { _origin2D = originUsingCenter(_centerOfZoom); }
        /// <summary>
        /// A center change recomputes the 2D origin from the unchanged 3D offset, so the model
        /// stays put in 3D while its 2D origin follows the center.
        /// </summary>
        public void setCenterOfZoom(DPPoint centerOfZoom) { _centerOfZoom = centerOfZoom; updateOrigin2D(); }
        /// <summary>
        /// Does nothing when the point is unchanged. Otherwise the 3D offset is rewritten, and
        /// _origin2D takes the recomputed point rather than the argument.
        /// </summary>
        public void setOrigin2D(DPPoint origin2D)
        {
            if (origin2D.x != _origin2D.x || origin2D.y != _origin2D.y)
                _origin2D = alterOffset3DFromOrigin2D(origin2D, _centerOfZoom);
        }
        /// <summary>
        /// Both shifts use the center of zoom, not _origin2D. Each returns the shifted rect, and
        /// applying one after the other gives back the input.
        /// </summary>
        public DPRect subractOriginFrom(DPRect bounds2D) { bounds2D.origin.x -= _centerOfZoom.x; bounds2D.origin.y -= _centerOfZoom.y; return bounds2D; }
        public DPRect addOriginTo(DPRect bounds2D) { bounds2D.origin.x += _centerOfZoom.x; bounds2D.origin.y += _centerOfZoom.y; return bounds2D; }
        /// <summary>
        /// Eye distance falls as perspectivity rises: 0.8 gives about 1.5543, 1 gives 1.5, and 16
        /// gives 0.5. Values at or below the tiny threshold, zero and negatives included, fix it at
        /// 5.
        /// </summary>
        public void setPerspectivity(double perspectivity)
        {
            _perspectivity = perspectivity;
            setEyeDistance(
                _perspectivity > 1.4012984643248171E-45 ? 2.5 - Math.Pow(perspectivity, 0.25) : 5
                );
        }

        public double perspectivity() { return _perspectivity; }
        /// <summary>
        /// Maps the magnification onto a linear scale where zoom 1 gives about 0.52085 and each
        /// doubling adds 1/64.439, about 0.0155. setSuperZoomFactor applies the inverse, so reading
        /// back after setSuperZoomFactor(s) returns s up to rounding.
        /// </summary>
        public double superZoomFactor()
        {
            double superZoom = Math.Log(zoomFactor(), 2) / 64.43900299072266 + 0.5208500027656555F;
            return superZoom;
        }
        public void setSuperZoomFactor(double zoomFactor)
        {
            double modifiedZoomFactor = Math.Pow(2, (zoomFactor - 0.5208500027656555) * 64.43900299072266);
            setZoomFactor(modifiedZoomFactor);
        }
        /// <summary>
        /// fromLogarithm and toLogarithm are inverses, so fromLogarithm(toLogarithm(r)) returns r
        /// up to rounding. One unit on this scale is a factor of 2^11.29.
        /// </summary>
        public double fromLogarithm(double ratio) { return Math.Pow(2, ratio * 11.289999961853027); }
        /// <summary>
        /// Needs a units manager, whose ruler unit value scales the result. Example: a fine zoom of
        /// 0.8665 with a unit value of 1 gives 2^(0.5465 × 11.29) ≈ 72, and dividing by 72 gives a
        /// zoom of 1. This undoes setZoomFactor(1).
        /// </summary>
        public void computeZoomFactor()
        {
            DesignerGridUnit units = _unitsManager.rulerMeasurementUnits();
            double unitToPaperSizeRatio = units.doubleValue();
            double logZoomFactor = fromLogarithm(_fineZoomFactor - 0.3199999928474426);
            _zoomFactor = logZoomFactor * unitToPaperSizeRatio / 72.0;
        }
        /// <summary>
        /// Stores both values as given, with no conversion between them.
        /// </summary>
        public void setFineZoomFactor(double fineZoomFactor, double zoomFactor) { _zoomFactor = zoomFactor; _fineZoomFactor = fineZoomFactor; }
        public double toLogarithm(double ratio) { return Math.Log(ratio, 2.0) / 11.289999961853027; }
        /// <summary>
        /// Keeps both zoom fields in step. The magnification becomes the ratio zoom × 72 ÷ unit
        /// value, then goes onto the log scale plus 0.32. Non-positive input is ignored, which
        /// keeps the logarithm defined and the zoom divisor nonzero. Without a units manager or
        /// ruler unit, the unit value is 1.0.
        /// </summary>
        public void setZoomFactor(double zoomFactor)
        {
            if (zoomFactor > 0.0)
            {
                DesignerGridUnit gridUnit = _unitsManager != null ? _unitsManager.rulerMeasurementUnits() : null;
                double unitPaperSizeToLogRatio = gridUnit != null ? gridUnit.doubleValue() : 1.0;
                _zoomFactor = zoomFactor;
                double gridToDataRatio = zoomFactor * 72.0 / unitPaperSizeToLogRatio;
                _fineZoomFactor = toLogarithm(gridToDataRatio) + 0.3199999928474426;
            }
        }
        /// <summary>
        /// Goes through computeZoomFactor, so a units manager must already be set.
        /// </summary>
        public void setFineZoomFactor(double fineZoomFactor)
        {
            _fineZoomFactor = fineZoomFactor;
            computeZoomFactor();
        }
        public void setScaleIsExact(bool scaleIsExact) { _geoFlags.scaleIsExact = scaleIsExact; }
        public bool scaleIsExact() { return _geoFlags.scaleIsExact; }
        public double fineZoomFactor() { return _fineZoomFactor; }
        public double zoomFactor() { return _zoomFactor; }
        /// <summary>
        /// Requires a units manager to be set.
        /// </summary>
        public DesignerGridUnit coarseGridUnits() { return _unitsManager.rulerMeasurementUnits(); }
        /// <summary>
        /// Turns a 2D rect into the two 3D axes the given face shows. Coordinates are scaled by the
        /// zoom, then the scaled center and the current 3D offset are subtracted. U, B and L take
        /// their origin from the rect's max edge and their max from its min edge. The hidden axis
        /// of origin, extent and size is not touched, and unknown letters leave bounds3D as it was.
        /// It reads the orientation argument, not the stored one.
        /// </summary>
        public void update3DBounds(ThreeDBlock bounds3D, DPRect bounds2D, DPPoint center, char orientation)
        {
            ThreeDPoint origin = bounds3D.origin();
            ThreeDSize size = bounds3D.size();
            ThreeDExtent extent = bounds3D.extent();
            double minX = Methods_di.DPMinX(bounds2D) * _zoomFactor;
            double minY = Methods_di.DPMinY(bounds2D) * _zoomFactor;
            double maxX = Methods_di.DPMaxX(bounds2D) * _zoomFactor;
            double maxY = Methods_di.DPMaxY(bounds2D) * _zoomFactor;
            double width = Methods_di.DPWidth(bounds2D) * _zoomFactor;
            double height = Methods_di.DPHeight(bounds2D) * _zoomFactor;
            double xOffset = center.x * _zoomFactor;   //xMagnification
            double yOffset = center.y * _zoomFactor;   //yMagnification
            double xDepth = _offset3DToOrigin.x();
            double yDepth = _offset3DToOrigin.y();
            double zDepth = _offset3DToOrigin.z();
            switch (orientation)
            {
                // Example: at zoom 1 with center (0, 0), zero offset and a rect at (10, 20) sized
                // 30 × 40, this gives origin 10, 20, max 40, 60, width 30 and depth 40.
                case 'T':
                    origin.setX(minX - xOffset - xDepth);
                    origin.setY(minY - yOffset - yDepth);
                    extent.setMaxX(maxX - xOffset - xDepth);
                    extent.setMaxY(maxY - yOffset - yDepth);
                    size.setWidth(width);
                    size.setDepth(height);
                    break;
                case 'U':
                    origin.setX(minX - xOffset - xDepth);
                    origin.setY(yOffset - maxY - yDepth);
                    extent.setMaxX(maxX - xOffset - xDepth);
                    extent.setMaxY(yOffset - minY - yDepth);
                    size.setWidth(width);
                    size.setDepth(height);
                    break;
                case 'F':
                    origin.setX(minX - xOffset - xDepth);
                    origin.setZ(minY - yOffset - zDepth);
                    extent.setMaxX(maxX - xOffset - xDepth);
                    extent.setMaxZ(maxY - yOffset - zDepth);
                    size.setWidth(width);
                    size.setHeight(height);
                    break;
                case 'B':
                    origin.setX(xOffset - maxX - xDepth);
                    origin.setZ(minY - yOffset - zDepth);
                    extent.setMaxX(xOffset - minX - xDepth);
                    extent.setMaxZ(maxY - yOffset - zDepth);
                    size.setWidth(width);
                    size.setHeight(height);
                    break;
                case 'R':
                    origin.setY(minX - xOffset - yDepth);
                    origin.setZ(minY - yOffset - zDepth);
                    extent.setMaxY(maxX - xOffset - yDepth);
                    extent.setMaxZ(maxY - yOffset - zDepth);
                    size.setDepth(width);
                    size.setHeight(height);
                    break;
                case 'L':
                    origin.setY(xOffset - maxX - yDepth);
                    origin.setZ(minY - yOffset - zDepth);
                    extent.setMaxY(xOffset - minX - yDepth);
                    extent.setMaxZ(maxY - yOffset - zDepth);
                    size.setDepth(width);
                    size.setHeight(height);
                    break;
                default:
                    break;
            }
        }
        /// <summary>
        /// Inverse of update3DBounds for the same face, zoom, center and offset, so feeding its
        /// output back here reproduces the rect. Sizes are divided by the zoom. The rect takes the
        /// block's width and depth for T and U, its width and height for F and B, and its depth and
        /// height for R and L. Unknown letters give DPZeroRect.
        /// </summary>
        public DPRect projectOnto2DFrom3DBounds(ThreeDBlock bounds3D, DPPoint center, char orientation)
        {
            ThreeDPoint origin = bounds3D.origin();
            ThreeDSize size = bounds3D.size();
            DPRect bounds2D = Constants_DI.DPZeroRect;
            double xOffset = (_offset3DToOrigin.x() + origin.x()) / _zoomFactor;
            double yOffset = (_offset3DToOrigin.y() + origin.y()) / _zoomFactor;
            double zOffset = (_offset3DToOrigin.z() + origin.z()) / _zoomFactor;
            double width = size.width() / _zoomFactor;
            // The locals height and depth hold the block's depth and height respectively.
            double height = size.depth() / _zoomFactor;
            double depth = size.height() / _zoomFactor;
            double xMagOffset = center.x;
            double yMagOffset = center.y;
            switch (orientation)
            {
                case 'T':
                    bounds2D = Methods_di.DPMakeRect(xMagOffset + xOffset, yMagOffset + yOffset, width, height);
                    break;
                // Mirrored faces subtract the size so the rect starts at its low edge. Example: a
                // scaled y offset of 10 with height 5 and center y 50 gives y = 35.
                case 'U':
                    bounds2D = Methods_di.DPMakeRect(xMagOffset + xOffset, yMagOffset - yOffset - height, width, height);
                    break;
                case 'F':
                    bounds2D = Methods_di.DPMakeRect(xMagOffset + xOffset, yMagOffset + zOffset, width, depth);
                    break;
                case 'B':
                    bounds2D = Methods_di.DPMakeRect(xMagOffset - xOffset - width, yMagOffset + zOffset, width, depth);
                    break;
                case 'R':
                    bounds2D = Methods_di.DPMakeRect(xMagOffset + yOffset, yMagOffset + zOffset, height, depth);
                    break;
                case 'L':
                    bounds2D = Methods_di.DPMakeRect(xMagOffset - yOffset - height, yMagOffset + zOffset, height, depth);
                    break;
                default:
                    break;
            }
            return bounds2D;
        }

        /// <summary>
        /// Name form of horizontalAxisForOrientation.
        /// </summary>
        public NSString nameOfHorizontalDimension()
        {
            NSString axisName = new NSString();
            switch (_geoFlags.orientation)
            {
                case 'L':
                case 'R':
                    axisName = (NSString)"Y";
                    break;
                default:
                    axisName = (NSString)"X";
                    break;
            }
            return axisName;
        }
        public NSString nameOfVerticalDimension()
        {
            NSString axisName = new NSString();
            switch (_geoFlags.orientation)
            {
                case 'T':
                case 'U':
                    axisName = (NSString)"Y";
                    break;
                default:
                    axisName = (NSString)"Z";
                    break;
            }
            return axisName;
        }

        /// <summary>
        /// Picks the block face nearest the viewer along the viewing axis. For U, F and L this is
        /// the block's minimum z, y or x. For T, B and R it is the maximum (origin plus size),
        /// negated. Example: a Top view of a block with z origin 5 and height 10 returns -15.
        /// Unknown letters give 0.
        /// </summary>
        public double locationOfFaceClosestToViewer(ThreeDBlock bounds3D)
        {
            ThreeDPoint origin = bounds3D.origin();
            ThreeDSize size = bounds3D.size();
            double xOrigin = origin.x();
            double yOrigin = origin.y();
            double zOrigin = origin.z();
            double width = size.width();
            double depth = size.depth();
            double height = size.height();
            switch (_geoFlags.orientation)
            {
                case 'T':
                    return -zOrigin - height;
                case 'U':
                    return zOrigin;
                case 'F':
                    return yOrigin;
                case 'B':
                    return -yOrigin - depth;
                case 'R':
                    return -xOrigin - width;
                case 'L':
                    return xOrigin;
                default:
                    break;
            }
            return 0;
        }
        /// <summary>
        /// With a true flag, only B and L answer true. With a false flag, only U does. Every other
        /// case, unknown letters included, answers false.
        /// </summary>
        public bool isReversed(bool isReversed)
        {
            if (isReversed)
                switch (_geoFlags.orientation)
                {
                    case 'T':
                    case 'U':
                    case 'F':
                    case 'R': return false;
                    case 'B': return true;
                    case 'L': return true;
                    default: break;
                }
            else
                switch (_geoFlags.orientation)
                {
                    case 'T': return false;
                    case 'U': return true;
                    case 'F':
                    case 'B':
                    case 'R':
                    case 'L': return false;
                    default: break;
                }
            return false;
        }
        public double eyeDistance() { return _eyeDistance; ; }
        public void setEyeDistance(double distance) { _eyeDistance = (float)distance; }
        public void setOrientation(char orientation) { _geoFlags.orientation = orientation; }
        public char orientation() { return _geoFlags.orientation; }
        /// <summary>
        /// Multiplying by about π/180 turns the stored degrees into radians. setGimbalInclination
        /// divides by the same constant.
        /// </summary>
        public float viewingRotation() { /*final amount*/ return (float).0174532952 * _viewingRotation; }
        public float viewingDirection() { /*final amount*/ return (float).0174532952 * _viewingDirection; }
        public float viewingInclination() { /*final amount*/ return (float).0174532952 * _viewingInclination; }
        /// <summary>
        /// Returns the previous factor.
        /// </summary>
        public float setPrintFactor(float factor) { float oldFactor = _printFactor; _printFactor = factor; return oldFactor; }
        public float printFactor() { return _printFactor; }
        /// <summary>
        /// True after orientOpenGLSameAsGraphicView or a successful snap, and cleared by a gimbal
        /// move that doesn't snap.
        /// </summary>
        public bool isInOrthogonalNormalOrientation()
        {
            return _geoFlags.isCanonicallyOriented;
        }
        /// <summary>
        /// Puts the gimbal on the exact angles for the stored face: inclination 90 for T and 270
        /// for U, and direction 0, 180, 90 and 270 for F, B, R and L. updateOrientation reads each
        /// of these back as the same face. Unknown letters leave all angles zero, and the canonical
        /// flag is set in every case.
        /// </summary>
        public void orientOpenGLSameAsGraphicView()
        {
            _viewingRotation = 0;
            _viewingInclination = 0;
            _viewingDirection = 0;
            switch (_geoFlags.orientation)
            {
                case 'T': _viewingInclination = (float)90; break;
                case 'U': _viewingInclination = (float)270; break;
                case 'F': _viewingDirection = (float)(0 % 360); break;
                case 'B': _viewingDirection = (float)(180 % 360); break;
                case 'R': _viewingDirection = (float)(90 % 360); break;
                case 'L': _viewingDirection = (float)((-90 + 360) % 360); break;
            }
            _geoFlags.isCanonicallyOriented = true;
        }
        /// <summary>
        /// Counts quarter turns, rounded to the nearest, by floor(x / 90 + 0.5). Top and Bottom
        /// also fold in the direction, Bottom with it reversed. Example: a Top view with direction
        /// 90 and rotation 0 gives 1. On a Front view, rotation 44 gives 0 and 46 gives 1. The
        /// result is not wrapped to 0..3.
        /// </summary>
        public int rotationOfView()
        {
            switch ((char)_geoFlags.orientation)
            {
                case 'T': return (int)Math.Floor(((_viewingDirection + _viewingRotation) / 90f + 0.5));
                case 'U': return (int)Math.Floor(((360.0 - _viewingDirection + _viewingRotation) / 90d + 0.5));
                default: return (int)Math.Floor(((float)_viewingRotation / 90f + 0.5));
            }
        }
        /// <summary>
        /// Derives the face from the angles in order. Inclination 180..315 is U, and 45..180 is T
        /// (180 is caught by U first). Otherwise direction up to 45 is F, up to 135 is R, up to 225
        /// is B, up to 315 is L, and above 315 is F again. Example: inclination 0 with direction
        /// 100 gives R.
        /// </summary>
        public void updateOrientation()
        {
            _geoFlags.orientation =
                (_viewingInclination >= 180 && _viewingInclination <= 315) ? 'U' :
                    (_viewingInclination <= 180 && _viewingInclination >= 45) ? 'T' :
                        _viewingDirection <= 45 ? 'F' :
                            _viewingDirection <= 135 ? 'R' :
                                _viewingDirection <= 225 ? 'B' :
                                    _viewingDirection <= 315 ? 'L' : 'F';
        }
        /// <summary>
        /// Finds the first table row within 4 degrees of the view on all three angles, wrapping at
        /// 360. It copies that row exactly and sets the canonical flag. With no match, the flag is
        /// cleared and the angles stay. Example: direction 357, inclination 2 and rotation 0 match
        /// row 0 and become 0, 0, 0.
        /// </summary>
        public void snapToOrthoNormalOrientation()
        {
            int i, j;
            float[] viewing = new float[3] { _viewingDirection, _viewingInclination, _viewingRotation };
            // Rows 0-3 are level views at four directions, rows 4-7 have inclination 90, and rows
            // 8-11 have inclination 270. Every row filled here has rotation 0.
            float[][] canonicalViews = ExtraMethods.Create2DJaggedFloat(14, 3);
            canonicalViews[0][0] = 0F;
            canonicalViews[0][1] = 0F;
            canonicalViews[0][2] = 0F;
            canonicalViews[1][0] = 180;
            canonicalViews[1][1] = 0F;
            canonicalViews[1][2] = 0F;
            canonicalViews[2][0] = 270;
            canonicalViews[2][1] = 0F;
            canonicalViews[2][2] = 0F;
            canonicalViews[3][0] = 90;
            canonicalViews[3][1] = 0F;
            canonicalViews[3][2] = 0F;
            canonicalViews[4][0] = 0F;
            canonicalViews[4][1] = 90;
            canonicalViews[4][2] = 0F;
            canonicalViews[5][0] = 90;
            canonicalViews[5][1] = 90;
            canonicalViews[5][2] = 0F;
            canonicalViews[6][0] = 180;
            canonicalViews[6][1] = 90;
            canonicalViews[6][2] = 0F;
            canonicalViews[7][0] = 270;
            canonicalViews[7][1] = 90;
            canonicalViews[7][2] = 0F;
            canonicalViews[8][0] = 0F;
            canonicalViews[8][1] = 270;
            canonicalViews[8][2] = 0F;
            canonicalViews[9][0] = 90;
            canonicalViews[9][1] = 270;
            canonicalViews[9][2] = 0F;
            canonicalViews[10][0] = 180;
            canonicalViews[10][1] = 270;
            canonicalViews[10][2] = 0F;
            canonicalViews[11][0] = 270;
            canonicalViews[11][1] = 270;
            canonicalViews[11][2] = 0F;
            _geoFlags.isCanonicallyOriented = false;
            for (i = 0; i < 14; i++)
            {
                bool closeEnough = true;
                for (j = 0; j < 3; j++)
                {
                    // For angles within 0..360, the +360 keeps the fmod argument positive, so diff
                    // is the forward difference in 0..360. Below 4 or above 356 means within 4
                    // degrees either way.
                    float diff = (float)ExtraMethods.fmod(viewing[j] - canonicalViews[i][j] + 360.0, 360.0);
                    if (!(diff < 180F && diff < 4F) && !(diff > 180.0 && diff > 356.0))
                    {
                        closeEnough = false;
                        break;
                    }
                }
                if (closeEnough)
                {
                    _viewingDirection = canonicalViews[i][0];
                    _viewingInclination = canonicalViews[i][1];
                    _viewingRotation = canonicalViews[i][2];
                    _geoFlags.isCanonicallyOriented = true;
                    break;
                }
            }
        }

        /// <summary>
        /// Tilting up lowers the inclination, wrapped into 0..360. Values in (89.9, 180) become
        /// 89.9 and values in (180, 271) become 271, while exactly 180 passes through. Example: 80
        /// tilted by -15 reaches 95 and is held at 89.9, which the snap turns into exactly 90 when
        /// direction and rotation are near a table row. The snap runs before updateOrientation so
        /// the face is read from the final angles.
        /// </summary>
        public void tiltUp(float angle)
        {
            _viewingInclination = (float)ExtraMethods.fmod(_viewingInclination - angle + 360.0, 360.0);
            if ((double)_viewingInclination > 89.9 && (double)_viewingInclination < 180.0)
                _viewingInclination = 89.9f;
            if ((double)_viewingInclination < 271.0 && (double)_viewingInclination > 180.0)
                _viewingInclination = (float)271;
            snapToOrthoNormalOrientation();
            updateOrientation();
        }
        /// <summary>
        /// Same wrap, snap and reorient sequence for the direction. Example: twirling by 30 from 0
        /// gives 330, which updateOrientation reads as F.
        /// </summary>
        public void twirlWorldRight(float angle)
        {
            _viewingDirection = (float)ExtraMethods.fmod(_viewingDirection - angle + 360.0, 360.0);
            snapToOrthoNormalOrientation();
            updateOrientation();
        }
        /// <summary>
        /// updateOrientation ignores rotation, so a roll changes the face only through the snap.
        /// </summary>
        public void rollClockwise(float angle)
        {
            _viewingRotation = (float)ExtraMethods.fmod(_viewingRotation - angle + 360.0, 360.0);
            snapToOrthoNormalOrientation();
            updateOrientation();
        }
        /// <summary>
        /// Takes radians and converts them to degrees. Unlike the other moves, it doesn't wrap into
        /// 0..360, so the snap and updateOrientation see the raw degrees. Rotation is left as it
        /// is. Example: π/2 for the inclination gives 90, the Top view.
        /// </summary>
        public void setGimbalInclination(float inclination, float direction)
        {
            _viewingInclination = (inclination / (float)0.0174532952);
            _viewingDirection = (direction / (float)0.0174532952);
            snapToOrthoNormalOrientation();
            updateOrientation();
        }
        public void panRight(float angle) { }

        /// <summary>
        /// Writes every number as an eight-decimal string, the face as its name and the scale flag
        /// as YES or NO. The fine zoom is stored rather than the magnification, so reading it back
        /// recomputes the zoom through the current units manager.
        /// </summary>
        public override NSMutableDictionary propertyListRepresentation()
        {
            NSMutableDictionary dict = NSMutableDictionary.dictionary();
            dict.setObject(_offset3DToOrigin.propertyListRepresentation(), DesignerOffset3DToOriginKey);
            dict.setObject(stringFromOrientation(_geoFlags.orientation), (NSObject)DesignerOrientationKey);
            dict.setObject(scaleIsExact() ? NSString.ns("YES") : NSString.ns("NO"), (NSObject)DesignerScaleIsExactKey);
            dict.setObject(NSString.stringWithFormat("{0:f8}", _fineZoomFactor), (NSObject)DesignerFineZoomFactorKey);
            dict.setObject(NSString.stringWithFormat("{0:f8}", _viewingDirection), DesignerViewingDirectionKey);
            dict.setObject(NSString.stringWithFormat("{0:f8}", _viewingInclination), DesignerViewingInclinationKey);
            dict.setObject(NSString.stringWithFormat("{0:f8}", _viewingRotation), DesignerViewingRotationKey);
            dict.setObject(NSString.stringWithFormat("{0:f8}", _perspectivity), DesignerPerspectivityFactorKey);
            dict.setObject(NSString.stringWithFormat("{0:f8}", _eyeDistance), DesignerEyeDistanceKey);
            return dict;
        }

        public override NSObject initFromPropertyListRepresentation(NSDictionary dict)
        {

            // Each key is optional. The lookup result's bool conversion gates each assignment, and
            // a key that fails the check leaves what init or an earlier load put there.
            try
            {
                NSObject item;
                if ((bool)(item = dict.objectForKey(DesignerViewingInclinationKey)))
                    _viewingInclination = (float)(double)item.call("doubleValue");

                if ((bool)(item = dict.objectForKey(DesignerViewingDirectionKey)))
                    _viewingDirection = (float)(double)item.call("doubleValue");

                if ((bool)(item = dict.objectForKey(DesignerViewingRotationKey)))
                    _viewingRotation = (float)(double)item.call("doubleValue");
                // Loads into the existing offset object, which init creates.
                if ((bool)(item = dict.objectForKey(DesignerOffset3DToOriginKey)))
                    _offset3DToOrigin.initFromPropertyListRepresentation((NSMutableDictionary)item);

                if ((bool)(item = dict.objectForKey(DesignerScaleIsExactKey)))
                    setScaleIsExact(((NSString)item).isEqualToString(NSString.ns("YES")));

                // The Orientation key takes precedence over TypeOfView. Names other than the five
                // known ones become 'U'.
                if ((bool)(item = dict.objectForKey(DesignerOrientationKey)))
                    setOrientation(orientationFromString((NSString)item));
                else if ((bool)(item = dict.objectForKey(DesignerTypeOfViewKey)))
                    setOrientation(orientationFromString((NSString)item));
                // Goes through computeZoomFactor, so a units manager must be set before loading,
                // as copyWithZone does.
                if ((bool)(item = dict.objectForKey(DesignerFineZoomFactorKey)))
                    setFineZoomFactor((double)item.call("doubleValue"));

                // Perspectivity is applied before eye distance so that a stored eye distance
                // overrides the one setPerspectivity derives.
                if ((bool)(item = dict.objectForKey(DesignerPerspectivityFactorKey)))
                    setPerspectivity((double)item.call("doubleValue"));

                if ((bool)(item = dict.objectForKey(DesignerEyeDistanceKey)))
                    setEyeDistance((double)item.call("doubleValue"));

                return this;
            }
            catch (Exception ev)
            {
                throw ev;
            }
        }
    }
}
