/*
 * Wraps OpenGL calls made through Tao.OpenGl so that each one can be recorded by Monitor before it
 * reaches the driver. Every wrapper follows the same order. When Monitor.turnedOn is set, it logs
 * a GLMethods tag with the arguments. When the method's own Monitor flag is set, it passes an
 * array argument to Monitor.PinObject. It then forwards to the Tao.OpenGl.Gl function of the same
 * or matching name. A few wrappers reshape their input first: a Bitmap is locked to get a raw
 * pixel pointer, jagged vertex and texture-coordinate arrays are flattened, and row-major matrices
 * are transposed into the column-major order the GL loads.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;

namespace GLExtras.GLMonitor {
  /// <summary>
  /// Tags that LogEntry records to identify which wrapper was called; a __2 suffix marks a second
  /// overload of the same GL function, for example glClear(int) versus glClear(uint), so the log
  /// can tell the overloads apart. notAMethod is the first member and so has the value 0.
  /// </summary>
  public enum GLMethods {
    notAMethod,
    gluOrtho2D,
    gluUnProject,
    gluPickMatrix,
    gluErrorString,
    gluProject,
    glMatrixMode,
    glLoadMatrixf,
    glLoadIdentity,
    glEnableClientState,
    glDisableClientState,
    glClear,
    glClear__2,
    glGetIntegerv,
    glInitNames,
    glPushName,
    glPushName__2,
    glDisable,
    glSelectBuffer,
    glRenderMode,
    glPopName,
    glFinish,
    glGetError,
    glCallList,
    glCallList__2,
    glDepthMask,
    glReadBuffer,
    glDepthMask__2,
    glClearColor,
    glEnable,
    glHint,
    glPolygonOffset,
    glDepthFunc,
    glBlendFunc__2,
    glGenLists,
    glBegin,
    glNewList,
    glNewList__2,
    glEndList,
    glLineWidth,
    glColor3f,
    glBindTexture,
    glBindTexture__2,
    glVertex3fv,
    glEnd,
    glDrawArrays,
    glReadPixels,
    glReadPixels__2,
    glPushAttrib,
    glPushMatrix,
    glPopAttrib,
    glPopMatrix,
    glGenTextures,
    glViewport,
    glGetString,
    glPushClientAttrib,
    glPixelStorei,
    glPushAttrib__2,
    glPopClientAttrib,
    glGetDoublev,
    glOrtho,
    glColor4fv,
    glPointSize,
    glTexCoord2f,
    glFlush,
    glShadeModel,
    glEdgeFlagPointer,
    glTexParameteri,
    glDeleteTextures,
    glDeleteTextures__2,
    glVertex2f,
    glTexImage2D,
    glVertexPointer,
    glTexCoordPointer,
    glMultTransposeMatrixf,
    glLoadTransposeMatrixd,
    glLoadTransposeMatrixf
  }

  public partial class Gl {

    /// <summary>
    /// Shows the plain wrapper pattern that most methods below repeat: log only while
    /// Monitor.turnedOn is true, then always forward the unchanged argument to Tao, whether or not
    /// logging is on.
    /// </summary>
    public static void glMatrixMode(int i) {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glMatrixMode, i);
      }
      Tao.OpenGl.Gl.glMatrixMode(i);
    }

    /// <summary>
    /// The matrix array is logged and optionally pinned before the GL reads it. The pin depends
    /// only on Monitor._gluLoadMatrix, independent of turnedOn.
    /// </summary>
    public static void glLoadMatrixf(float[] f) {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glLoadMatrixf, f);
      }
      if (Monitor._gluLoadMatrix) {
        Monitor.PinObject(f);
      }
      Tao.OpenGl.Gl.glLoadMatrixf(f);
    }

    public static void glLoadIdentity() {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glLoadIdentity);
      }
      Tao.OpenGl.Gl.glLoadIdentity();
    }

    public static void glEnableClientState(int i) {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glEnableClientState, i);
      }
      Tao.OpenGl.Gl.glEnableClientState(i);
    }

    public static void glDisableClientState(int i) {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glDisableClientState, i);
      }
      Tao.OpenGl.Gl.glDisableClientState(i);
    }

    /// <summary>
    /// The two glClear overloads differ only in the argument's signedness and in the tag they log.
    /// </summary>
    public static void glClear(uint i) {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glClear, i);
      }
      Tao.OpenGl.Gl.glClear(i);
    }
    public static void glClear(int i) {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glClear__2, i);
      }
      Tao.OpenGl.Gl.glClear(i);
    }

    /// <summary>
    /// LogEntry runs before the GL writes the queried values into iArray, so at logging time the
    /// array still holds what the caller passed in.
    /// </summary>
    public static void glGetIntegerv(int i, int[] iArray) {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glGetIntegerv, i, iArray);
      }
      if (Monitor._glGetIntegerV) {
        Monitor.PinObject(iArray);
      }
      Tao.OpenGl.Gl.glGetIntegerv(i, iArray);
    }

    public static void glInitNames() {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glInitNames);
      }
      Tao.OpenGl.Gl.glInitNames();
    }

    public static void glPushName(int i) {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glPushName, i);
      }
      Tao.OpenGl.Gl.glPushName(i);
    }
    public static void glPushName(uint i) {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glPushName__2, i);
      }
      Tao.OpenGl.Gl.glPushName(i);
    }

    public static void glDisable(int i) {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glDisable, i);
      }
      Tao.OpenGl.Gl.glDisable(i);
    }

    /// <summary>
    /// With standard OpenGL, the GL keeps this buffer and writes hit records into it later, during
    /// selection-mode rendering after this call returns. The optional pin is therefore tied to
    /// Monitor._glSelectBuffer here rather than to a single draw call.
    /// </summary>
    public static void glSelectBuffer(int i, uint[] iArray) {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glSelectBuffer, i, iArray);
      }
      if (Monitor._glSelectBuffer) {
        Monitor.PinObject(iArray);
      }
      Tao.OpenGl.Gl.glSelectBuffer(i, iArray);
    }

    /// <summary>
    /// Returns the GL result unchanged. In standard OpenGL, leaving selection mode returns the
    /// number of hit records written to the buffer given to glSelectBuffer.
    /// </summary>
    public static int glRenderMode(int i) {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glRenderMode, i);
      }
      return Tao.OpenGl.Gl.glRenderMode(i);
    }

    public static void glPopName() {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glPopName);
      }
      Tao.OpenGl.Gl.glPopName();
    }

    public static void glFinish() {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glFinish);
      }
      Tao.OpenGl.Gl.glFinish();
    }

    /// <summary>
    /// The call itself is logged, but the error code returned is not passed to Monitor.
    /// </summary>
    public static int glGetError() {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glGetError);
      }
      return Tao.OpenGl.Gl.glGetError();
    }

    public static void glCallList(int i) {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glCallList, i);
      }
      Tao.OpenGl.Gl.glCallList(i);
    }
    /// <summary>
    /// uint counterpart of glCallList(int); it logs glCallList__2 so the two overloads stay
    /// distinct in the log.
    /// </summary>
    public static void glCallList(uint i) {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glCallList__2, i);
      }
      Tao.OpenGl.Gl.glCallList(i);
    }

    public static void glDepthMask(bool b) {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glDepthMask, b);
      }
      Tao.OpenGl.Gl.glDepthMask(b);
    }

    public static void glReadBuffer(int i) {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glReadBuffer, i);
      }
      Tao.OpenGl.Gl.glReadBuffer(i);
    }

    /// <summary>
    /// int overload of glDepthMask; it logs glDepthMask__2, while the bool overload above logs
    /// glDepthMask.
    /// </summary>
    public static void glDepthMask(int i) {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glDepthMask__2, i);
      }
      Tao.OpenGl.Gl.glDepthMask(i);
    }

    public static void glClearColor(float f, float f2, float f3, float f4) {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glClearColor, f, f2, f3, f4);
      }
      Tao.OpenGl.Gl.glClearColor(f, f2, f3, f4);
    }

    public static void glEnable(int i) {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glEnable, i);
      }
      Tao.OpenGl.Gl.glEnable(i);
    }

    public static void glHint(int i, int i2) {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glHint, i, i2);
      }
      Tao.OpenGl.Gl.glHint(i, i2);
    }

    public static void glPolygonOffset(float f, float f2) {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glPolygonOffset, f, f2);
      }
      Tao.OpenGl.Gl.glPolygonOffset(f, f2);
    }

    public static void glDepthFunc(int i) {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glDepthFunc, i);
      }
      Tao.OpenGl.Gl.glDepthFunc(i);
    }

    public static void glBlendFunc(int i, int i2) {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glBlendFunc__2, i, i2);
      }
      Tao.OpenGl.Gl.glBlendFunc(i, i2);
    }

    /// <summary>
    /// Returns the first name of a contiguous range of i new display-list names. Only the requested
    /// count is logged, not the returned value.
    /// </summary>
    public static int glGenLists(int i) {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glGenLists, i);
      }
      return Tao.OpenGl.Gl.glGenLists(i);
    }

    public static void glBegin(int i) {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glBegin, i);
      }
      Tao.OpenGl.Gl.glBegin(i);
    }

    public static void glNewList(int i, int i2) {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glNewList, i, i2);
      }
      Tao.OpenGl.Gl.glNewList(i, i2);
    }
    /// <summary>
    /// uint-named overload of glNewList; i2 is the compile mode in both overloads.
    /// </summary>
    public static void glNewList(uint i, int i2) {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glNewList__2, i, i2);
      }
      Tao.OpenGl.Gl.glNewList(i, i2);
    }

    public static void glEndList() {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glEndList);
      }
      Tao.OpenGl.Gl.glEndList();
    }

    public static void glLineWidth(float f) {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glLineWidth, f);
      }
      Tao.OpenGl.Gl.glLineWidth(f);
    }

    public static void glColor3f(float r, float g, float b) {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glColor3f, r, g, b);
      }
      Tao.OpenGl.Gl.glColor3f(r, g, b);
    }

    /// <summary>
    /// Both glBindTexture overloads forward the texture name with its original signedness, logging
    /// glBindTexture for uint and glBindTexture__2 for int.
    /// </summary>
    public static void glBindTexture(int i, uint i2) {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glBindTexture, i, i2);
      }
      Tao.OpenGl.Gl.glBindTexture(i, i2);
    }
    public static void glBindTexture(int i, int i2) {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glBindTexture__2, i, i2);
      }
      Tao.OpenGl.Gl.glBindTexture(i, i2);
    }

    /// <summary>
    /// Expects at least three floats in f. The optional pin is controlled by Monitor._glVertext3fv,
    /// whose spelling must match the Monitor field exactly.
    /// </summary>
    public static void glVertex3fv(float[] f) {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glVertex3fv, f);
      }
      if (Monitor._glVertext3fv) {
        Monitor.PinObject(f);
      }
      Tao.OpenGl.Gl.glVertex3fv(f);
    }

    public static void glEnd() {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glEnd);
      }
      Tao.OpenGl.Gl.glEnd();
    }

    /// <summary>
    /// Draws i3 vertices starting at index i2 from the client arrays currently set in the GL, such
    /// as the flattened arrays that glVertexPointer and glTexCoordPointer below hand over.
    /// </summary>
    public static void glDrawArrays(int i, int i2, int i3) {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glDrawArrays, i, i2, i3);
      }
      try {
        Tao.OpenGl.Gl.glDrawArrays(i, i2, i3);
      }
      catch (Exception e) {
        throw e;
      }
    }

    /// <summary>
    /// This overload writes into caller-owned memory behind an IntPtr. It has no pin step, since
    /// there is no managed array to pass to PinObject.
    /// </summary>
    public static void glReadPixels(int x, int y, int a, int b, int c, int d, IntPtr pixels) {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glReadPixels, x, y, a, b, c, d, pixels);
      }
      Tao.OpenGl.Gl.glReadPixels(x, y, a, b, c, d, pixels);
    }
    /// <summary>
    /// Managed-array overload: pixels must be large enough for the a-by-b region in format c and
    /// type d. LogEntry sees the array before the GL fills it.
    /// </summary>
    public static void glReadPixels(int x, int y, int a, int b, int c, int d, float[] pixels) {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glReadPixels__2, x, y, a, b, c, d, pixels);
      }
      if (Monitor._glReadPixels) {
        Monitor.PinObject(pixels);
      }
      Tao.OpenGl.Gl.glReadPixels(x, y, a, b, c, d, pixels);
    }

    public static void glPushAttrib(int i) {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glPushAttrib, i);
      }
      Tao.OpenGl.Gl.glPushAttrib(i);
    }

    public static void glPushMatrix() {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glPushMatrix);
      }
      Tao.OpenGl.Gl.glPushMatrix();
    }
    public static void glPopAttrib() {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glPopAttrib);
      }
      Tao.OpenGl.Gl.glPopAttrib();
    }
    public static void glPopMatrix() {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glPopMatrix);
      }
      Tao.OpenGl.Gl.glPopMatrix();
    }

    /// <summary>
    /// Only the requested count is logged, because i2 is an out parameter that receives its value
    /// only after the Tao call.
    /// </summary>
    public static void glGenTextures(int i, out uint i2) {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glGenTextures, i);
      }
      Tao.OpenGl.Gl.glGenTextures(i, out i2);
    }

    public static void glViewport(int i, int i2, int i3, int i4) {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glViewport, i, i2, i3, i4);
      }
      Tao.OpenGl.Gl.glViewport(i, i2, i3, i4);
    }

    /// <summary>
    /// Returns the GL's raw string pointer unchanged; the caller must marshal it to a managed
    /// string.
    /// </summary>
    public static IntPtr glGetString(int i) {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glGetString, i);
      }
      return Tao.OpenGl.Gl.glGetString(i);
    }

    public static void glPushClientAttrib(int i) {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glPushClientAttrib, i);
      }
      Tao.OpenGl.Gl.glPushClientAttrib(i);
    }

    public static void glPixelStorei(int i, int i2) {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glPixelStorei, i, i2);
      }
      Tao.OpenGl.Gl.glPixelStorei(i, i2);
    }

    /// <summary>
    /// uint overload of glPushAttrib, logged as glPushAttrib__2 so it is not confused with the int
    /// overload above.
    /// </summary>
    public static void glPushAttrib(uint i) {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glPushAttrib__2, i);
      }
      Tao.OpenGl.Gl.glPushAttrib(i);
    }

    public static void glPopClientAttrib() {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glPopClientAttrib);
      }
      Tao.OpenGl.Gl.glPopClientAttrib();
    }

    /// <summary>
    /// The GL writes the queried doubles into d after it is logged and optionally pinned; d must be
    /// long enough for the state queried by i.
    /// </summary>
    public static void glGetDoublev(int i, double[] d) {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glGetDoublev, i, d);
      }
      if (Monitor._glGetDouble) {
        Monitor.PinObject(d);
      }
      Tao.OpenGl.Gl.glGetDoublev(i, d);
    }

    public static void glOrtho(double d1, double d2, double d3, double d4, double d5, double d6) {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glOrtho, d1, d2, d3, d4, d5, d6);
      }
      Tao.OpenGl.Gl.glOrtho(d1, d2, d3, d4, d5, d6);
    }

    /// <summary>
    /// f must hold four floats: red, green, blue and alpha.
    /// </summary>
    public static void glColor4fv(float[] f) {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glColor4fv, f);
      }
      if (Monitor._glColor4fv) {
        Monitor.PinObject(f);
      }
      Tao.OpenGl.Gl.glColor4fv(f);
    }

    public static void glPointSize(float f) {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glPointSize, f);
      }
      Tao.OpenGl.Gl.glPointSize(f);
    }

    public static void glTexCoord2f(float f, float f2) {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glTexCoord2f, f, f2);
      }
      Tao.OpenGl.Gl.glTexCoord2f(f, f2);
    }

    public static void glFlush() {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glFlush);
      }
      Tao.OpenGl.Gl.glFlush();
    }

    public static void glShadeModel(int i) {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glShadeModel, i);
      }
      Tao.OpenGl.Gl.glShadeModel(i);
    }

    /// <summary>
    /// Under standard OpenGL, this array is read at draw time rather than now, which is when the
    /// optional pin controlled by Monitor._glEdgeFlagPointer matters.
    /// </summary>
    public static void glEdgeFlagPointer(int i, bool[] f) {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glEdgeFlagPointer, i, f);
      }
      if (Monitor._glEdgeFlagPointer) {
        Monitor.PinObject(f);
      }
      Tao.OpenGl.Gl.glEdgeFlagPointer(i, f);
    }

    public static void glTexParameteri(int i, int i2, int i3) {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glTexParameteri, i, i2, i3);
      }
      Tao.OpenGl.Gl.glTexParameteri(i, i2, i3);
    }

    /// <summary>
    /// Single-texture overload: the name is passed by ref as a one-element array, and its value is
    /// logged before the call.
    /// </summary>
    public static void glDeleteTextures(int i, ref uint iArray) {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glDeleteTextures, i, iArray);
      }
      Tao.OpenGl.Gl.glDeleteTextures(i, ref iArray);
    }
    /// <summary>
    /// Array overload: i is the count of names taken from iArray. It logs glDeleteTextures__2 and
    /// pins only when Monitor._glDeleteTextures is set.
    /// </summary>
    public static void glDeleteTextures(int i, uint[] iArray) {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glDeleteTextures__2, i, iArray);
      }
      if (Monitor._glDeleteTextures) {
        Monitor.PinObject(iArray);
      }
      Tao.OpenGl.Gl.glDeleteTextures(i, iArray);
    }

    public static void glVertex2f(float f, float f2) {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glVertex2f, f, f2);
      }
      Tao.OpenGl.Gl.glVertex2f(f, f2);
    }
    
    /// <summary>
    /// glTexImage2D is a little to specfic to be of much use
    /// Main simplification is the Bitmap class
    /// </summary>
    public static void glTexImage2D(int target, int level, int internalformat,
      int width, int height, int border, int format, int type, Bitmap bitmap) {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glTexImage2D, target, level, internalformat, width, height, border, format, type, bitmap);
      }
      // Requesting Format32bppArgb makes LockBits return four bytes per pixel, whatever the
      // bitmap's own format is, so each row of the locked data is width*4 bytes of 8-bit channels.
      PixelFormat pixFormat = PixelFormat.Format32bppArgb;

      // Locks only the top-left width-by-height rectangle. If width or height exceeds the bitmap's
      // size, LockBits throws before the GL is called.
      BitmapData bmp_data = bitmap.LockBits(
        new Rectangle(0, 0, width, height),
        ImageLockMode.ReadOnly,
        pixFormat);

      // Scan0 points at the first row of the locked pixels. The type argument is not forwarded;
      // the data is always described as unsigned bytes, which matches the 32bpp lock above.
      Tao.OpenGl.Gl.glTexImage2D(target, level, internalformat, width, height, border, format,
        Gl.GL_UNSIGNED_BYTE,
        bmp_data.Scan0);

      // glTexImage2D copies the pixel data before it returns, so the lock can be released right
      // away. The bitmap cannot be locked again until this unlock runs.
      bitmap.UnlockBits(bmp_data);
    }
    
    ///  <summary>
    ///  converts 2D array to proper pointer.
    ///  </summary>
    public static void glVertexPointer(int size, int type, int stride, float[][] pointer) {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glVertexPointer, size, type, stride, pointer);
      }
      // bulid a single dimension array
      int len = pointer.Length * size;
      // pos holds pointer.Length vertices of size floats each; for example, 2 vertices with size 3
      // give a 6-element array.
      float[] pos = new float[len];

      // Only three components per vertex are supported; any other size throws
      // NotImplementedException before the GL is touched. Each inner array must have at least
      // three elements.
      if (size == 3) {
        int ind = 0;
        for (int i = 0, len2 = pointer.Length; i < len2; i++) {
          // Copies vertices in order, so {1,2,3},{4,5,6} becomes [1,2,3,4,5,6], a tightly packed
          // layout that a stride of 0 describes.
          pos[ind++] = pointer[i][0];
          pos[ind++] = pointer[i][1];
          pos[ind++] = pointer[i][2];
        }
      }
      else
        throw new NotImplementedException();
      
      // pos is a new local array, and the GL keeps its address for later draws.
      // Monitor._glVertexPointer controls whether it is handed to PinObject.
      if (Monitor._glVertexPointer) {
        Monitor.PinObject(pos);
      }
      // The flat copy, not the caller's jagged array, is what the GL receives, so later changes to
      // pointer do not reach the GL unless this method is called again.
      Tao.OpenGl.Gl.glVertexPointer(size, type, stride, pos);
    }
    
    ///  <summary>
    ///  converts 2D array to proper pointer.
    ///  </summary>
    public static void glTexCoordPointer(int size, int type, int stride, float[][] pointer) {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glTexCoordPointer, size, type, stride, pointer);
      }
      // bulid a single dimension array
      int len = pointer.Length * size;
      // Same flattening as glVertexPointer, but for texture coordinates of size floats each; 3
      // coordinates with size 2 give 6 floats.
      float[] pos = new float[len];

      // Only two components per coordinate are supported; any other size throws
      // NotImplementedException. Each inner array must have at least two elements.
      if (size == 2) {
        int ind = 0;
        for (int i = 0, len2 = pointer.Length; i < len2; i++) {
          pos[ind++] = pointer[i][0];
          pos[ind++] = pointer[i][1];
        }
      }
      else
        throw new NotImplementedException();

      // Like pos in glVertexPointer, this array is new on each call and is pinned only when
      // Monitor._glTextCoordPointer is set.
      if (Monitor._glTextCoordPointer) {
        Monitor.PinObject(pos);
      }
      Tao.OpenGl.Gl.glTexCoordPointer(size, type, stride, pos);
    }

    ///  <summary>
    ///  This is really glMultTransposeMatrixf in C++ (OpenGLE).
    ///  </summary>
    public static void glMultTransposeMatrixf(float[] m) {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glMultTransposeMatrixf, m);
      }
      // m2 is always 16 long; m must also have at least 16 elements, or transposed throws
      // IndexOutOfRangeException.
      float[] m2 = new float[16];
      transposed(m, m2);
      if (Monitor._glMultTransposeMatrixf) {
        Monitor.PinObject(m2);
      }
      // Multiplying by the transposed copy with glMultMatrixf lets callers pass a row-major matrix
      // to a GL that expects column-major order.
      Tao.OpenGl.Gl.glMultMatrixf(m2);
    }

    ///  <summary>
    ///  This is really glLoadTransposeMatrixd in C++ (OpenGLE).
    ///  </summary>
    public static void glLoadTransposeMatrixd(double[] m) {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glLoadTransposeMatrixd, m);
      }
      // Double version of the same transpose-then-load sequence; the matrix passed to the GL is
      // m2, a fresh 16-element array.
      double[] m2 = new double[16];
      transposed(m, m2);
      if (Monitor._glLoadTransposeMatrixd) {
        Monitor.PinObject(m2);
      }
      // Replaces the current matrix with the column-major copy, so m itself is left unchanged.
      Tao.OpenGl.Gl.glLoadMatrixd(m2);
    }

    /// <summary>
    /// Transposes a 4x4 matrix: element n[r*4+c] gets m[c*4+r]. For example, n[1] takes m[4],
    /// moving the first entry of the second row into the second slot of the first column. Both
    /// arrays need at least 16 elements, and m and n must be different arrays, since reads and
    /// writes interleave.
    /// </summary>
    static void transposed(double[] m, double[] n) {
      n[0] = m[0];
      n[1] = m[4];
      n[2] = m[8];
      n[3] = m[12];
      n[4] = m[1];
      n[5] = m[5];
      n[6] = m[9];
      n[7] = m[13];
      n[8] = m[2];
      n[9] = m[6];
      n[10] = m[10];
      n[11] = m[14];
      n[12] = m[3];
      n[13] = m[7];
      n[14] = m[11];
      n[15] = m[15];
    }

    ///  <summary>
    ///  This is really glLoadTransposeMatrixf in C++ (OpenGLE).
    ///  </summary>
    public static void glLoadTransposeMatrixf(float[] m) {
      if (Monitor.turnedOn) {
        Monitor.LogEntry(GLMethods.glLoadTransposeMatrixf, m);
      }
      // The transpose writes into m2, leaving the caller's array untouched.
      float[] m2 = new float[16];
      transposed(m, m2);
      if (Monitor._glLoadTransposeMatrixf) {
        Monitor.PinObject(m);
      }
      // The GL receives the transposed m2, not m.
      Tao.OpenGl.Gl.glLoadMatrixf(m2);
    }

    /// <summary>
    /// Float twin of the double transposed overload, with the same index mapping; for example, n[4]
    /// takes m[1]. The same 16-element requirement applies, and m and n must be distinct arrays.
    /// </summary>
    static void transposed(float[] m, float[] n) {
      n[0] = m[0];
      n[1] = m[4];
      n[2] = m[8];
      n[3] = m[12];
      n[4] = m[1];
      n[5] = m[5];
      n[6] = m[9];
      n[7] = m[13];
      n[8] = m[2];
      n[9] = m[6];
      n[10] = m[10];
      n[11] = m[14];
      n[12] = m[3];
      n[13] = m[7];
      n[14] = m[11];
      n[15] = m[15];
    }
  }
}
