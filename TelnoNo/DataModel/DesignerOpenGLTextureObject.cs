/*
 * Data holder for an OpenGL texture: its name, image size, texture size and a mode.
 */
using NextStep;
using NextStep.Definitions;

namespace TelnoNo.DataModel
{
    public class DesignerOpenGLTextureObject : NSObject
    {
        public uint textureName;
        public NSSize imageSize;
        public NSSize textureSize;
        public int mode;
    }
}
