// Stand-in for the Tao Framework's Tao.OpenGl.Glu binding: only the members that the wrappers in
// GLExtras/GLMonitor/Glu.cs call, handed on to Mesa's libGLU.so.1.
using System;
using System.Runtime.InteropServices;

namespace Tao.OpenGl {
    /// <summary>
    /// GLU 1.3 entry points.
    /// </summary>
    public static class Glu {
        const string L = "libGLU.so.1";

        [DllImport(L, EntryPoint = "gluErrorString")] static extern IntPtr ErrorString(int errorCode);
        /// <summary>
        /// GLU owns the returned text, so it is copied, not freed.
        /// </summary>
        public static string gluErrorString(int errorCode) { return Marshal.PtrToStringAnsi(ErrorString(errorCode)); }
        [DllImport(L)] public static extern void gluOrtho2D(double left, double right, double bottom, double top);
        [DllImport(L)] public static extern void gluPickMatrix(double x, double y, double width, double height, int[] viewport);
        [DllImport(L)] public static extern int gluProject(double objX, double objY, double objZ, double[] model, double[] proj, int[] viewport, out double winX, out double winY, out double winZ);
        [DllImport(L)] public static extern int gluUnProject(double winX, double winY, double winZ, double[] model, double[] proj, int[] viewport, out double objX, out double objY, out double objZ);
    }
}
