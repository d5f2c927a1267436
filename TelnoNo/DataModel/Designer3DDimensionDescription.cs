/*
 * Describes a measured distance between two 3D vertices, offset along an extension direction and
 * labelled with text, and turns it into drawable primitives for a given view. init creates six
 * reusable sub-descriptions (two dimension lines, two witness lines, two arrowheads);
 * asPrimitiveArrayInView resets and refills them on every call, and dealloc releases them.
 * setVertexA copies in the geometry and retains the label text, and transformed moves the vertices
 * and rotates the extension in place. The label's name tag is kept apart from this object's own
 * nameTag, which always returns null.
 */
using System;
using NextStep;
using NextStep.Definitions;

namespace TelnoNo.DataModel
{
    public class Designer3DDimensionDescription : Designer3DDescription
    {
        /// <summary>
        /// Vertices are 3D points and _extension is the direction the dimension line is pushed away
        /// from them; setVertexA copies exactly these array lengths.
        /// </summary>
        protected float[] _vertexA = new float[3], _vertexB = new float[3], _extension = new float[3];
        /// <summary>
        /// _position[0] is the label's distance along the vertex-to-vertex direction and
        /// _position[1] is how far the dimension line sits along _extension; witness lines are
        /// drawn only when _position[1] is above zero.
        /// </summary>
        protected float[] _position = new float[2];
        protected NSString _text;
        protected bool _selected;
        protected Designer3DLineDescription _lineA;
        protected Designer3DLineDescription _lineB;
        protected Designer3DLineDescription _witnessA;
        protected Designer3DLineDescription _witnessB;
        protected Designer3DArrowheadDescription _arrowA;
        protected Designer3DArrowheadDescription _arrowB;
        /// <summary>
        /// Passed to the label text description in asPrimitiveArrayInView rather than returned by
        /// nameTag.
        /// </summary>
        protected NSObject __textNameTag = null;

        public override NSObject init()
        {
            base.init();
            _lineA = new Designer3DLineDescription().init() as Designer3DLineDescription;
            _lineB = new Designer3DLineDescription().init() as Designer3DLineDescription;
            _witnessA = new Designer3DLineDescription().init() as Designer3DLineDescription;
            _witnessB = new Designer3DLineDescription().init() as Designer3DLineDescription;
            _arrowA = new Designer3DArrowheadDescription().init() as Designer3DArrowheadDescription;
            _arrowB = new Designer3DArrowheadDescription().init() as Designer3DArrowheadDescription;
            return this;
        }

        /// <summary>
        /// The source arrays must hold at least 3, 3, 3 and 2 floats, because the copy lengths come
        /// from the destination arrays.
        /// </summary>
        public virtual NSObject setVertexA(float[] a, float[] b, float[] ex, float[] position, NSString text, bool selected)
        {
            base.init();
            Methods_NS.memcpy(_vertexA, a, _vertexA.Length);
            Methods_NS.memcpy(_vertexB, b, _vertexB.Length);
            Methods_NS.memcpy(_extension, ex, _extension.Length);
            Methods_NS.memcpy(_position, position, _position.Length);
            // Retaining the new text before releasing the old keeps it alive when the same object
            // is passed in again.
            if (text != null)
                text.retain();
            if (_text != null)
                _text.release();
            _text = text;
            _selected = selected;
            return this;
        }

        /// <summary>
        /// _text is released here and is retained in setVertexA.
        /// </summary>
        public override void dealloc()
        {
            if (_text != null)
                _text.release();
            // These six objects were created in init and are reused across every
            // asPrimitiveArrayInView call.
            _lineA.release();
            _lineB.release();
            _witnessA.release();
            _witnessB.release();
            _arrowA.release();
            _arrowB.release();
            base.dealloc();
        }

        public override NSObject nameTag()
        {
            return null;
        }
        public override NSObject setNameTag(NSObject nameTag)
        {
            __textNameTag = nameTag;
            return this;
        }

        public virtual float[] vertexA()
        {
            return _vertexA;
        }

        public virtual float[] vertexB()
        {
            return _vertexB;
        }

        public virtual float[] extension()
        {
            return _extension;
        }

        public virtual float[] position()
        {
            return _position;
        }
        public virtual bool selected()
        {
            return _selected;
        }
        public virtual NSString text()
        {
            return _text;
        }

        /// <summary>
        /// Vertices get the full transform, but the extension is a direction, so only the rotation
        /// is applied; the arrays change in place and this object is returned.
        /// </summary>
        public override NSObject transformed(Designer3DTransform transform)
        {
            transform.applyTo(_vertexA);
            transform.applyTo(_vertexB);
            transform.applyRotationTo(_extension);
            return this;
        }

        public override NSString subtype()
        {
            return NSObject.ns("Dimension");
        }
        /// <summary>
        /// For example, a featureSize of 3 gives a factor of 10.
        /// </summary>
        public float arrowFactor()
        {
            return 10f * renderSettings().featureSize / 3f;
        }
        /// <summary>
        /// The tip is three factors long and one factor wide, so a factor of 10 gives (30, 10).
        /// </summary>
        public NSPoint arrowTipWithFactor(float arrowFactor)
        {
            return Methods_NS.NSMakePoint(arrowFactor * 3, arrowFactor * 1);
        }
        /// <summary>
        /// Returns null when nothing can be drawn; otherwise the label, up to two dimension-line
        /// segments, two arrowheads and, for a positive offset, two witness lines.
        /// </summary>
        public override NSArray asPrimitiveArrayInView(IDesigner3DRenderingProtocol view)
        {
            NSMutableArray primitiveArray = NSMutableArray.array();
            float[][] witnessStarts = ExtraMethods.Create2DJaggedFloat(2, 3);
            float[][] witnessEnds = ExtraMethods.Create2DJaggedFloat(2, 3);
            float[] newStart = new float[3];
            float[] newEnd = new float[3];
            float alongOffset, alongEnd;
            float[] _labelAlong = new float[3];
            float[] along = new float[3];
            float[] perp = new float[3];
            float[] labelEnd = new float[3];
            float alongSize = 1;
            float[] lengthen = new float[3];
            float[] normalizedAlong = new float[3];
            float length;
            float alongLength;
            float[] _tangent = null;

            float[] _lab = null;

            float _arrowFactor = arrowFactor();
            NSPoint arrowTip = arrowTipWithFactor(_arrowFactor);
            bool fitsBetween = true, fitsBetweenMinusArrows = true;
            bool fitLabelHorizontally = true;
            bool extendA = false, extendB = false, outRangeA = false, outRangeB = false;
            bool flipout = false;
            float[] out1OfVertAB = new float[3], out2OfVertAB = new float[3];
            _tangent = vertexA();
            _lab = vertexB();
            float[] _ex = extension();
            float[] _pos = position();
            // Both vertices are projected to the screen, and the 2D length of their difference
            // decides whether there is room to draw; under 3 pixels nothing is drawn.
            view.projectPoint(_tangent, out1OfVertAB);
            view.projectPoint(_lab, out2OfVertAB);
            FloatMath.ofLength_subVec_fromVec_into(3, out1OfVertAB, out2OfVertAB, perp);
            length = (float)FloatMath.ofLength_lengthOfVec(2, perp);
            if (length < 3.0f)
                return null;
            // Only the first two components are normalized, giving the on-screen direction of the
            // line for measuring the label.
            FloatMath.ofLength_normalizeVec_into(2, perp, perp);

            // The model-space span; if the vertices coincide there is no direction to measure
            // along, so nothing is drawn.
            FloatMath.ofLength_subVec_fromVec_into(3, _tangent, _lab, lengthen);
            alongLength = (float)FloatMath.ofLength_lengthOfVec(3, lengthen);
            if (alongLength < 0.0001f)
                return null;

            FloatMath.ofLength_normalizeVec_into(3, lengthen, normalizedAlong);

            // newStart and newEnd are the vertices pushed _pos[1] units along the extension; the
            // dimension line runs between them.
            FloatMath.ofLength_scaleVec_by_andAdd_into(3, _ex, _pos[1], _tangent, newStart);
            FloatMath.ofLength_scaleVec_by_andAdd_into(3, _ex, _pos[1], _lab, newEnd);

            // The label counts as fitting when the screen length exceeds two arrow lengths, e.g.
            // over 60 pixels for a factor of 10.
            fitLabelHorizontally = length > arrowTip.x * 2;
            // Scaling by _pos[0]/alongLength places the label anchor _pos[0] model units from
            // newStart.
            FloatMath.ofLength_scaleVec_by_andAdd_into(3, lengthen, (_pos[0] / alongLength), newStart, _labelAlong);
            Designer3DTextDescription _textDescription = Designer3DTextDescription.makeWithText(text(), _labelAlong);
            _textDescription.setRenderSettings(renderSettings());
            _textDescription.setGraphicToRecordPositionFor((DesignerGraphic)__textNameTag);
            _textDescription.setNameTag(__textNameTag);
            if (selected())
                _textDescription.setBorderColor(view.viewingData().selectedDimensionsColor());

            if (view.isOpenGLView())
                (view as Designer3DView).fixupTextDescription(_textDescription);
            float[] stringOffsets = new float[2];
            int i;
            // Each pass projects one diagonal of the label frame, padded by 5, onto the screen
            // direction; the second pass flips the height. A 40x10 frame becomes 45x15, and with a
            // horizontal line both offsets are 45.
            for (i = 0; i < 2; i++)
            {
                float[] effSize = new float[2];
                NSSize frameSize = _textDescription.frameSize();
                frameSize.width += 5;
                frameSize.height += 5;

                effSize[0] = (float)(frameSize.width / view.printFactor());
                effSize[1] = (float)(((i != 0 ? -1 : 1) * frameSize.height) / view.printFactor());
                stringOffsets[i] = Math.Abs(FloatMath.ofLength_dotVec_withVec(2, perp, effSize));
                if (stringOffsets[i] * view.printFactor() > length)
                    fitsBetween = false;
                if (stringOffsets[i] * view.printFactor() > length - arrowTip.x * 2)
                    fitsBetweenMinusArrows = false;
            }
            // A label that is too wide for the line yet placed between the vertices cannot be
            // drawn.
            if (!fitsBetween)
                if ((_pos[0] > 0.0f && (_pos[0] < alongLength)))
                    return null;

            // The wider extent is split evenly on both sides of _pos[0] and converted from pixels
            // to model distance to find where the label starts and ends along the line.
            float offset = Math.Max(stringOffsets[0], stringOffsets[1]);

            alongOffset = (float)(_pos[0] + view.distanceForPixels(-offset / 2, _labelAlong, normalizedAlong));
            alongEnd = (float)(_pos[0] + view.distanceForPixels(offset / 2, _labelAlong, normalizedAlong));
            // When the arrows do not fit inside, they point outward (alongSize -1) and the segment
            // ends are swapped; the line is extended on whichever side the label lies beyond.
            if (!fitLabelHorizontally)
            {
                alongSize = -1;
                if (_pos[0] < 0.0f)
                    extendB = true;
                flipout = true;
                if (_pos[0] > alongLength)
                    extendA = true;
                flipout = true;
            }
            else
            {
                // A label outside the vertex range suppresses the dimension-line segment on that
                // side.
                if ((_pos[0] < 0.0f))
                    outRangeA = true;
                if (_pos[0] > alongLength)
                    outRangeB = true;
            }

            // A label between the vertices that leaves no room for the arrows forces both arrows
            // outward with 15-pixel extensions on both sides.
            if (!fitsBetweenMinusArrows && ((_pos[0] > 0.0f && (_pos[0] < alongLength))))
            {
                alongSize = -1;
                extendA = extendB = true;
                outRangeA = outRangeB = false;
            }
            if (flipout)
            {
                float swap;
                swap = alongOffset;
                alongOffset = alongEnd;
                alongEnd = swap;
            }
            // Extensions reach 15 pixels past the vertex, converted to model units at that point.
            if (extendA && !outRangeA)
                alongOffset = (float)(view.distanceForPixels(-15, newStart, normalizedAlong));
            if (extendB && !outRangeB)
                alongEnd = (float)(alongLength + view.distanceForPixels(15, newEnd, normalizedAlong));

            primitiveArray.addObject(_textDescription);
            // These are the points where the segments from newStart and newEnd stop short of the
            // label.
            FloatMath.ofLength_scaleVec_by_andAdd_into(3, lengthen, alongOffset / alongLength, newStart, along);
            FloatMath.ofLength_scaleVec_by_andAdd_into(3, lengthen, alongEnd / alongLength, newStart, labelEnd);
            if (!outRangeA)
            {
                _lineA.reset();
                _lineA.setPointA(newStart, along);
                primitiveArray.addObject(_lineA.makeDecorative());
            }
            if (!outRangeB)
            {
                _lineB.reset();
                _lineB.setPointA(newEnd, labelEnd);
                primitiveArray.addObject(_lineB.makeDecorative());
            }
            // The arrowheads sit on newStart and newEnd, scaled by the model size of one pixel
            // along each axis; arrow B takes the opposite sign so the pair point toward or away
            // from each other together.
            _arrowA.reset();
            _arrowA.setTip(newStart, _ex, lengthen, Methods_NS.NSMakePoint(
            view.distanceForPixels(1, newStart, lengthen),
            view.distanceForPixels(1, newStart, _ex)), alongSize);
            primitiveArray.addObject(_arrowA);
            _arrowB.reset();
            _arrowB.setTip(newEnd, _ex, lengthen, Methods_NS.NSMakePoint(
            view.distanceForPixels(
            1, newEnd, lengthen), view.distanceForPixels(1, newEnd, _ex)), 0 - alongSize);
            primitiveArray.addObject(_arrowB);
            // Witness lines run from 8 pixels past each vertex to 8 pixels past the matching
            // offset point, measured along the extension.
            if (_pos[1] > 0)
            {
                float through;
                through = (float)view.distanceForPixels(8, _tangent, _ex);
                FloatMath.ofLength_scaleVec_by_andAdd_into(3, _ex, through, _tangent, witnessStarts[0]);
                through = (float)view.distanceForPixels(8, _lab, _ex);
                FloatMath.ofLength_scaleVec_by_andAdd_into(3, _ex, through, _lab, witnessEnds[0]);
                through = (float)view.distanceForPixels(8, newStart, _ex);
                FloatMath.ofLength_scaleVec_by_andAdd_into(3, _ex, through, newStart, witnessStarts[1]);
                through = (float)view.distanceForPixels(8, newEnd, _ex);
                FloatMath.ofLength_scaleVec_by_andAdd_into(3, _ex, through, newEnd, witnessEnds[1]);
                _witnessA.reset();
                _witnessA.setPointA(witnessStarts[0], witnessStarts[1]);
                primitiveArray.addObject(_witnessA.makeDecorative());
                _witnessB.reset();
                _witnessB.setPointA(witnessEnds[0], witnessEnds[1]);
                primitiveArray.addObject(_witnessB.makeDecorative());
            }
            return primitiveArray;
        }

    }
}
