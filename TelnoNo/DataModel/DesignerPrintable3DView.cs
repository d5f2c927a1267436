/*
 * Prints a design view by having an inner OpenGL view draw off screen and then drawing the result
 * as an image. initWithFrame builds an off-screen pixel format, creates the inner view of the
 * requested class and then initializes the base view. The overridden setters hand geometry,
 * document and viewing data to both this view and the inner view, so the two share the same
 * objects. drawRect raises the shared geometry's print factor, reads the inner view's pixels into
 * an enlarged bitmap, and draws that bitmap back at the rect's size.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using GLExtras;
using Gl = GLExtras.GLMonitor.Gl;
using gl = GLExtras.GLMonitor.Gl;
using NextStep;
using static NextStep.Methods_NS;
using NextStep.Definitions;
using TelnoNo.ControlLibrary;
using TelnoNo;
using NextStepAid;

namespace TelnoNo.DataModel
{
	public class DesignerPrintable3DView : DesignerPrintableView
	{
		public const int kCGLRendererGenericID = 0x00020200;
		public Designer3DView _threeDView;
		/// <summary>
		/// Supersampling multiplier. A 200 x 150 rect is rendered into a 600 x 450 pixel bitmap,
		/// which is then drawn back at 200 x 150 points.
		/// </summary>
		private static int factor = 3;

		public DesignerPrintable3DView(System.Windows.Forms.Panel picView, NSWindow parentWindow) : base((System.Windows.Forms.Control)picView, parentWindow) { }
		public DesignerPrintable3DView(NSWindow parentWindow) : base((System.Windows.Forms.Control)CreateDefaultPanel(), parentWindow) { }
		static System.Windows.Forms.Panel CreateDefaultPanel()
		{
			System.Windows.Forms.Panel p = new System.Windows.Forms.Panel();
			return p;
		}

		public NSObject initWithFrame(NSRect frame, NSOpenGLPixelFormat format, System.Type cls)
		{
			// Zero-terminated list that asks for an off-screen context with 24-bit colour, 32-bit
			// depth and 8-bit alpha, limited to the renderer whose ID is kCGLRendererGenericID.
			NSOpenGLPixelFormatAttribute[] attributes = new NSOpenGLPixelFormatAttribute[11]
			{
				(NSOpenGLPixelFormatAttribute)OpenGLPixelFormatAttribute.NSOpenGLPFAOffScreen,
				(NSOpenGLPixelFormatAttribute)OpenGLPixelFormatAttribute.NSOpenGLPFAAllRenderers,
				(NSOpenGLPixelFormatAttribute)OpenGLPixelFormatAttribute.NSOpenGLPFAColorSize,
				(NSOpenGLPixelFormatAttribute)24,
				(NSOpenGLPixelFormatAttribute)OpenGLPixelFormatAttribute.NSOpenGLPFADepthSize,
				(NSOpenGLPixelFormatAttribute)32,
				(NSOpenGLPixelFormatAttribute)OpenGLPixelFormatAttribute.NSOpenGLPFAAlphaSize,
				(NSOpenGLPixelFormatAttribute)8,
				(NSOpenGLPixelFormatAttribute)OpenGLPixelFormatAttribute.NSOpenGLPFARendererID,
				(NSOpenGLPixelFormatAttribute)kCGLRendererGenericID,
				(NSOpenGLPixelFormatAttribute)OpenGLPixelFormatAttribute.None
			};

			NSOpenGLPixelFormat printPixelFormat = new NSOpenGLPixelFormat().initWithAttributes(attributes) as NSOpenGLPixelFormat;
			if (!printPixelFormat)
				NSLog("Pixel format is null");

			// cls must be one of these three types, and each of them is assignable to
			// Designer3DView. The inner view reads this view's controller before its own init
			// runs, so setController must be called before this method.
			if (cls == typeof(Designer3DView))
				_threeDView = new Designer3DView() as Designer3DView;
			else if (cls == typeof(Designer2DView))
				_threeDView = new Designer2DView() as Designer2DView;
			else if (cls == typeof(Designer2DCuttingDiagram))
				_threeDView = new Designer2DCuttingDiagram() as Designer2DCuttingDiagram;
			_threeDView.controller_ = this.controller();
			_threeDView.initWithFrame(frame, printPixelFormat);
			// The inner view must exist before this call, because base.initWithFrame calls
			// setGeometry, and this class's override passes the geometry on to _threeDView.
			return base.initWithFrame(frame);
		}

		public override void dealloc()
		{
			base.dealloc();
		}

		public override void setGeometry(DesignerGeometry geometry)
		{
			base.setGeometry(geometry);
			_threeDView.setGeometry(geometry);
		}

		public override void setController(DesignerDocumentWindowController controller)
		{
			base.setController(controller);
		}

		public override void setDocument(DesignerDocument document)
		{
			base.setDocument(document);
			_threeDView.setDocument(document);
		}
				
		public override void setViewingData(DesignerViewingData viewingData)
		{
			base.setViewingData(viewingData);
			_threeDView.setViewingData(viewingData);
		}

		public override bool isCuttingDiagram()
		{
			return false;
		}

		public override bool isPrintableView()
		{
			return true;
		}

		public override bool isOpenGLView()
		{
			return true;
		}

		public override bool is2DView()
		{
			return false;
		}

		public override bool is3DView()
		{
			return false;
		}

		public void drawRect_intoPixelBuffer_samplesPerPixel_(NSRect rect, System.IntPtr pixelBuffer, int samplesPerPixel)
		{
			int width = (int)rect.size.width;
			int height = (int)rect.size.height;
			int rowBytes = width * samplesPerPixel;
			Bitmap oImage = new Bitmap(width, height, PixelFormat.Format32bppArgb);

			// Points the inner view's context at an off-screen Bitmap of the requested pixel size
			// before any GL preparation or drawing.
			_threeDView.openGLContext().setOffScreen(oImage);

			
			_threeDView._extensionSupport.computed = false;
			_threeDView.doPrepareOpenGL();
			_threeDView.setFrame(rect);
			_threeDView.drawRect(rect);

			// Saves the client pixel-store state, reads the front buffer as BGRA bytes, and then
			// restores that state. pixelBuffer must hold width * height * 4 bytes, so a 600 x 450
			// read fills 1,080,000 bytes. At 4 bytes per pixel every row is a multiple of 4, so
			// pack alignment 4 adds no padding.
			gl.glPushClientAttrib(Gl.GL_CLIENT_PIXEL_STORE_BIT);
			gl.glPixelStorei(Gl.GL_PACK_ALIGNMENT, 4);
			gl.glReadBuffer(Gl.GL_FRONT);
			gl.glReadPixels(0, 0, width, height, Gl.GL_BGRA, Gl.GL_UNSIGNED_BYTE, pixelBuffer);
			gl.glPopClientAttrib();
			_threeDView.openGLContext().clearDrawable();
		}

		public override void drawRect(NSRect rect)
		{
			int widthInPixels = (int)NSWidth(rect) * factor;
			int heightInPixels = (int)NSHeight(rect) * factor;
			// setPrintFactor returns the previous factor. The last line restores it, which leaves
			// the shared geometry unchanged after printing.
			float saveFactor = this._threeDView.geometry().setPrintFactor(factor);
			NSImage image = new NSImage().initWithSize(rect.size) as NSImage;
			// The image rep allocates its own storage: 8 bits per sample, 4 samples with alpha,
			// interleaved, widthInPixels * 4 bytes per row (2400 for 600 pixels) and 32 bits per
			// pixel.
			NSBitmapImageRep layoutImage = 
				new NSBitmapImageRep().initWithBitmapDataPlanes(
                 	null, 
					widthInPixels, 
					heightInPixels, 
					8, 
					4, 
					true, 
					false, 
					null, 
					widthInPixels*4, 
					32) as NSBitmapImageRep;

			// The inner context must be current before the GL calls run. The rect passed in is in
			// pixels, not points.
			_threeDView.openGLContext().makeCurrentContext();
			drawRect_intoPixelBuffer_samplesPerPixel_(NSMakeRect(0,0, widthInPixels, heightInPixels), layoutImage.bitmapData(), 4);
			layoutImage.unlockBitmapData();

			// The image is sized to rect.size in points, but its representation holds factor times
			// as many pixels per side. Compositing therefore draws the enlarged render at the
			// original size.
			image.addRepresentation(layoutImage);
			image.setScalesWhenResized(true);
			image.compositeToPoint(rect.origin, NSCompositingOperation.NSCompositeSourceOver);	
			this._threeDView.geometry().setPrintFactor(saveFactor);
		}
	}
}
