/*
 * Describes a four-corner polygon for the display, keeping its corners as rows of three floats
 * that initWithVertexA fills and the accessors and raw-array getters read back. transformed and
 * center work on those rows directly, so a transform moves the quad itself rather than a copy.
 * asPrimitiveArrayInView splits the quad into two triangle descriptions whose edge masks hide the
 * shared diagonal. The primitive mode set at init, or later by setOpenGLPrimitiveMode, travels
 * with the vertex array to the renderer.
 */
using System;
using NextStep;
using static System.Math;
using static NextStep.Methods_NS;
using static NextStep.Constants_NS;

namespace TelnoNo.DataModel
{
    public class Designer3DQuadDescription : Designer3DDescription {
        protected UInt32 __vertexCount;
        protected Int32 __primitiveMode;

        /// <summary>
        /// Copies values into the existing rows, and each row's length decides how many. So init
        /// must have run first, and each argument needs at least as many elements as a row, which
        /// is three after initWithVertexCount.
        /// </summary>
        public void setVertexA(float[] a, float[] b, float[] c, float[] d) {
            memcpy(__vertices[0], a, __vertices[0].Length);
            memcpy(__vertices[1], b, __vertices[1].Length);
            memcpy(__vertices[2], c, __vertices[2].Length);
            memcpy(__vertices[3], d, __vertices[3].Length);
        }

        public NSObject initWithVertexCount(UInt32 count) {
            base.init();
            __vertices = NextStep.Definitions.ExtraMethods.Create2DJaggedFloat((int)count, 3);
            __vertexCount = count;
            __primitiveMode = 7; // GL_QUADS

            return this;
        }

        public override NSObject init() =>  initWithVertexCount(4);
            
        

        public virtual NSObject initWithVertexA(float[] a, float[] b, float[] c, float[] d)
        {
            init();
            setVertexA(a, b, c, d);

            return this;
        }

        public override void dealloc() => base.dealloc();

        public virtual float[] vertexA() => __vertices[0];

        public virtual float[] vertexB() => __vertices[1];

        public virtual float[] vertexC() => __vertices[2];

        public virtual float[] vertexD() => __vertices[3];

        public virtual float[] vertexForIndex(int index) => __vertices[index];

        public virtual float[] setVertex(float vertex, int index) => __vertices[index];

        public override void describeTo(IDesignerDescriptionProtocol target) => target.describeQuad(this);

        public override NextStep.Definitions.DesignerDescriptionType type() => NextStep.Definitions.DesignerDescriptionType.DescriptionQuad;

        public override NSObject transformed(Designer3DTransform transform) {
            transform.applyTo(__vertices[0]);
            transform.applyTo(__vertices[1]);
            transform.applyTo(__vertices[2]);
            transform.applyTo(__vertices[3]);

            return this;
        }

        /// <summary>
        /// Triangle ABC gets mask 4 and triangle ACD mask 1. In the triangle class a set bit clears
        /// an edge flag, with edge i taken as the edge leaving vertex i. So ABC loses its C-to-A
        /// edge and ACD its A-to-C edge, and only the quad's four outer edges keep their flags.
        /// </summary>
        public override NSArray asPrimitiveArrayInView(IDesigner3DRenderingProtocol view)
        {
            NSMutableArray a = NSMutableArray.array();
            a.addObject(new Designer3DTriangleDescription().initWithVertexA(
                            vertexA(), vertexB(), vertexC(),
                            4));

            a.addObject(new Designer3DTriangleDescription().initWithVertexA(
                            vertexA(), vertexC(), vertexD(),
                            1));
            return a;
        }

        /// <summary>
        /// Averages the four corners: A(0,0,0), B(2,0,0), C(2,2,0) and D(0,2,0) sum to (4,4,0), and
        /// scaling by 0.25 gives (1,1,0). center must hold at least three floats.
        /// </summary>
        public override void center(ref float[] center) {
            FloatMath.ofLength_addVec_toVec_into(3, vertexA(), vertexB(), center);
            FloatMath.ofLength_addVec_toVec_into(3, center, vertexC(), center);
            FloatMath.ofLength_addVec_toVec_into(3, center, vertexD(), center);
            FloatMath.ofLength_scaleVec_by_into(3, center, 0.25f, center);
        }

        public override NSString subtype() => NSObject.ns("Primitive");
        public void setOpenGLPrimitiveMode(int mode) {
            __primitiveMode = mode;
        }

        /// <summary>
        /// Hands out the live vertex rows, not a copy, so writes through them change the quad.
        /// </summary>
        public void getVerticesFloatArrayPointer(out float[][] vertices, out int count, out int mode) {
            vertices = __vertices;
            count    = (int)__vertexCount;
            mode     = __primitiveMode;
        }

        public float[][] verticesFloatArrayPointer() => __vertices;


        protected float[][] __vertices = null;
    }
}
