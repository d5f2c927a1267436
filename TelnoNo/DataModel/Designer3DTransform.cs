/*
 * Keeps a 4x4 affine matrix, its inverse and a quaternion rotation in step, so points can be
 * mapped to screen space and back. rotate, translate, scale and the compose methods multiply the
 * matrix by the new step and the inverse by that step's inverse in the opposite order. Matrices
 * are 16 floats in column-major order, indexed through A, and quaternions are four floats with the
 * scalar first. One static scratch matrix is shared by every instance for building step matrices.
 */
using System;
using NextStep;
using static System.Math;
using static NextStep.Methods_NS;

namespace TelnoNo.DataModel
{
    public class Designer3DTransform : NSObject
    {
        /// <summary>
        /// Shared by all instances: whatever scrapIdentity or rotationMatrixFromQuat returns is
        /// overwritten by the next call to either of them.
        /// </summary>
        protected static float[] _scrap = new float[16];
        protected float[] _matrix   = new float[16],
                          _inverse  = new float[16],
                          _rotation = new float[4];

        /// <summary>
        /// Quaternion conjugate in a new array; for a unit quaternion it is the inverse rotation.
        /// </summary>
        public static float[] QNEG(float[] q) => new float[4] { q[0], -q[1], -q[2], -q[3] };

        public static float[] QNEG_INLINE(float[] q) => QNEG(q); 

        /// <summary>
        /// Column-major index of row i, column j: A(1,3) = 13, so the translation column sits at
        /// indices 12 to 14.
        /// </summary>
        public static  Int32 A(Int32 i, Int32 j) => (i + 4 * j);

        /// <summary>
        /// Computes matrix × multiplicand into a temporary and copies it out at the end, so result
        /// may be the same array as either input, which rotate and translate rely on.
        /// </summary>
        public static void multiplyMatrix(float[] matrix, float[] multiplicand, float[] result) {
            var t1 = new float[16];

            for (Int32 row = 0; row < 4; row++)
                for (Int32 col = 0; col < 4; col++) {
                    Int32 ii;
                    float acc = 0;
                    for (ii = 0; ii < 4; ii++)
                        acc += matrix[A(row, ii)] * multiplicand[A(ii, col)];
                    t1[A(row, col)] = acc;
                }
            memcpy(result, t1, 16);
        }

        /// <summary>
        /// Post-multiplies the rotation into the matrix and pre-multiplies its inverse into
        /// _inverse, since (M·R)⁻¹ = R⁻¹·M⁻¹. Both rotationMatrixFromQuat calls return the shared
        /// scratch array, and each product is finished before the next call overwrites it.
        /// </summary>
        public void rotate(float[] quat) {
            var quatRecip = QNEG(quat);

            multiplyMatrix(_matrix, rotationMatrixFromQuat(quat), _matrix);
            multiplyMatrix(rotationMatrixFromQuat(quatRecip), _inverse, _inverse);

            multiplyQuat(_rotation, quat, _rotation);
        }

        /// <summary>
        /// Same pattern as rotate, using a translation matrix. For offset (1,2,3), _matrix is
        /// post-multiplied by that translation, so it applies before the existing transform, and
        /// _inverse is left-multiplied by the translation (-1,-2,-3).
        /// </summary>
        public virtual void translate(float[] offset) {
            scrapIdentity();
            _scrap[A(0, 3)] = offset[0];
            _scrap[A(1, 3)] = offset[1];
            _scrap[A(2, 3)] = offset[2];
            multiplyMatrix(_matrix, _scrap, _matrix);

            scrapIdentity();
            _scrap[A(0, 3)] = -offset[0];
            _scrap[A(1, 3)] = -offset[1];
            _scrap[A(2, 3)] = -offset[2];
            multiplyMatrix(_scrap, _inverse, _inverse);
        }

        public virtual void scale(float[] scale) {
            scrapIdentity();
            _scrap[A(0, 0)] = scale[0];
            _scrap[A(1, 1)] = scale[1];
            _scrap[A(2, 2)] = scale[2];
            multiplyMatrix(_matrix, _scrap, _matrix);

            scrapIdentity();
            // A zero scale component makes these reciprocals infinite.
            _scrap[A(0, 0)] = 1.0f / scale[0];
            _scrap[A(1, 1)] = 1.0f / scale[1];
            _scrap[A(2, 2)] = 1.0f / scale[2];

            multiplyMatrix(_scrap, _inverse, _inverse);
        }

        public float[] rotation() => _rotation;
        public float[] matrix() => _matrix;
        public float[] inverse() => _inverse;

        //  Brings the 16 element matrix scrap to the identity matrix
        public float[] scrapIdentity() {
            for (Int32 i = 0; i < 4; i++)
                for (Int32 j = 0; j < 4; j++)
                    _scrap[A(i, j)] = i == j ? 1 : 0;

            return _scrap;
        }

        /// <summary>
        /// Rotates the first three columns of the identity by the conjugate quaternion, which
        /// builds the conjugate's rotation matrix, then transposes it. A rotation matrix's
        /// transpose is its inverse, so the result is the matrix for quat itself, with an identity
        /// translation part.
        /// </summary>
        public virtual float[] rotationMatrixFromQuat(float[] quat) {
            var recipQuat = QNEG(quat);
            
            scrapIdentity();
            float[] testScrap; var q = new float[] { _scrap[0], _scrap[1], _scrap[2] };
            testScrap = q;
            rotateVector(testScrap, recipQuat);
            _scrap[0] = testScrap[0];
            _scrap[1] = testScrap[1];
            _scrap[2] = testScrap[2];
            var p = new float[]{ _scrap[4], _scrap[5], _scrap[6] };
            testScrap = p;
            rotateVector(testScrap, recipQuat);
            _scrap[4] = testScrap[0];
            _scrap[5] = testScrap[1];
            _scrap[6] = testScrap[2];
            var o = new float[] { _scrap[8], _scrap[9], _scrap[10]};
            testScrap = o;
            rotateVector(testScrap, recipQuat);
            _scrap[8] = testScrap[0];
            _scrap[9] = testScrap[1];
            _scrap[10]= testScrap[2];
            transposeMatrix(_scrap, _scrap);
            return _scrap;
        }

        //  Rotates a left-handed vector by a RIGHT-HANDED quaternion
        public static float[] rotateVector(float[] vector, float[] quat) { 
                var recip = QNEG(quat); //  the Conjugate! 
                float[] vectorTem;
                var vectorQuat = new float[] { 0, vector[0], vector[1], vector[2] }; 
                vectorTem = vectorQuat;
                // Forms q·v·q*, with v as a pure quaternion whose scalar is zero; the vector part
                // is written back into the caller's array.
                multiplyQuat(quat, vectorTem, vectorTem);
                multiplyQuat(vectorTem, recip, vectorTem); 
                vector[0] = vectorTem[1];
                vector[1] = vectorTem[2];
                vector[2] = vectorTem[3];
                return vector;
        }

        //  Multiplies right-handed quaternions in terms of the usual RIGHT-HANDED basis.
        public static float[] multiplyQuat(float[] q, float[] r, float[] result) {
            float[] quat;
            // Hamilton product with index 0 as the scalar. With q = (1,0,0,0) every component
            // reduces to r's. The product is built in a temporary, so result may alias q or r.
            var t1 = new float[4] {-q[1] * r[1] - q[2] * r[2] - q[3] * r[3] + q[0] * r[0],
    q[0] * r[1] + q[3] * r[2] - q[2] * r[3] + q[1] * r[0],
   -q[3] * r[1] + q[0] * r[2] + q[1] * r[3] + q[2] * r[0],
    q[2] * r[1] - q[1] * r[2] + q[0] * r[3] + q[3] * r[0]};
            quat = t1;
            result = memcpy(result, quat, 4);
            return result;
        }

        public static float[] applyMatrix(float[] matrix, float[] vector) {
            //do not normalize this, it should be used for general purpose matrices
            float[] tem = vector;
            // Uses the upper 3x4 part only, so no perspective divide happens; a pure translation
            // by (1,2,3) maps (0,0,0) to (1,2,3). The input vector is overwritten and returned.
            var t1 = new float[3] {vector[0] * matrix[A(0, 0)] + vector[1] * matrix[A(0, 1)] + vector[2] * matrix[A(0, 2)] + matrix[A(0, 3)],
                vector[0] * matrix[A(1, 0)] + vector[1] * matrix[A(1, 1)] + vector[2] * matrix[A(1, 2)] + matrix[A(1, 3)],
                vector[0] * matrix[A(2, 0)] + vector[1] * matrix[A(2, 1)] + vector[2] * matrix[A(2, 2)] + matrix[A(2, 3)]};

            memcpy(tem, t1, 3);
            return vector;
        }

        //  Rarely used directly, except for updating a move event handler,
        //  and for rotating the virtual lights
        public virtual float[] applyRotationTo(float[] vector) => rotateVector(vector, _rotation);

        //  Used in exceptional situations
        public virtual float[] applyInverseRotationTo(float[] vector) => rotateVector(vector, QNEG(_rotation)); 

        //  Used to project points in world space into screen space
        public float[] applyTo(float[] vector) => applyMatrix(_matrix, vector);

        //  Used to project points in screen space into world space
        public float[] applyInverseTo(float[] vector) => applyMatrix(_inverse, vector);

        public Designer3DTransform copy() {
            // init yields the identity, then all three arrays are overwritten with this
            // transform's values.
            var theCopy = new Designer3DTransform().init() as Designer3DTransform;

            memcpy(theCopy.matrix(), _matrix, _matrix.Length);
            memcpy(theCopy.inverse(), _inverse, _inverse.Length);
            memcpy(theCopy.rotation(), _rotation, _rotation.Length);

            return theCopy;
        }

        /// <summary>
        /// Applies transform after this one: M becomes T·M and the inverse becomes M⁻¹·T⁻¹.
        /// </summary>
        public virtual void composeOnLeft(Designer3DTransform transform) {
            multiplyMatrix(transform.matrix(), _matrix, _matrix);
            multiplyMatrix(_inverse, transform.inverse(), _inverse);
            multiplyQuat(transform.rotation(), _rotation, _rotation);
        }

        /// <summary>
        /// Applies transform before this one: M becomes M·T and the inverse becomes T⁻¹·M⁻¹.
        /// </summary>
        public void composeWith(Designer3DTransform transform) {
            multiplyMatrix(_matrix, transform.matrix(), _matrix);
            multiplyMatrix(transform.inverse(), _inverse, _inverse);
            multiplyQuat(_rotation, transform.rotation(), _rotation);
        }

        //   Clears up all information
        //   --------------------------
        public virtual void clear()
        {
            scrapIdentity();
            memcpy(_matrix, _scrap, _matrix.Length);
            memcpy(_inverse, _scrap, _matrix.Length);
            // (1,0,0,0) is the identity quaternion.
            memcpy(_rotation, new float[]{ 1, 0, 0, 0 }, _rotation.Length); 
        }

        //   Mutators
        //   --------
        //  Returns the autoreleased inverse transformation
        public Designer3DTransform inverseTransform() {
            // Swaps matrix and inverse and conjugates the rotation, so the result's applyTo
            // matches this transform's applyInverseTo.
            var theInverse = new Designer3DTransform().init() as Designer3DTransform;

            memcpy(theInverse.matrix(),   _inverse, _inverse.Length);
            memcpy(theInverse.inverse(),  _matrix, _inverse.Length);
            memcpy(theInverse.rotation(), QNEG_INLINE(_rotation), _rotation.Length);

            return theInverse;
        }

         //  Overrider
         //  ---------
         //  Sets tranformations to identity.
         public override NSObject init() {
            base.init();
            clear();

            return this;
        }

        //   Rotates globally to match the coordinate basis
        //   ----------------------------------------------
        public void rotateToAxisX(float[] xAxis, float[] yAxis, float[] zAxis) {
            var q = new float[4];
            // Treats xAxis, yAxis and zAxis as the rows of a rotation matrix and converts that
            // matrix to a quaternion. The branch is picked by the largest of the trace and the
            // diagonal terms, which keeps the square-root argument well above zero and rs finite.
            // For identity axes the trace is 4, s is 2 and q is (1,0,0,0), so rotate changes
            // nothing.
            float trace = 1f + xAxis[0] + yAxis[1] + zAxis[2];

            if (trace > 0.0000001f) {
                float s = (float)Sqrt(trace);
                float rs = 1.0f / (s * 2.0f);

                q[0] = s * 0.5f;
                q[1] = (zAxis[1] - yAxis[2]) * rs;
                q[2] = (xAxis[2] - zAxis[0]) * rs;
                q[3] = (yAxis[0] - xAxis[1]) * rs;
            }
            else if ((xAxis[0] > yAxis[1]) && (xAxis[0] > zAxis[2])) {
            trace = 1.0f + xAxis[0] - yAxis[1] - zAxis[2];
            float s = (float)Sqrt(trace);
            float rs = 1.0f / (s * 2.0f);
            q[0] = (zAxis[1] - yAxis[2]) * rs;
            q[1] = (float)s * 0.5f;
            q[2] = (yAxis[0] + xAxis[1]) * rs;
            q[3] = (xAxis[2] + zAxis[0]) * rs;
            }
            else if (yAxis[1] > zAxis[2]) {
            trace = 1.0f + yAxis[1] - xAxis[0] - zAxis[2];
            float s = (float)Sqrt(trace);
            float rs = 1.0f / (s * 2.0f);
            q[0] = (xAxis[2] - zAxis[0]) * rs;
            q[1] = (yAxis[0] + xAxis[1]) * rs;
            q[2] = s * 0.5f;
            q[3] = (zAxis[1] + yAxis[2]) * rs;
        }
            else {
            trace = 1.0f + zAxis[2] - xAxis[0] - yAxis[1];
            float s = (float)Sqrt(trace);
            float rs = 1.0f / (s * 2.0f);
            q[0] = (yAxis[0] - xAxis[1]) * rs;
            q[1] = (xAxis[2] + zAxis[0]) * rs;
            q[2] = (zAxis[1] + yAxis[2]) * rs;
            q[3] = s * 0.5f;
        }
            rotate(q);
    }

        /// <summary>
        /// Transposes through a temporary, so a and b may be the same array, as in
        /// rotationMatrixFromQuat.
        /// </summary>
        public static void transposeMatrix(float[] a, float[] b) {
            var tem = new float[16]; 
            for (Int32 i = 0; i < 4; i++)
                for (Int32 j = 0; j < 4; j++)
                    tem[A(i, j)] = a[A(j, i)];
            memcpy(b, tem, 16);
        }
    }
}
