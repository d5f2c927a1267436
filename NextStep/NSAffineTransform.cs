using System.Drawing.Drawing2D;

namespace NextStep {
    /// <summary>
    /// A 2D transform held as a System.Drawing Matrix. Like Cocoa, scale and translate apply before
    /// the existing transform (GDI+ MatrixOrder.Prepend).
    /// </summary>
    public class NSAffineTransform : NSObject {
        public Matrix winMatrix = new Matrix();

        public static NSAffineTransform transform() {
            return new NSAffineTransform();
        }

        /// <summary>Cocoa's scaleXBy:yBy:.</summary>
        public void scaleXBy(float sx, float sy) {
            winMatrix.Scale(sx, sy);
        }

        /// <summary>Cocoa's translateXBy:yBy:.</summary>
        public void translateXBy(float dx, float dy) {
            winMatrix.Translate(dx, dy);
        }

        /// <summary>The spelling DesignerImage uses for translateXBy:yBy:.</summary>
        public void translateXsBy(float dx, float dy) {
            translateXBy(dx, dy);
        }

        /// <summary>
        /// Prepends the transform to the current context's Graphics. Drawing converts y-up points by
        /// hand (y -> height - y), so an unflipped context gets F·M·F⁻¹ with F that flip.
        /// </summary>
        public void concat() {
            NSGraphicsContext gc = NSGraphicsContext.currentContext();
            if (gc.flipped) {
                gc.winGraphics.MultiplyTransform(winMatrix);
                return;
            }
            Matrix m = new Matrix(1, 0, 0, -1, 0, gc.height);
            m.Multiply(winMatrix, MatrixOrder.Append);
            m.Multiply(new Matrix(1, 0, 0, -1, 0, gc.height), MatrixOrder.Append);
            gc.winGraphics.MultiplyTransform(m);
        }
    }
}
