/*
 * Renders an attributed string, with an optional filled box and border, into a bitmap and uploads
 * it as an OpenGL texture. The texture can be a rectangle texture sized exactly to the bitmap, or
 * a power-of-two square texture. Frame size is computed lazily from the string plus margins unless
 * a static frame is set. genTexture builds the texture once on first draw. drawInQuad maps it onto
 * a 3D quad, and drawWithScreenBounds maps it onto a rectangle with both matrices cleared. A
 * class-wide DesignerCache is created on first use and advanced by updateTextureCache.
 */
using System;
using System.Drawing;
using GLExtras;

using NextStep;
using NextStep.Definitions;

namespace TelnoNo.DataModel
{
	public class DesignerStringTexture : NSObject
	{
		public static DesignerCache textureCache = null;
		private static bool initialized = false;
		
		private static object initialize() {
			// The shared cache is created with initWithStepsToCacheOut(10); updateTextureCache
			// advances it one step at a time.
			if (!initialized) textureCache = (DesignerCache) new DesignerCache().initWithStepsToCacheOut(10);
			return null;
		}
		private static object callInitialize = initialize();
		static DesignerStringTexture() { } // an explicit class constructor runs initialize() at the class's first use
	
		protected CGLContextObj _cglContext;
		/// <summary>
		/// Zero means no texture exists; genTexture builds one only while this is zero.
		/// </summary>
		protected uint /*GLuint*/ _texName;
		protected NSSize _texSize;
		protected NSAttributedString _string;
		protected NSColor _boxColor;
		protected NSColor _borderColor;
		protected bool _staticFrame;
		protected NSSize _marginSize;			// added to the calulated frameSize
		/// <summary>
		/// A zero width and height here, with a dynamic frame, means the size must be recalculated
		/// from the string on next use.
		/// </summary>
		protected NSSize _frameSize;			// overrides calculated frameSize
		
		// texture handling stuff
		protected NSRect /*NSRectangle*/ _textureRect;
		protected bool _usingTextureRectangle;	// rectangle or square in power of two
	
		/// <summary>
		/// Deletes the GL texture only if one exists and resets the name to zero, so a later draw
		/// rebuilds it.
		/// </summary>
		public virtual void deleteTexture() {
			if (_texName != 0) {
				uint[] textures = {_texName};
				GLMonitor.Gl.glDeleteTextures(1, textures);
				_texName = 0;
				if (_cglContext != null) _cglContext = null;
			}
		}
	
		/// <summary>
		/// The string and both colors are retained here and released in dealloc; margins default to
		/// 2 by 2, and rectangle textures are on by default.
		/// </summary>
		public virtual NSObject initWithAttributedString(NSAttributedString attributedString, NSColor box, NSColor border) {
			init();
			_cglContext = null; _texName = 0; _texSize = Constants_NS.NSZeroSize;
			attributedString.retain(); _string = attributedString;
			box.retain(); border.retain();
			_boxColor = box; _borderColor = border;
			_staticFrame = false; _marginSize = Methods_NS.NSMakeSize(2,2);
			_usingTextureRectangle = true;
			return this;
		}

		public virtual NSObject initWithString(NSString aString, NSDictionary attribs, NSColor box, NSColor border) {
			return this.initWithAttributedString((new NSAttributedString().initWithString(aString, attribs).autorelease() as NSAttributedString), box, border); 
		}
	
		public virtual NSObject initWithAttributedString(NSAttributedString attributedString) {
			// Both colors are fully transparent white, so generateBitmap paints neither the box
			// nor the border.
			return this.initWithAttributedString(attributedString, NSColor.colorWithDeviceRed(1,1,1,0), NSColor.colorWithDeviceRed(1,1,1,0)); 
		}
	
		public virtual NSObject initWithString(NSString aString, NSDictionary attribs) {
			return this.initWithAttributedString((new NSAttributedString().initWithString(aString, attribs).autorelease() as NSAttributedString), 
													NSColor.colorWithDeviceRed(1,1,1,0), NSColor.colorWithDeviceRed(1,1,1,0)); 
		}
		
		public override void dealloc() {
			deleteTexture();
			_boxColor.release(); _borderColor.release(); _string.release();
			base.dealloc();
		}
	
		public virtual void setUsingTextureRectangle(bool canTextureRectangle) {
			_usingTextureRectangle = canTextureRectangle;
		}
		
		public virtual uint texName() { 
			return _texName;
		}

		public virtual NSSize texSize() { 
			return _texSize;
		}

		public virtual NSColor boxColor() { 
			return _boxColor;
		}
	
		public virtual NSColor borderColor() {
			return _borderColor;
		}
	
		public virtual NSAttributedString string_() {
			return _string;
		}

		/// <summary>
		/// With a dynamic frame, the size is the string size plus the margin on each side: a 40 by
		/// 12 string with 2 by 2 margins gives 44 by 16. A static frame is returned as set.
		/// </summary>
		public virtual NSSize frameSize() {
			if (!_staticFrame && _frameSize.width == 0 && _frameSize.height == 0) {
				_frameSize = _string.size();
				_frameSize.width += _marginSize.width * 2;
				_frameSize.height += _marginSize.height * 2;
			}
			return _frameSize;
		}
	
		public virtual NSSize marginSize() {
			return _marginSize;
		}
	
		public virtual bool staticFrame() {
			return _staticFrame;
		}
	
		public virtual NSBitmapImageRep generateBitmap() {
			if (!_staticFrame && _frameSize.width == 0 && _frameSize.height == 0) {
				_frameSize = _string.size();
				_frameSize.width += _marginSize.width * 2;
				_frameSize.height += _marginSize.height * 2;
			}
			NSImage image = (new NSImage().initWithSize(_frameSize) as NSImage) ;
			image.lockFocus();
				// Colors with alpha at or below 0.05 are treated as invisible and not painted.
				if (_boxColor.alphaComponent() > 0.05) {
					_boxColor.set();
					Methods_NS.NSRectFill(Methods_NS.NSMakeRect(0,0,_frameSize.width,_frameSize.height));
				}
				if (_borderColor.alphaComponent() > 0.05) {
					// The border rect is one pixel smaller than the frame in each dimension.
					_borderColor.set(); Methods_NS.NSFrameRect(Methods_NS.NSMakeRect(0,0,_frameSize.width-1,_frameSize.height-1));
				}
				_string.drawAtPoint(Methods_NS.NSMakePoint(_marginSize.width, _marginSize.height));
				// The bitmap must be captured while focus is still locked on the image, before
				// unlockFocus.
				NSBitmapImageRep bitmap = new NSBitmapImageRep().initWithFocusedViewRect(Methods_NS.NSMakeRect(0,0,_frameSize.width,_frameSize.height));
			image.unlockFocus();
			image.release();
			return bitmap;
		}
	
		/// <summary>
		/// Builds a fresh bitmap on every call and records its size in _texSize, which makeTexture
		/// then uses as the upload size.
		/// </summary>
		public virtual NSBitmapImageRep getBitmap() {
			NSBitmapImageRep bitmap = null;
			if (bitmap == null) {
				bitmap = generateBitmap();
				bitmap.release();
			}
			_texSize = bitmap.size();
			return bitmap;
		}
		
	
		/// <summary>
		/// Each pass shifts base_ right and doubles the result. The last pass always sees a set low
		/// bit, so any positive input yields 2 to the power of its bit length plus one. For
		/// example, 5 (three bits) gives 16, 8 (four bits) gives 32, and zero or a negative value
		/// gives 1.
		/// </summary>
		public virtual int nextPowerOf2(int base_) {
			// if base_ is zero, returns 1
			int carryFound = 0;
			int suiteOfSix = 1;
			while (base_ >= 1) {
				carryFound |= base_ & 1;
				base_ >>=1;
				suiteOfSix <<= 1;
			}
			if (carryFound != 0) suiteOfSix <<= 1;
			return suiteOfSix;
		}

		public virtual NSBitmapImageRep makePowerOf2SquareBitmap(NSBitmapImageRep bitmap, ref int returnSize, ref NSRect /*NSRectangle*/ texRect) {
			// Uses the larger side rounded up: a 40.3 by 12 bitmap gives 41, which has six bits
			// and so becomes a 128 by 128 square.
			int size = (int) Math.Ceiling(Math.Max(bitmap.size().width, bitmap.size().height));
			// gets easier with careful planning. We'll assume always that we need a power of two with one extra pixel
			size = nextPowerOf2((int) size);
			
			NSSize newSize = Methods_NS.NSMakeSize(size, size);
			NSImage image = new NSImage().initWithSize(newSize);
			image.lockFocus();
				((NSImageRep) bitmap).drawInRect(Methods_NS.NSMakeRect(0,0,size,size));
				NSBitmapImageRep newBitmap = new NSBitmapImageRep().initWithFocusedViewRect(Methods_NS.NSMakeRect(0,0,size,size));
			image.unlockFocus();
			image.release();
			
			// A square 2D texture is addressed in normalized coordinates, so the whole square
			// spans 0 to 1 on both axes.
			texRect = Methods_NS.NSMakeRect(0,0,1,1);
			returnSize = size;
			return (NSBitmapImageRep)newBitmap.autorelease();
		}
			
		
		/// <summary>
		/// getBitmap must run before the rectangle upload, because it sets the _texSize passed to
		/// glTexImage2D. Each Windows bitmap is disposed once the pixels are in GL.
		/// </summary>
		public virtual void makeTexture() { 
			if (_usingTextureRectangle) {
				GLMonitor.Gl.glGenTextures(1, out _texName);
				GLMonitor.Gl.glBindTexture(Constants_GL.GL_TEXTURE_RECTANGLE_EXT, _texName);
				NSBitmapImageRep bitmap = getBitmap();
				GLMonitor.Gl.glTexImage2D(Constants_GL.GL_TEXTURE_RECTANGLE_EXT, 0, 
										Constants_GL.GL_RGBA8, (int)_texSize.width, (int)_texSize.height, 0, 
										Constants_GL.GL_BGRA_EXT, Constants_GL.GL_UNSIGNED_BYTE, bitmap.winBitmap);
				((Image) bitmap.winBitmap).Dispose();
				
				_textureRect = Methods_NS.NSMakeRect(0, 0, _texSize.width, _texSize.height);
			} else {
				int powerSize = 0;
				GLMonitor.Gl.glGenTextures(1, out _texName);
				GLMonitor.Gl.glBindTexture(Constants_GL.GL_TEXTURE_2D, _texName);
				NSBitmapImageRep bitmap = getBitmap();
				NSBitmapImageRep powerSquared = makePowerOf2SquareBitmap(bitmap, ref powerSize, ref _textureRect);
				GLMonitor.Gl.glTexImage2D(Constants_GL.GL_TEXTURE_2D, 0, Constants_GL.GL_RGBA8, 
									powerSize, powerSize, 0, Constants_GL.GL_BGRA_EXT, 
									Constants_GL.GL_UNSIGNED_BYTE, powerSquared.winBitmap);
				((Image) bitmap.winBitmap).Dispose();
				((Image) powerSquared.winBitmap).Dispose();
			}
		}
	
		/// <summary>
		/// A texture, once built, is kept. Later changes through setString, setMargins, the color
		/// setters or the frame methods do not show until deleteTexture is called.
		/// </summary>
		public virtual void genTexture() {
			if (_texName != 0) return;
			deleteTexture();
			makeTexture();
		}
	
		/// <summary>
		/// Sets the current color to white, binds the texture for the active mode, and uses nearest
		/// filtering for magnification and linear for minification.
		/// </summary>
		public virtual void setupTexturing() {
			GLMonitor.Gl.glColor3f(1, 1, 1);
			if (_usingTextureRectangle) {
				GLMonitor.Gl.glEnable(Constants_GL.GL_TEXTURE_RECTANGLE_EXT);
				GLMonitor.Gl.glBindTexture(Constants_GL.GL_TEXTURE_RECTANGLE_EXT, _texName);
				GLMonitor.Gl.glTexParameteri(Constants_GL.GL_TEXTURE_RECTANGLE_EXT, Constants_GL.GL_TEXTURE_MAG_FILTER, (int)Constants_GL.GL_NEAREST);
				GLMonitor.Gl.glTexParameteri(Constants_GL.GL_TEXTURE_RECTANGLE_EXT, Constants_GL.GL_TEXTURE_MIN_FILTER, (int)Constants_GL.GL_LINEAR);	
			} else {
				GLMonitor.Gl.glEnable(Constants_GL.GL_TEXTURE_2D);
				GLMonitor.Gl.glBindTexture(Constants_GL.GL_TEXTURE_2D, _texName);
				GLMonitor.Gl.glTexParameteri(Constants_GL.GL_TEXTURE_2D, Constants_GL.GL_TEXTURE_MAG_FILTER, Constants_GL.GL_NEAREST);
				GLMonitor.Gl.glTexParameteri(Constants_GL.GL_TEXTURE_2D, Constants_GL.GL_TEXTURE_MIN_FILTER, Constants_GL.GL_LINEAR);	
			}
		}
	
		/// <summary>
		/// The texture-rect corners map to vertices A to D in the order min/min, max/min, max/max,
		/// min/max. The texture and current-color state are saved before drawing and restored
		/// after.
		/// </summary>
		public virtual void drawInQuad(Designer3DQuadDescription quad) {
			genTexture();
			if (_texName != 0) {
				try {
				GLMonitor.Gl.glPushAttrib(Constants_GL.GL_TEXTURE_BIT | Constants_GL.GL_CURRENT_BIT);
				setupTexturing();

					GLMonitor.Gl.glBegin(Constants_GL.GL_QUADS);
						GLMonitor.Gl.glTexCoord2f((float) Methods_NS.NSMinX(_textureRect), (float) Methods_NS.NSMinY(_textureRect));
						GLMonitor.Gl.glVertex3fv(quad.vertexA());
						GLMonitor.Gl.glTexCoord2f((float) Methods_NS.NSMaxX(_textureRect), (float) Methods_NS.NSMinY(_textureRect));
						GLMonitor.Gl.glVertex3fv(quad.vertexB());
						GLMonitor.Gl.glTexCoord2f((float) Methods_NS.NSMaxX(_textureRect), (float) Methods_NS.NSMaxY(_textureRect));
						GLMonitor.Gl.glVertex3fv(quad.vertexC());
						GLMonitor.Gl.glTexCoord2f((float) Methods_NS.NSMinX(_textureRect), (float) Methods_NS.NSMaxY(_textureRect));
						GLMonitor.Gl.glVertex3fv(quad.vertexD());
					GLMonitor.Gl.glEnd();

				GLMonitor.Gl.glPopAttrib();
				} catch (Exception e) {
					throw e;
				}
			} else Methods_NS.NSLog((NSString)"Designer String Texture: no drawy\\n", _texSize.width, _texSize.height);
	
		}
	
		/// <summary>
		/// Both matrices are replaced by identity, so bounds are taken directly as normalized
		/// device coordinates. The matrices are restored in reverse order, and the mode is left at
		/// modelview.
		/// </summary>
		public virtual void drawWithScreenBounds(NSRect bounds) { 
			genTexture();
			if (_texName != 0) {
				GLMonitor.Gl.glMatrixMode(Constants_GL.GL_PROJECTION);
				GLMonitor.Gl.glPushMatrix();
				GLMonitor.Gl.glLoadIdentity();
				GLMonitor.Gl.glMatrixMode(Constants_GL.GL_MODELVIEW);
				GLMonitor.Gl.glPushMatrix();
				GLMonitor.Gl.glLoadIdentity();
				GLMonitor.Gl.glPushAttrib(Constants_GL.GL_TEXTURE_BIT | Constants_GL.GL_CURRENT_BIT);
				setupTexturing();

					GLMonitor.Gl.glBegin(Constants_GL.GL_QUADS);
						GLMonitor.Gl.glTexCoord2f((float) Methods_NS.NSMinX(_textureRect), (float) Methods_NS.NSMinY(_textureRect));
						GLMonitor.Gl.glVertex2f( bounds.origin.x, bounds.origin.y);
						GLMonitor.Gl.glTexCoord2f((float) Methods_NS.NSMaxX(_textureRect), (float) Methods_NS.NSMinY(_textureRect));
						GLMonitor.Gl.glVertex2f( bounds.origin.x + bounds.size.width, bounds.origin.y);
						GLMonitor.Gl.glTexCoord2f((float) Methods_NS.NSMaxX(_textureRect), (float) Methods_NS.NSMaxY(_textureRect));
						GLMonitor.Gl.glVertex2f( bounds.origin.x + bounds.size.width, bounds.origin.y + bounds.size.height);
						GLMonitor.Gl.glTexCoord2f((float) Methods_NS.NSMinX(_textureRect), (float) Methods_NS.NSMaxY(_textureRect));
						GLMonitor.Gl.glVertex2f( bounds.origin.x, bounds.origin.y + bounds.size.height);
					GLMonitor.Gl.glEnd();
				GLMonitor.Gl.glPopMatrix();
				GLMonitor.Gl.glMatrixMode(Constants_GL.GL_PROJECTION);
				GLMonitor.Gl.glPopMatrix();
				GLMonitor.Gl.glMatrixMode(Constants_GL.GL_MODELVIEW);
				GLMonitor.Gl.glPopAttrib();
			}
		}
	
		/// <summary>
		/// Width and height come from _texSize, the size of the last generated bitmap.
		/// </summary>
		public virtual void drawAtScreenPoint(NSPoint point) { 
			drawWithScreenBounds(Methods_NS.NSMakeRect(point.x, point.y, _texSize.width, _texSize.height));
		}
	
		/// <summary>
		/// With a dynamic frame, clearing the size forces frameSize to recompute it with the new
		/// margins.
		/// </summary>
		public virtual void setMargins(NSSize size) { 
			_marginSize = size;
			if (!_staticFrame) _frameSize.width = _frameSize.height = 0;
		}
	
		public virtual void useStaticFrame(NSSize size) { 
			_frameSize = size;
			_staticFrame = true;
		}
	
		public virtual void useDynamicFrame() { 
			if (_staticFrame) { 
				_staticFrame = false; _frameSize.width = _frameSize.height = 0;
			}
		}
	
		/// <summary>
		/// The new string is retained before the old one is released, so passing the current string
		/// again keeps it alive.
		/// </summary>
		public virtual void setString(NSAttributedString attributedString) { 
			attributedString.retain(); 
			_string.release(); _string = attributedString;
			if (!_staticFrame) _frameSize.width = _frameSize.height = 0;
		}
	
		public virtual void setString(NSString aString, NSDictionary attribs) {
			setString(new NSAttributedString().initWithString(aString, attribs).autorelease() as NSAttributedString);
		}
	
		public virtual void setBoxColor(NSColor color) { 
			color.retain(); _boxColor.release(); _boxColor = color;
		}
	
		public virtual void setBorderColor(NSColor color) { 
			color.retain(); _borderColor.release(); _borderColor = color;
		}
	
		/// <summary>
		/// Advancing the shared cache by one step lets it allocate or cache out entries.
		/// </summary>
		public static void updateTextureCache() { // not really useful, but triggers allocations/cache-outs
			textureCache.step();
		}
	}
}
