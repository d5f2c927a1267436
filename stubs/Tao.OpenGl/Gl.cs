// Stand-in for the Tao Framework's Tao.OpenGl.Gl binding: only the members that the wrappers in
// GLExtras/GLMonitor/Gl.cs call, handed on to Mesa's libGL.so.1.
using System;
using System.Runtime.InteropServices;

namespace Tao.OpenGl {
    /// <summary>
    /// OpenGL 1.1 entry points. The arrays that GL keeps and reads after the call (vertex,
    /// texture coordinate and edge flag pointers, the selection buffer) stay pinned until the next
    /// call of the same kind replaces them.
    /// </summary>
    public static class Gl {
        const string L = "libGL.so.1";
        static GCHandle vertices, texCoords, edgeFlags, selection;

        /// <summary>
        /// In Tao, the array overloads pin an array only for the length of the call. Here the
        /// handle outlives the call so that GL can go on reading the array. Freeing the slot's
        /// previous handle first means each of the four slots holds at most one pinned array at a
        /// time.
        /// </summary>
        static IntPtr Keep(ref GCHandle h, object a) {
            if (h.IsAllocated) h.Free();
            h = GCHandle.Alloc(a, GCHandleType.Pinned);
            return h.AddrOfPinnedObject();
        }

        [DllImport(L)] public static extern void glBegin(int mode);
        [DllImport(L)] public static extern void glBindTexture(int target, uint texture);
        [DllImport(L)] public static extern void glBindTexture(int target, int texture);
        [DllImport(L)] public static extern void glBlendFunc(int sfactor, int dfactor);
        [DllImport(L)] public static extern void glCallList(int list);
        [DllImport(L)] public static extern void glCallList(uint list);
        [DllImport(L)] public static extern void glClear(int mask);
        [DllImport(L)] public static extern void glClear(uint mask);
        [DllImport(L)] public static extern void glClearColor(float red, float green, float blue, float alpha);
        [DllImport(L)] public static extern void glColor3f(float red, float green, float blue);
        [DllImport(L)] public static extern void glColor4fv(float[] v);
        [DllImport(L)] public static extern void glDeleteTextures(int n, ref uint textures);
        [DllImport(L)] public static extern void glDeleteTextures(int n, uint[] textures);
        [DllImport(L)] public static extern void glDepthFunc(int func);
        [DllImport(L)] public static extern void glDepthMask([MarshalAs(UnmanagedType.I1)] bool flag);
        public static void glDepthMask(int flag) { glDepthMask(flag != 0); }
        [DllImport(L)] public static extern void glDisable(int cap);
        [DllImport(L)] public static extern void glDisableClientState(int array);
        [DllImport(L)] public static extern void glDrawArrays(int mode, int first, int count);
        [DllImport(L, EntryPoint = "glEdgeFlagPointer")] static extern void EdgeFlagPointer(int stride, IntPtr pointer);
        /// <summary>
        /// GLboolean is one byte, so the flags are handed on as a byte array.
        /// </summary>
        public static void glEdgeFlagPointer(int stride, bool[] flags) {
            EdgeFlagPointer(stride, Keep(ref edgeFlags, Array.ConvertAll(flags, f => f ? (byte)1 : (byte)0)));
        }
        [DllImport(L)] public static extern void glEnable(int cap);
        [DllImport(L)] public static extern void glEnableClientState(int array);
        [DllImport(L)] public static extern void glEnd();
        [DllImport(L)] public static extern void glEndList();
        [DllImport(L)] public static extern void glFinish();
        [DllImport(L)] public static extern void glFlush();
        [DllImport(L)] public static extern int glGenLists(int range);
        [DllImport(L)] public static extern void glGenTextures(int n, out uint textures);
        [DllImport(L)] public static extern void glGetDoublev(int pname, double[] parameters);
        [DllImport(L)] public static extern int glGetError();
        [DllImport(L)] public static extern void glGetIntegerv(int pname, int[] parameters);
        [DllImport(L)] public static extern IntPtr glGetString(int name);
        [DllImport(L)] public static extern void glHint(int target, int mode);
        [DllImport(L)] public static extern void glInitNames();
        [DllImport(L)] public static extern void glLineWidth(float width);
        [DllImport(L)] public static extern void glLoadIdentity();
        [DllImport(L)] public static extern void glLoadMatrixd(double[] m);
        [DllImport(L)] public static extern void glLoadMatrixf(float[] m);
        [DllImport(L)] public static extern void glMatrixMode(int mode);
        [DllImport(L)] public static extern void glMultMatrixf(float[] m);
        [DllImport(L)] public static extern void glNewList(int list, int mode);
        [DllImport(L)] public static extern void glNewList(uint list, int mode);
        [DllImport(L)] public static extern void glOrtho(double left, double right, double bottom, double top, double zNear, double zFar);
        [DllImport(L)] public static extern void glPixelStorei(int pname, int param);
        [DllImport(L)] public static extern void glPointSize(float size);
        [DllImport(L)] public static extern void glPolygonOffset(float factor, float units);
        [DllImport(L)] public static extern void glPopAttrib();
        [DllImport(L)] public static extern void glPopClientAttrib();
        [DllImport(L)] public static extern void glPopMatrix();
        [DllImport(L)] public static extern void glPopName();
        [DllImport(L)] public static extern void glPushAttrib(int mask);
        [DllImport(L)] public static extern void glPushAttrib(uint mask);
        [DllImport(L)] public static extern void glPushClientAttrib(int mask);
        [DllImport(L)] public static extern void glPushMatrix();
        [DllImport(L)] public static extern void glPushName(int name);
        [DllImport(L)] public static extern void glPushName(uint name);
        [DllImport(L)] public static extern void glReadBuffer(int mode);
        [DllImport(L)] public static extern void glReadPixels(int x, int y, int width, int height, int format, int type, IntPtr pixels);
        [DllImport(L)] public static extern void glReadPixels(int x, int y, int width, int height, int format, int type, float[] pixels);
        [DllImport(L)] public static extern int glRenderMode(int mode);
        [DllImport(L, EntryPoint = "glSelectBuffer")] static extern void SelectBuffer(int size, IntPtr buffer);
        public static void glSelectBuffer(int size, uint[] buffer) { SelectBuffer(size, Keep(ref selection, buffer)); }
        [DllImport(L)] public static extern void glShadeModel(int mode);
        [DllImport(L)] public static extern void glTexCoord2f(float s, float t);
        [DllImport(L, EntryPoint = "glTexCoordPointer")] static extern void TexCoordPointer(int size, int type, int stride, IntPtr pointer);
        public static void glTexCoordPointer(int size, int type, int stride, float[] pointer) { TexCoordPointer(size, type, stride, Keep(ref texCoords, pointer)); }
        [DllImport(L)] public static extern void glTexImage2D(int target, int level, int internalformat, int width, int height, int border, int format, int type, IntPtr pixels);
        [DllImport(L)] public static extern void glTexParameteri(int target, int pname, int param);
        [DllImport(L)] public static extern void glVertex2f(float x, float y);
        [DllImport(L)] public static extern void glVertex3fv(float[] v);
        [DllImport(L, EntryPoint = "glVertexPointer")] static extern void VertexPointer(int size, int type, int stride, IntPtr pointer);
        public static void glVertexPointer(int size, int type, int stride, float[] pointer) { VertexPointer(size, type, stride, Keep(ref vertices, pointer)); }
        [DllImport(L)] public static extern void glViewport(int x, int y, int width, int height);
    }
}
