/*
 * Serves as the base view for printed output of a design. It keeps the controller, document,
 * geometry and viewing data handed to it, and draws a white page with the document grid and an
 * optional print-area frame with a caption band. initWithFrame creates a fresh geometry and leaves
 * the viewing data null. For that reason setViewingData must come before drawRect or rootObject,
 * and setController must come before setupFromController. The font and its attribute dictionary
 * are static and shared by every instance. Most other members return fixed answers or have empty
 * bodies for subclasses to override.
 */
using NextStep;
using NextStep.Definitions;
using static NextStep.Methods_NS;
using static NextStep.Methods_di;
using static NextStep.Constants_DI;
using static NextStep.Constants_NS;
using System.Windows.Forms;
using TelnoNo.ControlLibrary;
using TelnoNo;
using NextStepAid;

namespace TelnoNo.DataModel
{
	public class DesignerPrintableView : NSView, IDesignerRenderingProtocol
	{
		/// <summary>
		/// Both are built lazily by font() and fontAttributes(), retained, and then reused by every
		/// instance.
		/// </summary>
		public static NSFont _font = null;
		public static NSMutableDictionary _fontAttributes;
		
		protected DesignerDocumentWindowController controller_;
		protected DesignerDocument _document;
		protected DesignerGeometry _geometry;
		protected DesignerViewingData _viewingData;
		protected bool _allowsRedraw;
		protected int _identifier;
		protected bool treatAsOpenGLView;

		/// <summary>
		/// The rendering flags for a pass over the design, with the alpha and options given.
		/// </summary>
		protected static RenderingFlags renderWithAlpha(float alpha, bool onlyRotationInvariant, bool visible, bool names, bool dimensions, bool selected, bool onlyOpaque, bool onlyResizeHandles, bool hitTest)
		{
			// The RenderingFlags constructor takes the same values in another order:
			// onlyResizeHandles and onlyOpaque come before dimensions, and names comes last.
			// Callers follow this method's parameter order, and this line maps it.
			return new RenderingFlags(alpha, onlyRotationInvariant, onlyResizeHandles, onlyOpaque, dimensions, selected, visible, hitTest, names);
		}

		public DesignerPrintableView(System.Windows.Forms.Control control, NSWindow parentWindow) : base(control, parentWindow) { }
		public DesignerPrintableView() {}

		public override void dealloc() 
		{
			// Releases the held geometry before the base class tears down.
			conditionalRelease(_geometry);
			base.dealloc();
		}

		public override NSView initWithFrame(NSRect frame) 
		{
			base.initWithFrame(frame);
			_viewingData = null;
			// Each init starts with its own geometry. It goes through setGeometry, so subclass
			// overrides such as DesignerPrintable3DView's also receive it here.
			setGeometry(new DesignerGeometry().init() as DesignerGeometry);
			_geometry.setCenterOfZoom(DPMakePoint(234,340));
			return this;
		}

		public virtual void setupFromController() 
		{
			// Needs controller_ to be set first. The identifier comes from the document data's
			// nextViewIdentifier.
			setDocument(controller_.document() as DesignerDocument);
			setIdentifier(_document.documentData().nextViewIdentifier());
		}

		public virtual NSFont font()
		{
			// Builds the 11-point system font on first use and keeps it in the shared static.
			// fontAttributes then stores that font under NSFontAttributeName.
			if (!_font) _font = NSFont.systemFontOfSize(11).retain() as NSFont;
			return _font;
		}

		public virtual NSMutableDictionary fontAttributes()
		{
			if (!_fontAttributes)
			{
				_fontAttributes = NSMutableDictionary.dictionary().retain() as NSMutableDictionary;
				_fontAttributes.setObject(font(), NSFontAttributeName);
			}
			return _fontAttributes;
		}

		public virtual DesignerViewManager viewManager()
		{
			return null;
		}

		public virtual DesignerDocumentWindowController controller()
		{
			return controller_;
		}

		public virtual void setIdentifier(int identifier)
		{
			_identifier = identifier;
		}

		public virtual int identifier()
		{
			return _identifier;
		}

		public virtual DesignerViewingData viewingData()
		{
			return _viewingData;
		}

		public virtual DesignerGeometry geometry()
		{
			return _geometry;
		}

		public virtual void setGeometry(DesignerGeometry geometry)
		{
			_geometry = geometry;
		}

		public virtual void setViewingData(DesignerViewingData viewingData)
		{
			_viewingData = viewingData;
		}

		public virtual void setController(DesignerDocumentWindowController controller)
		{
			controller_ = controller;
		}

		public virtual void setDocument(DesignerDocument document)
		{
			_document = document;
		}

		public virtual char orientation()
		{
			return _geometry.orientation();
		}

		public virtual DesignerDocument document()
		{
			return _document;
		}

		public virtual DesignerGroup rootObject()
		{
			// Reads _viewingData, which initWithFrame leaves null. The cutting list is the root
			// when the viewing data shows a cutting diagram; otherwise the document object is the
			// root.
			return _viewingData.showsCuttingDiagram() ? _document.documentData().cuttingList() : _document.documentData().documentObject();
		}

		public virtual Vector graphics()
		{
			return rootObject().graphics();
		}

		public virtual bool rulersVisible()
		{
			return false;
		}

		public virtual void updateRulers()
		{}

		public virtual void setAllowsRedraw(bool flag)
		{
			_allowsRedraw = flag;
			// The same flag also sets whether the view needs redisplay.
			setNeedsDisplay(flag);
		}

		public virtual DesignerSelection selectedItems()
		{
			return _document.documentData().selectedItems();
		}

		public virtual Vector selectedFaces()
		{
			return selectedItems().selectedFaces();
		}

		public virtual Vector selectedGraphics()
		{
			return selectedItems().selectedGraphics();
		}

		public virtual Vector selectedAttributes()
		{
			return selectedItems().selectedAttributes();
		}

		public virtual Vector selectedDimensions()
		{
			return selectedItems().selectedDimensions();
		}

		/// <summary>
		/// The base ordering returns the list unchanged, and orderGraphics does the same.
		/// </summary>
		public virtual Vector orderFaces(Vector list)
		{
			return list;
		}

		public virtual Vector orderGraphics(Vector list)
		{
			return list;
		}
		
		public virtual bool fitsObjectsAll(bool all)
		{
			return true;
		}

		public virtual void fitObjectsAll(bool all)
		{}

		public virtual void undoableUpdate()
		{}

		public virtual NSRect printRectFrom(NSRect rect, NSPrintInfo printInfo)
		{
			// Works out the printable size (paper minus margins) and centres it in rect. For
			// example, a 612 x 792 paper with 72-point margins gives 468 x 648. For a 0,0,800,1000
			// rect the result is offset by (166, 176), giving {166, 176, 468, 648}.
			NSSize size = printInfo.paperSize();
			size.width -= printInfo.leftMargin() + printInfo.rightMargin();
			size.height -= printInfo.topMargin() + printInfo.bottomMargin();
			NSRect result = NSMakeRect(NSMinX(rect), NSMinY(rect), size.width, size.height);
			result = NSOffsetRect(result, (NSWidth(rect) - size.width) / 2f, (NSHeight(rect) - size.height) / 2f);
			return result;
		}

		public virtual NSString orientationString()
		{
			NSString oString = DesignerGeometry.verboseStringFromOrientation(orientation());
			char type = _viewingData.viewType();
			// Adds to the orientation text only when a cutting diagram is shown and the view type
			// is not '3'. View type 'M' gives "<orientation> from Cutting Diagram", and any other
			// type gives "<orientation> of Cutting Diagram".
			if (_viewingData.showsCuttingDiagram() && type != '3')
			{
				oString = NSString.stringWithFormat("{0} {1} Cutting Diagram", oString,  type == 'M' ? "from" : "of");
			}
			return oString;
		}

		public virtual void drawPrintAreaInRect(NSRect rect)
		{
			// Draws nothing unless the viewing data shows the print area and the application
			// controller reports that it has finished launching.
			if (_viewingData.showsPrintArea())
			{
				NSPrintInfo printInfo = _document.printInfo();
				DesignerApplicationController appController = NSDocumentController.sharedDocumentController() as DesignerApplicationController;
				if (appController.didFinishLaunching())
				{
					NSBezierPath path;
					NSRect printRect, pathRect;
					NSMutableDictionary attributes = fontAttributes();
					// The global ignoresAlpha setting is saved here, forced to true while drawing,
					// and restored on the last line.
					bool ignore = NSColor.ignoresAlpha();
					
					NSString orientString = orientationString();
					NSString nameString = _document.displayName();
					NSString zoomString = _document.unitsManager().zoomIndicatorTerse(_geometry.zoomFactor());
					NSString whenString = DesignerSmartObject.formattedTimeString();
					
					NSSize orientSize = orientString.sizeWithAttributes(attributes);
					NSSize nameSize = nameString.sizeWithAttributes(attributes);
					NSSize zoomSize = zoomString.sizeWithAttributes(attributes);
					NSSize whenSize = whenString.sizeWithAttributes(attributes);
					
					printRect = printRectFrom(rect, printInfo);
					
					// This is the space left for three equal gaps between the four captions after
					// 20 points of padding. For example, a 468-wide print rect with captions 100,
					// 80, 40 and 120 wide gives (468 - 340 - 20) / 3 = 36.
					float interval = (NSWidth(printRect) - nameSize.width - orientSize.width - zoomSize.width - whenSize.width - 20) / 3;
					float x = printRect.origin.x + 10;
					float y = printRect.origin.y + 5;
					
					// The caption band is the bottom 25 points of the print rect, because the view
					// is not flipped and y grows upward.
					pathRect = printRect;
					pathRect.size.height = 25;
					path = NSBezierPath.bezierPathWithRect(pathRect);
					
					NSColor.setIgnoresAlpha(true);
					NSColor.whiteColor().set();
					path.fill();	
					_viewingData.printAreaOutlineColor().set();
					path.stroke();
					nameString.drawAtPoint(NSMakePoint(x, y), attributes);      
					orientString.drawAtPoint(NSMakePoint(x + nameSize.width + interval, y), attributes);      
					zoomString.drawAtPoint(NSMakePoint(x + nameSize.width + orientSize.width + interval * 2, y), attributes);      
					// The time string is right-aligned and ends 10 points inside the print rect's
					// right edge.
					whenString.drawAtPoint(NSMakePoint(x + NSWidth(printRect) - 20 - whenSize.width, y), attributes);      
					NSColor.whiteColor().set();
					// The full print rect is outlined with a 1-point line, first in white and then
					// in the viewing data's outline colour.
					path = NSBezierPath.bezierPathWithRect(printRect);
					path.setLineWidth(1);
					path.stroke();
					_viewingData.printAreaOutlineColor().set();
					path.stroke();
					NSColor.setIgnoresAlpha(ignore);
				}
			}
		}

		public virtual double distanceTo3DBounds(ThreeDBlock bounds3D)
		{
			return _geometry.locationOfFaceClosestToViewer(bounds3D);
		}

		public virtual DPPoint objectCoordinatesOfMouseLocation(DPPoint point)
		{
			return point;
		}

		public override void drawRect(NSRect rect)
		{
			NSGraphicsContext context = NSGraphicsContext.currentContext();
			DesignerGroup root = rootObject();
			float opacity = (float)_viewingData.opacity();
			bool showsNames = _viewingData.showsNames();
			bool showsDimensions = _viewingData.showsDimensions();
			RenderingFlags renderWith = renderWithAlpha(opacity, false, true, showsNames, showsDimensions, false, true, false, false);
			// The zoom centre is replaced from the drawn rect while the grid draws, then put back.
			// This leaves the shared geometry as it was.
			DPPoint saveCenter = _geometry.centerOfZoom();
			NSColor.whiteColor().set();
			NSRectFill(rect);

			_geometry.setZoomCenterFromRect(rect);
			context.saveGraphicsState();
			// The grid is skipped when the 2D offset to the origin is out of range. The print-area
			// frame is still drawn.
			if (!_geometry.offset2DToOriginIsOutOfRange())
				_document.documentData().gridRect().drawRect(rect, _geometry.origin2D(), _viewingData, _geometry, false);
			drawPrintAreaInRect(rect);
			context.restoreGraphicsState();
			_geometry.setCenterOfZoom(saveCenter);
			treatAsOpenGLView = true;
		}

		public virtual bool isOpaque()
		{
			return true;
		}

		/// <summary>
		/// Not flipped, so the origin is at the bottom-left. drawPrintAreaInRect relies on this to
		/// place its caption band at the bottom.
		/// </summary>
		public override bool isFlipped() 
		{
			return false;
		}

		public virtual bool isHasty()
		{
			return false;
		}
		
		public virtual bool is2DView()
		{
			return false;
		}

		public virtual bool is3DView()
		{
			return false;
		}

		public virtual bool isOpenGLView() 
		{
			return false;
		}

		public virtual bool isPrintableView()
		{
			return true;
		}

		public virtual bool isCuttingDiagram()
		{
			return false;
		}

		public virtual bool isSelected(NSObject obj)
		{
			return false;
		}

		public virtual double marginAroundObjects()
		{
			return 0.0;
		}

		public virtual DPPoint updateFrame()
		{
			return DPZeroPoint;
		}
		
		public virtual void setIsHasty(bool hasty)
		{}

		public virtual void synchronizeRulerOriginWithGeometry()
		{}

		public virtual void synchronizeRulerVisibilityWithViewingData()
		{}

		public virtual void initNewGroupForCuttingDiagrams(DesignerGroup group)
		{}

		public virtual bool viewContainsPoint(DPPoint point)
		{
			// Converts the design point to view coordinates and tests it against the visible part
			// of the view only.
			return this.mouse(DPConvertDPToNSPoint(point), this.visibleRect());
		}

		public virtual void updateOrigin2D()
		{}

		public virtual DPPoint objectCoordinatesOfMouseLocation(DPPoint point, char face, float[] origin)
		{
			return new DPPoint();
		}

		public virtual bool getOrigin(float[] origin, NSPoint point)
		{
			return false;
		}
		
		public virtual void invalidateGraphic(DesignerGraphic graphic, bool haste)
		{}

		public virtual void invalidateGraphic(DesignerNode graphic)
		{}

		public virtual void invalidateGraphics(Vector graphics)
		{}

		public virtual void resizeView()
		{}

		public virtual void scrollToRect(NSRect rect)
		{}
		
		/// <summary>
		/// The edit actions do nothing in this view and each returns null.
		/// </summary>
		public virtual IBAction delete(NSObject sender)
		{
			return null;
		}
		
		public virtual IBAction copy(NSObject sender)
		{
			return null;
		}
		
		public virtual IBAction paste(NSObject sender)
		{
			return null;
		}
		
		public virtual IBAction cut(NSObject sender)
		{
			return null;
		}
		
		public virtual IBAction duplicate(NSObject sender)
		{
			return null;
		}
	}
}
