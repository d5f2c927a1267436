using System.Drawing;
using GLExtras.GLMonitor;
using NextStep;
using Xunit;

namespace Designer.Tests {
    /// <summary>
    /// GL selection-mode picking through the first commit's wrappers (GLExtras.GLMonitor.Gl and
    /// Glu), in an off-screen GLX context (Mesa under Xvfb): a quad named 42 covers (20..40,
    /// 20..40) of a 100 x 100 viewport, drawn from a vertex array as the renderer draws.
    /// </summary>
    public class GLPickTests {
        private static uint[] PickAt(double x, double y, out int hitCount) {
            NSOpenGLPixelFormat format = (NSOpenGLPixelFormat)new NSOpenGLPixelFormat().initWithAttributes(new NSOpenGLPixelFormatAttribute[] {
                (NSOpenGLPixelFormatAttribute)OpenGLPixelFormatAttribute.NSOpenGLPFAOffScreen, (NSOpenGLPixelFormatAttribute)OpenGLPixelFormatAttribute.None });
            NSOpenGLContext context = new NSOpenGLContext(format, null);
            context.setOffScreen(new Bitmap(100, 100));
            context.makeCurrentContext();
            Gl.glViewport(0, 0, 100, 100);
            int[] viewport = new int[4];
            Gl.glGetIntegerv(Gl.GL_VIEWPORT, viewport);
            uint[] hits = new uint[64];
            Gl.glSelectBuffer(hits.Length, hits);
            Gl.glRenderMode(Gl.GL_SELECT);
            Gl.glMatrixMode(Gl.GL_PROJECTION);
            Gl.glLoadIdentity();
            Glu.gluPickMatrix(x, y, 4, 4, viewport);
            Gl.glOrtho(0, 100, 0, 100, -1, 1);
            Gl.glMatrixMode(Gl.GL_MODELVIEW);
            Gl.glLoadIdentity();
            Gl.glInitNames();
            Gl.glPushName(42u);
            Gl.glEnableClientState(Gl.GL_VERTEX_ARRAY);
            Gl.glVertexPointer(3, Gl.GL_FLOAT, 0, new float[][] { new float[] { 20, 20, 0 }, new float[] { 40, 20, 0 }, new float[] { 40, 40, 0 }, new float[] { 20, 40, 0 } });
            Gl.glDrawArrays(Gl.GL_QUADS, 0, 4);
            Gl.glPopName();
            hitCount = Gl.glRenderMode(Gl.GL_RENDER);
            context.clearDrawable();
            return hits;
        }

        [Fact]
        public void PickOverTheQuadGivesOneHitWithItsName() {
            int count;
            uint[] hits = PickAt(30, 30, out count);
            Assert.Equal(1, count);
            Assert.Equal(1u, hits[0]);
            Assert.Equal(42u, hits[3]);
        }

        [Fact]
        public void PickAwayFromTheQuadGivesNoHit() {
            int count;
            PickAt(70, 70, out count);
            Assert.Equal(0, count);
        }
    }
}
