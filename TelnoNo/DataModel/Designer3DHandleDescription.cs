/*
 * Describes a cube-shaped handle drawn at a point, with a size and a four-component rotation that
 * starts as {1,0,0,0}. `setPoint` or `initWithPoint` stores the point and size, and `transformed`
 * moves the point and takes the rotation from the transform. `asPrimitiveArrayInView` builds a
 * scaled, rotated cube from eight corners. It returns six quads and twelve lines, each moved into
 * place by one shared transform and carrying the handle's name tag.
 */
using NextStep;
using NextStep.Definitions;

namespace TelnoNo.DataModel
{
    public class Designer3DHandleDescription : Designer3DPointDescription
    {
        protected float[] _rotation=new float[4];
        protected float _size;

        public override DesignerDescriptionType type()
        {
            return DesignerDescriptionType.DescriptionCompound;
        }

        public override NSString subtype()
        {
            return NSObject.ns("Handle");
        }

        public virtual void setPoint(float[] point, float size)
        {
            base.setPoint(point);
            _size = size;
            // Each call to `setPoint` resets the rotation to {1,0,0,0}, dropping any rotation
            // taken from an earlier transform.
            FloatMath.ofLength_setVec(4, ref _rotation, new double[4] { 1d, 0d, 0d, 0d });
        }

        public virtual NSObject initWithPoint(float[] point, float size)
        {
            // The size is stored only when the base initializer returns non-null, but `this` is
            // returned either way.
            if(base.initWithPoint(point)!=null)
                setPoint(point, size);
            return this;
        }

        public virtual float size()
        {
            return _size;
        }

        public virtual float[] rotation()
        {
            return _rotation;
        }

        public override NSObject transformed(Designer3DTransform transform)
        {
            base.transformed(transform);
            // The transform's rotation is copied over the stored one, so it replaces the earlier
            // rotation rather than adding to it.
            FloatMath.ofLength_copyVec_into(4,transform.rotation(),_rotation);
            return this;
        }

        /// <summary>
        /// Maps a bit triple to a cube-corner index, 4a+2b+c. Because corner i has bit j as
        /// coordinate j, `a` is z, `b` is y and `c` is x. For example, do_X(1,0,1) = 5 = binary
        /// 101, which is the corner (1,0,1).
        /// </summary>
        static int do_X(int a, int b, int c)
        {
            return 4 * a + 2 * b + c;
        }

        public override NSArray asPrimitiveArrayInView(IDesigner3DRenderingProtocol view)
        {
            // Half the size divided by the view's image scale at the point: size 10 at scale 2
            // gives 2.5.
            float handleSize = (float)(size() / 2f / view.imageScaleAtPoint(point()));
            NSMutableArray renderers = NSMutableArray.array();
            Designer3DTransform transform = (Designer3DTransform)new Designer3DTransform().init();

            // Corner coordinates run from 0 to 1, so the half-unit translation and the
            // `handleSize` scale together set the cube's extent around `point()`.
            transform.translate(point());
            float[] scales = {handleSize, handleSize, handleSize };
            transform.scale(scales);
            transform.rotate(rotation());
            float[] translates={-0.5f,-0.5f,-0.5f};
            transform.translate(translates);
            
            // Corner i gets coordinates from its bits; for example, i=6 (binary 110) gives
            // (0,1,1).
            float[][] handleVertices = ExtraMethods.Create2DJaggedFloat(8,3);
            for (int i = 0; i < 8; i++)
                for (int j = 0; j < 3; j++)
                    handleVertices[i][j] = ((i >> j) & 1);
            // Each face holds one bit fixed and lists its four corners in order around the face:
            // faces 0 and 1 fix z, faces 2 and 3 fix y, faces 4 and 5 fix x.
            int[][] faceVertices = ExtraMethods.Create2DJaggedInt(6,4);
            faceVertices[0] = new int[4] {do_X(0, 0, 0), do_X(0, 1, 0), do_X(0, 1, 1), do_X(0, 0, 1) };
            faceVertices[1] = new int[4] { do_X(1, 0, 0), do_X(1, 1, 0), do_X(1, 1, 1), do_X(1, 0, 1) };
            faceVertices[2] = new int[4] { do_X(0, 0, 0), do_X(1, 0, 0), do_X(1, 0, 1), do_X(0, 0, 1) };
            faceVertices[3] = new int[4] { do_X(0, 1, 0), do_X(1, 1, 0), do_X(1, 1, 1), do_X(0, 1, 1) };
            faceVertices[4] = new int[4] { do_X(0, 0, 0), do_X(0, 1, 0), do_X(1, 1, 0), do_X(1, 0, 0) };
            faceVertices[5] = new int[4] { do_X(0, 0, 1), do_X(0, 1, 1), do_X(1, 1, 1), do_X(1, 0, 1) };
            // The twelve cube edges: edges 0–3 vary x, edges 4–7 vary y and edges 8–11 vary z,
            // with the other two bits fixed.
            int[][] edgeVertices = ExtraMethods.Create2DJaggedInt(12,2);
            edgeVertices[0][0] = do_X(0, 0, 0);
            edgeVertices[0][1] = do_X(0, 0, 1);
            edgeVertices[1][0] = do_X(0, 1, 0);
            edgeVertices[1][1] = do_X(0, 1, 1);
            edgeVertices[2][0] = do_X(1, 0, 0);
            edgeVertices[2][1] = do_X(1, 0, 1);
            edgeVertices[3][0] = do_X(1, 1, 0);
            edgeVertices[3][1] = do_X(1, 1, 1);
            edgeVertices[4][0] = do_X(0, 0, 0);
            edgeVertices[4][1] = do_X(0, 1, 0);
            edgeVertices[5][0] = do_X(0, 0, 1);
            edgeVertices[5][1] = do_X(0, 1, 1);
            edgeVertices[6][0] = do_X(1, 0, 0);
            edgeVertices[6][1] = do_X(1, 1, 0);
            edgeVertices[7][0] = do_X(1, 0, 1);
            edgeVertices[7][1] = do_X(1, 1, 1);
            edgeVertices[8][0] = do_X(0, 0, 0);
            edgeVertices[8][1] = do_X(1, 0, 0);
            edgeVertices[9][0] = do_X(0, 0, 1);
            edgeVertices[9][1] = do_X(1, 0, 1);
            edgeVertices[10][0] = do_X(0, 1, 0);
            edgeVertices[10][1] = do_X(1, 1, 0);
            edgeVertices[11][0] = do_X(0, 1, 1);
            edgeVertices[11][1] = do_X(1, 1, 1);
            
            for (int i = 0; i < 6; i++)
            {
                Designer3DQuadDescription quadDescription = new Designer3DQuadDescription();
                quadDescription.initWithVertexA(handleVertices[faceVertices[i][0]], 
                    handleVertices[faceVertices[i][1]], 
                    handleVertices[faceVertices[i][2]], 
                    handleVertices[faceVertices[i][3]] );
                // `transformed` acts on the quad itself and returns it, so the quad added below
                // already has the transform applied.
                quadDescription.transformed(transform).autorelease();

                renderers.addObject(quadDescription);
            }

            for (int i = 0; i < 12; i++)
            {
                Designer3DLineDescription lineDescription = new Designer3DLineDescription();
                lineDescription.initWithPointA(handleVertices[edgeVertices[i][0]], handleVertices[edgeVertices[i][1]]);
                lineDescription.transformed(transform).autorelease();

                renderers.addObject(lineDescription);
            }

            // The transform is needed only while it is applied to each primitive, so it is
            // released after all 18 have been transformed.
            transform.release();

            // All 18 primitives get the handle's name tag.
            renderers.makeObjectsPerformSelector(new SEL("setNameTag:"), nameTag());
            return renderers;
        }
    }
}
