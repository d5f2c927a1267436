/*
 * Describes a text label for the 3D display, anchored in one of three ways: at a fixed screen
 * point, centred on a 3D point, or inside a quad. The anchor is boxed in _where with a type chosen
 * by encodingForPlacement, and the accessors check _placement before unboxing it. quadInView turns
 * a point anchor into a screen-aligned quad sized to the text. decideQuadInView stores that quad,
 * so the label is quad-anchored from then on. Font attributes are built on demand and cached
 * against a font size, and they are dropped when the font, the render settings or the view font
 * size changes.
 */
using System;
using NextStep;
using NextStep.Definitions;
using static System.Math;
using static TelnoNo.DataModel.Designer3DTransform;
using static NextStep.Methods_NS;
using static NextStep.Constants_NS;
using static NextStep.Definitions.DescriptionTextPlacement;

namespace TelnoNo.DataModel
{
    public class Designer3DTextDescription : Designer3DDescription
    {
        protected NSString _text;
        protected DescriptionTextPlacement _placement;
        /// <summary>
        /// Boxed anchor that matches _placement: an NSPoint, a three-float array or the quad
        /// object. It is replaced rather than mutated when the anchor moves.
        /// </summary>
        protected NSValue _where;
        protected NextStep.Definitions.NSRect _fitBounds;
        protected NSColor _borderColor;
        protected NSColor _boxColor;
        protected NSFont _font;

        /// <summary>
        /// Font size requested by the view; a value at or near zero counts as unset.
        /// </summary>
        protected float __fontSize;
        protected NSDictionary __textAttributes;
        /// <summary>
        /// Size the cached __textAttributes were built for, compared against requested sizes to
        /// decide whether to rebuild.
        /// </summary>
        protected float __textAttribsFontSize;
        protected NSObject __uniqueKey;

        /// <summary>
        /// Stored inverted: the default false means the label draws as a sprite.
        /// </summary>
        private bool __drawTransformed;
        private DesignerGraphic __recordPositionFor;
        private bool __onlyRecordPosition;

        /// <summary>
        /// Maps a placement to the type its anchor data is boxed as; an unrecognised placement
        /// gives typeof(void).
        /// </summary>
        public static Type encodingForPlacement(DescriptionTextPlacement placement) {
            switch (placement) {
                case PlacedOnScreen:
                    return typeof(NextStep.Definitions.NSPoint);
                    //  text is placed beside a point on the screen
                    //  i.e., point is constant between frames
                    //  (objects are encoded as (NSPoint){ x, y})
 
                case CenteredOnPoint:
                    return typeof(float[]);
                    //  text is placed in the center of the quad projected
                    //  from the 3d point onto the screen (found automatically)
                    //  (objects are encoded as (float[3]){ x, y, z })
 
                case InQuad:
                    return typeof(NSObject);
                    //  text is placed inside the quad that's specified
                    //  it scales according to the vertices of the quad
            }
            //  error?
            return typeof(void);
        }

        public virtual NSObject initWithText(NSObject text,
                                             DescriptionTextPlacement placement,
                                             object data) {
            base.init();
            if (this == null)
                return null;

            var encoding = encodingForPlacement(placement);
            _placement = placement;

            // The text is retained and later released in dealloc. The anchor is not retained here,
            // so for InQuad the caller must already have retained the quad, as makeWithText(text,
            // quad) does.
            _text = text.retain() as NSString;
            _where = new NSValue().initWithBytes(data, encoding);

            // No fit bounds, colours or font yet; with no font, attribute building uses the system
            // font.
            _fitBounds = NSZeroRect;
            _borderColor = null;
            _boxColor = null;
            _font = null;

            return this;
        }

        /// <summary>
        /// Drops both cached objects, so the next textAttributesWithFontSize or objectForCacheKey
        /// call rebuilds them from the current font and settings.
        /// </summary>
        public void __invalidateTextAttributes() {
            if (__textAttributes != null) {
                __textAttributes.release();
                __textAttributes = null;
            }

            if (__uniqueKey != null) {
                __uniqueKey.release();
                __uniqueKey = null;
            }
        }

        public object objectForCacheKey() {
            // Built once from the text, the font name and size, and the four feature colour
            // components, then reused until __invalidateTextAttributes clears it. With no font
            // set, the name slot gets null and the size slot 0.
            if (__uniqueKey == null)
                __uniqueKey = new NSString().initWithFormat(
                           "{0}-{1}-{2}-{3}-{4}-{5}-{6}",
                                 _text,
                                 _font != null ? _font.fontName() : null,
                                 _font != null ? _font.pointSize() : 0,
                                 _settings.featureColor[0],
                                 _settings.featureColor[1],
                                 _settings.featureColor[2],
                                 _settings.featureColor[3]);

            return __uniqueKey;
        }


        // CONVENIENCE CONSTRUCTOR METHODS //
        public static Designer3DTextDescription makeWithText(NSString text, float[] point) => new Designer3DTextDescription().initWithText(text, CenteredOnPoint, point).autorelease() as Designer3DTextDescription;

        public static Designer3DTextDescription makeWithText(NSString text, NextStep.Definitions.NSPoint point) => new Designer3DTextDescription().initWithText(text, PlacedOnScreen, point).autorelease() as Designer3DTextDescription;

        public static Designer3DTextDescription makeWithText(NSString text, Designer3DQuadDescription quad)
        {
            // Balanced by the quad().release() in dealloc.
            quad.retain();

            return new Designer3DTextDescription().initWithText(text, InQuad, quad).autorelease() as Designer3DTextDescription;
        }
        /// <param name="target">A receiver of messages to draw</param>
        public override void describeTo(IDesignerDescriptionProtocol target) => target.describeText(this);

        public virtual DescriptionTextPlacement placement() => _placement;
        public virtual NSString text() => _text;

        /// <summary>
        /// Copies the stored point into the caller's three-float array only for CenteredOnPoint.
        /// For other placements the array is left as it was and false is returned.
        /// </summary>
        public virtual bool get3DPoint(float[] point) {
            if (_placement == CenteredOnPoint) {
                var p = (float[])_where.getValue();

                point[0] = p[0];
                point[1] = p[1];
                point[2] = p[2];

                return true;
            }

            return false;
        }

        /// <summary>
        /// Gives (0,0) for any placement other than PlacedOnScreen.
        /// </summary>
        public virtual NextStep.Definitions.NSPoint screenPoint() {
            var p = NSMakePoint(0, 0);
            if (_placement == PlacedOnScreen) {
                p = (NextStep.Definitions.NSPoint)_where.getValue();
            }
            return p;
        } 

        public virtual Designer3DQuadDescription quad() {
            // The quad is unboxed without a retain and stamped with this description's nameTag
            // each time it is fetched.
            if (_placement == InQuad) return (_where.nonretainedObjectValue() as Designer3DQuadDescription).setNameTag(nameTag()) as Designer3DQuadDescription;
            else                          return null;
        }
        public NextStep.Definitions.NSRect fitBounds() => _fitBounds;
        public void setFitBounds(NextStep.Definitions.NSRect fitBounds) => _fitBounds = fitBounds;
        public override void dealloc() {
            // Releases the quad retained by makeWithText or by decideQuadInView.
            if (_placement == InQuad) quad().release();

            if (_borderColor != null) _borderColor.release();
            if (_boxColor != null) _boxColor.release();

            _text.release();
            _where.release();

            if (__recordPositionFor != null) __recordPositionFor.release();

            base.dealloc();
        }

        public override void center(ref float[] center) {
            if (_placement == InQuad) quad().center(ref center);
            else                          base.center(ref center);
        }

        public override NSObject transformed(Designer3DTransform transform) {
            // A quad anchor is moved in place, so everything sharing that quad sees the change. A
            // point anchor is transformed as a copy and re-boxed, because _where holds a value. A
            // screen anchor is left alone.
            if (_placement == InQuad) quad().transformed(transform);
 
            else if (_placement == CenteredOnPoint) {
                var p = new float[3];
                get3DPoint(p);
                transform.applyTo(p);

                _where.release();
                _where = new NSValue().initWithBytes(p, encodingForPlacement(CenteredOnPoint));
            }
            return this;
        }

        public override NextStep.Definitions.DesignerDescriptionType type() => NextStep.Definitions.DesignerDescriptionType.DescriptionText;

        /// <summary>
        /// Uses the stored 3D point. For placements other than CenteredOnPoint that point stays
        /// zero, but the overload below does not use it for them.
        /// </summary>
        public virtual Designer3DQuadDescription quadInView(IDesigner3DRenderingProtocol view, NextStep.Definitions.NSSize size) {
            var projected = new float[3];
            get3DPoint(projected);

            return quadInView(view, size, 0.9f, projected);
        }

        public virtual Designer3DQuadDescription quadInView(IDesigner3DRenderingProtocol view, NextStep.Definitions.NSSize size, float floatDepth, float[] point) {
            if (placement() == InQuad) return quad();
            else if (placement() == CenteredOnPoint) {
                var center = new float[3];
                float[][] quad = ExtraMethods.Create2DJaggedFloat(4, 3);
                var projectedQuad = ExtraMethods.Create2DJaggedFloat(4, 3);

                int w  = (int)Floor(size.width  + 0.5f),
                    h  = (int)Floor(size.height + 0.5f),
                    ii = 0;

                // The anchor point is projected into window coordinates, and its depth becomes the
                // depth of all four corners.
                view.projectPoint(point, center);
                
                {
                    var dist = new float[3];
                    // Integer halves split odd sizes unevenly. For w = 11 and h = 7 the corners
                    // run from x = -5 to +6 and from y = -3 to +4 around the centre, spanning
                    // exactly 11 by 7.
                    dist[0] = -w / 2;
                    dist[1] = (h + 1) / 2;
                    dist[2] = 0;
                    FloatMath.ofLength_addVec_toVec_into(3, dist, center, quad[0]);
                    
                    dist[0] = (w + 1) / 2;
                    dist[1] = (h + 1) / 2;
                    dist[2] = 0;
                    FloatMath.ofLength_addVec_toVec_into(3, dist, center, quad[1]);
 
                    dist[0] = (w + 1) / 2;
                    dist[1] = -h / 2;
                    dist[2] = 0;
                    FloatMath.ofLength_addVec_toVec_into(3, dist, center, quad[2]);
                    
                    dist[0] = -w / 2;
                    dist[1] = -h / 2;
                    dist[2] = 0;
                    FloatMath.ofLength_addVec_toVec_into(3, dist, center, quad[3]);
                }

                for (ii = 0; ii < 4; ii++) {
                    // Only x and y are floored, which snaps the corners to whole pixels and keeps
                    // their depth. Each corner then goes through projectWindowCoordinates into the
                    // result.
                    FloatMath.ofLength_floor_into(2, quad[ii], quad[ii]);
                    view.projectWindowCoordinates(quad[ii], projectedQuad[ii]);
                }

                return (new Designer3DQuadDescription().initWithVertexA(
                           projectedQuad[0],
                           projectedQuad[1],
                           projectedQuad[2],
                           projectedQuad[3]).autorelease() as Designer3DQuadDescription)
                        .setNameTag(nameTag()) as Designer3DQuadDescription;
            }
            else {
                // Screen-point case: the point is the corner with the smallest x and y, and the
                // quad extends by the floored size. For point (10,20) and size 30.7 by 12.2, the
                // corners are (10,32), (40,32), (40,20) and (10,20) at z 0.0005 before projection.
                var center00 = new float[3];
                var quad00 = ExtraMethods.Create2DJaggedFloat(4, 3);
                var projectedQuad00 = ExtraMethods.Create2DJaggedFloat(4, 3);
                var p = screenPoint();

                center00[0] = p.x;
                center00[1] = p.y;
                center00[2] = 0.0005f;

                size.width = (float)Floor(size.width);
                size.height = (float)Floor(size.height);

                {
                    var dist00 = new float[3];
                    dist00[0] = 0;
                    dist00[1] = size.height;
                    dist00[2] = 0;
                    FloatMath.ofLength_addVec_toVec_into(3, dist00, center00, quad00[0]);

                    dist00[0] = size.width;
                    dist00[1] = size.height;
                    dist00[2] = 0;
                    FloatMath.ofLength_addVec_toVec_into(3, dist00, center00, quad00[1]);

                    dist00[0] = size.width;
                    dist00[1] = 0;
                    dist00[2] = 0;
                    FloatMath.ofLength_addVec_toVec_into(3, dist00, center00, quad00[2]);

                    dist00[0] = 0;
                    dist00[1] = 0;
                    dist00[2] = 0;
                    FloatMath.ofLength_addVec_toVec_into(3, dist00, center00, quad00[3]);
                }
                for (int i = 0; i < 4; i++) {
                    FloatMath.ofLength_floor_into(2, quad00[i], quad00[i]);
                    view.projectWindowCoordinates(quad00[i], projectedQuad00[i]);
                }

                return (new Designer3DQuadDescription().initWithVertexA(
                            projectedQuad00[0],
                            projectedQuad00[1],
                            projectedQuad00[2],
                            projectedQuad00[3]).autorelease() as Designer3DQuadDescription)
                        .setNameTag(nameTag()) as Designer3DQuadDescription;
            }
        }

        public virtual void decideQuadInView(IDesigner3DRenderingProtocol view, NextStep.Definitions.NSSize size) {
            // Freezes the current screen quad into the description. The new quad is retained so it
            // outlives its autorelease, balanced in dealloc. Placement becomes InQuad, so later
            // quadInView calls return this quad unchanged and transformed moves it.
            if (placement() != InQuad) {
                //  taken from quadInView(...)
                var center = new float[3];
                get3DPoint(center);
                var q = quadInView(view, size, 0.9f, center);
                _where.release();
                _where = new NSValue().initWithBytes(q.retain(), encodingForPlacement(InQuad));
                _placement = NextStep.Definitions.DescriptionTextPlacement.InQuad;
            }
        }

        public void setBorderColor(NSColor borderColor) {
            // The argument must not be null, since retain is called on it unconditionally.
            if (_borderColor != null) _borderColor.release();
            borderColor.retain();
            _borderColor = borderColor;
        }

        public void setBoxColor(NSColor boxColor) {
            if (_boxColor != null) _boxColor.release();
            boxColor.retain();
            _boxColor = boxColor;
        }

        /// <summary>
        /// Also drops the cached attributes, because the font is part of both the attribute
        /// dictionary and the cache key.
        /// </summary>
        public void setFont(NSFont font) {
            if (_font != null) _font.release();
            font.retain();
            _font = font;
            __invalidateTextAttributes();
        }

        public NSFont   font()        => _font;
        public NSColor  boxColor()    => _boxColor;
        public NSColor  borderColor() => _borderColor;
        public bool     drawsAsSprite()      => !__drawTransformed;
        public DesignerGraphic graphicToRecordPositionFor() => __recordPositionFor;
        public bool onlyRecordsPositionForGraphic() => __onlyRecordPosition;
        public void setGraphicToRecordPositionFor(DesignerGraphic graphic) {
            // Retaining the new graphic before releasing the old one keeps it alive when the same
            // graphic is set again; null clears the link.
            if (graphic != null) graphic.retain();
            if (__recordPositionFor != null) __recordPositionFor.release();
            __recordPositionFor = graphic;
        }

        public void setOnlyRecordsPositionForGraphic(bool justRecord) => __onlyRecordPosition = justRecord;

        public void setDrawsAsSprite(bool drawFlat) => __drawTransformed = !drawFlat;

        public void getGraphicToRecordPositionFor(out DesignerGraphic graphic, ref bool justRecord) {
            graphic     = __recordPositionFor;
            justRecord  = __onlyRecordPosition;
        }

        public override void setRenderSettings(NextStep.Definitions.RenderSettings renderSettings) {
            base.setRenderSettings(renderSettings);
            __invalidateTextAttributes();
        }

        public void setFontSizeInView(float fontSize) {
            __fontSize = fontSize;
            // The cache is dropped only when the new size differs by more than float.Epsilon from
            // the size it was built for.
            if (Abs(__textAttribsFontSize - __fontSize) > float.Epsilon)
                __invalidateTextAttributes();
        }

        public float fontSizeInView() => __fontSize;

        //  Precondition: fontSize > 0.0f           (by instituting a choice of default values)
        //  Postcondition: result->[@"color"] != nil
        //                 result->[@"font"] != nil
        public NSDictionary textAttributesWithFontSize(float fontSize) {
            // Size fallback order: the argument, then the view size, then the font's own point
            // size, and the last step needs a font. With argument 0 and view size 14, the size
            // used is 14.
            if (fontSize <= float.Epsilon)
                fontSize = __fontSize;

            if (fontSize <= float.Epsilon)
                fontSize = _font.pointSize();    //  fallback after trying fontSize

            if (__textAttributes == null
             || Abs(__textAttribsFontSize - fontSize) > float.Epsilon) {
                 __textAttribsFontSize = fontSize;

                 if (__textAttributes != null)
                     __textAttributes.release();

                 // The colour comes from the render settings' feature colour. The font is the set
                 // font's name at the chosen size, or the system font when none is set.
                 __textAttributes = new NSDictionary().initWithObjectsAndKeys(
                                                      NSColor.colorWithDeviceRed(
                                                                _settings.featureColor[0],
                                                                _settings.featureColor[1],
                                                                _settings.featureColor[2],
                                                                _settings.featureColor[3]),
                                                                NSForegroundColorAttributeName,
                                          _font != null
                                          ? NSFont.fontWithName(_font.fontName(), fontSize)
                                          : NSFont.systemFontOfSize(fontSize),
                                                                NSFontAttributeName);
            }
            // Retain plus autorelease lets the caller keep the dictionary until the pool drains,
            // even if the cache is invalidated and released meanwhile.
            return __textAttributes.retain().autorelease() as NSDictionary;
        }

        //  Does nothing if no font size has been set
        public NSDictionary textAttributes() {
            // Unlike textAttributesWithFontSize there is no fallback here: without a view font
            // size the result is null.
            NSDictionary result = null;
            if (__fontSize > float.Epsilon)
                if (__textAttributes == null || Abs(__fontSize - __textAttribsFontSize) > float.Epsilon)
                    result = textAttributesWithFontSize(__fontSize);
                else
                    result = __textAttributes;

            if ((bool)result)
                return result;
            return null;
        }

        public NextStep.Definitions.NSSize frameSize() {
            // Passing 0 selects the fallback chain. The measured size gets 4 added to each
            // dimension and is rounded up, so 52.3 by 15.1 becomes 57 by 20.
            var size = text().sizeWithAttributes(textAttributesWithFontSize(0));
            size.width  += 4;
            size.height += 4;

            size.width  = (float)Ceiling(size.width);
            size.height = (float)Ceiling(size.height);

            return size;
        }
    }
}
