/*
 * Describes 3D scene content as description objects that a renderer can query for their type and
 * can expand into primitive triangles, lines, quads and points. The base class carries the shared
 * attributes: decorative, feature and fill flags, render settings, a retained source description,
 * a name tag and a cached distance from the eye. It also sets OpenGL colour and size state from
 * those attributes. The arrowhead and cylinder compounds build their primitives in
 * asPrimitiveArrayInView from child objects allocated once in init, overwritten on each call and
 * released in dealloc. Point descriptions store a single vertex that transforms can move in place.
 */
using System;
using NextStep;
using TelnoNo;
using TelnoNo.DataModel;
using TelnoNo.LicensingDistribution;
using TelnoNoUnmanagedLicenses3;
using GLExtras;
using NextStep.Definitions;
using NextStep.eMethods;
using NextStep.eNSGraphics;
using NextStep.eNSHighLevel;
using NextStep.eNSLowLevel;
using NextStep.eNSScriptsData;
using NextStep.eOthers;
using System.Windows.Forms;

namespace TelnoNo.DataModel
{
    public class Designer3DDescription : NSObject
    {
        protected bool _isDecorative;
        protected DesignerDescriptionType _designerDescriptionType;
        protected double _distanceFromEye;
        protected bool _feature;
        protected bool _fill;
        protected float[] _center;
        protected Designer3DDescription _source = null;
        protected RenderSettings _settings;
        private NSObject _nameTag;

        public Designer3DDescription()
        {
        }

        public virtual bool isValidDescription()
        {
            // Valid means exactly one of two things holds: the subtype is "Primitive" or the type
            // is compound. A compound with a named subtype, or a primitive type reporting
            // "Primitive", passes. The base class with both defaults does not.
            return !(this.subtype().isEqualToString(ns("Primitive")) == (type() == DesignerDescriptionType.DescriptionCompound));
        }

        public virtual void reset()
        {
            _source = null;
            // -1 marks a distance that has not been cached yet.
            _distanceFromEye = -1.0;
            _isDecorative = false;
            _feature = false;
            _fill = false;
        }

        public override NSObject init()
        {
            // An invalid combination of type and subtype makes init return null before the base is
            // initialised.
            if (!isValidDescription())
                return null;
            base.init();
            _source = null;
            _distanceFromEye = -1.0;
            _isDecorative = false;
            return this;
        }

        public virtual NSObject setNameTag(NSObject tag)
        {
            _nameTag = tag;
            return this;
        }

        public override void dealloc()
        {
            base.dealloc();
        }

        public virtual void setObject(NSObject obj, NSObject key)
        {
        }

        public virtual NSObject objectForKey(NSObject key)
        {
            return null;
        }

        public virtual void cacheDistanceFromEye(float[] eye)
        {
            this.cacheDistanceFromEye(eye, (Designer3DTransform)null);
        }

        /// <summary>
        /// Takes the description's center, optionally moves it by transform, then differences it
        /// with eye and keeps only the z component as the cached depth.
        /// </summary>
        public virtual void cacheDistanceFromEye(float[] eye, Designer3DTransform transform)
        {
            float[] center = new float[3];
            this.center(ref center);
            if (transform != null)
                transform.applyTo(center);
            FloatMath.ofLength_subVec_fromVec_into(3, center, eye, center);
            this._distanceFromEye = center[2];
        }

        public virtual void center(ref float[] center)
        {
            // Default center of (-1,-1,-1) for descriptions that have no geometry of their own.
            center[0] = center[1] = center[2] = -1.0f;
        }

        public virtual NSObject nameTag()
        {
            return this._nameTag;
        }

        public virtual double distanceFromEye()
        {
            return this._distanceFromEye;
        }

        public virtual NSObject transformed(Designer3DTransform transform)
        {
            return this;
        }

        public virtual void describeTo(IDesignerDescriptionProtocol target)
        {
        }

        public virtual NSArray asPrimitiveArrayInView(IDesigner3DRenderingProtocol view)
        {
            // A description with no expansion stands for itself as its only primitive.
            return NSArray.arrayWithObject(this);
        }

        public virtual DesignerDescriptionType type()
        {
            return DesignerDescriptionType.DescriptionCompound;
        }

        public virtual NSString subtype()
        {
            return ns("Primitive");
        }

        public bool isDecorative()
        {
            return _isDecorative;
        }

        public void setDecorative(bool isDecorative)
        {
            _isDecorative = isDecorative;
        }

        public NSObject makeDecorative()
        {
            _isDecorative = true;
            return this;
        }

        public void setFeature(bool feature)
        {
            _feature = feature;
        }

        public bool feature()
        {
            return _feature;
        }

        public void setFill(bool fill)
        {
            _fill = fill;
        }

        public bool fill()
        {
            return _fill;
        }

        public Designer3DDescription source()
        {
            return _source;
        }

        public void setSource(Designer3DDescription source)
        {
            // The new source is retained before the old one is released, so passing the current
            // source again cannot release it while it is still referenced.
            if (source != null)
                source.retain();
            if (_source != null)
                _source.release();
            _source = source;
        }

        public RenderSettings renderSettings()
        {
            return _settings;
        }

        public virtual void setRenderSettings(RenderSettings renderSettings)
        {
            _settings = renderSettings.copy();
        }

        public virtual void describeBoundsToView(IDesigner3DRenderingProtocol view)
        {
        }

        /// <summary>
        /// Copies the decorative flag, render settings and source from another description so
        /// generated primitives inherit its appearance.
        /// </summary>
        public virtual void isFrom(Designer3DDescription other)
        {
            this.setDecorative(other.isDecorative());
            this.setRenderSettings(other.renderSettings());
            this.setSource(other.source());
        }

        public virtual bool intersectsWithRay(float[] origin, float[] direction, ref float hitDepth)
        {
            return false;
        }

        public void setupFeatureRenderingInView(Designer3DOrientationView view)
        {
            // Fill takes priority here: a filled description gets the fill colour, otherwise the
            // feature size and colour. Example: a featureSize of 2 with a printFactor of 3 gives
            // 6-unit points and lines.
            if (this.fill())
                GLMonitor.Gl.glColor4fv(this._settings.fillColor);
            else
            {
                double printFactor = view.printFactor();
                GLMonitor.Gl.glPointSize((float)(this._settings.featureSize * printFactor));
                GLMonitor.Gl.glLineWidth((float)(this._settings.featureSize * printFactor));
                GLMonitor.Gl.glColor4fv(this._settings.featureColor);
            }
        }

        public void setupFillRenderingInView(Designer3DOrientationView view)
        {
            // The mirror of setupFeatureRenderingInView: here the feature flag takes priority over
            // fill.
            if (this.feature())
            {
                double printFactor = view.printFactor();
                GLMonitor.Gl.glPointSize((float)(this._settings.featureSize * printFactor));
                GLMonitor.Gl.glLineWidth((float)(this._settings.featureSize * printFactor));
                GLMonitor.Gl.glColor4fv(this._settings.featureColor);
            }
            else
                GLMonitor.Gl.glColor4fv(this._settings.fillColor);
        }
    }

    /// <summary>
    /// Builds an arrowhead as three triangles and two lines around a tip point. The points are laid
    /// out along the dimension vector and spread to either side along the extension vector.
    /// </summary>
    public class Designer3DArrowheadDescription : Designer3DDescription
    {
        protected NSPoint _xyScale;
        protected float _flip;

        /// <summary>
        /// Example: a featureSize of 3 gives a factor of 10, so the tip offset is (30,10), the base
        /// (20, about 6.67) and the core (12.5, about 4.17).
        /// </summary>
        private float arrowFactor()
        { return (float)(10.0 * renderSettings().featureSize / 3.0); }
        private NSPoint arrowTipWithFactor(float arrowFactor)
        { return Methods_NS.NSMakePoint(arrowFactor * 3, arrowFactor * 1); }
        private NSPoint arrowBaseWithFactor(float arrowFactor)
        { return Methods_NS.NSMakePoint(arrowFactor * 2.0, arrowFactor * (2.0 / 3.0)); }
        private NSPoint arrowCoreWithFactor(float arrowFactor)
        { return Methods_NS.NSMakePoint(arrowFactor * 5.0 / 4.0, arrowFactor * (5.0 / 12.0)); }

        protected Designer3DTriangleDescription[] __triangles = new Designer3DTriangleDescription[3];
        protected Designer3DLineDescription[] __sides = new Designer3DLineDescription[2];
        /// <summary>
        /// Tip position, spread direction and lengthwise direction, each three floats, copied in by
        /// setTip.
        /// </summary>
        protected float[] _tip = new float[3];
        protected float[] _extension = new float[3];
        protected float[] _dimension = new float[3];

        public Designer3DArrowheadDescription()
        {
        }
        public override void dealloc()
        {
            int i = 0;
            // Releases the child primitives that init created.
            for (i = 0; i < 3; i++)
                __triangles[i].release();
            for (i = 0; i < 2; i++)
                __sides[i].release();
            base.dealloc();
        }
        public override NSObject setNameTag(NSObject nameTag)
        {
            // Keeps the tag on the triangles in step with the arrowhead's own tag.
            for (int i = 0; i < 3; i++)
                __triangles[i].setNameTag(nameTag);
            return base.setNameTag(nameTag);
        }
        public override NSObject init()
        {
            base.init();
            int i = 0;
            for (i = 0; i < 3; i++)
                __triangles[i] = new Designer3DTriangleDescription().init() as Designer3DTriangleDescription;
            for (i = 0; i < 2; i++)
                __sides[i] = new Designer3DLineDescription().init() as Designer3DLineDescription;
            return this;
        }
        public override NSArray asPrimitiveArrayInView(IDesigner3DRenderingProtocol view)
        {
            NSMutableArray primitives = NSMutableArray.array();

            float arrowFactor = this.arrowFactor();
            NSPoint arrowTip = this.arrowTipWithFactor(arrowFactor);
            NSPoint arrowBase = this.arrowBaseWithFactor(arrowFactor);
            NSPoint arrowCore = this.arrowCoreWithFactor(arrowFactor);

            // Scales each offset's x (distance along dimension) and y (spread along extension)
            // separately.
            arrowTip.x *= _xyScale.x;
            arrowBase.x *= _xyScale.x;
            arrowCore.x *= _xyScale.x;
            arrowTip.y *= _xyScale.y;
            arrowBase.y *= _xyScale.y;
            arrowCore.y *= _xyScale.y;

            float[] tip = new float[3];
            float[][] sideA = ExtraMethods.Create2DJaggedFloat(2, 3), //vertices on a line extending right from the tip
                sideB = ExtraMethods.Create2DJaggedFloat(2, 3),
                sideM = ExtraMethods.Create2DJaggedFloat(2, 3)  /* midpoints of the lines connecting the vertices on a side */;

            FloatMath.ofLength_copyVec_into(3, this._tip, tip);
            // Each of the three point pairs starts at the tip plus dimension times that pair's x
            // offset; _flip multiplies only this step, so a negative flip puts the pairs on the
            // other side of the tip.
            FloatMath.ofLength_scaleVec_by_andAdd_into(3, this._dimension, arrowBase.x * _flip, tip, sideA[0]);
            FloatMath.ofLength_copyVec_into(3, sideA[0], sideA[1]);
            FloatMath.ofLength_scaleVec_by_andAdd_into(3, this._dimension, arrowTip.x * _flip, tip, sideB[0]);
            FloatMath.ofLength_copyVec_into(3, sideB[0], sideB[1]);
            FloatMath.ofLength_scaleVec_by_andAdd_into(3, this._dimension, arrowCore.x * _flip, tip, sideM[0]);
            FloatMath.ofLength_copyVec_into(3, sideM[0], sideM[1]);

            // Spreads each pair symmetrically: the first point moves +y along extension and the
            // second -y.
            FloatMath.ofLength_scaleVec_by_andAdd_into(3, this._extension, arrowBase.y, sideA[0], sideA[0]);
            FloatMath.ofLength_scaleVec_by_andAdd_into(3, this._extension, -arrowBase.y, sideA[1], sideA[1]);
            FloatMath.ofLength_scaleVec_by_andAdd_into(3, this._extension, arrowTip.y, sideB[0], sideB[0]);
            FloatMath.ofLength_scaleVec_by_andAdd_into(3, this._extension, -arrowTip.y, sideB[1], sideB[1]);
            FloatMath.ofLength_scaleVec_by_andAdd_into(3, this._extension, arrowCore.y, sideM[0], sideM[0]);
            FloatMath.ofLength_scaleVec_by_andAdd_into(3, this._extension, -arrowCore.y, sideM[1], sideM[1]);

            __triangles[0].setVertexA(tip, sideA[0], sideA[1], 2); //The base of the arrowhead
            __triangles[0].setFeature(true);
            primitives.addObject(__triangles[0].makeDecorative());

            // The two outer triangles each join the tip to one core point and the opposite far
            // point, and the two side lines run from the tip to the far points.
            __triangles[1].setVertexA(tip, sideM[0], sideB[1], 7);
            __triangles[1].setFeature(true);
            primitives.addObject(__triangles[1].makeDecorative());

            __sides[0].setPointA(tip, sideB[1]);
            primitives.addObject(__sides[0]);

            __triangles[2].setVertexA(tip, sideB[0], sideM[1], 7);
            primitives.addObject(__triangles[2].makeDecorative());
            __triangles[2].setFeature(true);

            __sides[1].setPointA(tip, sideB[0]);
            primitives.addObject(__sides[1]);

            // The returned array holds this arrowhead's own child objects, which the next call
            // overwrites.
            return primitives;
        }

        public void setTip(float[] tip, float[] extension, float[] dimension, NSPoint scale, float flip)
        {
            // Each copy takes as many floats as the field holds (3), so shorter source arrays
            // throw.
            Array.Copy(tip, this._tip, this._tip.Length);
            Array.Copy(extension, this._extension, this._extension.Length);
            Array.Copy(dimension, this._dimension, this._dimension.Length);
            this._xyScale = scale;
            this._flip = flip;
        }
    }

    public class Designer3DPointDescription : Designer3DDescription
    {
        public virtual void setPoint(float[] point)
        {
            // Copies _point.Length (3) elements, so point needs at least three entries.
            Methods_NS.memcpy(_point, point, _point.Length);
        }
        public virtual NSObject initWithPoint(float[] point)
        {
            base.init();

            setPoint(point);

            return this;
        }
        public override NSObject transformed(Designer3DTransform transform)
        {
            // Moves the stored vertex in place and returns the same object rather than a new one.
            transform.applyTo(_point);
            return this;
        }
        public virtual float[] point()
        {
            return _point;
        }
        public override void describeTo(IDesignerDescriptionProtocol target)
        {
            target.describePoint(this);
        }
        public virtual void center(float[] center)
        {
            // Copies three floats into the caller's array, which must already be allocated.
            Methods_NS.memcpy(center, _point, 3);
        }
        public override void center(ref float[] center)
        {
            this.center(center);
        }
        public override DesignerDescriptionType type()
        {
            return DesignerDescriptionType.DescriptionPoint;
        }
        protected float[] _point = new float[3];
    }

    public class Designer3DBoundsPointDescription : Designer3DPointDescription
    {
        public override DesignerDescriptionType type()
        {
            return DesignerDescriptionType.DescriptionBoundsPoint;
        }
        /// <summary>
        /// Bounds points produce no description and no primitive array, unlike plain points.
        /// </summary>
        public override void describeTo(IDesignerDescriptionProtocol target)
        {
        }
        public override NSArray asPrimitiveArrayInView(IDesigner3DRenderingProtocol view)
        {
            return null;
        }
    }

    public class Designer3DCylinderDescription : Designer3DDescription
    {
        /// <summary>
        /// A granularity of 3 degrees gives 120 segments around each circle.
        /// </summary>
        protected const int GRANULARITY = 3, CYLINDER_SEGMENT_COUNT = (360 / GRANULARITY);
        protected int _axis;
        protected Designer3DTransform _transform;
        private __drawingFlags _drawingFlags;

        /// <summary>
        /// Indexed as [segment][end], one cap triangle per segment on each of the two end circles.
        /// </summary>
        private Designer3DTriangleDescription[][] _caps = (Designer3DTriangleDescription[][])ExtraMethods.Create2DJaggedArrayOfType(typeof(Designer3DTriangleDescription), CYLINDER_SEGMENT_COUNT, 2);

        private Designer3DLineDescription[] _tangents = new Designer3DLineDescription[2];
        private Designer3DQuadDescription[] _sides = new Designer3DQuadDescription[CYLINDER_SEGMENT_COUNT];
        private Designer3DLineDescription[] _circles = new Designer3DLineDescription[CYLINDER_SEGMENT_COUNT], _thickCircles = new Designer3DLineDescription[CYLINDER_SEGMENT_COUNT];

        public static float isin(int angle)
        {
            // Takes whole degrees; for example isin(90) is 1 and icos(90) is about 0.
            return (float)Math.Sin(angle * Math.PI / 180.0);
        }

        public static float icos(int angle)
        {
            return (float)Math.Cos(angle * Math.PI / 180.0);
        }

        public override NSObject init()
        {
            base.init();
            int i = 0;
            // All child primitives are created once here and are reused by every
            // asPrimitiveArrayInView call.
            for (i = 0; i < CYLINDER_SEGMENT_COUNT; i++)
            {
                for (int j = 0; j < 2; j++)
                    _caps[i][j] = (Designer3DTriangleDescription)new Designer3DTriangleDescription().init();
            }

            for (i = 0; i < 2; i++)
                _tangents[i] = (Designer3DLineDescription)new Designer3DLineDescription().init();
            for (i = 0; i < CYLINDER_SEGMENT_COUNT; i++)
                _sides[i] = (Designer3DQuadDescription)new Designer3DQuadDescription().init();
            for (i = 0; i < CYLINDER_SEGMENT_COUNT; i++)
                _circles[i] = (Designer3DLineDescription)new Designer3DLineDescription().init();
            for (i = 0; i < CYLINDER_SEGMENT_COUNT; i++)
                _thickCircles[i] = (Designer3DLineDescription)new Designer3DLineDescription().init();

            return this;
        }

        public override void dealloc()
        {
            int i = 0;
            for (i = 0; i < CYLINDER_SEGMENT_COUNT; i++)
            {
                for (int j = 0; j < 2; j++)
                    _caps[i][j].release();
            }

            for (i = 0; i < 2; i++)
                _tangents[i].release();
            for (i = 0; i < CYLINDER_SEGMENT_COUNT; i++)
                _sides[i].release();
            for (i = 0; i < CYLINDER_SEGMENT_COUNT; i++)
                _circles[i].release();
            for (i = 0; i < CYLINDER_SEGMENT_COUNT; i++)
                _thickCircles[i].release();

            base.dealloc();
        }

        #region backwards copat
        public virtual NSObject initWithAxis(int axis)
        {
            return this.initWithAxis(axis, true, true, true, true, true);
        }
        public virtual NSObject initWithAxis(int axis, bool circles, bool faces)
        {
            return this.initWithAxis(axis, circles, faces, faces, true, true);
        }

        /// <summary>
        /// With circles set this draws only the circles of the first end, with no faces, tangents
        /// or second end.
        /// </summary>
        public virtual NSObject initWithAxis(int axis, bool circles)
        {
            if (!circles)
                return this.initWithAxis(axis);

            return this.initWithAxis(axis, true, false, false, false, false);
        }
        #endregion
        /// <summary>
        /// circles draws the segment outlines, sides the quads joining the two ends, caps the end
        /// triangles, tangents the two silhouette lines, and thick enables the second end.
        /// </summary>
        public virtual NSObject initWithAxis(int axis, bool circles, bool sides, bool caps, bool tangents, bool thick)
        {
            this.init();
            this._axis = axis;
            this._drawingFlags.thick = thick;
            this._drawingFlags.sides = sides;
            this._drawingFlags.caps = caps;
            this._drawingFlags.circles = circles;
            this._drawingFlags.tangents = tangents;
            return this;
        }
        public virtual void setAxis(int axis, bool circles, bool faces, bool tangents)
        {
            this._axis = axis;
            this._drawingFlags.sides = faces;
            this._drawingFlags.caps = faces;
            this._drawingFlags.circles = circles;
            this._drawingFlags.tangents = tangents;
            // This setter always enables the second end.
            this._drawingFlags.thick = true;
        }
        public virtual int axis()
        {
            return this._axis;
        }
        public override NSString subtype()
        {
            return (NSString)"Cylinder";
        }

        public virtual void globalToWindow(float[] point, float[] windowPoint, IDesigner3DRenderingProtocol view)
        {
            // Copies the point, applies the current transform and then the eye transform, and
            // projects the result into window coordinates; the model transform must come before
            // the eye transform.
            Methods_NS.memcpy(windowPoint, point, point.Length);
            view.currentTransform().applyTo(windowPoint);
            view.eyeTransform().applyTo(windowPoint);
            view.projectPoint(windowPoint, windowPoint);
        }

        public override NSArray asPrimitiveArrayInView(IDesigner3DRenderingProtocol view)
        {
            int j;
            // The cylinder runs along _axis; the other two axes follow cyclically, so axis 0 uses
            // 1 and 2 for width and height, and axis 2 uses 0 and 1.
            int sagAxis = _axis, widthAxis = (_axis + 1) % 3, heightAxis = (_axis + 2) % 3;
            float[][][] points = ExtraMethods.Create3DJaggedFloat(2, CYLINDER_SEGMENT_COUNT, 3);
            NSMutableArray primitives = NSMutableArray.array();

            float[][] centers = ExtraMethods.Create2DJaggedFloat(2, 3);
            // The end centers sit in the middle of the unit cube, at 0 and 1 along the cylinder
            // axis.
            centers[0] = new float[] { 0.5f, 0.5f, 0.5f };
            centers[1] = new float[] { 0.5f, 0.5f, 0.5f };
            centers[1][sagAxis] = 1.0f; centers[0][sagAxis] = 0.0f;

            // Without thick only the first end's points are generated.
            int bounds = _drawingFlags.thick ? 2 : 1;

            float[][] nearCircle = ExtraMethods.Create2DJaggedFloat(2, 3), farCircle = ExtraMethods.Create2DJaggedFloat(2, 3);
            float[] diameter = new float[3], diameterNormal = new float[3]; //Only relevant before extrapolating the planar tangents

            float[][] centersInWindow = ExtraMethods.Create2DJaggedFloat(2, 3);
            globalToWindow(centers[0], centersInWindow[0], view);
            globalToWindow(centers[1], centersInWindow[1], view);

            float[] near_far = new float[3];
            FloatMath.ofLength_subVec_fromVec_into(3, centersInWindow[0], centersInWindow[1], near_far);
            {//pin down the diameter normal
                float[] tmp = new float[3] { 0.0f, 0.0f, 1.0f };
                // Crossing with (0,0,1) gives (b,-a,0) for a projected axis (a,b,...), which is
                // the on-screen direction perpendicular to the axis; for (3,4) it is (4,-3).
                FloatMath.crossVec(near_far, tmp, diameterNormal);
            }
            Methods_NS.memcpy(nearCircle[0], centers[0], centers[0].Length);
            Methods_NS.memcpy(nearCircle[1], centers[1], centers[1].Length);
            Methods_NS.memcpy(farCircle[0], centers[0], centers[0].Length);
            Methods_NS.memcpy(farCircle[1], centers[1], centers[1].Length);

            for (j = 0; j < bounds; j++)
            {
                float minDot = float.PositiveInfinity, maxDot = float.NegativeInfinity;
                for (int i = 0; i < CYLINDER_SEGMENT_COUNT; i++)
                {
                    // Each circle has radius 0.5 inside the unit square. Example: i=30 is 90
                    // degrees, giving 1.0 on the width axis and 0.5 on the height axis.
                    points[j][i][sagAxis] = j;
                    points[j][i][widthAxis] = 0.5f * (isin(i * GRANULARITY) + 1.0f);
                    points[j][i][heightAxis] = 0.5f * (icos(i * GRANULARITY) + 1.0f);

                    globalToWindow(points[j][i], diameter, view);
                    FloatMath.ofLength_subVec_fromVec_into(3, diameter, centersInWindow[j], diameter);
                    // Only the x and y components count, so the dot product measures how far the
                    // projected point lies across the axis on screen. The minimum and maximum give
                    // the two silhouette points used for the tangents.
                    float dot = FloatMath.ofLength_dotVec_withVec(2, diameter, diameterNormal);
                    if (dot < minDot)
                    {
                        Methods_NS.memcpy(nearCircle[j], points[j][i], points[j][i].Length);
                        minDot = dot;
                    }
                    if (dot > maxDot)
                    {
                        Methods_NS.memcpy(farCircle[j], points[j][i], points[j][i].Length);
                        maxDot = dot;
                    }
                }
            }

            if (_drawingFlags.tangents)
            {
                _tangents[0].reset();
                _tangents[0].setPointA(nearCircle[0], nearCircle[1]);
                // Tangent lines are moved by the current and eye transforms before being added.
                _tangents[0].transformed(view.currentTransform());
                _tangents[0].transformed(view.eyeTransform());
                primitives.addObject(_tangents[0]);
                _tangents[1].reset();
                _tangents[1].setPointA(farCircle[0], farCircle[1]);
                _tangents[1].transformed(view.currentTransform());
                _tangents[1].transformed(view.eyeTransform());
                primitives.addObject(_tangents[1]);
            }

            if (_drawingFlags.caps)
            {
                for (j = 0; j < bounds; j++)
                {
                    for (int i = 0; i < CYLINDER_SEGMENT_COUNT; i++)
                    {
                        Designer3DTriangleDescription triangle = this._caps[i][j];
                        triangle.reset();
                        // Each cap triangle fans from the end center to consecutive rim points;
                        // the modulo wraps segment 119 back to 0.
                        triangle.setVertexA(centers[j], points[j][i], points[j][(i + 1) % CYLINDER_SEGMENT_COUNT], 5);
                        primitives.addObject(triangle);
                    }
                }
            }

            for (int i = 0; i < CYLINDER_SEGMENT_COUNT; i++)
            {
                int k_ = (i + 1) % (CYLINDER_SEGMENT_COUNT);
                if (_drawingFlags.sides && _drawingFlags.thick)
                {
                    Designer3DQuadDescription quad = _sides[i];
                    quad.reset();
                    // Each quad joins segment i to the next one on both ends, forming the side
                    // wall between the circles.
                    quad.setVertexA(points[0][i], points[1][i], points[1][k_], points[0][k_]);
                    primitives.addObject(quad);
                }

                if (_drawingFlags.circles)
                {
                    Designer3DLineDescription thinCircle = _circles[i];
                    thinCircle.reset();
                    thinCircle.setPointA(points[0][i], points[0][k_]);
                    primitives.addObject(thinCircle);
                }

                if (_drawingFlags.circles && _drawingFlags.thick)
                {
                    Designer3DLineDescription thickCircle = _thickCircles[i];
                    thickCircle.reset();
                    thickCircle.setPointA(points[1][i], points[1][k_]);
                    primitives.addObject(thickCircle);
                }
            }

            // Gives every primitive this cylinder's name tag, including the reused children.
            primitives.makeObjectsPerformSelector(new SEL("setNameTag:"), nameTag());
            return primitives;
        }
    }
}
