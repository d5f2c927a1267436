namespace NextStep {
    /// <summary>
    /// The NSOpenGLPFA… keys of a pixel format attribute list (Cocoa's values); None ends the list.
    /// </summary>
    public enum OpenGLPixelFormatAttribute : uint {
        None = 0,
        NSOpenGLPFAAllRenderers = 1,
        NSOpenGLPFAColorSize = 8,
        NSOpenGLPFAAlphaSize = 11,
        NSOpenGLPFADepthSize = 12,
        NSOpenGLPFAOffScreen = 53,
        NSOpenGLPFARendererID = 70
    }
}
