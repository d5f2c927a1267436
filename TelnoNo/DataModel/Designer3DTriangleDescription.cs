/*
 * Holds one triangle's three vertices and its per-edge flags. The renderer reaches the triangle
 * through describeTo and reads the live arrays through the pointer getters; quad descriptions
 * split themselves into two of these.
 */
using System;
using NextStep;
using static NextStep.Methods_NS;

namespace TelnoNo.DataModel
{
    //  This is an object containing polygonal (triangular)
    //  data for the display to load and render
    public class Designer3DTriangleDescription : Designer3DDescription 
    {
        protected float[][] _vertices = NextStep.Definitions.ExtraMethods.Create2DJaggedFloat(3, 3);

        private Int32 _edgeMask;

        private bool[] _edgeFlagArray = new bool[3];

        public virtual void setVertexA(float[] a, float[] b, float[] c, Int32 mask) {
            // Copies each argument's full length into a three-float row, so no argument may be
            // longer than three.
            memcpy(_vertices[0], a, a.Length);
            memcpy(_vertices[1], b, b.Length);
            memcpy(_vertices[2], c, c.Length);

            _edgeMask = mask;
            // Flag i is true when bit i of the mask is clear; mask 5 gives false, true, false.
            _edgeFlagArray[0] = (mask & 0x1) == 0;
            _edgeFlagArray[1] = (mask & 0x2) == 0;
            _edgeFlagArray[2] = (mask & 0x4) == 0;
        }

        public virtual NSObject initWithVertexA(float[] a, float[] b, float[] c, Int32 mask) {
            init();
            setVertexA(a, b, c, mask);

            return this;
        }

        public virtual float[] vertexA() => _vertices[0];

        public virtual float[] vertexB() => _vertices[1];

        public virtual float[] vertexC() => _vertices[2];

        public virtual float[] vertexForIndex(Int32 index) => _vertices[index];

        public override NSObject transformed(Designer3DTransform transform) {
            transform.applyTo(_vertices[0]);
            transform.applyTo(_vertices[1]);
            transform.applyTo(_vertices[2]);

            return this;
        }

        public override void describeTo(IDesignerDescriptionProtocol target) => target.describeTriangle(this);

 
        /// <summary>
        /// Mean of the three vertices: (0,0,0), (3,0,0) and (0,3,0) sum to (3,3,0), which the scale
        /// brings to roughly (1,1,0).
        /// </summary>
        public virtual void center(float[] center) {
            FloatMath.ofLength_addVec_toVec_into(3, vertexA(), vertexB(), center);
            FloatMath.ofLength_addVec_toVec_into(3, center, vertexC(), center);
            FloatMath.ofLength_scaleVec_by_into(3, center, 0.33333333333f, center);
        }

        public override NextStep.Definitions.DesignerDescriptionType type() => NextStep.Definitions.DesignerDescriptionType.DescriptionTriangle;
        public virtual Int32 edgeMask() => _edgeMask;
        /// <summary>
        /// Returns the live rows rather than a copy.
        /// </summary>
        public void getVerticiesFloatArrayPointer(out float[][] vertices, out Int32 count, out Int32 mode) {
            vertices = _vertices;
            count    = 3;
            mode     = 4; // GL_TRIANGLES
        }

        public void getEdgeFlagArrayPointer(out bool[] flags) {
            flags = _edgeFlagArray;
        }
        
    }
}
