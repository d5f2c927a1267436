using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace NextStep {
    /// <summary>
    /// A GLX context on Mono's X display. It draws into its control's X window (double-buffered,
    /// in the window's own visual), or, for an off-screen format or after setOffScreen, into a GLX
    /// pixmap; flushBuffer then copies the pixmap into the bitmap given to setOffScreen.
    /// </summary>
    public class NSOpenGLContext : NSObject {
        private static NSOpenGLContext _current;
        private static IntPtr _ownDisplay;
        private NSOpenGLPixelFormat _format;
        private Control _control;
        private IntPtr _dpy, _visual, _context, _pixmap, _glxPixmap;
        private bool _doubleBuffer;
        private Bitmap _bitmap;

        public NSOpenGLContext(NSOpenGLPixelFormat format, Control control) {
            _format = format;
            _control = control;
        }

        public static NSOpenGLContext currentContext() { return _current; }

        /// <summary>
        /// Mono's WinForms display (so window ids and request order are shared), or a connection
        /// of our own to the same DISPLAY when WinForms has not started.
        /// </summary>
        private static IntPtr display() {
            FieldInfo f = Type.GetType("System.Windows.Forms.XplatUIX11, System.Windows.Forms")?.GetField("DisplayHandle", BindingFlags.NonPublic | BindingFlags.Static);
            IntPtr dpy = f != null ? (IntPtr)f.GetValue(null) : IntPtr.Zero;
            if (dpy != IntPtr.Zero) return dpy;
            if (_ownDisplay == IntPtr.Zero) _ownDisplay = XOpenDisplay(IntPtr.Zero);
            return _ownDisplay;
        }

        private void create() {
            _dpy = display();
            if (_format.offScreen) _visual = glXChooseVisual(_dpy, XDefaultScreen(_dpy), _format.glxAttributes());
            else {
                // XWindowAttributes.visual follows six ints; XVisualInfo.visualid follows a pointer (64-bit layouts).
                byte[] attributes = new byte[256], template = new byte[64];
                XGetWindowAttributes(_dpy, _control.Handle, attributes);
                BitConverter.GetBytes((long)XVisualIDFromVisual((IntPtr)BitConverter.ToInt64(attributes, 24))).CopyTo(template, 8);
                int count;
                _visual = XGetVisualInfo(_dpy, 1, template, out count);
            }
            _context = glXCreateContext(_dpy, _visual, IntPtr.Zero, true);
            int doubleBuffer;
            glXGetConfig(_dpy, _visual, 5, out doubleBuffer);
            _doubleBuffer = doubleBuffer != 0;
        }

        private IntPtr drawable() {
            if (_glxPixmap != IntPtr.Zero) return _glxPixmap;
            if (!_format.offScreen) return _control.Handle;
            attachPixmap(1, 1);
            return _glxPixmap;
        }

        private void attachPixmap(int width, int height) {
            _pixmap = XCreatePixmap(_dpy, XDefaultRootWindow(_dpy), width, height, Marshal.ReadInt32(_visual, 2 * IntPtr.Size + 4));
            _glxPixmap = glXCreateGLXPixmap(_dpy, _visual, _pixmap);
        }

        public void makeCurrentContext() {
            if (_context == IntPtr.Zero) create();
            glXMakeCurrent(_dpy, drawable(), _context);
            _current = this;
        }

        /// <summary>
        /// Shows the frame: swaps a double-buffered window, else flushes; an off-screen bitmap
        /// receives the pixels (top row first).
        /// </summary>
        public void flushBuffer() {
            if (_doubleBuffer && _glxPixmap == IntPtr.Zero) glXSwapBuffers(_dpy, drawable());
            else Tao.OpenGl.Gl.glFlush();
            if (_bitmap == null) return;
            BitmapData data = _bitmap.LockBits(new Rectangle(0, 0, _bitmap.Width, _bitmap.Height), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
            for (int y = 0; y < data.Height; y++)
                Tao.OpenGl.Gl.glReadPixels(0, data.Height - 1 - y, data.Width, 1, 0x80E1, 0x1401, data.Scan0 + y * data.Stride);
            _bitmap.UnlockBits(data);
        }

        /// <summary>
        /// Called after the view's size changed: lets the X server finish the resize before GL
        /// draws again. A current context is bound to another drawable and back, so GL takes up
        /// the window's new size (Mesa reads a drawable's size again when it is bound anew).
        /// </summary>
        public void update() {
            glXWaitX();
            if (_current != this || _glxPixmap != IntPtr.Zero) return;
            IntPtr pixmap = XCreatePixmap(_dpy, XDefaultRootWindow(_dpy), 1, 1, Marshal.ReadInt32(_visual, 2 * IntPtr.Size + 4));
            IntPtr glxPixmap = glXCreateGLXPixmap(_dpy, _visual, pixmap);
            glXMakeCurrent(_dpy, glxPixmap, _context);
            glXMakeCurrent(_dpy, drawable(), _context);
            glXDestroyGLXPixmap(_dpy, glxPixmap);
            XFreePixmap(_dpy, pixmap);
        }

        /// <summary>
        /// Draws from now on into a pixmap the size of bitmap.
        /// </summary>
        public void setOffScreen(Bitmap bitmap) {
            bool wasCurrent = _current == this;
            clearDrawable();
            if (_context == IntPtr.Zero) create();
            attachPixmap(bitmap.Width, bitmap.Height);
            _bitmap = bitmap;
            if (wasCurrent) makeCurrentContext();
        }

        public void clearDrawable() {
            if (_current == this) {
                glXMakeCurrent(_dpy, IntPtr.Zero, IntPtr.Zero);
                _current = null;
            }
            if (_glxPixmap != IntPtr.Zero) {
                glXDestroyGLXPixmap(_dpy, _glxPixmap);
                XFreePixmap(_dpy, _pixmap);
                _glxPixmap = IntPtr.Zero;
            }
            _bitmap = null;
        }

        [DllImport("libX11.so.6")] private static extern IntPtr XOpenDisplay(IntPtr name);
        [DllImport("libX11.so.6")] private static extern int XDefaultScreen(IntPtr dpy);
        [DllImport("libX11.so.6")] private static extern IntPtr XDefaultRootWindow(IntPtr dpy);
        [DllImport("libX11.so.6")] private static extern int XGetWindowAttributes(IntPtr dpy, IntPtr window, byte[] attributes);
        [DllImport("libX11.so.6")] private static extern IntPtr XVisualIDFromVisual(IntPtr visual);
        [DllImport("libX11.so.6")] private static extern IntPtr XGetVisualInfo(IntPtr dpy, long mask, byte[] template, out int count);
        [DllImport("libX11.so.6")] private static extern IntPtr XCreatePixmap(IntPtr dpy, IntPtr drawable, int width, int height, int depth);
        [DllImport("libX11.so.6")] private static extern int XFreePixmap(IntPtr dpy, IntPtr pixmap);
        [DllImport("libGL.so.1")] private static extern IntPtr glXChooseVisual(IntPtr dpy, int screen, int[] attributes);
        [DllImport("libGL.so.1")] private static extern IntPtr glXCreateContext(IntPtr dpy, IntPtr visual, IntPtr share, bool direct);
        [DllImport("libGL.so.1")] private static extern int glXGetConfig(IntPtr dpy, IntPtr visual, int attribute, out int value);
        [DllImport("libGL.so.1")] private static extern bool glXMakeCurrent(IntPtr dpy, IntPtr drawable, IntPtr context);
        [DllImport("libGL.so.1")] private static extern void glXSwapBuffers(IntPtr dpy, IntPtr drawable);
        [DllImport("libGL.so.1")] private static extern IntPtr glXCreateGLXPixmap(IntPtr dpy, IntPtr visual, IntPtr pixmap);
        [DllImport("libGL.so.1")] private static extern void glXDestroyGLXPixmap(IntPtr dpy, IntPtr pixmap);
        [DllImport("libGL.so.1")] private static extern void glXWaitX();
    }
}
