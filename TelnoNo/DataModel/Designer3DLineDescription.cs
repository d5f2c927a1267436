/*
 * Describes a line segment as two 3-component vertices kept in a 2×3 array. Transforms act on
 * those vertices. `getVerticesFloatArrayPointer` hands out the same array as `GL_LINES` data with
 * a count of 2.
 */
using NextStep.Definitions;
using NextStep;

namespace TelnoNo.DataModel
{
    public class Designer3DLineDescription : Designer3DDescription
    {
        protected float[][] _vertices = ExtraMethods.Create2DJaggedFloat(2, 3);
        protected int _pushCount;

        public virtual void setPointA(float[] a, float[] b)
        {
            // Only the first three components of each input are taken.
            FloatMath.ofLength_copyVec_into(3, a, _vertices[0]);
            FloatMath.ofLength_copyVec_into(3, b, _vertices[1]);
        }

        public virtual NSObject initWithPointA(float[] a, float[] b)
        {
            init();
            setPointA(a, b);
            return this;
        }

        public override NSObject transformed(Designer3DTransform transform)
        {
            // `pointA` and `pointB` return the stored vertex arrays, so the transform works on the
            // line's own vertices.
            transform.applyTo(pointA());
            transform.applyTo(pointB());
            return this;
        }

        public virtual float[] pointA()
        {
            return _vertices[0];
        }

        public virtual float[] pointB()
        {
            return _vertices[1];
        }

        public override void describeTo(IDesignerDescriptionProtocol target)
        {
            target.describeLine(this);
        }

        public virtual void center(float[] center)
        {
            // The midpoint is (A+B)*0.5, written into a 3-element array that the caller supplies.
            // For example, A=(0,0,0) and B=(2,4,6) give (1,2,3).
            FloatMath.ofLength_addVec_toVec_into(3, pointA(), pointB(), center);
            FloatMath.ofLength_scaleVec_by_into(3, center, 0.5f, center);
        }

        public override DesignerDescriptionType type()
        {
            return DesignerDescriptionType.DescriptionLine;
        }

        public virtual void getVerticesFloatArrayPointer(out float[][] vertices, out int count, out int mode)
        {
            // The internal array is returned, not a copy.
            vertices = _vertices;
            count = 2;
            mode = Constants_NS.GL_LINES;
        }

        public virtual float[][] verticesFloatArrayPointer()
        {
            return _vertices;
        }
    }
}
