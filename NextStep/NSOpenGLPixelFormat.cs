namespace NextStep {
    /// <summary>
    /// What a GL context is made from. An off-screen format chooses a single-buffered GLX visual
    /// from its sizes (contexts then draw into pixmaps); an on-screen context takes the visual of
    /// its view's X window.
    /// </summary>
    public class NSOpenGLPixelFormat : NSObject {
        public bool offScreen;
        private int colorSize = 24, alphaSize, depthSize = 24;

        /// <summary>
        /// Reads the keys up to None; RendererID and AllRenderers don't apply to GLX.
        /// </summary>
        public NSObject initWithAttributes(NSOpenGLPixelFormatAttribute[] attribs) {
            for (int i = 0; i < attribs.Length && attribs[i] != 0; i++) {
                switch ((OpenGLPixelFormatAttribute)attribs[i]) {
                    case OpenGLPixelFormatAttribute.NSOpenGLPFAOffScreen: offScreen = true; break;
                    case OpenGLPixelFormatAttribute.NSOpenGLPFAColorSize: colorSize = (int)attribs[++i]; break;
                    case OpenGLPixelFormatAttribute.NSOpenGLPFAAlphaSize: alphaSize = (int)attribs[++i]; break;
                    case OpenGLPixelFormatAttribute.NSOpenGLPFADepthSize: depthSize = (int)attribs[++i]; break;
                    case OpenGLPixelFormatAttribute.NSOpenGLPFARendererID: i++; break;
                }
            }
            return this;
        }

        /// <summary>
        /// The glXChooseVisual list: GLX_RGBA, red, green, blue, alpha and depth sizes.
        /// </summary>
        internal int[] glxAttributes() {
            int c = colorSize / 3;
            return new int[] { 4, 8, c, 9, c, 10, c, 11, alphaSize, 12, depthSize, 0 };
        }
    }
}
