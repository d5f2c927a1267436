using System.Windows.Forms;
using NextStep.Definitions;

namespace NextStep {
    /// <summary>
    /// A view drawn with OpenGL. Its context (made on first use from pixelFormat()) draws on the
    /// control's X window. Paint makes the context current and calls drawRect, which shows its frame
    /// with openGLContext().flushBuffer(), as in Cocoa; a resize calls update().
    /// </summary>
    public class NSOpenGLView : NSView {
        private NSOpenGLPixelFormat _pixelFormat;
        private NSOpenGLContext _openGLContext;
        private System.Drawing.Size _drawnSize;

        public NSOpenGLView(Control control, NSWindow parentWindow) : base(control, parentWindow) {
            implementsDrawRect = false;
            control.Paint += (s, e) => {
                // A view taken out of its window (a removed tab's) is not drawn.
                if (control.FindForm() == null) return;
                openGLContext().makeCurrentContext();
                // The context takes up the window's size before its first drawing and after a
                // size change, as Cocoa's view updates its context when its surface changes.
                if (control.Size != _drawnSize) {
                    openGLContext().update();
                    _drawnSize = control.Size;
                }
                drawRect(bounds());
                _needsDisplay = false;
            };
            control.Resize += (s, e) => update();
            // A context is not left current on a window that is being destroyed.
            control.HandleDestroyed += (s, e) => { if (_openGLContext != null) _openGLContext.clearDrawable(); };
        }

        public NSOpenGLView() : this(CreatePanel(), null) { }

        public virtual NSObject initWithFrame(NSRect frame, NSOpenGLPixelFormat format) {
            _pixelFormat = format;
            initWithFrame(frame);
            return this;
        }

        /// <summary>
        /// The format given to initWithFrame, else the default on-screen one.
        /// </summary>
        public NSOpenGLPixelFormat pixelFormat() {
            return _pixelFormat ?? (_pixelFormat = new NSOpenGLPixelFormat());
        }

        public NSOpenGLContext openGLContext() {
            return _openGLContext ?? (_openGLContext = new NSOpenGLContext(pixelFormat(), _winControl));
        }

        public virtual void update() { openGLContext().update(); }

        public void displayIfNeeded() {
            if (_needsDisplay) display();
        }
    }
}
