/*
 * Small float-vector routines (copy, set, dot, add, subtract, scale, cross, normalize, floor)
 * operate on caller-supplied arrays, with the element count passed explicitly and results written
 * into a result array that is also returned, so calls can be chained. planeFromPoint combines them
 * to turn three points into plane coefficients. GLRenderSetup holds a copy of a RenderSettings
 * value and applies its point size, line width and colors through GLExtras.GLMonitor.Gl. When it
 * pushes OpenGL enable state it counts each push so that clearSetup can pop exactly that many.
 */
using System;
using System.Windows.Forms;
using System.ComponentModel.Design;
using NextStep;
using NextStep.Definitions;
namespace TelnoNo.DataModel {
    public class FloatMath : NextStep.NSObject
    {
        /// <summary>
        /// Copies the first length elements; both arrays must hold at least that many.
        /// </summary>
        public static float[] ofLength_copyVec_into(int length, float[] a, float[] result) {
            for(int x=0;x<length;x++) {
                result[x]=a[x];
            }
            return result;
        }
        /// <summary>
        /// Fills a with the first length arguments; args must supply at least length values.
        /// </summary>
        public static float[] ofLength_setVec(int length, ref float[] a, params float[] args) {
            for(int x=0;x<length;x++) {
                a[x]=args[x];
            }
            return a;
        }
        public static float[] ofLength_setVec(int length, ref float[] a, params double[] args) {
            for(int x=0;x<length;x++) a[x]=(float)args[x];
            return a;
        }
        public static float ofLength_dotVec_withVec(int length, float[] a, float[] b) {
            float result = 0.0f;
            for(int x=0;x<length;x++) {
                result+=a[x] * b[x];
            }
            return result;
        }
        /// <summary>
        /// Note the order: result = b - a, i.e. the vector pointing from a to b.
        /// </summary>
        public static float[] ofLength_subVec_fromVec_into(int length, float[] a, float[] b, float[] result) {
            for(int x=0;x<length;x++) {
                result[x]=b[x]-a[x];
            }
            return result;
        }
        public static float[] ofLength_addVec_toVec_into(int length, float[] a, float[] b, float[] result) {
            for(int x=0;x<length;x++) {
                result[x]=b[x]+a[x];
            }
            return result;
        }
        public static float[] ofLength_scaleVec_by_andAdd_into(int length, float[] a, float scale, float[] b, float[] result) {
            for(int x=0;x<length;x++) {
                result[x]=a[x]*scale+b[x];
            }
            return result;
        }
        /// <summary>
        /// Each component uses the cyclic index table, e.g. component 0 is a[1]*b[2] - b[1]*a[2].
        /// Results go to a temporary first so result may be the same array as a or b.
        /// </summary>
        public static float[] crossVec(float[] a, float[] b, float[] result) {
            int x;
            int[] PERM = new int[] {0,1,2,0,1};
            float[] t = new float[3];
            for(x=0;x<3;x++)
                t[x] = a[PERM[x+1]] * b[PERM[x+2]] - b[PERM[x+1]] * a[PERM[x+2]];
            Array.Copy(t,0,result,0,3);
            return result;
        }
        public static float[] ofLength_scaleVec_by_into(int length, float[] vec, float scale, float[] result) {
            for(int x=0;x<length;x++) {
                result[x]=vec[x]*scale;
            }
            return result;
        }
        /// <summary>
        /// Writes b - a into result and then normalizes result in place, giving the unit direction
        /// from a toward b.
        /// </summary>
        public static float[] ofLength_putDirectionOfA_toB_into(int length, float[] a, float[] b, float[] result) => ofLength_normalizeVec_into(length, ofLength_subVec_fromVec_into(length, a, b, result), result);
        public static double ofLength_lengthOfVec(int length, float[] vec) => Math.Sqrt((double)ofLength_dotVec_withVec(length, vec, vec));
        public static float[] ofLength_normalizeVec_into(int length, float[] vec, float[] result) {
            // The whole length is computed before any element is scaled, so vec and result may be
            // the same array.
            float invl = (float)ofLength_lengthOfVec(length, vec);
            
            return ofLength_scaleVec_by_into(length, vec, 1.0f/invl, result);
        }
        public static float[] ofLength_floor_into(int length, float[] vec, float[] result) {
            for(int x=0;x<length;x++) {
                result[x]=(float)Math.Floor((double)vec[x]);
            }
            return result;
        }
        public static float[] ofLength_function_conditionVec_withFloatFunction_____function_not_implemented(int length, ref float[] vec, SEL function, ref float[] result) {
            for(int x=0;x<length;x++) {
            }
            return result;
        }
        public static float ofLength_conditionVec_withDoubleFunction_____function_not_implemented(int length, float vec, SEL function, float result) {
            return 0.0f;
        }
        /// <summary>
        /// The normal is (b-a) x (c-a), normalized, and the fourth coefficient is -n·a, so points p
        /// on the plane satisfy n·p + d = 0; e.g. a=(0,0,0), b=(1,0,0), c=(0,1,0) give (0,0,1,0).
        /// </summary>
        public static float[] planeFromPoint(float[] a, float[] b, float[] c, float[] plane) {
            float[] n = new float[3];
            float[] d1 = new float[3];
            float[] d2 = new float[3];    
            float[] temp = new float[4];
            
            ofLength_subVec_fromVec_into(3,a,b,d1);
            ofLength_subVec_fromVec_into(3,a,c,d2);
            crossVec(d1,d2,n);
            ofLength_normalizeVec_into(3,n,temp);
            
            // temp holds the unit normal in its first three slots, so the dot product here uses
            // the normalized normal.
            temp[3] = -(float)ofLength_dotVec_withVec(3,a,temp);
            
            return ofLength_copyVec_into(4,temp,plane);
        }
    }
}
namespace TelnoNo.DataModel {
    /// <summary>
    /// Each instance keeps its own copy of the settings, so later changes to the caller's value do
    /// not affect it.
    /// </summary>
    public class GLRenderSetup : NextStep.NSObject
    {
        /// <summary>
        /// Static presets filled by initialize: defaults for ordinary geometry and a thinner black
        /// style for intersection lines.
        /// </summary>
        protected static NextStep.Definitions.RenderSettings defaultSettings;
        protected static NextStep.Definitions.RenderSettings intersectionLineSettings;
        private NextStep.Definitions.RenderSettings _settings;
        /// <summary>
        /// Number of glPushAttrib calls not yet undone; clearSetup pops until it reaches zero.
        /// </summary>
        private int _pushCount;
        public NextStep.NSObject initWithRenderSettings(NextStep.Definitions.RenderSettings settings) {
            base.init();
            if(this!=null) {
                _settings=settings.copy();
                _pushCount=0;
            }
            return this;
        }
        public double featureSize() => (double)_settings.featureSize;
        private static object callInitialize;
        private static object initialize() {
            defaultSettings.featureSize=1.0f;
            defaultSettings.featureColor[1]=0.0f;
            defaultSettings.featureColor[2]=0.0f;
            defaultSettings.featureColor[3]=1.0f;
            defaultSettings.fillColor[0]=0.4f;
            defaultSettings.fillColor[1]=0.3f;
            defaultSettings.fillColor[2]=0.1f;
            defaultSettings.fillColor[3]=1.0f;
            intersectionLineSettings.featureSize=0.8f;
            intersectionLineSettings.featureColor[0]=0.0f;
            intersectionLineSettings.featureColor[1]=0.0f;
            intersectionLineSettings.featureColor[2]=0.0f;
            intersectionLineSettings.featureColor[3]=1.0f;
            intersectionLineSettings.fillColor[0]=0.0f;
            intersectionLineSettings.fillColor[1]=0.0f;
            intersectionLineSettings.fillColor[2]=0.0f;
            intersectionLineSettings.fillColor[3]=1.0f;
            return null;
        }
        /// <summary>
        /// The returned instance is autoreleased, so a caller that keeps it must retain it.
        /// </summary>
        public static GLRenderSetup createWithSettings(RenderSettings settings) {
            GLRenderSetup x=(GLRenderSetup)(new GLRenderSetup().initWithRenderSettings(settings));
            return (GLRenderSetup)x.autorelease();
        }
        /// <summary>
        /// Descriptions flagged IsFill get the fill color only; all others get feature point size,
        /// line width and color.
        /// </summary>
        public void setupFeatureRenderingFor(Designer3DDescription desc, Designer3DOrientationView view) {
            if((bool)desc.objectForKey(NSObject.ns("IsFill")))
                setupFillRenderingInView(view);
            else setupFeatureRenderingInView(view);
        }
        public void setupFillRenderingFor(Designer3DDescription desc, Designer3DOrientationView view) {
            // A description flagged IsFeature is drawn as a feature even here; its enable state is
            // pushed and counted before polygon offset fill is turned off and polygon smoothing
            // on, so clearSetup can restore it.
            if((bool)desc.objectForKey(NSObject.ns("IsFeature"))) {
                setupFeatureRenderingInView(view);
                GLExtras.GLMonitor.Gl.glPushAttrib(GLExtras.GL_ENUMS.GL_ENABLE_BIT);
                _pushCount++;
                GLExtras.GLMonitor.Gl.glDisable(GLExtras.GL_ENUMS.GL_POLYGON_OFFSET_FILL);
                GLExtras.GLMonitor.Gl.glEnable(GLExtras.GL_ENUMS.GL_POLYGON_SMOOTH);
            } else
                setupFillRenderingInView(view);
        }
        public void setupFeatureRenderingInView(Designer3DOrientationView view) {
            // Point size and line width scale with the view's print factor, so e.g. a feature size
            // of 1.0 with a factor of 4 draws 4-unit lines.
            GLExtras.GLMonitor.Gl.glPointSize((float)(_settings.featureSize*view.printFactor()));
            GLExtras.GLMonitor.Gl.glLineWidth((float)(_settings.featureSize*view.printFactor()));
            GLExtras.GLMonitor.Gl.glColor4fv(_settings.featureColor);
        }
        public void setupFillRenderingInView(Designer3DOrientationView view) => GLExtras.GLMonitor.Gl.glColor4fv(_settings.fillColor);
        public RenderSettings settings() => _settings;
        public void clearSetup() {
            // Pops once per counted push, restoring the enable state saved by
            // setupFillRenderingFor; calling it with nothing pushed does nothing.
            while(_pushCount>0) {
                GLExtras.GLMonitor.Gl.glPopAttrib();
                _pushCount--;
            }
        }
    }
}
