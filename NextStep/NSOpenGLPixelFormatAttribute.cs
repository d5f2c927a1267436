namespace NextStep {
    /// <summary>
    /// One entry of a pixel format attribute list: an OpenGLPixelFormatAttribute key or the
    /// number that follows a key that takes a value.
    /// </summary>
    public enum NSOpenGLPixelFormatAttribute : uint { }
}
