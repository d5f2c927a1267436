// The program names the GL constants through several holders; each carries GLMonitor.Gl's
// constants. Outside GLExtras, "GLMonitor" names GL, which also offers GLMonitor's Gl and Glu
// (GLMonitor.GL_BLEND, GLMonitor.Gl.glEnable, GLMonitor.Glu.gluPickMatrix).
global using GLMonitor = GLExtras.GL;

namespace GLExtras {
    public class GL : GLMonitor.Gl {
        public class Gl : GLMonitor.Gl { }
        public class Glu : GLMonitor.Glu { }
    }

    public class GL_ENUMS : GLMonitor.Gl { }

    public class Constants_GL : GLMonitor.Gl { }
}
