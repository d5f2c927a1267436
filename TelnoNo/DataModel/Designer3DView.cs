//
// Title:	Designer3DView
//
// Description: The design canvas: an OpenGL view of the document's design.
//
using System;
using System.Windows.Forms;
using NextStep;
using NextStep.Definitions;
using GLExtras;

namespace TelnoNo.DataModel
{
    /// <summary>
    /// The document's canvas. It builds on the orientation view's camera and transform stack, hands
    /// the design's descriptions to the renderer (in GL selection mode for picking), and passes the
    /// view's mouse, key, drag and clipboard events on to its DesignerViewManager.
    /// </summary>
    public class Designer3DView : Designer3DOrientationView, IDesigner3DRenderingProtocol
    {
        public DesignerDocumentWindowController controller_;
        protected DesignerDocument _document;
        protected DesignerViewingData _viewingData;
        protected NSMutableArray _objectStack;
        protected int _identifier;
        protected bool _isHasty;
        protected float _alpha = 1, _featureAlpha = 1;
        protected float[] _selectionPlane = new float[4];
        protected bool _autoscrolling;

        public Designer3DView(Panel picView, NSWindow parentWindow) : base(picView, parentWindow) { }

        public Designer3DView() : base() { }

        public override void awakeFromNib()
        {
            if ((bool)_renderer)
                return;
            _renderSettings = new RenderSettings(true);
            _objectStack = (NSMutableArray)new NSMutableArray().init();
            base.awakeFromNib();
            registerForDraggedTypes(NSArray.arrayWithObjects(Constants_NS.NSColorPboardType, Constants_NS.NSFilenamesPboardType, null));
        }

        public override void setupFromController()
        {
            if (controller_ == null && window() != null)
                controller_ = window().windowController() as DesignerDocumentWindowController;
            setDocument(controller_.document() as DesignerDocument);
            setIdentifier(_document.documentData().nextViewIdentifier());
            base.setupFromController();
        }

        #region Document, controller and selection

        public override DesignerDocument document() { return _document; }
        public override void setDocument(DesignerDocument document) { _document = document; }
        public override DesignerViewingData viewingData() { return _viewingData; }
        public override void setViewingData(DesignerViewingData viewingData) { _viewingData = viewingData; }
        public override DesignerDocumentWindowController controller() { return controller_; }
        public override int identifier() { return _identifier; }
        public override void setIdentifier(int identifier) { _identifier = identifier; }
        public override void setIsHasty(bool hasty) { _isHasty = hasty; }
        public new bool isHasty() { return _isHasty; }
        public override double zoomFactor() { return _geometry.zoomFactor(); }
        public override double printFactor() { return _geometry.printFactor(); }
        public override char orientation() { return _geometry.orientation(); }

        /// <summary>
        /// The whole design; the cutting diagram shows the cutting list instead.
        /// </summary>
        public override DesignerGroup rootObject()
        {
            if (_document == null)
                return null;
            return _document.documentData().documentObject();
        }

        public override Vector graphics() { return rootObject().graphics(); }
        public override DesignerSelection selectedItems() { return _document.documentData().selectedItems(); }
        public override bool isSelected(NSObject graphic) { return selectedItems().isSelected(graphic as DesignerNode); }
        public override NSString orientationString() { return DesignerGeometry.verboseStringFromOrientation(orientation()); }
        public override void undoableUpdate() { setNeedsDisplay(true); }

        /// <summary>
        /// A view whose window has not loaded yet has no geometry; then, as a message to nil, it does nothing.
        /// </summary>
        public override DPPoint updateFrame()
        {
            if (_geometry == null)
                return Constants_DI.DPZeroPoint;
            _geometry.setZoomCenterFromRect(bounds());
            return _geometry.centerOfZoom();
        }

        /// <summary>
        /// The whole design, or the selected graphics, fit when they lie inside the view around
        /// its centre of zoom.
        /// </summary>
        public override bool fitsObjectsAll(bool all)
        {
            return zoomRatioToFit(all) <= 1;
        }

        /// <summary>
        /// Zooms about the centre of zoom so the design, or the selected graphics, take nine
        /// tenths of the view, as the scale controls zoom (with undo).
        /// </summary>
        public override void fitObjectsAll(bool all)
        {
            double ratio = zoomRatioToFit(all);
            if (ratio > 0)
                DesignerBannersController.sharedBannersController().setScaleIsExact_zoomFactor(_geometry.scaleIsExact(), zoomFactor() * ratio / 0.9);
        }

        /// <summary>
        /// By how much the zoom must grow for the bounds to reach no further from the centre of
        /// zoom than the view's edges: above 1 when they reach past an edge.
        /// </summary>
        protected virtual double zoomRatioToFit(bool all)
        {
            DPRect fit = all ? rootObject().bounds2DInView(this) : _document.documentData().bounds2DForGraphics_inView(selectedGraphics(), this);
            DPPoint center = _geometry.centerOfZoom();
            NSRect bounds = this.bounds();
            double x = Math.Max(Math.Abs(Methods_di.DPMinX(fit) - center.x), Math.Abs(Methods_di.DPMaxX(fit) - center.x));
            double y = Math.Max(Math.Abs(Methods_di.DPMinY(fit) - center.y), Math.Abs(Methods_di.DPMaxY(fit) - center.y));
            return Math.Max(x / (bounds.NSWidth() / 2), y / (bounds.NSHeight() / 2));
        }

        public override void setFrame(NSRect rect)
        {
            base.setFrame(rect);
            updateFrame();
        }

        #endregion

        #region Describing the design

        public virtual void drawGraphic_withRenderingFlags(DesignerGraphic graphic, RenderingFlags renderWith)
        {
            graphic.describeInView(this, renderWith);
        }

        /// <summary>
        /// The two passes the graphics expect: faces and edges, then lines, names, dimensions and
        /// handles. The root heads every pick record's name stack, as the hit list expects.
        /// </summary>
        protected virtual void describeDesign(bool hitTest, bool onlyResizeHandles)
        {
            DesignerGroup root = rootObject();
            if (root == null || _viewingData == null)
                return;
            RenderingFlags renderWith = new RenderingFlags((float)_viewingData.opacity(), true, onlyResizeHandles, false,
                _viewingData.showsDimensions(), false, true, hitTest, _viewingData.showsNames());
            pushObject(root);
            drawGraphic_withRenderingFlags(root, renderWith);
            renderWith.onlyRotationInvariant = false;
            drawGraphic_withRenderingFlags(root, renderWith);
            popObject();
        }

        public override void drawScene()
        {
            NSRect frame = this.frame();
            double radius = Math.Min(frame.NSWidth(), frame.NSHeight()) / 16f;
            GLMonitor.Gl.glClearColor(1, 1, 1, 1);
            GLMonitor.Gl.glClear(GLMonitor.GL_COLOR_BUFFER_BIT | GLMonitor.GL_DEPTH_BUFFER_BIT);
            _renderer.setupOpenGL();
            if (is2DView())
                drawGrid();
            describeDesign(false, false);
            _renderer.draw();
            drawPrintAreaInRect(bounds());
            drawCubetteAtPoint(Methods_NS.NSMakePoint(frame.NSWidth() - radius * 1.5, radius * 1.5), radius, radius * 3);
            _renderer.finish();
        }

        /// <summary>
        /// The 2D view's fine and coarse grids and the origin's axes, as DesignerGridRect draws
        /// them for printing, drawn in view points under the design.
        /// </summary>
        protected virtual void drawGrid()
        {
            NSRect rect = bounds();
            DPPoint origin = _geometry.origin2D();
            double zoom = zoomFactor();
            DesignerUnitsManager units = _geometry.unitsManager();
            beginViewPoints(rect);
            GLMonitor.Gl.glLineWidth(1);
            if (_viewingData.showsFineGrid())
                drawGridLines(rect, origin, units.computeZoomedFineGridSpacing(zoom, 9), _viewingData.fineGridColor());
            if (_viewingData.showsCoarseGrid())
                drawGridLines(rect, origin, units.computeZoomedCoarseGridSpacing(zoom, 9), _viewingData.coarseGridColor());
            if (_viewingData.showsOrigin())
            {
                drawLine(_viewingData.colorForAxis(_geometry.horizontalAxisForOrientation()), 0, origin.y, rect.NSWidth(), origin.y);
                drawLine(_viewingData.colorForAxis(_geometry.verticalAxisForOrientation()), origin.x, 0, origin.x, rect.NSHeight());
            }
            endViewPoints();
        }

        /// <summary>
        /// Until endViewPoints, GL takes view points (y up) and draws over what is there.
        /// </summary>
        protected static void beginViewPoints(NSRect rect)
        {
            GLMonitor.Gl.glPushAttrib(GLMonitor.GL_ENABLE_BIT);
            GLMonitor.Gl.glDisable(GLMonitor.GL_DEPTH_TEST);
            GLMonitor.Gl.glMatrixMode(GLMonitor.GL_PROJECTION);
            GLMonitor.Gl.glPushMatrix();
            GLMonitor.Gl.glLoadIdentity();
            GLMonitor.Gl.glOrtho(0, rect.NSWidth(), 0, rect.NSHeight(), -1, 1);
            GLMonitor.Gl.glMatrixMode(GLMonitor.GL_MODELVIEW);
            GLMonitor.Gl.glPushMatrix();
            GLMonitor.Gl.glLoadIdentity();
        }

        protected static void endViewPoints()
        {
            GLMonitor.Gl.glPopMatrix();
            GLMonitor.Gl.glMatrixMode(GLMonitor.GL_PROJECTION);
            GLMonitor.Gl.glPopMatrix();
            GLMonitor.Gl.glMatrixMode(GLMonitor.GL_MODELVIEW);
            GLMonitor.Gl.glPopAttrib();
        }

        /// <summary>
        /// The part of the view that a print takes, outlined as DesignerPrintableView outlines
        /// it: the paper less its margins, centred in the rect, with the 25-point header band at
        /// its foot. A print shows the design at the view's zoom around the same centre; its
        /// off-screen view has print-factor pixels a point, so there the outline is the page's edge.
        /// </summary>
        public override void drawPrintAreaInRect(NSRect rect)
        {
            if (_viewingData == null || !_viewingData.showsPrintArea())
                return;
            NSPrintInfo printInfo = _document.printInfo();
            NSSize size = printInfo.paperSize();
            double factor = printFactor();
            double width = (size.width - printInfo.leftMargin() - printInfo.rightMargin()) * factor;
            double height = (size.height - printInfo.topMargin() - printInfo.bottomMargin()) * factor;
            double x = rect.NSMinX() + (rect.NSWidth() - width) / 2, y = rect.NSMinY() + (rect.NSHeight() - height) / 2;
            NSColor color = _viewingData.printAreaOutlineColor();
            beginViewPoints(rect);
            GLMonitor.Gl.glLineWidth(1);
            drawLine(color, x, y, x + width, y);
            drawLine(color, x + width, y, x + width, y + height);
            drawLine(color, x + width, y + height, x, y + height);
            drawLine(color, x, y + height, x, y);
            drawLine(color, x, y + 25 * factor, x + width, y + 25 * factor);
            endViewPoints();
        }

        protected static void drawGridLines(NSRect rect, DPPoint origin, double spacing, NSColor color)
        {
            for (double x = origin.x + Math.Ceiling(-origin.x / spacing) * spacing; x <= rect.NSWidth(); x += spacing)
                drawLine(color, x, 0, x, rect.NSHeight());
            for (double y = origin.y + Math.Ceiling(-origin.y / spacing) * spacing; y <= rect.NSHeight(); y += spacing)
                drawLine(color, 0, y, rect.NSWidth(), y);
        }

        protected static void drawLine(NSColor color, double x0, double y0, double x1, double y1)
        {
            GLMonitor.Gl.glColor3f(color.redComponent(), color.greenComponent(), color.blueComponent());
            GLMonitor.Gl.glBegin(Constants_NS.GL_LINES);
            GLMonitor.Gl.glVertex2f((float)x0, (float)y0);
            GLMonitor.Gl.glVertex2f((float)x1, (float)y1);
            GLMonitor.Gl.glEnd();
        }

        public override void rotateCamera()
        {
            float[] quaternion = new float[4];
            _geometry.getRotation(ref quaternion);
            eyeTransform().rotate(quaternion);
        }

        public override void pushObject(NSObject obj)
        {
            pushTransform();
            _objectStack.push(obj);
            _renderer.pushObjectForHitTest(obj);
        }

        public override void pushObject(NSObject obj, RenderingFlags renderWith)
        {
            pushObject(obj);
        }

        public override void popObject()
        {
            _renderer.popObjectForHitTest();
            _objectStack.pop();
            popTransform();
        }

        public override NSObject currentObject()
        {
            return _objectStack.count() > 0 ? _objectStack.top() : null;
        }

        /// <summary>
        /// Pushes the transforms of the object's containers, so points of the object come out in
        /// design coordinates.
        /// </summary>
        public override void pushTransformFor(NSObject obj)
        {
            pushClearTransform();
            NSMutableArray parents = NSMutableArray.array();
            for (DesignerNode node = ((DesignerNode)obj).parent(); node != null; node = node.parent())
                parents.insertObject(node, 0);
            for (int i = 0; i < parents.count(); i++)
                if (parents.objectAtIndex(i) is Designer3DGraphic)
                    ((Designer3DGraphic)parents.objectAtIndex(i)).transformForDescriptionInView(this);
        }

        public override void setColor(NSColor color)
        {
            setComponents(_renderSettings.fillColor, color, _alpha);
        }

        public override void setAlpha(float alpha)
        {
            _alpha = _featureAlpha = alpha;
            _renderSettings.fillColor[3] = _renderSettings.featureColor[3] = alpha;
        }

        public override void setFeatureColor(NSColor color)
        {
            setComponents(_renderSettings.featureColor, color, _featureAlpha);
        }

        public override void setFeatureAlpha(float alpha)
        {
            _featureAlpha = alpha;
            _renderSettings.featureColor[3] = alpha;
        }

        public override void setFeatureSize(float size)
        {
            _renderSettings.featureSize = size;
        }

        protected static void setComponents(float[] rgba, NSColor color, float alpha)
        {
            if (color == null)
            {
                rgba[3] = 0;
                return;
            }
            rgba[0] = color.redComponent();
            rgba[1] = color.greenComponent();
            rgba[2] = color.blueComponent();
            rgba[3] = color.alphaComponent() * alpha;
        }

        public override void describe(Designer3DDescription desc)
        {
            describe(desc, false);
        }

        public override void describe(Designer3DDescription desc, bool transformed)
        {
            desc.setRenderSettings(_renderSettings.copy());
            if (desc.nameTag() == null)
                desc.setNameTag(currentObject());
            _renderer.addToScene(desc, transformed);
        }

        public override void describeImmediately(Designer3DDescription description, RenderSettings renderSettings)
        {
            description.setRenderSettings(renderSettings);
            _renderer.describe(description);
        }

        public override void describeImmediately(Designer3DDescription description)
        {
            describeImmediately(description, _renderSettings.copy());
        }

        public virtual void doPrepareOpenGL()
        {
            _renderer.prepareOpenGL();
        }

        #endregion

        #region Selection plane and mouse coordinates

        /// <summary>
        /// The plane through the point that faces the given side; points are measured from it along
        /// that side's normal.
        /// </summary>
        public virtual void setSelectionPlaneForFace(char face, float[] point)
        {
            float[] normal = new float[3];
            getNormal(normal, face);
            FloatMath.ofLength_copyVec_into(3, normal, _selectionPlane);
            _selectionPlane[3] = -FloatMath.ofLength_dotVec_withVec(3, normal, point);
        }

        public override float depthRelativeToSelectionPlaneOfPoint(float[] point)
        {
            return FloatMath.ofLength_dotVec_withVec(3, point, _selectionPlane) + _selectionPlane[3];
        }

        /// <summary>
        /// Makes the current transform take 2D view coordinates (times the zoom) to eye space at the
        /// depth of the design's origin.
        /// </summary>
        public override void transformToSelectionPlane()
        {
            float[] origin = new float[3];
            DPPoint center = _geometry.centerOfZoom();
            float zoom = (float)zoomFactor();
            eyeTransform().applyTo(origin);
            translate(new float[] { (float)(-center.x * zoom), (float)(-center.y * zoom), origin[2] });
        }

        /// <summary>
        /// 2D design coordinates are view points measured from the centre of zoom, which sits at the
        /// middle of the view.
        /// </summary>
        public override DPPoint objectCoordinatesOfMouseLocation(DPPoint point)
        {
            NSRect bounds = this.bounds();
            DPPoint center = _geometry.centerOfZoom();
            return Methods_di.DPMakePoint(point.x - bounds.NSWidth() / 2 + center.x, point.y - bounds.NSHeight() / 2 + center.y);
        }

        /// <summary>
        /// The point on a face's plane, as dimension dragging reads it: the same 2D design
        /// coordinates, measured in the view.
        /// </summary>
        public override DPPoint objectCoordinatesOfMouseLocation(DPPoint point, char face, float[] origin)
        {
            return objectCoordinatesOfMouseLocation(point);
        }

        /// <summary>
        /// Renders the design in GL selection mode in a few pixels around the point and returns the
        /// hits as a tree rooted at the root object, or null.
        /// </summary>
        public virtual DesignerHitList objectsAtMouseLocation(DPPoint point)
        {
            return (DesignerHitList)hitTestAtPoint(point, false, true);
        }

        public virtual NSArray resizeHandlesAtMouseLocation(DPPoint point)
        {
            return (NSArray)hitTestAtPoint(point, true, false);
        }

        protected virtual NSObject hitTestAtPoint(DPPoint point, bool onlyResizeHandles, bool asTree)
        {
            NSObject hits;
            _renderer.setupHitTestWithViewport(Methods_NS.NSMakeRect(point.x - 2, point.y - 2, 4, 4));
            clearScene();
            setupScene();
            setupCamera();
            orientEye();
            _renderer.setupOpenGL();
            describeDesign(true, onlyResizeHandles);
            _renderer.draw();
            hits = _renderer.objectsFromHitTestAsTree(asTree);
            _renderer.clear();
            return hits;
        }

        public virtual void addObjectsInRubberRect(NSRect rect, NSMutableSet graphics, bool selecting)
        {
            Vector all = rootObject().graphics();
            DPRect rubber = Methods_di.DPMakeRect(rect.origin.x, rect.origin.y, rect.size.width, rect.size.height);
            for (int i = 0; i < all.count(); i++)
            {
                DesignerGraphic graphic = (DesignerGraphic)all.objectAtIndex(i);
                if (graphic.isSelectable() && Methods_di.DPIntersectsRect(rubber, graphic.bounds2DInView(this)))
                    graphics.addObject(graphic);
            }
        }

        #endregion

        #region Autoscroll

        public virtual void startAutoscroll() { _autoscrolling = true; }
        public virtual void stopAutoscroll() { _autoscrolling = false; }

        /// <summary>
        /// While a drag is under way and the mouse is outside the view, the design moves by the
        /// distance the mouse is past the edge.
        /// </summary>
        public virtual void autoscrollStep(DPPoint location)
        {
            NSRect bounds = this.bounds();
            double dx = location.x < 0 ? location.x : Math.Max(0, location.x - bounds.NSWidth());
            double dy = location.y < 0 ? location.y : Math.Max(0, location.y - bounds.NSHeight());
            if (!_autoscrolling || (dx == 0 && dy == 0))
                return;
            DPPoint center = _geometry.centerOfZoom();
            _geometry.setCenterOfZoom(Methods_di.DPMakePoint(center.x - dx, center.y - dy));
            setNeedsDisplay(true);
        }

        #endregion

        #region Events

        /// <summary>
        /// The magnifier zooms in (out with Option); with a creation tool chosen the press makes
        /// an object; in the 3D view a press on empty space turns the view; otherwise it selects
        /// and drags.
        /// </summary>
        public override void mouseDown(NSEvent event_)
        {
            if (_inspector.selectedTool() == 1)
            {
                DesignerBannersController banners = DesignerBannersController.sharedBannersController();
                if ((event_.modifierFlags() & Constants_NS.NSAlternateKeyMask) != 0)
                    banners.zoomOutMenuAction(this);
                else
                    banners.zoomInMenuAction(this);
            }
            else if (_inspector.currentGraphicClass() != null)
            {
                _viewManager.createGraphicWithEvent(event_);
                return;
            }
            else if (is3DView() && _viewManager.graphicUnderPoint(_viewManager.locationOfMouseEvent(event_), false, false) == null)
                gimbalViewWithEvent(event_);
            else
                _viewManager.selectAndTrackMouseWithEvent(event_);
            setNeedsDisplay(true);
        }

        /// <summary>
        /// Drags and releases are read by the view manager's own tracking loops, so the orientation
        /// view's slider handling stays out of the canvas.
        /// </summary>
        public override void mouseDragged(NSEvent event_) { _viewManager.updateMouseLocationForEvent(event_); }
        public override void mouseUp(NSEvent event_) { _viewManager.updateMouseLocationForEvent(event_); }

        public override void mouseMoved(NSEvent event_)
        {
            _viewManager.updateCursorForMouseEvent(event_);
        }

        /// <summary>
        /// Turns the view while the mouse is dragged: half a degree a point, across about the
        /// vertical and up and down about the horizontal.
        /// </summary>
        public virtual void gimbalViewWithEvent(NSEvent event_)
        {
            NSPoint last = event_.locationInWindow();
            while ((event_ = window().nextEventMatchingMask(Constants_NS.NSLeftMouseUpMask | Constants_NS.NSLeftMouseDraggedMask)) != null
                   && event_.type() != NSEventType.NSLeftMouseUp)
            {
                NSPoint now = event_.locationInWindow();
                _geometry.twirlWorldRight((float)((now.x - last.x) * 0.5));
                _geometry.tiltUp((float)((now.y - last.y) * 0.5));
                last = now;
                display();
            }
        }

        public override bool acceptsFirstResponder() { return true; }

        public override void keyDown(NSEvent event_)
        {
            switch ((Keys)event_.keyCode())
            {
                case Keys.Left: moveLeft(this); break;
                case Keys.Right: moveRight(this); break;
                case Keys.Up: moveUp(this); break;
                case Keys.Down: moveDown(this); break;
                case Keys.Delete:
                case Keys.Back: delete(this); break;
                default: base.keyDown(event_); break;
            }
        }

        /// <summary>
        /// Nudges the selection by one point, or by a grid step with shift held.
        /// </summary>
        protected virtual void nudge(double dx, double dy)
        {
            bool shift = (NSApplication.NSApp.currentEvent() != null)
                && (NSApplication.NSApp.currentEvent().modifierFlags() & Constants_NS.NSShiftKeyMask) != 0;
            double step = shift ? _viewManager.computedGridSpacing() : 1;
            _viewManager.moveSelectedGraphicsAndDimensionsBy2D(Methods_di.DPMakePoint(dx * step, dy * step));
            _document.undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable("Nudge Object", Constants_DI.UndoStrings, null));
            setNeedsDisplay(true);
        }

        public virtual IBAction moveLeft(NSObject sender) { nudge(-1, 0); return null; }
        public virtual IBAction moveRight(NSObject sender) { nudge(1, 0); return null; }
        public virtual IBAction moveUp(NSObject sender) { nudge(0, 1); return null; }
        public virtual IBAction moveDown(NSObject sender) { nudge(0, -1); return null; }

        /// <summary>
        /// Deletes the selected graphics, or hides the selected dimensions.
        /// </summary>
        public override IBAction delete(NSObject sender)
        {
            if (canDelete())
                _viewManager.deleteSelectedGraphic();
            return null;
        }

        protected virtual bool canDelete()
        {
            return _viewManager.canDeleteSelectedGraphic() || _viewManager.selectedDimensions().count() > 0;
        }

        public override IBAction copy(NSObject sender)
        {
            _viewManager.copySelectedGraphic();
            return null;
        }

        public override IBAction cut(NSObject sender)
        {
            copy(sender);
            delete(sender);
            return null;
        }

        public override IBAction paste(NSObject sender)
        {
            if (_viewManager.canPasteFromClipboard())
                _viewManager.pasteFromClipboard();
            return null;
        }

        public override IBAction duplicate(NSObject sender)
        {
            copy(sender);
            paste(sender);
            return null;
        }

        public virtual IBAction selectAll(NSObject sender)
        {
            _viewManager.selectAll();
            return null;
        }

        public virtual IBAction deselectAll(NSObject sender)
        {
            _viewManager.deselectAll();
            setNeedsDisplay(true);
            return null;
        }

        public override bool validateMenuItem(NSMenuItem item)
        {
            SEL action = item.action();
            if (action == new SEL("delete:"))
                return canDelete();
            if (action == new SEL("cut:"))
                return _viewManager.canDeleteSelectedGraphic();
            if (action == new SEL("copy:") || action == new SEL("duplicate:"))
                return selectedGraphics().count() > 0;
            if (action == new SEL("paste:"))
                return _viewManager.canPasteFromClipboard();
            return true;
        }

        public virtual int dragOperationForDraggingInfo(NSObject sender)
        {
            return _viewManager.dragOperationForDraggingInfo(sender);
        }

        public virtual int draggingEntered(NSDraggingInfo sender)
        {
            return dragOperationForDraggingInfo((NSObject)sender);
        }

        public virtual bool performDragOperation(NSDraggingInfo sender)
        {
            return dragOperationForDraggingInfo((NSObject)sender) != Constants_NS.NSDragOperationNone;
        }

        public virtual void concludeDragOperation(NSDraggingInfo sender)
        {
            _viewManager.concludeDragOperation(sender);
            setNeedsDisplay(true);
        }

        #endregion
    }
}
