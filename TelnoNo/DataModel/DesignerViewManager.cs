/*
 * Turns mouse, key, drop and menu actions in a designer view into edits of its document:
 * selecting, moving, resizing, creating, grouping, aligning, distributing, rotating, copying and
 * pasting graphics and dimensions. selectAndTrackMouseWithEvent hit-tests with graphicUnderPoint
 * and usually hands off to a tracking method that reads further events from the window until the
 * left button comes up. Edits are synchronized into the document data, announced through the
 * default notification center and recorded with the undo manager, often as a call back into this
 * class with reversed arguments. Cursors are built once for the class, and each instance keeps its
 * view's mouse location, knob visibility, rubberband, name editor and paste cascade.
 */
using System;
using NextStep;
using NextStep.Definitions;

namespace TelnoNo.DataModel
{
    /// <summary>
    /// Each instance serves the single view passed to setView. It reaches the selection, undo
    /// manager, document data and units manager only through that view's document. The cursor set,
    /// the editing font and the text-editing re-entry guard are static, so all instances share
    /// them.
    /// </summary>
    public class DesignerViewManager : NSObject
    {
        /// <summary>
        /// Calling this static method is a first use of the class, so the class constructor has
        /// already run initialize, and the cursor returned is the one built there.
        /// </summary>
        public static NSCursor magnifierCursor()
        {
            return Constants_DI.MagnifierCursor;
        }
        /// <summary>
        /// Builds a cursor from a named image, with the hotspot placed as a fraction of the image
        /// size, so the same factors work for images of any size. Example: for a 16 by 16 image,
        /// factors 0.22 and 0.13 give a hotspot at (3.52, 2.08), and 0.5 and 0.5 give (8, 8). The
        /// name must resolve to an image, because size is read from the result without a null
        /// check.
        /// </summary>
        public static NSCursor initializeCursorFromName(NSString name, float horizontalFactor, float verticalFactor)
        {
            NSImage image = NSImage.imageNamed(name);
            NSSize imageSize = image.size();
            NSCursor cursor = new NSCursor();
            cursor.initWithImage(image, Methods_NS.NSMakePoint((double)(imageSize.width * horizontalFactor), (double)(imageSize.height * verticalFactor)));
            return cursor;
        }
        /// <summary>
        /// Guards initialize so its body runs at most once, even if initialize is called again
        /// after the static field initializer has run.
        /// </summary>
        private static bool DesignerViewManagerInitialized = false;
        /// <summary>
        /// Shared editing font. initialize sets it and setupTextCell applies it to the text cell.
        /// Creating an instance is a first use of the class, so the font exists before any
        /// instance's init calls setupTextCell.
        /// </summary>
        private static NSFont GraphicFont = null;
        /// <summary>
        /// The static field initializer runs initialize once, when the type is first used, so every
        /// cursor and the font exist before any instance is made.
        /// </summary>
        private static object callInitialize = initialize();
        static DesignerViewManager() { } // an explicit class constructor runs initialize() at the class's first use

        /// <summary>
        /// Returns an object only so that it can be the initializer of callInitialize. The value is
        /// always null. The real work is writing every cursor into the shared Constants_DI slots
        /// and creating the editing font.
        /// </summary>
        private static object initialize()
        {
            if (!DesignerViewManagerInitialized)
            {
                // The flag is set before any cursor is built, so any later call finds it true and
                // skips the whole block.
                DesignerViewManagerInitialized = true;
                // A hotspot at (0.22, 0.13) of the image suits pointer-shaped cursors. Resize and
                // magnifier cursors use the image centre, (0.5, 0.5).
                Constants_DI.GrabCursor = initializeCursorFromName(new NSString("Grab"), 0.22F, 0.13F);
                Constants_DI.SnapCursor = initializeCursorFromName(new NSString("Snap"), 0.22F, 0.13F);
                Constants_DI.CloneCursor = initializeCursorFromName(new NSString("Clone"), 0.22F, 0.13F);
                Constants_DI.SelectCursor = initializeCursorFromName(new NSString("Select"), 0.22F, 0.13F);
                Constants_DI.ObjectCursor = initializeCursorFromName(new NSString("Object"), 0.22F, 0.13F);
                Constants_DI.ResizeTLCursor = initializeCursorFromName(new NSString("ResizeTL"), 0.5F, 0.5F);
                Constants_DI.ResizeTRCursor = initializeCursorFromName(new NSString("ResizeTR"), 0.5F, 0.5F);
                Constants_DI.ResizeBLCursor = initializeCursorFromName(new NSString("ResizeBL"), 0.5F, 0.5F);
                Constants_DI.ResizeBRCursor = initializeCursorFromName(new NSString("ResizeBR"), 0.5F, 0.5F);
                Constants_DI.MagnifierCursor = initializeCursorFromName(new NSString("Magnifier"), 0.5F, 0.5F);
                Constants_DI.DimensionCursor = initializeCursorFromName(new NSString("Dimension"), 0.22F, 0.13F);
                Constants_DI.DrillDownCursor = initializeCursorFromName(new NSString("DrillDown"), 0.22F, 0.13F);
                Constants_DI.ConstrainDragCursor = initializeCursorFromName(new NSString("ConstrainDrag"), 0.22F, 0.13F);
                Constants_DI.ConstrainGrabCursor = initializeCursorFromName(new NSString("ConstrainGrab"), 0.22F, 0.13F);
                Constants_DI.ConstrainCloneCursor = initializeCursorFromName(new NSString("ConstrainClone"), 0.22F, 0.13F);
                Constants_DI.ResizeVerticalCursor = initializeCursorFromName(new NSString("ResizeVertical"), 0.5F, 0.5F);
                Constants_DI.ResizeHorizontalCursor = initializeCursorFromName(new NSString("ResizeHorizontal"), 0.5F, 0.5F);
                Constants_DI.ConstrainResizeTLCursor = initializeCursorFromName(new NSString("ConstrainResizeTL"), 0.5F, 0.5F);
                Constants_DI.ConstrainResizeTRCursor = initializeCursorFromName(new NSString("ConstrainResizeTR"), 0.5F, 0.5F);
                Constants_DI.ConstrainResizeBLCursor = initializeCursorFromName(new NSString("ConstrainResizeBL"), 0.5F, 0.5F);
                Constants_DI.ConstrainResizeBRCursor = initializeCursorFromName(new NSString("ConstrainResizeBR"), 0.5F, 0.5F);
                Constants_DI.ConstrainVerticalCursor = initializeCursorFromName(new NSString("ConstrainVertical"), 0.22F, 0.13F);
                Constants_DI.ConstrainDimensionCursor = initializeCursorFromName(new NSString("ConstrainDimension"), 0.22F, 0.13F);
                Constants_DI.ConstrainHorizontalCursor = initializeCursorFromName(new NSString("ConstrainHorizontal"), 0.22F, 0.13F);
                Constants_DI.ConstrainGrabVerticalCursor = initializeCursorFromName(new NSString("ConstrainGrabVertical"), 0.22F, 0.13F);
                Constants_DI.ConstrainGrabHorizontalCursor = initializeCursorFromName(new NSString("ConstrainGrabHorizontal"), 0.22F, 0.13F);
                // Every text cell configured by setupTextCell uses this 11-point system font for
                // in-place name editing.
                GraphicFont = NSFont.systemFontOfSize(11F);
            }
            return null;
        }
        /// <summary>
        /// Does no setup of its own. Callers construct with new and then call init, as this class
        /// does for DesignerSnapManager and NSCell, and every field keeps its default until init
        /// runs.
        /// </summary>
        public DesignerViewManager()
        {
        }
        /// <summary>
        /// Creates the owned helpers, picks up the shared inspector and banners controllers, resets
        /// tracking and paste state, and subscribes to two notifications. The view is not known
        /// yet. setView supplies it afterwards, and setupWindowAndController finishes the
        /// window-dependent part once the view sits in a window.
        /// </summary>
        public override NSObject init()
        {
            base.init();
            NSNotificationCenter center = NSNotificationCenter.defaultCenter();
            // The snap manager and the text cell are created here and released in dealloc. The
            // inspector and banners controllers come from shared accessors and are not released by
            // this class.
            this._snapManager = (DesignerSnapManager)((new DesignerSnapManager()).init());
            this._inspector = DesignerInspectorController.sharedInspectorController();
            this._banners = DesignerBannersController.sharedBannersController();
            // Both axes start at the default cascade delta. Selection changes and copies reset it
            // to this value, and a completed drag adds its offset, so pastes cascade by the
            // default step until the user drags a copy somewhere else.
            this._pasteCascadeDelta = Methods_di.DPMakePoint(Constants_DI.DesignerDefaultPasteCascadeDelta, Constants_DI.DesignerDefaultPasteCascadeDelta);
            // An empty set, not null, is required, because count() is called on it freely.
            this._rubberbandGraphics = NSMutableSet.set();
            this._textCell = (NSCell)((new NSCell()).init());
            // A zero rubberband rectangle means no band is on screen. rubberbandSelectWithEvent
            // compares against it before it invalidates the old band area.
            this._mouseLocation = Constants_DI.DPZeroPoint;
            this._rubberbandRect = Constants_NS.NSZeroRect;
            // Knobs start visible. hideKnobsMomentarily and several tracking loops turn them off
            // and then restore them.
            this._knobsAreVisible = true;
            this._rubberbandIsDeselecting = false;
            // -1 never matches a real change count, so the first paste always starts a fresh
            // cascade.
            this._pasteboardChangeCount = -1;
            // The cascade number starts at 0. The first smart-object paste sees a pasteboard
            // change count different from -1 and sets the number to 1 before any offset is
            // applied.
            this._pasteCascadeNumber = 0;
            // A null editor marks the window side as not set up yet. setupWindowAndController
            // tests _textEditor and then fills the window, controller, overlay and editor
            // together.
            this._unhideKnobsTimer = null;
            this._creatingGraphic = null;
            this._editingGraphic = null;
            this._textEditor = null;
            this._window = null;
            // This runs before setView, so _view is still null and the formatter gets no units
            // manager here. It also reads _inspector, so it must come after the inspector lookup
            // above.
            setupTextCell();
            // Both observers pass null as the sender object, so these notifications arrive whoever
            // posts them. removeObserver in dealloc removes them together with the window
            // observers added later.
            center.addObserver(this, new NotificationEvent(selectionChanged), Constants_DI.DesignerSelectionInViewsShouldChange, null);
            center.addObserver(this, new NotificationEvent(abortEditing), Constants_DI.DesignerAbortEditingInHierarchy, null);
            return this;
        }
        /// <summary>
        /// Removing the observer first stops notifications reaching a released object.
        /// </summary>
        public override void dealloc()
        {
            NSNotificationCenter center = NSNotificationCenter.defaultCenter();
            // Removes every registration for this object at once, including the window move,
            // resize and resign-key observers added in setupWindowAndController.
            center.removeObserver(this);
            // The text cell and snap manager were created in init and are owned here. The base
            // dealloc runs last, so the fields are still valid while they are released.
            this._textCell.release();
            this._snapManager.release();
            if (this._rubberbandGraphics != null)
                this._rubberbandGraphics.release();
            base.dealloc();
        }
        /// <summary>
        /// Stores the view that every other method works through and registers it as a drag
        /// destination. The view must also be an NSView, because it is cast to one for the
        /// registration. The trailing null ends the argument list for arrayWithObjects.
        /// </summary>
        public virtual void setView(IDesignerRenderingProtocol view)
        {
            // The view accepts colours, file names, documents and smart objects dropped onto it.
            NSArray dragTypes = NSArray.arrayWithObjects(Constants_NS.NSColorPboardType, Constants_NS.NSFilenamesPboardType, Constants_DI.HOFDocumentType, Constants_DI.DesignerSmartObjectType, null);
            this._view = view;
            ((NSView)(object)(this._view)).registerForDraggedTypes(dragTypes);
        }
        public virtual void setupWindowAndController()
        {
            // The window and the field editor are set up lazily and only once, with the field
            // editor serving as the marker. The view must already be in a window, so this cannot
            // run in init.
            if (!this._textEditor)
            {
                NSNotificationCenter center = NSNotificationCenter.defaultCenter();
                // The window comes from the view. Its window controller must be a
                // DesignerDocumentWindowController, because the overlay view and window are taken
                // from it and the cast would fail otherwise.
                this._window = ((NSView)(((NSView)(object)(_view)))).window();
                this._controller = (DesignerDocumentWindowController)(object)(this._window.windowController());
                this._textOverlayView = this._controller.textOverlayView();
                // The debug identifiers on the overlay view, the overlay window and the field
                // editor, and the Tag on the editor's Windows Forms control, all carry the same
                // label, "overlay".
                this._textOverlayView.debug_id = "overlay";
                this._textOverlayWindow = this._controller.textOverlayWindow();
                this._textOverlayWindow.debug_id = "overlay";
                // The overlay window's field editor is requested with create set to true and this
                // manager as its client. It becomes the editor for every later name edit, and
                // startEditingGraphic hands it to the text cell.
                this._textEditor = this._textOverlayWindow.fieldEditor(true, this);
                this._textEditor.debug_id = "overlay";
                ((System.Windows.Forms.Control)this._textEditor.winControl).Tag = "overlay";
                // Moving or resizing the document window, or the overlay losing key status, ends
                // text editing so the overlay never drifts away from its graphic.
                center.addObserver(this, new NotificationEvent(textDidEndEditing), Constants_NS.NSWindowDidMoveNotification, this._window);
                center.addObserver(this, new NotificationEvent(textDidEndEditing), Constants_NS.NSWindowDidResizeNotification, this._window);
                center.addObserver(this, new NotificationEvent(textDidEndEditing), Constants_NS.NSWindowDidResignKeyNotification, this._textOverlayWindow);
                // The snap manager needs the root object, which the view can only supply after
                // setView, so it is set here rather than in init.
                this._snapManager.setRootObject(this._view.rootObject());
            }
        }
        /// <summary>
        /// Reads the live keyboard state rather than an event, so it reports whether space is held
        /// at the moment of the call. updateCursorForEvent uses it to show the grab cursor. The
        /// test checks one bit of the second word of the key map.
        /// </summary>
        public virtual bool spacebarDown()
        {
            KeyMap keys;
            Methods_NS.GetKeys(out keys);
            return ((keys[1] & 512) == 512);
        }
        /// <summary>
        /// Tells whether a key event involves the space bar, ignoring modifiers. Any other event
        /// type, mouse events included, gives false.
        /// </summary>
        public virtual bool spacebarRelated(NSEvent event_)
        {
            NSEventType type = event_.type();
            if ((type == NSEventType.NSKeyDown) || (type == NSEventType.NSKeyUp))
            {
                NSString unmodifiedCharacters = event_.charactersIgnoringModifiers();
                NSCharacterSet spaceSet = NSCharacterSet.characterSetWithCharactersInString(new NSString(" "));
                // The range location comes back as Int32.MaxValue when no space is present, so the
                // negated comparison is true exactly when a space is found.
                return !(unmodifiedCharacters.rangeOfCharacterFromSet(spaceSet, 1).location == System.Int32.MaxValue);
            }
            return false;
        }
        /// <summary>
        /// True only while resizeGraphic, trackKnob or moveSelectedGraphicsWithEvent runs its event
        /// loop. Each of them sets the flag before its loop and clears it after.
        /// </summary>
        public virtual bool inDrag()
        {
            return this._inDrag;
        }
        /// <summary>
        /// Invalidates with the flag set to true, whereas selection changes pass false. The
        /// tracking loops use this form for the redraw on every mouse event.
        /// </summary>
        public virtual void performanceSensitiveInvalidateGraphic(DesignerGraphic graphic)
        {
            this._view.invalidateGraphic(graphic, true);
        }
        public virtual void waitForMouseUp()
        {
            NSEvent event_ = null;
            // The window is needed for the event loop below, and only setupWindowAndController
            // fills it in.
            setupWindowAndController();
            // Blocks until the left button is released. Drags and modifier changes in between are
            // consumed and ignored.
            while ((((event_ != null) ? ((int)(event_.type())) : 0) != ((int)NSEventType.NSLeftMouseUp)))
                event_ = this._window.nextEventMatchingMask(Constants_NS.NSLeftMouseUpMask | Constants_NS.NSLeftMouseDraggedMask | Constants_NS.NSFlagsChangedMask);
        }
        /// <summary>
        /// Creates a new attribute with the editable key Authored and attaches it to the given
        /// graphic. It then makes the attribute the only selection, tells the hierarchy, selection
        /// listeners and inspectors to refresh, switches the inspector to the attribute tab and
        /// returns the attribute. The selection change goes straight to the selection object, so no
        /// undo step is registered for it.
        /// </summary>
        public virtual DesignerAttribute addAuthoredAttributeToGraphic(DesignerGraphic graphic)
        {
            NSNotificationCenter center = NSNotificationCenter.defaultCenter();
            DesignerSelection selection = this.selectedItems();
            DesignerAttribute attribute = (DesignerAttribute)((new DesignerAttribute()).init());
            attribute.setKeyEditable(true);
            attribute.setKey(new NSString("Authored"));
            graphic.addAuthoredAttribute(attribute);
            // The attribute is added to the graphic's authored list first and only then given its
            // parent. The false argument is passed through to setParent, whereas
            // createGraphicWithEvent passes true when it parents a new graphic.
            attribute.setParent(graphic, false);
            // The new attribute becomes the only selection, so the inspector shows it for editing.
            selection.deselectAll();
            selection.select(attribute);
            center.postNotificationName(Constants_DI.DesignerRefreshHierarchyDataNotification, this._view.document());
            center.postNotificationName(Constants_DI.DesignerRefreshHierarchyViewNotification, this._view.document());
            center.postNotificationName(Constants_DI.DesignerSelectionDidChange, attribute);
            center.postNotificationName(Constants_DI.DesignerUpdateAllInspectors, this);
            (this._inspector).selectTab(Constants_DI.DesignerAttributeKey, true, true);
            return attribute;
        }
        /// <summary>
        /// Adds an authored attribute to the view's root object. addAuthoredAttributeTo uses this
        /// when the target key names the document.
        /// </summary>
        public virtual void addAuthoredAttributeToDocument()
        {
            this.addAuthoredAttributeToGraphic(this._view.rootObject());
        }
        /// <summary>
        /// Walks the selected graphics from last to first and gives each its own attribute. Each
        /// call clears the selection before selecting its new attribute, so the selection ends up
        /// holding only the attribute added to the first graphic.
        /// </summary>
        public virtual void addAuthoredAttributeToGraphics()
        {
            Vector graphics = selectedGraphics();
            int i = graphics.count();
            DesignerAttribute attribute = null;
            DesignerGraphic graphic = null;
            // Each selected graphic gets its own attribute. If none is selected, the parent of the
            // first selected attribute gets one.
            while ((i--) > 0)
                attribute = this.addAuthoredAttributeToGraphic((DesignerGraphic)(object)(graphics.objectAtIndex(i)));
            // attribute is still null only when no graphic was selected. The fallback then uses
            // the parent graphic of the first selected attribute, and does nothing if no attribute
            // is selected either.
            if (!attribute)
            {
                Vector attributes = selectedAttributes();
                if (attributes.count() > 0)
                {
                    attribute = (DesignerAttribute)(object)(attributes.objectAtIndex(0));
                    graphic = attribute.parentGraphic();
                    attribute = this.addAuthoredAttributeToGraphic(graphic);
                }
            }
        }
        public virtual void addAuthoredAttributeTo(NSString what)
        {
            // Only the end of the string is checked. Any key ending in the document key targets
            // the root object, and every other key goes to the selected graphics.
            if (what.hasSuffix(Constants_DI.DesignerDocumentKey))
                this.addAuthoredAttributeToDocument();
            else
                this.addAuthoredAttributeToGraphics();
        }
        /// <summary>
        /// The selection accessors below all forward to the view, so the selection state lives
        /// there and this class only reads and changes it.
        /// </summary>
        public virtual DesignerSelection selectedItems()
        {
            return this._view.selectedItems();
        }
        public virtual Vector selectedFaces()
        {
            return this._view.selectedFaces();
        }
        public virtual Vector selectedGraphics()
        {
            return this._view.selectedGraphics();
        }
        public virtual Vector selectedAttributes()
        {
            return this._view.selectedAttributes();
        }
        public virtual Vector selectedDimensions()
        {
            return this._view.selectedDimensions();
        }
        /// <summary>
        /// Asks the selection for the item at index -1 of the selected graphics, and the direct
        /// cast expects a graphic or null. selectedAttribute uses an as-cast instead, so any other
        /// kind of object there gives null rather than an exception.
        /// </summary>
        public virtual DesignerGraphic selectedGraphic()
        {
            return (DesignerGraphic)(object)(this.selectedItems().objectAtIndex(-1, this.selectedGraphics()));
        }
        public virtual DesignerAttribute selectedAttribute()
        {
            object o = this.selectedItems().objectAtIndex(-1, this.selectedAttributes());
            return (o as DesignerAttribute);
        }
        public virtual DesignerDimension selectedDimension()
        {
            return (DesignerDimension)(object)(this.selectedItems().objectAtIndex(-1, this.selectedDimensions()));
        }
        /// <summary>
        /// Clears the view's selection directly. Unlike clearSelection, it registers no undo,
        /// invalidates nothing and posts no notifications.
        /// </summary>
        public virtual void deselectAll()
        {
            this.selectedItems().deselectAll();
        }
        /// <summary>
        /// Clears the selection without undo, then sends selectGraphic: to this object for each of
        /// the view's graphics. Each selection therefore goes through the same path as a click.
        /// </summary>
        public virtual void selectAll()
        {
            Vector all = this._view.graphics();
            this.deselectAll();
            this.performSelector_withEachObjectInVector((SEL)new SEL("selectGraphic:"), (TelnoNo.DataModel.Vector)all);
        }
        /// <summary>
        /// Scans the selected graphics from last to first and ignores anything that is not a group.
        /// A selection of plain graphics, or an empty one, therefore gives false.
        /// </summary>
        public virtual bool atLeastOneGroupIsSelected()
        {
            Vector selectedGraphics = this.selectedGraphics();
            DesignerGraphic rootObject = this._view.rootObject();
            int count = selectedGraphics.count();
            bool result = false;
            while ((count--) > 0)
            {
                DesignerGraphic graphic = (DesignerGraphic)(object)(selectedGraphics.objectAtIndex(count));
                if (graphic.isGroup())
                {
                    // A single selected group that is the root or cannot be ungrouped makes the
                    // whole answer false, even if other selected groups could be ungrouped.
                    if ((graphic == rootObject) || (!(graphic.okayToUngroup())))
                        return false;
                    result = true;
                }
            }
            return result;
        }
        public virtual bool allSelectedObjectsHaveSameParent()
        {
            Vector selectedGraphics = this.selectedGraphics();
            int count = selectedGraphics.count();
            // Fewer than two selected graphics returns false, not true.
            if (count < 2)
                return false;
            // Parents are compared by reference with the first graphic's parent, scanning from the
            // last index down to 1. Example: parents P, P, Q fail on the first comparison, at
            // index 2.
            DesignerNode parent = ((DesignerNode)(object)(selectedGraphics.objectAtIndex(0))).parent();
            while ((count--) > 1)
            {
                DesignerNode nodesParent = ((DesignerNode)(object)(selectedGraphics.objectAtIndex(count))).parent();
                if (nodesParent != parent)
                    return false;
            }
            return true;
        }
        public virtual bool knobsAreVisible()
        {
            return this._knobsAreVisible;
        }
        public virtual void setKnobsVisible(bool knobsAreVisible)
        {
            this._knobsAreVisible = knobsAreVisible;
        }
        /// <summary>
        /// Hides the knobs for half a second after a nudge. The knobs are switched off and the
        /// selected graphics invalidated so they redraw without them, and the timer later calls
        /// unhideKnobs through the unhideKnobs: selector.
        /// </summary>
        public virtual void hideKnobsMomentarily()
        {
            if (this._unhideKnobsTimer)
            {
                this._unhideKnobsTimer.invalidate();
                this._unhideKnobsTimer = null;
            }
            // Any pending timer is cancelled first, so repeated nudges keep the knobs hidden until
            // 0.5 seconds after the last one.
            this._unhideKnobsTimer = NSTimer.scheduledTimerWithTimeInterval(0.5F, this, new SEL("unhideKnobs:"), null, false);
            this.setKnobsVisible(false);
            this._view.invalidateGraphics(this.selectedGraphics());
        }
        /// <summary>
        /// Timer callback that shows the knobs again and redraws the selection. The timer was
        /// scheduled with repeats set to false. It is invalidated and the field cleared here, so
        /// the next hideKnobsMomentarily finds no pending timer.
        /// </summary>
        public virtual void unhideKnobs(NSTimer timer)
        {
            this.setKnobsVisible(true);
            this._view.invalidateGraphics(this.selectedGraphics());
            this._unhideKnobsTimer.invalidate();
            this._unhideKnobsTimer = null;
        }
        /// <summary>
        /// Returns the handle number of the first resize handle that the 3D view reports at the
        /// point. Callers pass a nonzero result on to trackKnob and resizeCursorForKnob as the knob
        /// to drag.
        /// </summary>
        public virtual int knobUnderPoint(DPPoint point, DesignerGraphic graphic)
        {
            // 0 means no knob. Only the first resize handle under the point counts, and only in a
            // 3D view.
            NSArray handles = (_view is Designer3DView)? ((Designer3DView)(_view)).resizeHandlesAtMouseLocation(point): null;
            // Every failed check gives 0: no 3D view, no handles, or a first handle that is not a
            // resize handle.
            return (((handles != null) && (handles.count() >=1) && (handles.objectAtIndex(0) is DesignerResizeHandle)) ? (handles.objectAtIndex(0)!= null)? ((DesignerResizeHandle)handles.objectAtIndex(0)).handleNumber():0:0);
        }
        /// <summary>
        /// Sorts the list front to back with the orderer's comparison function, using a context
        /// built from the view and the list. A list of zero or one item comes back as the same
        /// object without sorting.
        /// </summary>
        public virtual Vector orderGraphics(Vector list)
        {
            if (list.count() > 1)
            {
                ContextPointer context = Methods_di.DesignerOrdererMakeContextPointer(this._view, list);
                list = (Vector)list.sortedVectorUsingFunction(new SortFunctionEvent(TelnoNo.DataModel.DesignerOrderer.orderGraphicsFrontFirstBackLast), context);
            }
            return list;
        }
        /// <summary>
        /// Tells the drawing code whether to show a graphic as selected. Without a view, with knobs
        /// hidden, or for the graphic whose name is being edited, the answer is false. Otherwise it
        /// is the selection state, inverted while a rubberband covers the graphic.
        /// </summary>
        public virtual bool isShowingAsSelectedGraphic(DesignerGraphic graphic)
        {
            bool result = false;
            if (this._view == null)
                return result;
            if ((this.knobsAreVisible() != false) && (graphic != this.editingGraphic()))
            {
                result = this.selectedItems().isSelected(graphic);
                // In a cutting diagram the rubberband test uses the follower graphic.
                if ((this._view.isCuttingDiagram() != false) && (graphic.follower()))
                    graphic = (DesignerGraphic)(object)(graphic.follower());
                // A graphic inside the current rubberband shows the opposite of its real selection
                // state, giving live feedback before the mouse is released.
                if ((this._rubberbandGraphics).count() > 0 && ((NSSet)this._rubberbandGraphics).containsObject(graphic))
                    result = !result;
            }
            return result;
        }
        /// <summary>
        /// Handler for selection-change notifications. It works out which graphic to redraw and
        /// turns redrawing back on. The sender is queried through selectors, so it need not be a
        /// graphic.
        /// </summary>
        public virtual void selectionChanged(NSNotification notification)
        {
            NSObject o = ((NSNotification)(notification)).object_();
            // A changed attribute is redrawn through its dimension in this view.
            if ((o != null) && ((bool)o.call(new SEL("isAttribute"))) && (this._view != null))
            {
                NSObject parent = o.call(new SEL("actualParent")) as NSObject;
                // When the attribute has no dimension in this view, the lookup gives null. The
                // root-object case below then redraws the whole view.
                if (parent != null)
                    o = parent.call(new SEL("dimensionCorrespondingToAttribute:visibleInView:"),
                    new object[] { 
                        o,
                        this._view
                    }) as NSObject;
            }
            if (this._view != null)
            {
                // A null, document or whole-document notification redraws from the root.
                if ((!o) || ((bool)o.call(new SEL("isDocument"))) || (o.isEqualTo((NSObject)(object)(this._view.document()))))
                    o = this._view.rootObject();
                // The as-cast turns any sender that is not a graphic into null before
                // invalidateGraphic is called.
                this._view.invalidateGraphic((DesignerNode)(o as DesignerGraphic));
                this._view.setAllowsRedraw(true);
            }
        }
        /// <summary>
        /// Hit-tests the point and picks one node, or returns null when nothing is hit.
        /// selectSiblingOfSelected cycles to the graphic after the selected one in the hit list.
        /// drillDown, which callers set from the command key, walks into groups and can return a
        /// face.
        /// </summary>
        public virtual DesignerGraphic graphicUnderPoint(DPPoint point, bool selectSiblingOfSelected, bool drillDown)
        {
            // Order of precedence: an already selected dimension, then any dimension, then an
            // already selected graphic, then the root. After that come the next sibling when
            // cycling, and finally drilling into groups and faces.
            DesignerHitList graphicsHit = ((Designer3DView)(this._view)).objectsAtMouseLocation(point);
            if (!((NSObject)(graphicsHit)))
                return null;
            DesignerDimension handle = (DesignerDimension)(object)(graphicsHit.firstNodeInCommonWith(selectedDimensions().array()));
            // Even when cycling, the next test returns any dimension in the hit list, so
            // dimensions win over every graphic.
            if ((handle) && (!selectSiblingOfSelected))
                return handle;
            if ((handle = graphicsHit.firstDimension()))
                return handle;
            DesignerGraphic selectedGraphic = graphicsHit.firstNodeInCommonWith(this.selectedGraphics().array());
            if ((selectedGraphic != null) && (!selectSiblingOfSelected) && (!drillDown))
                return selectedGraphic;
            // No hit graphic is selected, so the search starts at the root. The root is returned
            // straight away only when it is selectable, it was hit, and no drill-down was asked
            // for.
            if ((selectedGraphic == null))
            {
                selectedGraphic = this._view.rootObject();
                if ((!drillDown) && (selectedGraphic.isSelectable()) && (graphicsHit.containsObject(selectedGraphic)))
                    return selectedGraphic;
            }
            if ((selectSiblingOfSelected) && (!drillDown))
            {
                // If nothing follows the selected graphic in the hit list, the selected graphic
                // itself stays the candidate.
                DesignerGraphic nextGraphic = graphicsHit.nextGraphicAfter(selectedGraphic);
                if ((nextGraphic))
                    selectedGraphic = nextGraphic;
            }
            // The walk descends through groups whose contents are selectable until it reaches a
            // selectable graphic. It returns null when it cannot go deeper, or a face if drilling
            // down.
            while (((drillDown) || !(selectedGraphic.isSelectable())) && (selectedGraphic))
            {
                DesignerGraphic subGraphic = null;
                // A group is entered only when its contents are selectable. The first hit among
                // the group's own graphics becomes the next candidate.
                if ((selectedGraphic.isGroup()) && (((DesignerGroup)(object)selectedGraphic).containedObjectSelectability()))
                    subGraphic = graphicsHit.firstNodeInCommonWith(((DesignerGroup)(object)selectedGraphic).graphics().array());
                if ((subGraphic))
                    selectedGraphic = subGraphic;
                else
                {
                    if ((drillDown))
                        if ((subGraphic = graphicsHit.firstNodeInCommonWith(selectedGraphic.faces().array())))
                            return subGraphic;
                    return null;
                }
                if ((selectedGraphic.isSelectable()))
                    return selectedGraphic;
            }
            return selectedGraphic;
        }
        /// <summary>
        /// Single-argument form, which keeps unselectable graphics out of the selection.
        /// </summary>
        public virtual void selectGraphic(DesignerNode graphic)
        {
            selectGraphic(graphic, true);
        }
        /// <summary>
        /// Adds a graphic to the selection, with undo, redraw and notifications. Nodes that are not
        /// graphics, and graphics already selected, are ignored, so repeated calls never register
        /// duplicate undo entries. With onlySelectable false, an unselectable graphic can still be
        /// selected.
        /// </summary>
        public virtual void selectGraphic(DesignerNode graphicNode, bool onlySelectable)
        {
            DesignerSelection selection = this.selectedItems();
            if (graphicNode is DesignerGraphic)
            {
                DesignerGraphic graphic = (DesignerGraphic)(object)graphicNode;
                bool selectable = graphic.isSelectable();
                if ((!onlySelectable) || (selectable))
                    if (((!selection.isSelected(graphic))))
                    {
                        NSNotificationCenter center = NSNotificationCenter.defaultCenter();
                        // Undo of a selection is a deselection and vice versa, so selection
                        // changes go on the undo stack as well.
                        this._view.document().undoManager().prepareWithInvocationTarget_Manual(this, new SEL("deselectGraphic:"),
                            new object[] { graphic });
                        this._view.invalidateGraphic(graphic, false);
                        // Any selection change resets the paste cascade delta, so the next paste
                        // starts again from the default offset.
                        this._pasteCascadeDelta = Methods_di.DPMakePoint(Constants_DI.DesignerDefaultPasteCascadeDelta, Constants_DI.DesignerDefaultPasteCascadeDelta);
                        // Selecting a dimension toggles its attribute on the parent graphic
                        // instead of adding the dimension itself.
                        if (!graphic.isDimension())
                            selection.select(graphic);
                        else
                        {
                            DesignerDimension dimension = (DesignerDimension)graphic;
                            DesignerAttribute attribute = (DesignerAttribute) dimension.correspondingAttribute();
                            // From here on, graphic refers to the dimension's parent, so the
                            // selection-did-change notification below names the parent rather than
                            // the dimension.
                            graphic = (DesignerGraphic) dimension.parent();
                            selection.toggleAttributeAndCorrespondingSubstructuresInGraphic(graphic, attribute);
                            center.postNotificationName(Constants_DI.DesignerAttributeDidChange, dimension);
                            center.postNotificationName(Constants_DI.DesignerRefreshHierarchySelectionsNotification, dimension.parent());
                            (this._inspector).selectTab(Constants_DI.DesignerAttributeKey, true, false);
                        }
                        center.postNotificationName(Constants_DI.DesignerSelectionDidChange, graphic);
                        this._view.updateRulers();
                    }
            }
        }
        /// <summary>
        /// Removes a graphic from the selection, registers selectGraphic: as its undo, redraws it
        /// and asks the hierarchy to refresh. Unlike selectGraphic, it posts no
        /// selection-did-change notification.
        /// </summary>
        public virtual void deselectGraphic(DesignerGraphic graphic)
        {
            DesignerSelection selection = this.selectedItems();
            int index = selection.indexOf(graphic);
            // Int32.MaxValue is the not-found index, and unselected graphics are ignored.
            if (index != System.Int32.MaxValue)
            {
                NSNotificationCenter center = NSNotificationCenter.defaultCenter();
                this._view.document().undoManager().prepareWithInvocationTarget_Manual(this, new SEL("selectGraphic:"),
                    new object[] { graphic });
                selection.deselect(graphic);
                this._view.invalidateGraphic(graphic, false);
                this._pasteCascadeDelta = Methods_di.DPMakePoint(Constants_DI.DesignerDefaultPasteCascadeDelta, Constants_DI.DesignerDefaultPasteCascadeDelta);
                center.postNotificationName(Constants_DI.DesignerRefreshHierarchyDataNotification, graphic);
                center.postNotificationName(Constants_DI.DesignerRefreshHierarchyViewNotification, null);
                this._view.updateRulers();
            }
        }
        /// <summary>
        /// Deselects everything with full bookkeeping. Each selected graphic gets an undo entry
        /// that reselects it. Every selected graphic, dimension and face is invalidated while still
        /// selected, so its knobs are erased. The selection is then emptied, listeners are told,
        /// and the paste cascade is reset.
        /// </summary>
        public virtual void clearSelection()
        {
            NSNotificationCenter center = NSNotificationCenter.defaultCenter();
            DesignerSelection selection = this.selectedItems();
            // The three lists are read before deselectAll empties the selection further down.
            Vector selectedGraphics = selection.selectedGraphics();
            Vector selectedDimensions = selection.selectedDimensions();
            Vector selectedFaces = selection.selectedFaces();
            int i;
            Object object_ = null;
            i = selectedGraphics.count();
            // Only graphics get an undo step back to selected. Dimensions and faces are just
            // redrawn.
            while ((i--) > 0)
            {
                object_ = selectedGraphics.objectAtIndex(i);
                this._view.document().undoManager().prepareWithInvocationTarget_Manual(this, new SEL("selectGraphic:"), new object[] { object_ });
                this._view.invalidateGraphic((DesignerGraphic)object_, false);
            }
            i = selectedDimensions.count();
            while ((i--) > 0)
            {
                object_ = selectedDimensions.objectAtIndex(i);
                this._view.invalidateGraphic((DesignerGraphic)object_, false);
            }
            i = selectedFaces.count();
            while ((i--) > 0)
            {
                object_ = selectedFaces.objectAtIndex(i);
                this._view.invalidateGraphic((DesignerGraphic)object_, false);
            }
            this.selectedItems().deselectAll();
            center.postNotificationName(Constants_DI.DesignerAttributeDidChange, this);
            this._pasteCascadeDelta = Methods_di.DPMakePoint(Constants_DI.DesignerDefaultPasteCascadeDelta, Constants_DI.DesignerDefaultPasteCascadeDelta);
            center.postNotificationName(Constants_DI.DesignerSelectionDidChange, null);
            this._view.updateRulers();
        }
        public virtual NSCell textCell()
        {
            return this._textCell;
        }
        /// <summary>
        /// Non-null from the start of startEditingGraphic(graphic) until endEditing clears it. The
        /// overload that takes an event does not set it.
        /// </summary>
        public virtual DesignerGraphic editingGraphic()
        {
            return this._editingGraphic;
        }
        /// <summary>
        /// Hands in-place editing to the graphic itself, with the event and the view. Unlike the
        /// single-argument overload, it shows no overlay window and leaves _editingGraphic
        /// unchanged.
        /// </summary>
        public virtual void startEditingGraphic(DesignerGraphic graphic, NSEvent event_)
        {
            ((DesignerGraphic)(graphic)).startEditingWithEvent(event_, this._view);
        }
        /// <summary>
        /// Sets up the shared text cell as an editable, enabled, small text cell with the class
        /// font and an auto-completion formatter. The formatter is taken from the inspector only
        /// when the cell has none, so later calls reuse it. The units manager is attached only once
        /// a view is known.
        /// </summary>
        public virtual void setupTextCell()
        {
            DesignerAutoCompletionFormatter textEditorFormatter;
            textEditorFormatter = ((DesignerAutoCompletionFormatter)(_textCell.formatter()));
            if (textEditorFormatter == null)
            {
                textEditorFormatter = this._inspector.autoCompletionFormatter();
                this._textCell.setFormatter(textEditorFormatter);
            }
            if (this._view != null)
                textEditorFormatter.setUnitsManager(this._view.document().unitsManager());
            // Attribute lookup is switched off for name editing every time this runs.
            textEditorFormatter.setShouldLookupForAttribute(false);
            this._textCell.setType(NSCellType.NSTextCellType);
            this._textCell.setControlSize(NSControlSize.NSSmallControlSize);
            this._textCell.setFont(DesignerViewManager.GraphicFont);
            this._textCell.setEditable(true);
            this._textCell.setEnabled(true);
        }
        /// <summary>
        /// Opens the in-place name editor over a graphic. The overlay window is sized and placed
        /// over the name's last drawn spot, filled with the current name, attached as a child of
        /// the document window and made key. A null graphic is ignored. The edit ends through
        /// textDidEndEditing or endEditing.
        /// </summary>
        public virtual void startEditingGraphic(DesignerGraphic graphic)
        {
            NSString objectValue;
            int maxChars;
            NSRect frame;
            NSRect rect;
            if (graphic == null)
                return;
            // Must run first, because it fills in the window, overlay and field editor fields used
            // below.
            setupWindowAndController();
            objectValue = graphic.objectValue();
            // The editor accepts up to 10 characters more than the current value.
            maxChars = ((int)(objectValue.length())) + 10;
            frame = this._window.frame();
            // Setting the editing graphic before the overlay appears makes
            // isShowingAsSelectedGraphic report false for it, so its knobs are not drawn under the
            // editor.
            this._editingGraphic = graphic;
            ((NSView)(this._textOverlayView)).setFrameOrigin(Constants_NS.NSZeroPoint);
            // The overlay starts at the name's last drawn location. It is moved down by the text
            // height plus 3, then converted to screen coordinates because the overlay is its own
            // child window.
            rect.origin = ((DesignerGraphic)(graphic)).cacheForView(this._view).lastRecordedNameLocation();
            rect.size = ((NSSize)(((NSString)(objectValue)).sizeWithAttributes(NSDictionary.dictionaryWithObject(this._textCell.font(), Constants_NS.NSFontAttributeName))));
            // Example: a name last drawn at (100, 200) with text 14 high gives an overlay origin y
            // of 200 - 14 - 3 = 183 before conversion.
            rect.origin.y = rect.origin.y - (float)Methods_NS.NSHeight(rect);
            rect.origin.y = rect.origin.y - 3;
            rect = ((NSView)(((NSView)(object)(_view)))).convertRect_toView(rect, null);
            // Converting to a null view gives window coordinates, and convertBaseToScreen then
            // turns the origin into the screen coordinates that the child window's frame needs.
            rect.origin = this._window.convertBaseToScreen(rect.origin);
            // 30 extra units of width leave room to type beyond the current name.
            rect.size.width = rect.size.width + 30;
            this._textOverlayWindow.setFrame(rect, true);
            // Inside its own window, the overlay view starts at the origin with the same size, and
            // the cell edits within that frame.
            rect.origin = Constants_NS.NSZeroPoint;
            ((NSView)(this._textOverlayView)).setFrame(rect);
            rect = ((NSView)(this._textOverlayView)).convertRect_fromView(rect, null);
            this._textCell.setStringValue(objectValue);
            // The field editor is attached with this manager as delegate, and the selection starts
            // at 0 with maxChars as its length.
            this._textCell.selectWithFrame(rect, this._textOverlayView, this._textEditor, this, 0, maxChars);
            this._window.addChildWindow(this._textOverlayWindow, NSWindowOrderingMode.NSWindowAbove);
            this._textOverlayWindow.contentView().setNeedsDisplay(true);
            // Making the overlay key sends keystrokes to the field editor. When it resigns key,
            // the observer registered in setupWindowAndController ends the edit.
            this._textOverlayWindow.makeKeyAndOrderFront(null);
        }
        /// <summary>
        /// Starts name editing on the graphic that selectedGraphic returns, and does nothing when
        /// it returns null.
        /// </summary>
        public virtual void editNameOfSelectedGraphic()
        {
            DesignerGraphic graphic = this.selectedGraphic();
            if ((graphic))
                this.startEditingGraphic(graphic);
        }
        /// <summary>
        /// Closes the name editor if one is open. The cell stops using the field editor, the
        /// overlay is detached and hidden, and key status goes back to the document window. With no
        /// edit in progress it does nothing.
        /// </summary>
        public virtual void endEditing()
        {
            if ((this._editingGraphic))
            {
                this._textCell.endEditing(this._textEditor);
                this._window.removeChildWindow(this._textOverlayWindow);
                this._window.makeKeyAndOrderFront(null);
                this._textOverlayWindow.orderOut(null);
                // Cleared last, after the window changes, so any later call to endEditing does
                // nothing.
                this._editingGraphic = null;
            }
        }
        /// <summary>
        /// Handler for an abort posted to the hierarchy. It closes any name edit and turns
        /// redrawing back on.
        /// </summary>
        public virtual void abortEditing(NSNotification notification)
        {
            this.endEditing();
            if (this._view != null)
                this._view.setAllowsRedraw(true);
        }
        private static bool alreadyHere = false;
        /// <summary>
        /// Applies the typed name when editing ends, whether the call comes from the field editor
        /// or from the window move, resize and resign-key observers. setTextValue lets the graphic
        /// decide whether to accept it. Only then is the cell updated and the undo action named
        /// from the graphic's own string. The edit is closed in every case.
        /// </summary>
        public virtual void textDidEndEditing(NSNotification notification)
        {
            // This is a static re-entry guard, shared by all instances. endEditing orders the
            // overlay window out, which can post resign-key and end-editing again while this call
            // is still running.
            if ((alreadyHere))
                return;
            alreadyHere = true;
            NSString newString = (NSString)"";
            if (this._textEditor != null)
                newString = this._textEditor.string_();
            if ((this._editingGraphic) && ((this._editingGraphic.setTextValue(newString))))
            {
                this._textCell.setStringValue(newString);
                if ((this._editingGraphic))
                    this._view.document().undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable(this._editingGraphic.textEditUndoString(), Constants_DI.UndoStrings, null));
            }
            this.endEditing();
            alreadyHere = false;
        }
        /// <summary>
        /// For every selected graphic that is a group, toggles whether it snaps to the objects it
        /// contains. Other graphics are left alone.
        /// </summary>
        public virtual void setSnapsToObjectsContainedInSelection()
        {
            DesignerDocument document = this._view.document();
            Vector array_ = this.selectedGraphics();
            int index = array_.count();
            while ((index--) > 0)
            {
                DesignerGroup group = (object)(array_.objectAtIndex(index)) as DesignerGroup;
                if (((group)) && (((DesignerGroup)group).isGroup()))
                    ((DesignerGroup)(group)).toggleSnapsToContainedObjects();
            }
            ((NSUndoManager)(document.undoManager())).prepareWithInvocationTarget(this, new object[] {  });
        }
        /// <summary>
        /// The counts are read but do not affect the result.
        /// </summary>
        public virtual bool snapsToObjectsWithEvent(NSEvent event_)
        {
            int childCount = this._view.graphics().count(), selectedChildCount = this.selectedGraphics().count();
            // The control key inverts the preference. With object snapping on in the preferences,
            // holding control turns it off for this event, and with it off, holding control turns
            // it on.
            bool snapModifier = (event_.modifierFlags() & Constants_NS.NSControlKeyMask) != 0;
            if (DesignerPreferences.sharedPreferences().objectSnapEnabled())
                return !snapModifier;
            else
                return snapModifier;
        }
        /// <summary>
        /// Returns a point adjusted by grid snapping, object snapping, or both. offset is the
        /// movement so far, and the snap manager may replace it. moving2DBounds and movingKnob
        /// describe what is moving. With both kinds of snapping off, the point comes back
        /// unchanged.
        /// </summary>
        public virtual DPPoint snapPoint(DPPoint point, DPPoint offset, DPRect moving2DBounds, int movingKnob, Vector graphics, bool snapsToObjects)
        {
            DPPoint snappedPoint = point;
            if (this._view.viewingData().snapsToGrid())
            {
                // The grid snap comes from the units manager. It uses the point, the zoom factor,
                // and a reference point made by passing a fresh three-element array through the
                // eye transform, projecting it, and converting the projected x and y to object
                // coordinates. The view must be a Designer3DView here.
                DesignerGeometry geometry = this._view.geometry();
                float[] point_eye = new float[3];
                ((Designer3DView)(_view)).eyeTransform().applyTo(point_eye);
                float[] projectedPoint = new float[3];
                ((Designer3DView)(_view)).projectPoint(point_eye, projectedPoint);
                DPPoint windowOrigin = ((Designer3DView)(_view)).getWindowOrigin();
                DPPoint mouse_2d_coordinates = this._view.objectCoordinatesOfMouseLocation(Methods_di.DPMakePoint(projectedPoint[0], projectedPoint[1]));

                snappedPoint = this._view.document().unitsManager().snapPoint(point, geometry.zoomFactor(), mouse_2d_coordinates);
            }
            // Object snapping is skipped when the moving set includes the root object, since there
            // is nothing outside it to snap to.
            if ((!snapsToObjects) || (graphics.containsObject(this._view.rootObject())))
                point = snappedPoint;
            else
            {
                offset = this._snapManager.smartOffset(offset, graphics, this._view, moving2DBounds, movingKnob);
                // Object snapping works per axis. An axis with no object snap (offset 0) falls
                // back to the grid-snapped coordinate. An axis with an offset keeps that offset
                // added to the unsnapped point.
                if (offset.x != 0)
                    point.x += offset.x;
                else
                    point.x = snappedPoint.x;

                // Example: point (10, 20), grid-snapped point (12, 24) and smart offset (3, 0)
                // give (13, 24).
                if (offset.y != 0)
                    point.y += offset.y;
                else
                    point.y = snappedPoint.y;
            }
            return point;
        }

        /// <summary>
        /// Snaps one point for a single graphic. The graphic's own 2D bounds describe the moving
        /// shape, the knob says which handle moves, and the starting offset is zero.
        /// </summary>
        public virtual DPPoint snapPoint(DPPoint point, int knob, DesignerGraphic graphic, bool snapsToObjects)
        {
            Vector graphics = Vector.vectorWithObject(graphic);
            DPRect moving2DBounds = ((DesignerGraphic)graphic).bounds2DInView(this._view);
            DPPoint offset = Constants_DI.DPZeroPoint;
            point = this.snapPoint(point, offset, moving2DBounds, knob, graphics, snapsToObjects);
            graphics.release();
            return point;
        }
        /// <summary>
        /// Gives a graphic new 2D bounds, redraws it, brings the document data in line, and
        /// registers an undo invocation that holds the old bounds and the graphic. The align, size
        /// and grid commands below all move graphics through this method, so each moved graphic
        /// gets its own undo entry within one named action.
        /// </summary>
        public virtual void adjustBounds(DPRect bounds, DesignerGraphic graphic)
        {
            // The old bounds are captured before the change, for the undo registration below.
            DPRect oldBounds = graphic.bounds2DInView(this._view);
            graphic.set2DBounds_andInvalidateInView(bounds, this._view);
            // Synchronization covers the whole document from the root and uses the view's hasty
            // flag.
            _view.document().documentData().synchronizeAllWith(graphic, _view.rootObject(), _view.isHasty());
            _view.document().undoManager().prepareWithInvocationTarget(this, new object[] { oldBounds, graphic });
        }
        /// <summary>
        /// Moves every selected graphic after the first so that its left edge matches the first
        /// one's. Widths are kept. Fewer than two selected graphics does nothing. The action is
        /// named even when nothing had to move.
        /// </summary>
        public virtual void alignLeftEdges()
        {
            Vector graphics = this.selectedGraphics();
            int i, count = graphics.count();
            if (count > 1)
            {
                DPRect firstBounds = (DPRect)(((NSObject)(graphics.objectAtIndex(0)))).call(new SEL("bounds2DInView:"),
                    new object[] {
                        this._view
                    });
                // The first selected graphic is the reference that the others align to.
                double leftEdgeOfFirst = Methods_di.DPMinX(firstBounds);
                for (i = 1; i < count; i++)
                {
                    DesignerGraphic graphic = (DesignerGraphic)(graphics.objectAtIndex(i));
                    DPRect bounds = (DPRect)graphic.bounds2DInView(this._view);
                    // Graphics already on the edge are skipped, so they get no undo entry.
                    if (bounds.origin.x != leftEdgeOfFirst)
                    {
                        bounds.origin.x = leftEdgeOfFirst;
                        this.adjustBounds(bounds, graphic);
                    }
                }
                ((NSUndoManager)(this._view.document().undoManager())).setActionName(Methods_NS.NSLocalizedStringFromTable("Align Left Edges", Constants_DI.UndoStrings, null));
            }
        }
        /// <summary>
        /// Aligns right edges to the first graphic's right edge by moving each origin, keeping
        /// widths. Example: with the first maxX at 100, a graphic 30 wide gets origin x 70.
        /// </summary>
        public virtual void alignRightEdges()
        {
            Vector graphics = this.selectedGraphics();
            int i, count = graphics.count();
            if (count > 1)
            {
                DPRect firstBounds = (DPRect)(((NSObject)(graphics.objectAtIndex(0)))).call(new SEL("bounds2DInView:"),
                    new object[] {
                        this._view
                    });
                double offset = Methods_di.DPMaxX(firstBounds);
                for (i = 1; i < count; i++)
                {
                    DesignerGraphic graphic = ((DesignerGraphic)(graphics.objectAtIndex(i)));
                    DPRect bounds = ((DPRect)(graphic.bounds2DInView(this._view)));
                    if (Methods_di.DPMaxX(bounds) != offset)
                    {
                        bounds.origin.x = offset - Methods_di.DPWidth(bounds);
                        this.adjustBounds(bounds, graphic);
                    }
                }
                ((NSUndoManager)(this._view.document().undoManager())).setActionName(Methods_NS.NSLocalizedStringFromTable("Align Right Edges", Constants_DI.UndoStrings, null));
            }
        }
        /// <summary>
        /// Top is taken as the largest y here, so each origin is set to the first graphic's maxY
        /// less the graphic's own height. Example: first maxY 200 and a height of 50 give origin y
        /// 150.
        /// </summary>
        public virtual void alignTopEdges()
        {
            Vector graphics = this.selectedGraphics();
            int i, count = graphics.count();
            if (count > 1)
            {
                DPRect firstBounds = (DPRect)(((NSObject)(graphics.objectAtIndex(0)))).call(new SEL("bounds2DInView:"),
                    new object[] {
                        this._view
                    });
                double offset = Methods_di.DPMaxY(firstBounds);
                for (i = 1; i < count; i++)
                {
                    DesignerGraphic graphic = ((DesignerGraphic)(graphics.objectAtIndex(i)));
                    DPRect bounds = ((DPRect)(graphic.bounds2DInView(this._view)));
                    if (Methods_di.DPMaxY(bounds) != offset)
                    {
                        bounds.origin.y = offset - Methods_di.DPHeight(bounds);
                        this.adjustBounds(bounds, graphic);
                    }
                }
                ((NSUndoManager)(this._view.document().undoManager())).setActionName(Methods_NS.NSLocalizedStringFromTable("Align Top Edges", Constants_DI.UndoStrings, null));
            }
        }
        /// <summary>
        /// Bottom is the smallest y, so the origin y is copied straight from the first graphic.
        /// </summary>
        public virtual void alignBottomEdges()
        {
            Vector graphics = this.selectedGraphics();
            int i, count = graphics.count();
            if (count > 1)
            {
                DPRect firstBounds = (DPRect)(((NSObject)(graphics.objectAtIndex(0)))).call(new SEL("bounds2DInView:"),
                    new object[] {
                        this._view
                    });
                double offset = Methods_di.DPMinY(firstBounds);
                for (i = 1; i < count; i++)
                {
                    DesignerGraphic graphic = ((DesignerGraphic)(graphics.objectAtIndex(i)));
                    DPRect bounds = ((DPRect)(graphic.bounds2DInView(this._view)));
                    if (Methods_di.DPMinY(bounds) != offset)
                    {
                        bounds.origin.y = offset;
                        this.adjustBounds(bounds, graphic);
                    }
                }
                ((NSUndoManager)(this._view.document().undoManager())).setActionName(Methods_NS.NSLocalizedStringFromTable("Align Bottom Edges", Constants_DI.UndoStrings, null));
            }
        }
        /// <summary>
        /// Aligns mid-y values, which puts the centres on one horizontal line. Example: first midY
        /// 100 and a graphic 40 high give origin y 80.
        /// </summary>
        public virtual void alignHorizontalCenters()
        {
            Vector graphics = this.selectedGraphics();
            int i, count = graphics.count();
            if (count > 1)
            {
                DPRect firstBounds = (DPRect)(((NSObject)(graphics.objectAtIndex(0)))).call(new SEL("bounds2DInView:"),
                    new object[] {
                        this._view
                    });
                double offset = Methods_di.DPMidY(firstBounds);
                for (i = 1; i < count; i++)
                {
                    DesignerGraphic graphic = ((DesignerGraphic)(graphics.objectAtIndex(i)));
                    DPRect bounds = ((DPRect)(graphic.bounds2DInView(this._view)));
                    if (Methods_di.DPMidY(bounds) != offset)
                    {
                        bounds.origin.y = offset - Methods_di.DPHeight(bounds) / 2d;
                        this.adjustBounds(bounds, graphic);
                    }
                }
                ((NSUndoManager)(this._view.document().undoManager())).setActionName(Methods_NS.NSLocalizedStringFromTable("Align Horizontal Centers", Constants_DI.UndoStrings, null));
            }
        }
        /// <summary>
        /// Aligns mid-x values, which puts the centres on one vertical line. Example: first midX 60
        /// and a graphic 20 wide give origin x 50.
        /// </summary>
        public virtual void alignVerticalCenters()
        {
            Vector graphics = this.selectedGraphics();
            int i, count = graphics.count();
            if (count > 1)
            {
                DPRect firstBounds = (DPRect)(((NSObject)(graphics.objectAtIndex(0)))).call(new SEL("bounds2DInView:"),
                    new object[] {
                        this._view
                    });
                double offset = Methods_di.DPMidX(firstBounds);
                for (i = 1; i < count; i++)
                {
                    DesignerGraphic graphic = ((DesignerGraphic)(graphics.objectAtIndex(i)));
                    DPRect bounds = ((DPRect)(graphic.bounds2DInView(this._view)));
                    if (Methods_di.DPMidX(bounds) != offset)
                    {
                        bounds.origin.x = offset - Methods_di.DPWidth(bounds) / 2d;
                        this.adjustBounds(bounds, graphic);
                    }
                }
                ((NSUndoManager)(this._view.document().undoManager())).setActionName(Methods_NS.NSLocalizedStringFromTable("Align Vertical Centers", Constants_DI.UndoStrings, null));
            }
        }

        /// <summary>
        /// Moves each graphic's centre onto the first one's centre on both axes at once.
        /// adjustBounds is called once per graphic even when both coordinates change.
        /// </summary>
        public virtual void alignBothCenters()
        {
            Vector graphics = this.selectedGraphics();
            int i, count = graphics.count();
            if (count > 1)
            {
                DPRect firstBounds = (DPRect)(((NSObject)(graphics.objectAtIndex(0)))).call(new SEL("bounds2DInView:"),
                    new object[] {
                        this._view
                    });
                double xMidOfFirst = Methods_di.DPMidX(firstBounds), yMidOfFirst = Methods_di.DPMidY(firstBounds);
                for (i = 1; i < count; i++)
                {
                    DesignerGraphic graphic = ((DesignerGraphic)(graphics.objectAtIndex(i)));
                    DPRect bounds = (DPRect)(graphic.bounds2DInView(this._view));
                    bool changed = false;
                    if (Methods_di.DPMidX(bounds) != xMidOfFirst)
                    {
                        bounds.origin.x = xMidOfFirst - Methods_di.DPWidth(bounds) / 2d;
                        changed = true;
                    }
                    if (Methods_di.DPMidY(bounds) != yMidOfFirst)
                    {
                        bounds.origin.y = yMidOfFirst - Methods_di.DPHeight(bounds) / 2d;
                        changed = true;
                    }
                    if (changed)
                        this.adjustBounds(bounds, graphic);
                }
                ((NSUndoManager)(this._view.document().undoManager())).setActionName(Methods_NS.NSLocalizedStringFromTable("Align Both Centers", Constants_DI.UndoStrings, null));
            }
        }
        /// <summary>
        /// Snaps every selected graphic, even a single one, through the units manager at the
        /// current zoom. adjustBounds runs for each graphic whether or not snapping changed its
        /// bounds, so each gets an undo entry.
        /// </summary>
        public virtual void alignToGrid()
        {
            double zoomFactor = this._view.geometry().zoomFactor();
            Vector graphics = this.selectedGraphics();
            int count = graphics.count();
            if (count > 0)
            {
                while ((count--) > 0)
                {
                    // Every selected graphic is snapped to the grid independently, relative to the
                    // view's 2D origin.
                    DesignerGraphic graphic = ((DesignerGraphic)(((NSObject)(graphics)).call(new SEL("objectAtIndex:"),
                        new object[] { 
                            count
                        })));
                    DPRect bounds = (DPRect)(graphic.bounds2DInView(this._view));
                    // adjustBounds registers undo per graphic, and all of them share one action
                    // name.
                    bounds = this._view.document().unitsManager().adjustRectForSnap(bounds, zoomFactor, this._view.geometry().origin2D());
                    this.adjustBounds(bounds, graphic);
                }
                ((NSUndoManager)(this._view.document().undoManager())).setActionName(Methods_NS.NSLocalizedStringFromTable("Align Selected Graphics To Grid", Constants_DI.UndoStrings, null));
            }
        }
        /// <summary>
        /// Sets every selected graphic after the first to the first one's width. Origins are kept,
        /// so graphics change on their max-x side. Example: first width 80 and a graphic at x 10
        /// with width 50 end at x 10 with width 80.
        /// </summary>
        public virtual void makeSameWidth()
        {
            Vector graphics = this.selectedGraphics();
            int i, count = graphics.count();
            if (count > 1)
            {
                DPRect firstBounds = (DPRect)(((NSObject)(graphics.objectAtIndex(0)))).call(new SEL("bounds2DInView:"),
                    new object[] {
                        this._view
                    });
                double offset = Methods_di.DPWidth(firstBounds);
                for (i = 1; i < count; i++)
                {
                    DesignerGraphic graphic = ((DesignerGraphic)(graphics.objectAtIndex(i)));
                    DPRect bounds = (DPRect)(graphic.bounds2DInView(this._view));
                    if (Methods_di.DPWidth(bounds) != offset)
                    {
                        bounds.size.width = offset;
                        this.adjustBounds(bounds, graphic);
                    }
                }
                ((NSUndoManager)(this._view.document().undoManager())).setActionName(Methods_NS.NSLocalizedStringFromTable("Make Same Width", Constants_DI.UndoStrings, null));
            }
        }
        /// <summary>
        /// Works like makeSameWidth, but for heights. The origin y is kept, so graphics change on
        /// their max-y side.
        /// </summary>
        public virtual void makeSameHeight()
        {
            Vector graphics = this.selectedGraphics();
            int i, count = graphics.count();
            if (count > 1)
            {
                DPRect firstBounds = (DPRect)(((NSObject)(graphics.objectAtIndex(0)))).call(new SEL("bounds2DInView:"),
                    new object[] {
                        this._view
                    });
                double offset = Methods_di.DPHeight(firstBounds);
                for (i = 1; i < count; i++)
                {
                    DesignerGraphic graphic = ((DesignerGraphic)(graphics.objectAtIndex(i)));
                    DPRect bounds = (DPRect)(graphic.bounds2DInView(this._view));
                    if (Methods_di.DPHeight(bounds) != offset)
                    {
                        bounds.size.height = offset;
                        this.adjustBounds(bounds, graphic);
                    }
                }
                ((NSUndoManager)(this._view.document().undoManager())).setActionName(Methods_NS.NSLocalizedStringFromTable("Make Same Height", Constants_DI.UndoStrings, null));
            }
        }
        /// <summary>
        /// Gives each selected graphic, even a lone one, the bounds returned by naturalSizeInView,
        /// each change going through adjustBounds.
        /// </summary>
        public virtual void makeNaturalSize()
        {
            Vector graphics = this.selectedGraphics();
            int count = graphics.count();
            if (count > 0)
            {
                while ((count--) > 0)
                {
                    DesignerGraphic graphic = ((DesignerGraphic)(graphics.objectAtIndex(count)));
                    DPRect bounds = (DPRect)(graphic.naturalSizeInView(this._view));
                    this.adjustBounds(bounds, graphic);
                }
                ((NSUndoManager)(this._view.document().undoManager())).setActionName(Methods_NS.NSLocalizedStringFromTable("Set Width Equal To Height", Constants_DI.UndoStrings, null));
            }
        }
        /// <summary>
        /// Returns the current cursor of the whole application, not one owned by this manager.
        /// </summary>
        public virtual NSCursor cursor()
        {
            return NSCursor.currentCursor();
        }
        /// <summary>
        /// Changes the cursor only when a different object is requested. The comparison is by
        /// reference.
        /// </summary>
        public virtual bool setCursor(NSCursor cursor)
        {
            NSCursor currentCursor = NSCursor.currentCursor();
            // Returns whether the cursor actually changed. The scroll view's document cursor is
            // updated too, so it does not switch back.
            bool wasChanged = (currentCursor != cursor);
            if (((wasChanged)))
            {
                NSScrollView viewsScrollView = ((NSView)(((NSView)(object)(_view)))).enclosingScrollView();
                if ((viewsScrollView != null))
                    viewsScrollView.setDocumentCursor(cursor);
                cursor.set();
            }
            return wasChanged;
        }
        public virtual int rotateKnob(int knob)
        {
            // Any rotation value other than 0 to 3 leaves column and row at 0, so the result is
            // knob 5, the centre.
            int oldColumn = ((knob - 1) % 3) - 1, oldRow = ((knob - 1) / 3) - 1;
            int newColumn = 0, newRow = 0;
            // Example: knob 9 is column 1, row 1. At rotation 2 it becomes column -1, row -1,
            // which is knob 1. Knob 5 is column 0, row 0 and stays 5 at every rotation.
            switch (this._view.geometry().rotationOfView())
            {
                case 0:
                    newColumn = oldColumn;
                    newRow = oldRow;
                    break;
                case 1:
                    newColumn = -oldRow;
                    newRow = oldColumn;
                    break;
                case 2:
                    newColumn = -oldColumn;
                    newRow = -oldRow;
                    break;
                case 3:
                    newColumn = oldRow;
                    newRow = -oldColumn;
                    break;
            }
            // Knobs number 1 to 9 in a 3×3 grid. Column is (k-1)%3-1 and row is (k-1)/3-1, each in
            // -1..1, and the pair is rotated a quarter turn per step of rotationOfView. Example:
            // knob 1 is column -1, row -1; at rotation 1 it becomes column 1, row -1, which gives
            // 2+0+1 = knob 3.
            return (newColumn + 1) + 3 * (newRow + 1) + 1;
        }
        /// <summary>
        /// Picks the resize cursor for a knob after mapping it onto the on-screen grid with
        /// rotateKnob. Edge knobs get plain vertical or horizontal cursors, and corner knobs get a
        /// constrained variant while shift is held. Knob 5, and any number outside 1 to 9, keeps
        /// the select cursor.
        /// </summary>
        public virtual NSCursor resizeCursorForKnob(int knob, bool shiftKeyDown)
        {
            NSCursor result = Constants_DI.SelectCursor;
            knob = rotateKnob(knob);
            switch (knob)
            {
                case 2:
                case 8:
                    result = Constants_DI.ResizeVerticalCursor;
                    break;
                case 4:
                case 6:
                    result = Constants_DI.ResizeHorizontalCursor;
                    break;
                case 1:
                    result = ((shiftKeyDown) ? Constants_DI.ConstrainResizeTLCursor : Constants_DI.ResizeTLCursor);
                    break;
                case 3:
                    result = ((shiftKeyDown) ? Constants_DI.ConstrainResizeTRCursor : Constants_DI.ResizeTRCursor);
                    break;
                case 7:
                    result = ((shiftKeyDown) ? Constants_DI.ConstrainResizeBLCursor : Constants_DI.ResizeBLCursor);
                    break;
                case 9:
                    result = ((shiftKeyDown) ? Constants_DI.ConstrainResizeBRCursor : Constants_DI.ResizeBRCursor);
                    break;
            }
            return result;
        }
        /// <summary>
        /// Sets the cursor from the stored mouse location and the event's modifier keys. It does
        /// not read the event's position, so updateMouseLocationForEvent must run first, as it does
        /// in updateCursorForMouseEvent.
        /// </summary>
        public virtual void updateCursorForEvent(NSEvent event_)
        {
            DesignerGraphic overGraphic = this.graphicUnderPoint(this._mouseLocation, false, false);
            System.Type classOfDraggedObject = this._inspector.currentGraphicClass();
            int modifierKeys = event_.modifierFlags();
            bool isDiagram = this._view.isCuttingDiagram();
            // Tool 1 of the inspector is treated as the magnifier here.
            bool isMagnifier = this._inspector.selectedTool() == 1, isOverView = this._view.viewContainsPoint(this._mouseLocation),
                spaceIsDown = this.spacebarDown();
            bool shiftKeyDown = (modifierKeys & Constants_NS.NSShiftKeyMask) != 0;
            bool optionKeyDown = (modifierKeys & Constants_NS.NSAlternateKeyMask) != 0;
            bool commandKeyDown = (modifierKeys & Constants_NS.NSCommandKeyMask) != 0;
            NSCursor cursor = Constants_DI.SelectCursor;
            DPPoint mouseLocation = this._view.objectCoordinatesOfMouseLocation(this._mouseLocation);
            // Cursor precedence runs: outside the view, magnifier tool, space pan, creation tool,
            // then the graphic under the mouse.
            if (!isOverView)
                cursor = NSCursor.arrowCursor();
            else if (isMagnifier)
                cursor = Constants_DI.MagnifierCursor;
            else if (spaceIsDown)
                cursor = Constants_DI.GrabCursor;
            else if (classOfDraggedObject != null)
                cursor = (NSCursor)NSObject.class_call(classOfDraggedObject, new SEL("creationCursorConstrained:"),
                    new object[] { 
                        shiftKeyDown
                    });
            else
                if (overGraphic)
            {
                // This branch is reached only over a graphic with no creation tool, magnifier or
                // space pan active. With no graphic under the mouse, the select cursor stays.
                int knobUnderMouse = this.knobUnderPoint(this._mouseLocation, overGraphic);
                // Drill-down with the command key is off in cutting diagrams.
                bool doDrillDown = isDiagram ? false : commandKeyDown;
                // Repeaters cannot be cloned by option-drag.
                bool doClone = (!shiftKeyDown) && (optionKeyDown != false) && (!((overGraphic).isRepeater()));
                // A constrained clone needs both shift and option.
                bool doConstrainedClone = !shiftKeyDown ? false : optionKeyDown;
                bool isSelected = this.selectedItems().isSelected(overGraphic);
                // Resize cursors appear over a knob in a 3D view, or over a knob of a selected
                // graphic elsewhere, but never in a cutting diagram.
                bool doResize = (!isDiagram) && ((this._view.is3DView() || isSelected) && (knobUnderMouse != 0)), theSnapObjectsState = snapsToObjectsWithEvent(event_);
                // Over a graphic, the precedence is dimension, drill-down, clone, resize knob,
                // constrained clone, constrained drag, object snap, and finally the plain object
                // cursor.
                if (overGraphic.isDimension())
                    if (shiftKeyDown)
                        cursor = Constants_DI.ConstrainDimensionCursor;
                    else
                        cursor = Constants_DI.DimensionCursor;
                else if (doDrillDown)
                    cursor = Constants_DI.DrillDownCursor;
                else if (doClone)
                    cursor = Constants_DI.CloneCursor;
                else if (doResize)
                    cursor = this.resizeCursorForKnob(knobUnderMouse, shiftKeyDown);
                else if (doConstrainedClone)
                    cursor = Constants_DI.ConstrainCloneCursor;
                else if (shiftKeyDown)
                    cursor = Constants_DI.ConstrainDragCursor;
                else if (theSnapObjectsState)
                    cursor = Constants_DI.SnapCursor;
                else
                    cursor = Constants_DI.ObjectCursor;
            }
            this.setCursor(cursor);
        }
        /// <summary>
        /// Converts the event's window location into the view's own coordinates. The result is not
        /// in object coordinates, and callers pass it through objectCoordinatesOfMouseLocation when
        /// they need those.
        /// </summary>
        public virtual DPPoint locationOfMouseEvent(NSEvent event_)
        {
            NSPoint mousePoint = ((NSView)(((NSView)(object)(_view)))).convertPoint_fromView(event_.locationInWindow(), null);
            return Methods_di.DPConvertNSToDPPoint(mousePoint);
        }
        /// <summary>
        /// Stores the event's view location for later cursor updates and returns it.
        /// </summary>
        public virtual DPPoint updateMouseLocationForEvent(NSEvent event_)
        {
            this._mouseLocation = this.locationOfMouseEvent(event_);
            return this._mouseLocation;
        }
        public virtual DPPoint mouseLocation()
        {
            return this._mouseLocation;
        }
        public virtual void updateCursorForMouseEvent(NSEvent event_)
        {
            this.updateMouseLocationForEvent(event_);
            this.updateCursorForEvent(event_);
        }
        /// <summary>
        /// Fine grid spacing at the current zoom, as computed by the units manager.
        /// </summary>
        public virtual double computedGridSpacing()
        {
            return this._view.document().unitsManager().computeZoomedFineGridSpacing(this._view.geometry().zoomFactor());
        }
        /// <summary>
        /// Nudges every selected graphic by the offset and hides the knobs briefly. Each graphic
        /// moves through invalidateGraphicAtPath by its fully qualified name, so each move
        /// registers an undo that finds the graphic by path.
        /// </summary>
        public virtual void moveSelectedGraphicsBy2D(DPPoint moveBy)
        {
            Vector graphics = this.selectedGraphics();
            int count = graphics.count();
            if (count > 0)
            {
                DesignerGraphic graphic;
                this.hideKnobsMomentarily();
                while ((count--) > 0)
                {
                    graphic = (DesignerGraphic)(graphics.objectAtIndex(count));
                    this.invalidateGraphicAtPath(graphic.fullyQualifiedName(), moveBy, true);
                }
                this._view.document().undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable("Nudge Object", Constants_DI.UndoStrings, null));
            }
        }
        /// <summary>
        /// Nudges selected dimensions by moving each one's 2D centre by the offset. Example: a
        /// centre at (40, 10) nudged by (2, 0) goes to (42, 10).
        /// </summary>
        public virtual void moveSelectedVisibleDimensionsBy2D(DPPoint moveBy)
        {
            Vector dimensions = this.selectedDimensions();
            int count = dimensions.count();
            if (count > 0)
            {
                while ((count--) > 0)
                {
                    DesignerDimension dimension = (DesignerDimension)(dimensions.objectAtIndex(count));
                    // Hidden dimensions are not nudged.
                    if (dimension.isSelectableInView(this._view))
                    {
                        DPPoint oldPoint = dimension.centerOf2DBoundsInView(this._view);
                        DPPoint newPoint = Methods_di.DPMakePoint(oldPoint.x + moveBy.x, oldPoint.y + moveBy.y);
                        // With doTheMove true, invalidateDimensionAtPath performs the move and
                        // also registers the reverse move.
                        this.invalidateDimensionAtPath(dimension.fullyQualifiedName(), oldPoint, newPoint, true);
                    }
                }
                this._view.document().undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable("Nudge Dimension", Constants_DI.UndoStrings, null));
            }
        }

        /// <summary>
        /// Nudges graphics first and dimensions second. Each part registers its own undo entries
        /// and sets its own action name, so the dimension name is the one set last.
        /// </summary>
        public virtual void moveSelectedGraphicsAndDimensionsBy2D(DPPoint moveBy)
        {
            this.moveSelectedGraphicsBy2D(moveBy);
            this.moveSelectedVisibleDimensionsBy2D(moveBy);
        }
        /// <summary>
        /// Non-null only while createGraphicWithEvent is building a graphic.
        /// </summary>
        public virtual DesignerGraphic creatingGraphic()
        {
            return this._creatingGraphic;
        }
        /// <summary>
        /// Moves a knob point so that the graphic's bounds take the given width-to-height ratio,
        /// and reports whether it did. Example: bounds 40 by 20 have ratio 2. Asked for 1, the
        /// point becomes the knob's location for ratio 1 and the method returns true.
        /// </summary>
        public virtual bool constrainPoint(ref DPPoint point, int knob, DesignerGraphic graphic, double ratio)
        {
            DPRect bounds = graphic.bounds2DInView(this._view);
            // A zero height gives an infinite ratio, or NaN when the width is zero too. Either one
            // differs from a finite requested ratio, so the point is recomputed.
            double currentRatio = Methods_di.DPWidth(bounds) / Methods_di.DPHeight(bounds);
            // The ratio is compared exactly, so any difference at all triggers a corrected knob
            // position.
            bool constrainedPoint = ratio != currentRatio;
            if ((constrainedPoint))
                point = DesignerGraphic.locationOfKnob(knob, bounds, ratio);
            return constrainedPoint;
        }
        /// <summary>
        /// Tracks the drag that sizes a newly created graphic. It places the graphic at the snapped
        /// press point. On each drag it resizes by the moving knob, snaps and keeps a square when
        /// asked, and redraws, until the button comes up. Knob visibility, the drag flag and the
        /// snap manager are restored at the end.
        /// </summary>
        public virtual bool resizeGraphic(DesignerGraphic graphic, NSEvent event_)
        {
            DesignerDocument document = this._view.document();
            DesignerDocumentData documentData = document.documentData();
            DesignerGraphic dataObject = documentData.documentObject();
            bool showRulers = this._view.rulersVisible();
            bool shiftKeyDown = (event_.modifierFlags() & Constants_NS.NSShiftKeyMask) != 0;
            bool theSnapObjectsState = this.snapsToObjectsWithEvent(event_);
            bool isHasty = this._view.isHasty();
            DPPoint mouse2DLocation = this._view.objectCoordinatesOfMouseLocation(this.locationOfMouseEvent(event_));
            DPPoint visibleSpaceUpperLeft = Methods_di.DPConvertNSToDPPoint(((NSView)(((NSView)(object)(_view)))).visibleRect().origin);
            DPRect draggedBounds = Methods_di.DPMakeRect(mouse2DLocation.x, mouse2DLocation.y, 0, 0);
            // Creation starts from a zero-size rectangle at the mouse and drags knob 9. The
            // graphic grows from the press point, and resizeByMovingKnob may swap the knob when
            // the drag crosses the opposite edge, so the knob is re-read after each resize.
            int knobUnderMouse = 9;
            this.setKnobsVisible(false);
            this.setupWindowAndController();
            // Bounds manipulation starts here and stops after the loop, so every change in between
            // happens inside the graphic's manipulation state.
            graphic.start2DBoundsManipulationInView(this._view);
            graphic.set2DBounds_andInvalidateInView(draggedBounds, this._view);
            graphic.reverseParse();
            // The press point is snapped with an empty moving rectangle and knob 0. The graphic is
            // then moved there and its bounds reread, which gives the starting draggedBounds.
            mouse2DLocation = this.snapPoint(mouse2DLocation, Constants_DI.DPZeroPoint, Constants_DI.DPZeroRect, 0, Vector.vectorWithObject(graphic), theSnapObjectsState);
            graphic.moveTo2D(mouse2DLocation, this._view);
            graphic.reverseParse();
            draggedBounds = graphic.bounds2DInView(this._view);
            this._inDrag = true;

            // The loop test sees the passed event first. Unless that event is null or already a
            // mouse-up, at least one more event is read before the loop can end.
            while (((event_) && (event_.type() != NSEventType.NSLeftMouseUp)))
            {
                event_ = this._window.nextEventMatchingMask(Constants_NS.NSLeftMouseUpMask | Constants_NS.NSLeftMouseDraggedMask | Constants_NS.NSFlagsChangedMask);
                // A modifier change only updates the shift state. The resize steps are skipped,
                // but the cursor update and the redraw at the end of the pass still run.
                if (event_.type() == NSEventType.NSFlagsChanged)
                    shiftKeyDown = ((event_.modifierFlags() & Constants_NS.NSShiftKeyMask) != 0);
                else
                {
                    mouse2DLocation = this._view.objectCoordinatesOfMouseLocation(this.locationOfMouseEvent(event_));
                    theSnapObjectsState = snapsToObjectsWithEvent(event_);
                    // The whole document object is invalidated before the resize, so the area the
                    // graphic leaves is repainted too.
                    this.performanceSensitiveInvalidateGraphic(dataObject);
                    mouse2DLocation = graphic.resizeByMovingKnob(knobUnderMouse, mouse2DLocation, this._view);
                    knobUnderMouse = graphic.recentlyMovedKnob();
                    documentData.synchronizeAllWith(graphic, (DesignerGroup)dataObject, isHasty);
                    if (theSnapObjectsState)
                    {
                        mouse2DLocation = this._view.objectCoordinatesOfMouseLocation(this.locationOfMouseEvent(event_));
                        // Snapping needs the knob found by the first resize, so a second resize
                        // pass follows it.
                        mouse2DLocation = this.snapPoint(mouse2DLocation, knobUnderMouse, graphic, theSnapObjectsState);
                        mouse2DLocation = graphic.resizeByMovingKnob(knobUnderMouse, mouse2DLocation, this._view);
                        knobUnderMouse = graphic.recentlyMovedKnob();
                        documentData.synchronizeAllWith(graphic, (DesignerGroup)dataObject, isHasty);
                    }
                    if ((shiftKeyDown) && (this.constrainPoint(ref mouse2DLocation, knobUnderMouse, graphic, 1)))
                    {
                        mouse2DLocation = graphic.resizeByMovingKnob(knobUnderMouse, mouse2DLocation, this._view);
                        knobUnderMouse = graphic.recentlyMovedKnob();
                        documentData.synchronizeAllWith(graphic, (DesignerGroup)dataObject, isHasty);
                    }
                    draggedBounds = graphic.bounds2DInView(this._view);
                    // mouse2DLocation is reset to the knob's actual location in the final bounds.
                    mouse2DLocation = DesignerGraphic.locationOfKnob(knobUnderMouse, draggedBounds);
                }
                this.setCursor(this.resizeCursorForKnob(knobUnderMouse, shiftKeyDown));
                graphic.setOkayToRecomputeStairCount();
                // Without a shift the knob keeps the graphic's shape free. With a shift,
                // constrainPoint enforces a 1:1 ratio on new graphics.
                documentData.redrawBOMShowingCuttingDiagram(this._view.viewingData().showsCuttingDiagram());
            }
            graphic.stop2DBoundsManipulationInView(this._view);
            this._banners.updateViewsPalette();
            this.setKnobsVisible(true);
            this._inDrag = false;
            this.snapManager().reset();
            // Only a drag that grew past 1 unit in either direction counts as drawing something.
            // The caller relies on this result to discard a graphic that was merely clicked into
            // place.
            return draggedBounds.size.width > 1 || draggedBounds.size.height > 1;
        }
        /// <summary>
        /// Creates a graphic of the inspector's current class at the click and lets the user drag
        /// out its size. A plain click removes it again. A real drag keeps it and names the undo
        /// action after the localized class name. Either way, the inspector's current class and
        /// tool are reset afterwards.
        /// </summary>
        public virtual bool createGraphicWithEvent(NSEvent event_)
        {
            System.Type classOfDraggedObject = this._inspector.currentGraphicClass();
            DesignerDocument document = this._view.document();
            DesignerDocumentData data = document.documentData();
            DesignerGroup dataObject = this._view.rootObject();
            DPPoint mouse2DLocation = this._view.objectCoordinatesOfMouseLocation(this.locationOfMouseEvent(event_));
            DPRect originalBounds = Methods_di.DPMakeRect(mouse2DLocation.x, mouse2DLocation.y, 0, 0);
            this.clearSelection();
            ((DesignerInspectorController)(_inspector)).selectTab(Constants_DI.DesignerObjectKey, true, true);
            // The class comes from the inspector and must be set when this runs. It is allocated
            // through class_alloc and then initialized for the document.
            this._creatingGraphic = (DesignerGraphic)(NSObject.class_alloc(classOfDraggedObject));
            ((DesignerGraphic)(_creatingGraphic)).initWithinDocument(document);
            if (this._creatingGraphic.isCylinder())
                ((DesignerCylinder)this._creatingGraphic).setPrimaryFace(this._view.orientation());
            ((DesignerGraphic)(_creatingGraphic)).setObjectValue(data.nextObjectIdentifier());
            // The new graphic is parented to the root object, takes the 3D bounds of the
            // document's prototype graphic, and starts with a zero-size 2D rectangle at the press
            // point.
            this._creatingGraphic.setParent(dataObject, true);
            ((DesignerGraphic)(_creatingGraphic)).set3DBounds(data.prototypeGraphic().bounds3D());
            ((DesignerGraphic)(_creatingGraphic)).set2DBounds_inView(originalBounds, this._view);
            ((DesignerGraphic)(_creatingGraphic)).addDocumentsFromGroup(dataObject);
            // It is added to the document data before its 3D bounds are moved into the follower
            // and before it is selected.
            data.addGraphic(_creatingGraphic, this._view, true);
            ((DesignerGraphic)(_creatingGraphic)).transferIntoFollower3DBounds();
            // Selecting through selectGraphic registers an undo entry and posts the selection
            // notice, so the new graphic is already selected while resizeGraphic runs.
            this.selectGraphic(_creatingGraphic);
            bool actuallyDrewSomething = this.resizeGraphic(_creatingGraphic, event_);
            // A successful draw makes an editable graphic enter editing straight away.
            if ((!actuallyDrewSomething))
            {
                // A graphic that was only clicked, never dragged out, is removed again and the
                // selection cleared.
                data.removeGraphic(this._creatingGraphic, this._view, true);
                // The document data's group is shrunk to fit after the removal.
                data.shrinkGroupToFit();
                this.clearSelection();
                this.setCursor(Constants_DI.SelectCursor);
            }
            else
            {
                if ((this._creatingGraphic).isEditable())
                    this.startEditingGraphic(_creatingGraphic, event_);
                NSUndoManager undoManager = document.undoManager();
                // The format string has a {0} slot for the class name. The name is looked up in
                // the GraphicsClassNames table of the main bundle, keyed by the short class name.
                String actionNameFormat = (String)Methods_NS.NSLocalizedStringFromTable("Create {0}", Constants_DI.UndoStrings, null);
                object[] arguments = new object[1];
                NSString shortClassName = DesignerNode.shortClassName(classOfDraggedObject);
                arguments[0] = NSBundle.mainBundle().localizedStringForKey(shortClassName, Constants_DI.EmptyString, new NSString("GraphicsClassNames"));
                undoManager.setActionName(NSString.stringWithFormat(actionNameFormat, arguments));
            }
            ((DesignerInspectorController)(_inspector)).setCurrentGraphicClass(null);
            ((DesignerInspectorController)(_inspector)).setSelectedTool(0);
            // The graphic came from class_alloc and is owned here, so it is released once the
            // document has added it.
            this._creatingGraphic.release();
            this._creatingGraphic = null;
            this._inspector.updateCommonArea();
            this.snapManager().reset();
            // This always returns false.
            return false;
        }
        /// <summary>
        /// Detaches each listed graphic from its parent group, from last to first, and shrinks that
        /// parent to fit. The graphic is found in its parent by identity, not by equality.
        /// </summary>
        public virtual void removeGraphics(Vector graphics)
        {
            int index = graphics.count();
            while (index-- > 0)
            {
                DesignerGraphic graphic = (DesignerGraphic)(graphics.objectAtIndex(index));
                DesignerGroup owner = (DesignerGroup)(((DesignerNode)(graphic)).parent());
                // Graphics whose parent is the document are not removed here, and each parent
                // group shrinks to fit after a removal.
                if ((owner) && (((DesignerGroup)owner).isDocument() == false))
                {
                    Vector companionGraphics = owner.graphics();
                    int graphicIndex = companionGraphics.indexOfObjectIdenticalTo(graphic);

                    owner.removeGraphicAtIndex(graphicIndex);
                    owner.shrinkToFitUpward();
                }
            }
        }
        /// <summary>
        /// Brings everything up to date after a group has been rebuilt. The group is tied to the
        /// document and evaluated, the document data is synchronized, the bill of materials is
        /// redrawn, and five notifications are posted. A null group skips only the first two steps.
        /// </summary>
        public virtual void finalizeForGroup(DesignerGroup group)
        {
            NSNotificationCenter center = NSNotificationCenter.defaultCenter();
            DesignerDocumentData data = this._view.document().documentData();
            DesignerGroup dataObject = this._view.rootObject();
            if ((group))
            {
                group.addInterestedDocument(_view.document());
                group.evaluate();
            }
            // This synchronization is never hasty, whatever the view's setting, and takes the
            // group and the root object as arguments.
            data.synchronizeAllWith(group, dataObject, false);
            data.redrawBOMShowingCuttingDiagram(this._view.viewingData().showsCuttingDiagram());
            center.postNotificationName(Constants_DI.DesignerObjectDidChange, group);
            center.postNotificationName(Constants_DI.DesignerRefreshHierarchySelectionsNotification, null);
            center.postNotificationName(Constants_DI.DesignerRefreshHierarchyDataNotification, null);
            center.postNotificationName(Constants_DI.DesignerRefreshHierarchyViewNotification, null);
            center.postNotificationName(Constants_DI.DesignerRefreshBOMDataNotification, null);
        }
        /// <summary>
        /// Rebuilds graphics from a flattened dictionary. When a group is given, each graphic is
        /// inserted into it at the 2D bounds it reports in this view, and optionally selected. With
        /// a null group nothing is inserted, but selection and finalizeForGroup still run.
        /// </summary>
        public virtual void unflattenGraphics(NSMutableDictionary flattenedGraphics, DesignerGroup group, bool selecting)
        {
            Vector graphics = DesignerGroup.unflattenGraphics(flattenedGraphics, this._view.document());
            DesignerSelection selection = this.selectedItems();
            int count = graphics.count();
            DesignerGraphic graphic;

            while (((count--) > 0))
            {
                graphic = (DesignerGraphic)(graphics.objectAtIndex(count));
                // Bounds are read from the rebuilt graphic before any insertion, so it is placed
                // where its stored bounds put it.
                DPRect bounds = graphic.bounds2DInView(this._view);
                // A child with the same name is removed first, so reinserting a graphic does not
                // duplicate it.
                if ((group) && (group.containsGraphicNamed(graphic.name())))
                    group.removeGraphic(graphic);
                // Each rebuilt graphic is prepared for parsing with the 'I' argument before it is
                // inserted.
                graphic.prepareToParse('I');
                if ((group))
                    group.insertGraphic(graphic, this._view, bounds);
                if ((selecting))
                    selection.select(graphic);
            }
            if ((group))
                group.shrinkToFitUpward();
            this.finalizeForGroup(group);
        }
        /// <summary>
        /// Finds the nearest group that contains all the given graphics, working from last to
        /// first. Each new parent is narrowed against the current one with ancestorInCommonWith,
        /// and a null result from that step keeps the previous parent. An empty list gives null.
        /// </summary>
        public virtual DesignerGroup commonParentOfGraphics(Vector graphics)
        {
            DesignerGroup parent = null;
            int index = graphics.count();
            while (((index--) > 0))
            {
                DesignerGroup graphicParent = (DesignerGroup)((Object)((((DesignerNode)(graphics.objectAtIndex(index)))).parent()));
                // The common parent narrows to the shared ancestor one graphic at a time. Graphics
                // without a parent are skipped.
                if (parent)
                    graphicParent = (parent ? parent.ancestorInCommonWith(graphicParent) : null);
                if (!graphicParent)
                    continue;
                parent = graphicParent;
            }
            return parent;
        }
        /// <summary>
        /// Wraps two or more selected graphics in a new group inside their common parent. It then
        /// registers an undo that rebuilds the loose graphics in the group's place. Nothing happens
        /// when fewer than two are selected or when no common parent exists.
        /// </summary>
        public virtual void groupSelectedObjects()
        {
            Vector graphics = this._view.selectedGraphics();
            if (graphics.count() > 1)
            {
                DesignerGroup newParent = this.commonParentOfGraphics(graphics);
                if ((newParent))
                {
                    DesignerGroup group = (DesignerGroup)((new DesignerGroup()).initWithinDocument(_view.document()));
                    DesignerDocumentData data = _view.document().documentData();
                    NSUndoManager undoManager = _view.document().undoManager();
                    // The combined bounds and the next identifier are taken before the graphics
                    // are detached, while they are still in the document.
                    DPRect bounds = data.bounds2DForGraphics_inView(graphics, _view);
                    NSString nextIdentifier = data.nextObjectIdentifier();
                    // The graphics are flattened before removeGraphics detaches them. The copy is
                    // then rebuilt inside the new group, and undo can restore it.
                    NSMutableDictionary flattened = DesignerGroup.flattenGraphics(graphics, this._view);
                    this.removeGraphics(graphics);
                    this.deselectAll();
                    ((NSObject)(_view)).call(new SEL("initNewGroupForCuttingDiagrams:"),
                        new object[] { 
                        group
                    });
                    group.setObjectValue(nextIdentifier);
                    newParent.insertGraphic(group, this._view, bounds);
                    // The group is selected directly on the selection object, so no selection undo
                    // entry joins the group action.
                    this.selectedItems().select(group);
                    // selecting is false, so only the group ends up selected and its rebuilt
                    // members do not.
                    this.unflattenGraphics(flattened, group, false);
                    // Undo rebuilds the loose graphics in place of the new group, found by path.
                    undoManager.prepareWithInvocationTarget_Manual(this, new SEL("unflattenGraphics:replacingGroupAtPath:"),
                        new object[] { flattened, group.fullyQualifiedName()});
                    undoManager.setActionName(Methods_NS.NSLocalizedStringFromTable("Group", Constants_DI.UndoStrings, null));
                }
            }
        }
        /// <summary>
        /// Resolves each path from the root object. The result is built from the last path to the
        /// first.
        /// </summary>
        public virtual Vector graphicsForSpecifiedPaths(NSArray paths)
        {
            DesignerGroup rootObject = (this._view.rootObject());
            int i = paths.count();
            Vector graphics = Vector.vectorWithCapacity(i);
            NSString path;
            DesignerGraphic specifiedGraphic;
            while ((i--) > 0)
            {
                path = (NSString)(paths.objectAtIndex(i));
                specifiedGraphic = (DesignerGraphic)rootObject.graphicForPath(path);
                graphics.addObject(specifiedGraphic);
            }
            return graphics;
        }
        /// <summary>
        /// Collects fully qualified names from the last graphic to the first.
        /// graphicsForSpecifiedPaths also walks backwards, so a round trip through both restores
        /// the original order.
        /// </summary>
        public virtual NSArray pathsForGraphics(Vector graphics)
        {
            int i = graphics.count();
            NSMutableArray paths = NSMutableArray.arrayWithCapacity(i);
            DesignerGraphic graphic;
            while ((i--) > 0)
            {
                graphic = (DesignerGraphic)(graphics.objectAtIndex(i));
                paths.addObject(graphic.fullyQualifiedName());
            }
            return paths;
        }
        /// <summary>
        /// Regroups the graphics named by paths into the group stored in dict. The loose graphics
        /// are flattened for undo and removed. The group is then rebuilt, inserted into parent,
        /// parsed, shrunk to fit, selected and finalized, and an undo that restores the loose
        /// graphics is registered.
        /// </summary>
        public virtual void unflattenGroup(NSMutableDictionary dict, DesignerGroup parent, NSArray paths)
        {
            Vector graphics = this.graphicsForSpecifiedPaths(paths);
            NSMutableDictionary flattened = DesignerGroup.flattenGraphics(graphics, this._view);
            // Cutting-diagram mode is switched to match this view while the group is rebuilt, then
            // restored.
            bool wasInCuttingDiagramMode = this._view.document().setIsInCuttingDiagramMode(this._view.isCuttingDiagram());
            this.deselectAll();
            this.removeGraphics(graphics);
            DesignerGroup namedGroup = (DesignerGroup)(DesignerGraphic.unflattenGraphic(dict, this._view.document()));
            // A missing group gives zero bounds. The insert and the later steps are skipped for
            // it, but selection and finalizing still run.
            DPRect bounds = ((namedGroup != null) ? namedGroup.bounds2DInView(this._view) : Constants_DI.DPZeroRect);
            if (namedGroup != null)
                namedGroup.prepareToParse('I');
            this._view.document().setIsInCuttingDiagramMode(wasInCuttingDiagramMode);
            // With a null parent the group is not inserted anywhere, although it is still parsed
            // and shrunk.
            if (parent != null)
                parent.insertGraphic((DesignerGraphic)namedGroup, this._view, bounds);
            if (namedGroup != null)
                namedGroup.parse();
            if (namedGroup != null)
                namedGroup.shrinkGroupToFit();
            this.selectedItems().select(namedGroup);
            this.finalizeForGroup(namedGroup);
            if (namedGroup != null)
            {
                NSUndoManager undoManager = this._view.document().undoManager();
                // Undo replaces the rebuilt group with the original flattened graphics.
                undoManager.prepareWithInvocationTarget_Manual(this, new SEL("unflattenGraphics::"),
                    new object[] { flattened, namedGroup.fullyQualifiedName() });
            }
        }
        /// <summary>
        /// Replaces the group found at path with the graphics stored in dict. The group is
        /// flattened for undo, deselected, redrawn and removed from its parent. The graphics are
        /// then rebuilt into that parent and selected. The undo registration records the paths of
        /// the newly selected graphics.
        /// </summary>
        public virtual void unflattenGraphics(NSMutableDictionary dict, NSString path)
        {
            DesignerGroup namedGroup = (DesignerGroup)(this._view.rootObject().graphicForPath(path));
            DesignerGroup parent = (namedGroup) ? (DesignerGroup)(((DesignerNode)(namedGroup)).parent()) : null;
            NSMutableDictionary flattened = DesignerGraphic.flattenGraphic(namedGroup);
            this.deselectAll();
            this._view.invalidateGraphic(namedGroup, false);
            if ((parent))
                parent.removeGraphic(namedGroup);
            // With selecting true, the rebuilt graphics are left selected, and the undo
            // registration below reads their paths from that selection.
            this.unflattenGraphics(dict, parent, true);
            ((NSUndoManager)(this._view.document().undoManager())).prepareWithInvocationTarget_Manual(this, new SEL("unflattenGroup:andInsertIntoGroup:replacingNamedGraphics:"),

                new object[] { flattened, parent, pathsForGraphics(selectedGraphics())});
        }
        /// <summary>
        /// Ungroups every selected group that is neither a repeater nor the root, replacing each
        /// with its children through unflattenGraphics(dict, path), which registers the undo. The
        /// action is named only when at least one group was ungrouped.
        /// </summary>
        public virtual void ungroupSelectedObjects()
        {
            // The selection is copied because deselectAll below changes the live selection while
            // it is being looped over.
            Vector graphics = Vector.vectorWithArray(this.selectedGraphics().array());
            DesignerGroup rootObject = this._view.rootObject();
            bool unfloatedAtLeastOne = false;
            int count = graphics.count();
            this.deselectAll();
            while ((count--) > 0)
            {
                DesignerGroup graphic = (object)(graphics.objectAtIndex(count)) as DesignerGroup;
                // Repeaters and the root are never ungrouped.
                if (((((graphic) && (((DesignerGraphic)graphic).isGroup()) && (!((graphic).isRepeater())))) && (!((((NSObject)(graphic)).isEqualTo((NSObject)(object)(rootObject)))))))
                {
                    NSMutableDictionary flattened = DesignerGroup.flattenGraphics(graphic.graphics(), this._view);
                    this.unflattenGraphics(flattened, graphic.fullyQualifiedName());
                    unfloatedAtLeastOne = true;
                }
            }
            if ((unfloatedAtLeastOne))
                this._view.document().undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable("Ungroup", Constants_DI.UndoStrings, null));
        }
        /// <summary>
        /// Rotates the selected graphics about their combined centre in the given orientation. It
        /// then synchronizes the document, posts refresh notifications, and registers an undo
        /// invocation with the opposite direction and the same orientation.
        /// </summary>
        public virtual void rotateInClockwiseDirection(bool clockwise, char orientation)
        {
            DesignerDocumentData data = this._view.document().documentData();
            DesignerUnitsManager unitsManager = this._view.document().unitsManager();
            NSNotificationCenter center = NSNotificationCenter.defaultCenter();
            DesignerGroup documentObject = this._view.rootObject();
            Vector graphics = this.selectedGraphics();
            // Bounds are computed for the requested orientation, which can differ from the view's
            // own.
            DPRect bounds = data.bounds2DForGraphics_forOrientation_inView(graphics, orientation, this._view);
            // Every selected graphic rotates about the centre of their combined bounds, so the
            // selection turns as a unit.
            DPPoint center_ = Methods_di.DPMakePoint(Methods_di.DPMidX(bounds), Methods_di.DPMidY(bounds));
            int index = graphics.count();
            this._view.invalidateGraphics(graphics);
            // Value and expression locks are taken for the whole rotation and released after, so
            // evaluation runs once at the end instead of per graphic.
            documentObject.incrementValueLockLevel(false);
            documentObject.incrementExpressionLockLevel(false);
            while ((index--) > 0)
            {
                DesignerGraphic graphic = (DesignerGraphic)(graphics.objectAtIndex(index));
                graphic.rotateAroundPoint(center_, true, this._view, orientation, clockwise);
                graphic.reverseParseGraphic();
                graphic.evaluateContainedGraphics();
                graphic.shrinkToFitUpward();
                documentObject.updateFollowerOrientationNow(false);
                // Before the next graphic turns, each graphic is reverse-parsed, has its contents
                // evaluated, shrinks its ancestors to fit, has followers updated, and is unparsed
                // with the document's units.
                graphic.unparse(unitsManager);
            }
            documentObject.incrementValueLockLevel(true);
            documentObject.incrementExpressionLockLevel(true);
            data.synchronizeAllWith(documentObject, documentObject, this._view.isHasty());
            center.postNotificationName(Constants_DI.DesignerRefreshHierarchyDataNotification, this._view.document());
            center.postNotificationName(Constants_DI.DesignerRefreshHierarchyViewNotification, null);
            center.postNotificationName(Constants_DI.DesignerUpdateAllInspectors, this);
            ((NSUndoManager)(this._view.document().undoManager())).prepareWithInvocationTarget(this, new object[] { (!(clockwise)), orientation });
        }
        /// <summary>
        /// Uses the view's current orientation.
        /// </summary>
        public virtual void rotateInClockwiseDirection(bool clockwise)
        {
            this.rotateInClockwiseDirection(clockwise, this._view.orientation());
        }
        /// <summary>
        /// Clockwise rotation that also names the undo action. rotateInClockwiseDirection itself
        /// sets no name.
        /// </summary>
        public virtual void rotateClockwiseForOrientation(char orientation)
        {
            this.rotateInClockwiseDirection(true, orientation);
            this._view.document().undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable("Rotate CW", Constants_DI.UndoStrings, null));
        }
        /// <summary>
        /// Creates an image graphic from image data on the pasteboard, places it at the point, adds
        /// it to the document and makes it the only selection. Returns false when no image type is
        /// offered, when the offered type is the generic bitmap, or when no image can be built from
        /// the data.
        /// </summary>
        public virtual bool imageFromPasteboard(NSPasteboard pboard, DPPoint point)
        {
            NSString pasteboardType = pboard.availableTypeFromArray(NSImage.imagePasteboardTypes());
            // The generic bitmap type is not accepted as a pasted image.
            if (((!(pasteboardType))
                        || (pasteboardType.Equals(NSObject.ns("Bitmap")))))
                return false;
            if ((pasteboardType))
            {
                NSImage image = (NSImage)((new NSImage()).initWithPasteboard(pboard));
                if ((image))
                {
                    DesignerImage graphic = (DesignerImage)((new DesignerImage()).initWithinDocument(this._view.document()));
                    graphic.setObjectValue(this._view.document().documentData().nextObjectIdentifier());
                    // The image is placed at its natural pixel size, with its corner at the drop
                    // point.
                    graphic.set2DBounds_andInvalidateInView(Methods_di.DPMakeRect(point.x, point.y, image.size().width, image.size().height), this._view);
                    graphic.setImage(image);
                    image.release();
                    this._view.document().documentData().addGraphic(graphic, this._view, true);
                    graphic.release();
                    // clearSelection registers undo for the old selection, and selectGraphic adds
                    // the new graphic with its own undo entry.
                    this.clearSelection();
                    this.selectGraphic(graphic);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Works like imageFromPasteboard but reads an image file. Only names whose extension
        /// appears in NSImage's image file types are tried, and the extension is compared exactly
        /// as written.
        /// </summary>
        public virtual bool imageFromContentsOfFile(NSString fileName, DPPoint point)
        {
            NSString extension = fileName.pathExtension();
            if ((NSImage.imageFileTypes().containsObject(extension)))
            {
                NSImage image = (NSImage)((new NSImage()).initWithContentsOfFile(fileName));
                if ((image))
                {
                    DesignerImage graphic = (DesignerImage)((new DesignerImage()).initWithinDocument(this._view.document()));
                    graphic.setObjectValue(this._view.document().documentData().nextObjectIdentifier());
                    graphic.set2DBounds_andInvalidateInView(Methods_di.DPMakeRect(point.x, point.y, image.size().width, image.size().height), this._view);
                    graphic.setImage(image);
                    image.release();
                    this._view.document().documentData().addGraphic(graphic, this._view, true);
                    graphic.release();
                    this.clearSelection();
                    this.selectGraphic(graphic);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Clears the selection without undo, then lets the document data load the file as a smart
        /// object at the point. The result is returned as is.
        /// </summary>
        public virtual DesignerSmartObject smartObjectFromContentsOfFile(NSString fileName, DPPoint point)
        {
            this.deselectAll();
            DesignerSmartObject graphic = this._view.document().documentData().smartObjectFromContentsOfFile(fileName, point, this._view);
            return graphic;
        }
        /// <summary>
        /// Tells the drag system what a drop here would do. A colour over a graphic allows a
        /// generic operation. Otherwise any image type on the pasteboard allows a copy, and
        /// anything else is refused.
        /// </summary>
        public virtual int dragOperationForDraggingInfo(NSObject sender)
        {
            // Get the dragging pasteboard
            NSPasteboard pboard = (NSPasteboard)(sender.call(new SEL("draggingPasteboard")));
            // Determine the type
            NSString pasteboardType = pboard.availableTypeFromArray(NSArray.arrayWithObjects(Constants_NS.NSColorPboardType, Constants_NS.NSFilenamesPboardType, null));
            if ((pasteboardType) && (pasteboardType.isEqualToString(Constants_NS.NSColorPboardType)))
            {
                // The dragging location is converted from window to view coordinates and
                // hit-tested without cycling or drill-down.
                DPPoint mouse2DLocation = Methods_di.DPConvertNSToDPPoint(((NSView)(((NSView)(object)(_view)))).convertPoint_fromView(
                    ((NSPoint)(sender.call(new SEL("draggingLocation")))), null));

                // A colour can be dropped only onto a graphic. Elsewhere the drag is refused
                // unless an image type is present.
                if ((graphicUnderPoint(mouse2DLocation, false, false)))
                    return Constants_NS.NSDragOperationGeneric;
                else if (pasteboardType.isEqualToString(Constants_NS.NSFilenamesPboardType))
                    return Constants_NS.NSDragOperationCopy;
            }
            pasteboardType = pboard.availableTypeFromArray(NSImage.imagePasteboardTypes());
            if ((pasteboardType))
                return Constants_NS.NSDragOperationCopy;
            return Constants_NS.NSDragOperationNone;
        }

        /// <summary>
        /// Performs a drop. A colour fills the graphic beneath, a dropped file becomes an image or
        /// a smart object, and any other data is treated as an image on the pasteboard. Only the
        /// first file of a file list is used.
        /// </summary>
        public virtual void concludeDragOperation(NSDraggingInfo sender)
        {
            NSPasteboard pboard = sender.draggingPasteboard();
            NSString pasteboardType = pboard.availableTypeFromArray(NSArray.arrayWithObjects(Constants_NS.NSColorPboardType, Constants_NS.NSFilenamesPboardType, null));
            DPPoint mouse2DLocation, mouse2DDragOffset;
            NSPoint dropPoint = ((NSView)(((NSView)(object)(_view)))).convertPoint_fromView(sender.draggingLocation(), null);
            // Outside an OpenGL view, view coordinates are used directly for the drop location and
            // the image offset, without conversion to object coordinates.
            if (!_view.isOpenGLView())
            {
                mouse2DLocation = Methods_di.DPConvertNSToDPPoint(dropPoint);
                mouse2DDragOffset = Methods_di.DPConvertNSToDPPoint(sender.draggedImageLocation());
            }
            else
            {
                // In an OpenGL view the drop point is projected onto the plane of the current face
                // before converting to object coordinates.
                char orientation= ((Designer3DView)(_view)).orientation();
                float[] point_eye = new float[3];
                ((Designer3DView)(_view)).eyeTransform().applyTo(point_eye);
                ((Designer3DView)(_view)).setSelectionPlaneForFace(orientation, point_eye);
                mouse2DLocation = this._view.objectCoordinatesOfMouseLocation(Methods_di.DPConvertNSToDPPoint(dropPoint));
                mouse2DDragOffset = this._view.objectCoordinatesOfMouseLocation(Methods_di.DPConvertNSToDPPoint(sender.draggedImageLocation()));
            }
            if ((pasteboardType))
            {
                if (pasteboardType.isEqualToString(Constants_NS.NSColorPboardType))
                {
                    // A colour dropped where no graphic is hit is ignored.
                    DesignerGraphic graphic = (DesignerGraphic)(this.graphicUnderPoint(mouse2DLocation, false, false));
                    if ((graphic))
                    {
                        // A dropped colour takes the document object's opacity as its alpha.
                        NSColor dropColor = (NSColor)(NSColor.colorFromPasteboard(pboard)).colorWithAlphaComponent((float)((DesignerDocumentData)(this._view.document().documentData())).documentObject().opacity());
                        // setFillColor reports whether the fill changed, and the undo action is
                        // named only in that case.
                        if ((graphic.setFillColor(dropColor)))
                            ((NSUndoManager)(this._view.document().undoManager())).setActionName(Methods_NS.NSLocalizedStringFromTable("Drop Color", Constants_DI.UndoStrings, null));
                    }
                }
                else
                {
                    NSArray propertyList = (NSArray)(pboard.propertyListForType(Constants_NS.NSFilenamesPboardType));
                    if (propertyList.count() > 0)
                    {
                        NSString fileName = (NSString)(propertyList.objectAtIndex(0));
                        if (pasteboardType.isEqualToString(Constants_NS.NSFilenamesPboardType))
                        {
                            // A dropped file is tried as an image first. Anything else is loaded
                            // as a smart object.
                            if (!this.imageFromContentsOfFile(fileName, mouse2DLocation))
                            {
                                this.smartObjectFromContentsOfFile(fileName, mouse2DLocation);
                                ((NSUndoManager)(this._view.document().undoManager())).setActionName(Methods_NS.NSLocalizedStringFromTable("Drop Smart Object", Constants_DI.UndoStrings, null));
                            }
                        }
                        else if (pasteboardType.isEqualToString(Constants_DI.HOFDocumentType))
                        {
                            this.smartObjectFromContentsOfFile(fileName, mouse2DLocation);
                            ((NSUndoManager)(this._view.document().undoManager())).setActionName(Methods_NS.NSLocalizedStringFromTable("Drop Smart Object", Constants_DI.UndoStrings, null));
                        }
                    }
                }
            }
            else
            {
                // Drops without a colour or file type are images, placed at the drop point less
                // the dragged image's offset.
                mouse2DLocation.x -= mouse2DDragOffset.x;
                mouse2DLocation.y -= mouse2DDragOffset.y;
                this.imageFromPasteboard(pboard, mouse2DLocation);
            }
        }
        /// <summary>
        /// Moves a dimension, found by path, to a new centre and registers the reverse move. With
        /// doTheMove false, only the undo is registered, for moves already made during a drag.
        /// </summary>
        public virtual void invalidateDimensionAtPath(NSString path, DPPoint from, DPPoint to, bool doTheMove)
        {
            DesignerDimension dimension;
            if ((doTheMove))
            {
                dimension = (DesignerDimension)(this._view.rootObject().graphicForPath(path));
                if ((dimension))
                {
                    // The recorded start is replaced by the dimension's real current centre, so
                    // the undo puts it back exactly where it was.
                    from = (DPPoint)(((DesignerGraphic)(dimension)).centerOf2DBoundsInView(this._view));
                    this.performanceSensitiveInvalidateGraphic(dimension);
                    dimension.moveTo2D(to, this._view);
                }
                this.performanceSensitiveInvalidateGraphic(dimension);
                this._view.updateFrame();
            }
            // from and to are swapped in the registered undo. Undoing moves the dimension back,
            // and redoing swaps them again.
            this._view.document().undoManager().prepareWithInvocationTarget(this, new object[] {
                path,
                to,
                from,
                true 
            });
        }
        /// <summary>
        /// Switches a dimension between hidden and shown, deselecting it when toggleHidden returns
        /// true and selecting it otherwise. Calling it twice restores the original state, so
        /// deleteSelectedGraphic can register toggleVisibilityOfDimension: as its own undo.
        /// </summary>
        public virtual void toggleVisibilityOfDimension(DesignerDimension dimension)
        {
            DesignerSelection selection = this.selectedItems();
            if (((DesignerNode)(dimension)).toggleHidden())
                selection.deselect(dimension);
            else
                selection.select(dimension);
            this._view.setAllowsRedraw(true);
        }
        /// <summary>
        /// Drags a dimension with the mouse until the button is released, and returns whether it
        /// moved. Points are taken on the dimension's face, except in a cutting diagram, where
        /// plain object coordinates are used. Shift constrains the move to the dominant axis. One
        /// undo entry covers the whole drag.
        /// </summary>
        public virtual bool moveDimension(DesignerDimension dimension, NSEvent event_)
        {
            DPPoint point0, point, point1, point2, oldPoint = dimension.centerOf2DBoundsInView(this._view);
            DPPoint lastPoint = oldPoint;
            bool constrainHorizontal = (event_.modifierFlags() & Constants_NS.NSShiftKeyMask) != 0;
            bool constrainVertical = false;
            bool dimensionMoved = false;
            DPPoint mouseLocation = this.locationOfMouseEvent(event_);
            float[] originInView = new float[3];
            this._view.getOrigin(originInView, Methods_di.DPConvertDPToNSPoint(mouseLocation));
            if (this._view.isCuttingDiagram())
                point0 = point = this._view.objectCoordinatesOfMouseLocation(this.locationOfMouseEvent(event_));
            else
                point0 = point = this._view.objectCoordinatesOfMouseLocation(this.locationOfMouseEvent(event_), dimension.dimensionFace(), originInView);
            // point1 is the offset from the dimension's centre to the press point. Subtracting it
            // from later mouse points keeps the dimension from jumping under the cursor.
            point1 = Methods_di.DPMakePoint(point.x - oldPoint.x, point.y - oldPoint.y);
            // Example: centre (50, 50) and press (53, 48) give point1 (3, -2). With the mouse
            // later at (63, 58), point2 is (60, 60).
            point2 = Methods_di.DPMakePoint(point.x - point1.x, point.y - point1.y);

            this.setKnobsVisible(false);
            this.setupWindowAndController();
            // The first pass runs on the mouse-down event itself. Constraints worked out at the
            // end of one pass are applied at the start of the next.
            while (event_.type() != NSEventType.NSLeftMouseUp)
            {
                // A move below 1 unit is treated as a click. The dimension does not move and no
                // undo is registered.
                if (!dimensionMoved)
                    if (Math.Abs(point.x - point0.x) >= 1 || Math.Abs(point.y - point0.y) >= 1)
                        dimensionMoved = true;
                if (dimensionMoved)
                    if (((point2.x != lastPoint.x) || (point2.y != lastPoint.y)))
                    {
                        dimension.moveTo2D(point2, this._view);
                        lastPoint = point2;
                    }
                _view.setAllowsRedraw(true);
                event_ = this._window.nextEventMatchingMask(Constants_NS.NSLeftMouseUpMask | Constants_NS.NSLeftMouseDraggedMask | Constants_NS.NSFlagsChangedMask);
                if (event_.type() == NSEventType.NSFlagsChanged)
                    constrainHorizontal = ((event_.modifierFlags() & Constants_NS.NSShiftKeyMask) != 0);
                else
                {
                    if (this._view.isCuttingDiagram())
                        point = this._view.objectCoordinatesOfMouseLocation(this.locationOfMouseEvent(event_));
                    else
                        point = this._view.objectCoordinatesOfMouseLocation(this.locationOfMouseEvent(event_), dimension.dimensionFace(), originInView);
                    point2 = Methods_di.DPMakePoint(point.x - point1.x, point.y - point1.y);

                    // When shift is held, the axis with the larger movement wins. Horizontal
                    // dominance locks y to its original value, otherwise x is locked.
                    constrainVertical = Math.Abs(point.x - point1.x - oldPoint.x) > Math.Abs(point.y - point1.y - oldPoint.y);
                }
                if (!constrainHorizontal)
                    this.setCursor(Constants_DI.DimensionCursor);
                else if (constrainVertical)
                {
                    point2.y = oldPoint.y;
                    this.setCursor(Constants_DI.ConstrainHorizontalCursor);
                }
                else
                {
                    point2.x = oldPoint.x;
                    this.setCursor(Constants_DI.ConstrainVerticalCursor);
                }
            }
            if ((dimensionMoved))
            {
                // doTheMove is false because the dimension is already in place, so only the undo
                // back to oldPoint is registered.
                this.invalidateDimensionAtPath(dimension.fullyQualifiedName(), oldPoint, point2, false);
                ((NSUndoManager)(this._view.document().undoManager())).setActionName(Methods_NS.NSLocalizedStringFromTable("Move Dimension", Constants_DI.UndoStrings, null));
            }
            this._view.setAllowsRedraw(true);
            this.setKnobsVisible(true);
            return dimensionMoved;
        }
        /// <summary>
        /// Handles a click on a dimension. A double click selects its attribute and, when allowed,
        /// opens name editing. A single click selects the dimension if needed and then tracks a
        /// drag.
        /// </summary>
        public virtual void selectAndTrackDimension(DesignerDimension dimension, bool alreadySelected, NSEvent event_)
        {
            DesignerSelection selection = this.selectedItems();
            int modifierKeys = event_.modifierFlags();
            bool shiftKeyDown = (modifierKeys & Constants_NS.NSShiftKeyMask) != 0;
            bool commandKeyDown = (modifierKeys & Constants_NS.NSCommandKeyMask) != 0;
            DesignerAttribute correspondingAttribute = (DesignerAttribute)(dimension.correspondingAttribute());
            ((DesignerInspectorController)(_inspector)).selectTab(Constants_DI.DesignerAttributeKey, true, false);
            // A double click edits the dimension's value unless its attribute is locked or the
            // view is a cutting diagram.
            if (event_.clickCount() == 2)
            {
                selection.select(correspondingAttribute);
                if ((!correspondingAttribute.valueIsLocked()) && (!(_view.isCuttingDiagram())))
                {
                    NSRect labelRect = Methods_di.DPConvertDPToNSRect(dimension.label2DBoundsInView(this._view));
                    selection.deselectAllForClass(typeof(DesignerDimension));
                    startEditingGraphic(dimension);
                }
                selection.select(dimension);
                _view.setAllowsRedraw(true);
            }
            else
            {
                if ((!alreadySelected))
                {
                    // Without shift, the previous selection is cleared first, so the dimension
                    // becomes the only selected item.
                    if ((!shiftKeyDown))
                        this.clearSelection();
                    this.selectGraphic(dimension);
                }
                // A click on an already selected dimension that does not move it cycles to the
                // graphic beneath.
                if ((!this.moveDimension(dimension, event_)))
                    if ((alreadySelected))
                    {
                        DPPoint mouseLocation = this.locationOfMouseEvent(event_);
                        DesignerGraphic overGraphic = this.graphicUnderPoint(mouseLocation, true, commandKeyDown);
                        if ((overGraphic))
                        {
                            this.clearSelection();
                            this.selectGraphic(overGraphic);
                        }
                    }
            }
        }
        /// <summary>
        /// Resizes a graphic, found by path, by dragging one knob to a point, and registers the
        /// reverse resize. With doTheMove false, only the undo is registered, from the given knob,
        /// start and end. The undo carries the knob and swaps the two points.
        /// </summary>
        public virtual void invalidateGraphicAtPath(NSString path, int knob, DPPoint from, DPPoint to, bool doTheMove)
        {
            if ((doTheMove))
            {
                DesignerGraphic dataGraphic = this._view.rootObject().graphicForPath(path);
                // A missing graphic skips the resize, but the undo is still registered with the
                // points passed in.
                if (dataGraphic != null)
                {
                    this.performanceSensitiveInvalidateGraphic(this._view.rootObject());
                    // The knob's start position is read before resizing so the undo can drag the
                    // same knob back. The knob is re-read afterwards because a resize may flip
                    // which knob is being moved.
                    from = DesignerGraphic.locationOfKnob(knob, dataGraphic.bounds2DInView(this._view));
                    to = dataGraphic.resizeByMovingKnob(knob, to, this._view);
                    knob = dataGraphic.recentlyMovedKnob();
                    this._view.document().documentData().synchronizeAllWith(dataGraphic, this._view.rootObject(), false);
                }
            }
            ((NSUndoManager)(this._view.document().undoManager())).prepareWithInvocationTarget(this, new object[] {
                path,
                knob,
                to,
                from, 
                true 
            });
        }
        /// <summary>
        /// Drags a resize knob of a graphic until the button is released. Each drag event resizes
        /// by the knob and may snap. With shift held, the starting width-to-height ratio is
        /// restored. One undo entry records the whole resize at the end.
        /// </summary>
        public virtual void trackKnob(int knob, DesignerGraphic graphic, NSEvent event_)
        {
            DesignerDocumentData documentData = this._view.document().documentData();
            DesignerGroup dataObject = documentData.documentObject();
            bool theSnapObjectsState = snapsToObjectsWithEvent(event_);
            bool initialSnapGridState = this._view.viewingData().snapsToGrid();
            bool isHasty = this._view.isHasty();
            bool showRulers = (!isHasty) && (this._view.rulersVisible());
            bool shiftKeyDown = (event_.modifierFlags() & Constants_NS.NSShiftKeyMask) != 0;
            DPRect originalGraphicBounds = graphic.bounds2DInView(this._view);
            // The ratio is fixed at drag start, width divided by height of the bounds before any
            // change.
            double ratio = Methods_di.DPWidth(originalGraphicBounds) / Methods_di.DPHeight(originalGraphicBounds);
            DPPoint mouse2DLocation;
            mouse2DLocation = default(DPPoint);
            // The knob's location before the drag is the start point recorded in the undo.
            DPPoint knobLocation = DesignerGraphic.locationOfKnob(knob, originalGraphicBounds);
            this._inDrag = true;
            graphic.start2DBoundsManipulationInView(this._view);
            this.setupWindowAndController();
            while (event_.type() != NSEventType.NSLeftMouseUp)
            {
                event_ = this._window.nextEventMatchingMask(Constants_NS.NSLeftMouseUpMask | Constants_NS.NSLeftMouseDraggedMask | Constants_NS.NSFlagsChangedMask);
                if (event_.type() == NSEventType.NSFlagsChanged)
                    shiftKeyDown = ((event_.modifierFlags() & Constants_NS.NSShiftKeyMask) != 0);
                else
                {
                    mouse2DLocation = this._view.objectCoordinatesOfMouseLocation(this.locationOfMouseEvent(event_));
                    theSnapObjectsState = snapsToObjectsWithEvent(event_);
                    this.performanceSensitiveInvalidateGraphic(dataObject);
                    mouse2DLocation = graphic.resizeByMovingKnob(knob, mouse2DLocation, this._view);
                    knob = graphic.recentlyMovedKnob();
                    documentData.synchronizeAllWith(graphic, this._view.rootObject(), isHasty);
                    // A second resize pass runs after snapping. The first pass fixes which knob is
                    // moving, and that knob is needed to snap the right corner.
                    if ((theSnapObjectsState != false) || (((bool)initialSnapGridState)))
                    {
                        // Snapping applies when object snapping is active for this event, or when
                        // grid snapping was on as the drag began. The raw mouse point is
                        // recomputed because the first pass replaced it.
                        mouse2DLocation = this._view.objectCoordinatesOfMouseLocation(this.locationOfMouseEvent(event_));
                        mouse2DLocation = this.snapPoint(mouse2DLocation, knob, graphic, theSnapObjectsState);
                        mouse2DLocation = graphic.resizeByMovingKnob(knob, mouse2DLocation, this._view);
                        knob = graphic.recentlyMovedKnob();
                        documentData.synchronizeAllWith(graphic, this._view.rootObject(), isHasty);
                    }
                }
                // Shift keeps the width-to-height ratio the graphic had when the drag began. This
                // test runs even after a modifier-only event, so pressing shift mid-drag snaps the
                // shape at once.
                if ((((bool)shiftKeyDown)) && (((bool)this.constrainPoint(ref mouse2DLocation, knob, graphic, ratio))))
                {
                    mouse2DLocation = graphic.resizeByMovingKnob(knob, mouse2DLocation, this._view);
                    knob = graphic.recentlyMovedKnob();
                    documentData.synchronizeAllWith(graphic, this._view.rootObject(), isHasty);
                }
                this.setCursor(this.resizeCursorForKnob(knob, shiftKeyDown));
                this._view.setAllowsRedraw(true);
                originalGraphicBounds = graphic.bounds2DInView(this._view);
                graphic.setOkayToRecomputeStairCount();
                // During a drag of a group that is not hasty, the hierarchy is refreshed on every
                // event while the document object is visible.
                if (((!isHasty) && ((graphic).isGroup()) && ((dataObject.isVisible()))))
                    NSNotificationCenter.defaultCenter().postNotificationName(Constants_DI.DesignerRefreshHierarchyDataNotification, this._view.document());
            }
            // In hasty mode formatting and the palette were deferred during the drag and are
            // brought up to date once here.
            if ((isHasty))
            {
                dataObject.applyFormatter(this._view.document().unitsManager());
                this._banners.updateViewsPalette();
            }
            this._inDrag = false;
            this.snapManager().reset();
            graphic.stop2DBoundsManipulationInView(this._view);
            // doTheMove is false because the graphic is already resized. The undo drags the knob
            // that ended up moving from the final point back to knobLocation.
            this.invalidateGraphicAtPath(graphic.fullyQualifiedName(), knob, knobLocation, mouse2DLocation, false);
            graphic.setOkayToRecomputeStairCount();
            ((NSUndoManager)(this._view.document().undoManager())).setActionName(Methods_NS.NSLocalizedStringFromTable("Resize Object", Constants_DI.UndoStrings, null));
        }
        public virtual NSRect rubberbandRect()
        {
            return this._rubberbandRect;
        }
        public virtual DesignerSnapManager snapManager()
        {
            return this._snapManager;
        }
        /// <summary>
        /// The live set of graphics under the rubberband. It is empty except while
        /// rubberbandSelectWithEvent runs.
        /// </summary>
        public virtual NSMutableSet rubberbandGraphics()
        {
            return this._rubberbandGraphics;
        }
        public virtual void setRubberbandRect(NSRect rubberbandRect)
        {
            this._rubberbandRect = rubberbandRect;
        }
        /// <summary>
        /// Within this class the flag is only set to true, by selectAndTrackGraphic, and clearing
        /// it is left to callers of the setter.
        /// </summary>
        public virtual bool needsUpdateForSelectionChange()
        {
            return this._needsUpdateForSelectionChange;
        }
        public virtual void setNeedsUpdateForSelectionChange(bool needsUpdateForSelectionChange)
        {
            this._needsUpdateForSelectionChange = needsUpdateForSelectionChange;
        }
        /// <summary>
        /// Tracks a rubberband drag from the press point and recomputes the covered graphics
        /// whenever the band changes. On release it selects or deselects those graphics. While the
        /// drag runs, the band set drives the inverted highlight in isShowingAsSelectedGraphic.
        /// </summary>
        public virtual void rubberbandSelectWithEvent(NSEvent event_)
        {
            DPPoint initialMouse2DLocation, mouse2DLocation;
            // The band is built from view coordinates, as returned by locationOfMouseEvent, not
            // from object coordinates.
            mouse2DLocation = initialMouse2DLocation = (DPPoint)this.locationOfMouseEvent(event_);
            int modifierKeys = event_.modifierFlags();
            bool topLevelGraphics = true;
            DesignerGroup dataObject = this._view.rootObject();
            // Shift at the start of a rubberband makes it deselect instead of select, for the
            // whole drag.
            this._rubberbandIsDeselecting = ((modifierKeys & Constants_NS.NSShiftKeyMask) != 0);
            this.setupWindowAndController();
            while (((event_ != null) && (event_.type() != NSEventType.NSLeftMouseUp)))
            {
                // The mask leaves out modifier changes, so the shift state fixed at the start
                // cannot change mid-drag.
                if ((event_ = this._window.nextEventMatchingMask(Constants_NS.NSLeftMouseUpMask | Constants_NS.NSLeftMouseDraggedMask)) != null)
                {
                    mouse2DLocation = this.locationOfMouseEvent(event_);
                    // A rubberband that returns to its start point is cleared, and its previous
                    // area and graphics are redrawn.
                    if ((Methods_di.DPEqualPoints(initialMouse2DLocation, mouse2DLocation)))
                    {
                        if ((!(Methods_NS.NSEqualRects(this._rubberbandRect, Constants_NS.NSZeroRect))))
                        {
                            ((NSView)(((NSView)(object)(_view)))).setNeedsDisplayInRect(this._rubberbandRect);
                            this.performSelector_withEachObjectInSet(new SEL("performanceSensitiveInvalidateGraphic:"), this._rubberbandGraphics);
                        }
                        this._rubberbandRect = Constants_NS.NSZeroRect;
                        this._rubberbandGraphics.removeAllObjects();
                    }
                    else
                    {
                        // The rectangle spans the two points whichever way the drag goes.
                        NSRect rubberbandRect = Methods_di.DPMakeNSRectFromDPPoints(initialMouse2DLocation, mouse2DLocation);
                        if (!(Methods_NS.NSEqualRects(this._rubberbandRect, rubberbandRect)))
                        {
                            ((NSView)(((NSView)(object)(_view)))).setNeedsDisplayInRect(this._rubberbandRect);
                            this.performSelector_withEachObjectInSet(new SEL("performanceSensitiveInvalidateGraphic:"), this._rubberbandGraphics);
                            this._rubberbandRect = rubberbandRect;
                            // The old band and its graphics are invalidated before the set is
                            // rebuilt, and the new band and its graphics after, so both the
                            // uncovered and the newly covered areas repaint.
                            this._rubberbandGraphics.removeAllObjects();
                            ((Designer3DView)(_view)).addObjectsInRubberRect(this._rubberbandRect, this._rubberbandGraphics, !((bool)(this._rubberbandIsDeselecting)));
                            ((NSView)(((NSView)(object)(_view)))).setNeedsDisplayInRect(this._rubberbandRect);
                            this.performSelector_withEachObjectInSet(new SEL("performanceSensitiveInvalidateGraphic:"), this._rubberbandGraphics);
                            // The inspector switches to the object tab only the first time the
                            // band catches something.
                            if ((((bool)topLevelGraphics)) && ((this._rubberbandGraphics).count() > 0))
                            {
                                topLevelGraphics = false;
                                ((DesignerInspectorController)(_inspector)).selectTab(Constants_DI.DesignerObjectKey, true, false);
                            }
                        }
                    }
                }
            }
            // The rubberband set is emptied after use so isShowingAsSelectedGraphic stops
            // inverting states.
            NSEnumerator enumerator = this._rubberbandGraphics.objectEnumerator();
            DesignerGraphic selectedGraphic;
            // Deselection applies to every graphic in the band, but selection only to selectable
            // ones.
            while ((((selectedGraphic = ((DesignerGraphic)(enumerator.nextObject()))))))
                if (((bool)this._rubberbandIsDeselecting))
                    this.deselectGraphic(selectedGraphic);
                else if (((DesignerGraphic)selectedGraphic).isSelectable())
                    this.selectGraphic(selectedGraphic);
            ((NSView)(((NSView)(object)(_view)))).setNeedsDisplayInRect(this._rubberbandRect);
            // The action is named only when the band caught something.
            if ((this._rubberbandGraphics).count() > 0)
                ((NSUndoManager)(this._view.document().undoManager())).setActionName(Methods_NS.NSLocalizedStringFromTable("Selection Change", Constants_DI.UndoStrings, null));
            this._rubberbandRect = Constants_NS.NSZeroRect;
            this._rubberbandGraphics.removeAllObjects();
            NSNotificationCenter.defaultCenter().postNotificationName(Constants_DI.DesignerRefreshHierarchySelectionsNotification, null);
        }
        /// <summary>
        /// Selects a selectable graphic and notifies the hierarchy, naming the graphic only when
        /// shift is held. It then switches the inspector to the object tab and tracks a drag of the
        /// selection. An unselectable graphic is ignored completely.
        /// </summary>
        public virtual void selectAndTrackGraphic(DesignerGraphic graphic, NSEvent event_)
        {
            if ((graphic.isSelectable()))
            {
                bool shiftKeyDown = (event_.modifierFlags() & Constants_NS.NSShiftKeyMask) != 0;
                this.selectGraphic(graphic);
                NSNotificationCenter.defaultCenter().postNotificationName(Constants_DI.DesignerRefreshHierarchySelectionsNotification, (shiftKeyDown) ? (NSObject)(graphic) : null);
                this.setNeedsUpdateForSelectionChange(true);
                ((DesignerInspectorController)(_inspector)).selectTab(Constants_DI.DesignerObjectKey, true, false);
                ((NSUndoManager)(this._view.document().undoManager())).setActionName(Methods_NS.NSLocalizedStringFromTable("Selection Change", Constants_DI.UndoStrings, null));
                this.moveSelectedGraphicsWithEvent(event_);
            }
        }
        /// <summary>
        /// Toggles the face's attribute in its parent graphic, switches to the attribute tab and
        /// calls updateDimensionsInNonGraphicsViews on the face. It then swallows events until the
        /// button comes up, so a click on a face never starts a drag.
        /// </summary>
        public virtual void selectAndTrackFace(DesignerFace face, NSEvent event_)
        {
            Designer3DGraphic parent = (Designer3DGraphic)(face.parent());
            this.selectedItems().toggleAttributeAndCorrespondingSubstructuresInGraphic(parent, face.correspondingAttribute());
            ((DesignerInspectorController)(_inspector)).selectTab(Constants_DI.DesignerAttributeKey, true, false);
            face.updateDimensionsInNonGraphicsViews();
            this.waitForMouseUp();
        }
        /// <summary>
        /// Moves a graphic, found by path, by an offset and registers the opposite move. The root
        /// is invalidated first so the old area redraws. With doTheMove false, the graphic is only
        /// invalidated. A path that finds no graphic still registers the undo.
        /// </summary>
        public virtual void invalidateGraphicAtPath(NSString path, DPPoint moveBy, bool doTheMove)
        {
            DPPoint theOrigin = Constants_DI.DPZeroPoint;
            DesignerGraphic dataGraphic = this._view.rootObject().graphicForPath(path);
            this.performanceSensitiveInvalidateGraphic(this._view.rootObject());
            if (!(doTheMove))
                this._view.invalidateGraphic(dataGraphic, false);
            else if ((dataGraphic))
            {
                dataGraphic.moveBy2D(moveBy, this._view);
                dataGraphic.documentData().synchronizeAllWith(dataGraphic, this._view.rootObject(), this._view.isHasty());
            }
            // The undo step registers the opposite offset, 0 minus moveBy. Example: a move of
            // (5,-2) registers (-5,2). With doTheMove false the move has already been applied
            // during a drag, and only the undo is recorded.
            moveBy.x = theOrigin.x - moveBy.x;
            moveBy.y = theOrigin.y - moveBy.y;
            this._view.document().undoManager().prepareWithInvocationTarget(this, new object[] { path, moveBy, true
            });
        }
        public virtual void autoscrollForEvent(NSEvent event_)
        {
            DPPoint locationInView = locationOfMouseEvent(event_);
            ((Designer3DView)_view).autoscrollStep(locationInView);
        }
        /// <summary>
        /// Drags the selection with the mouse until the button is released, and returns whether it
        /// moved. The selection moves in steps, each the difference between the new snapped origin
        /// and the last applied one. Shift locks the move to the dominant axis. At the end, one
        /// undo entry per graphic records the total move.
        /// </summary>
        public virtual bool moveSelectedGraphicsWithEvent(NSEvent event_)
        {
            DesignerDocumentData data = (this._view.document().documentData());
            DesignerGroup documentObject = this._view.rootObject();
            Vector array_ = this.selectedGraphics();
            DesignerGraphic graphic = null;
            DPRect boundsOf2DSelection = (DPRect)(data.bounds2DForGraphics_inView((Vector)array_, this._view));
            DPSize sizeOfGroup = boundsOf2DSelection.size;
            DPPoint originOfGroup = boundsOf2DSelection.origin, newOriginOfSelection = originOfGroup;
            // groupMoveby holds the origin already applied to the graphics. It starts at the
            // selection's original origin.
            DPPoint groupMoveby = originOfGroup, originInView = ((Designer3DView)_view).getWindowOrigin();
            DPPoint previousOriginInView = originInView;
            DPPoint dragOffset = Constants_DI.DPZeroPoint;
            bool constrainDrag = (event_.modifierFlags() & Constants_NS.NSShiftKeyMask) != 0;
            bool theSnapObjectsState = this.snapsToObjectsWithEvent(event_), isHasty = _view.isHasty(), showRulers = (!isHasty) && (_view.rulersVisible());
            bool constrainHorizontal = false, groupMoved = false;
            uint eventMask = Constants_NS.NSLeftMouseDraggedMask | Constants_NS.NSLeftMouseUpMask | Constants_NS.NSFlagsChangedMask;
            DPPoint mouse2DLocation = this.locationOfMouseEvent(event_);
            mouse2DLocation = this._view.objectCoordinatesOfMouseLocation(mouse2DLocation);

            DPPoint mouseLocationAtLastEvent = mouse2DLocation;
            // The offset from the press point to the selection's min corner is kept. Without it
            // the selection would jump so that its corner sits under the cursor.
            DPPoint mouseBasedDragOffset = Methods_di.DPMakePoint(mouse2DLocation.x - Methods_di.DPMinX(boundsOf2DSelection), mouse2DLocation.y - Methods_di.DPMinY(boundsOf2DSelection));
            this.setKnobsVisible(false);
            this.setupWindowAndController();

            this._inDrag = true;
            ((Designer3DView)(_view)).startAutoscroll();

            while (event_.type() != NSEventType.NSLeftMouseUp)
            {
                // Autoscroll runs only in views with no perspective.
                if (_view.geometry().perspectivity() <= float.Epsilon)
                    this.autoscrollForEvent(event_);

                // The peek is non-blocking, using a distant-past date. The loop therefore keeps
                // running, and autoscrolling keeps going, while the mouse is held still. The
                // previous event is reused when nothing new has arrived.
                NSEvent peek = ((NSWindow)_window).nextEventMatchingMask(eventMask, NSDate.distantPast(), Constants_NS.NSDefaultRunLoopMode, true);
                this.performanceSensitiveInvalidateGraphic(documentObject);
                // The cursor reflects the state left by the previous pass: the snap or plain
                // cursor when unconstrained, and for a constrained drag, the axis chosen on the
                // last mouse event.
                if (!(constrainDrag))
                    if (theSnapObjectsState)
                    {
                        this.setCursor(Constants_DI.SnapCursor);
                    }
                    else
                    {
                        this.setCursor(Constants_DI.ObjectCursor);
                    }
                else
                {
                    if ((constrainHorizontal))
                    {
                        newOriginOfSelection.y = Methods_di.DPMinY(boundsOf2DSelection);
                        this.setCursor(Constants_DI.ConstrainHorizontalCursor);
                    }
                    else
                    {
                        newOriginOfSelection.x = Methods_di.DPMinX(boundsOf2DSelection);
                        this.setCursor(Constants_DI.ConstrainVerticalCursor);
                    }
                }
                originInView = ((Designer3DView)(_view)).getWindowOrigin();
                if ((event_.type() != NSEventType.NSFlagsChanged))
                {
                    mouse2DLocation = locationOfMouseEvent(event_);
                    // The change in window origin since the drag began is added to the mouse
                    // position, so scrolling during the drag moves the selection with the content.
                    mouse2DLocation.x = mouse2DLocation.x + (originInView.x - previousOriginInView.x);
                    mouse2DLocation.y = mouse2DLocation.y + (originInView.y - previousOriginInView.y);
                    mouse2DLocation = _view.objectCoordinatesOfMouseLocation(mouse2DLocation);
                }
                // Example, before snapping: selection min corner (100, 100) and press (110, 105)
                // give an offset of (10, 5). With the mouse at (150, 130), the new origin is (140,
                // 125), and against groupMoveby (100, 100) the step is (40, 25).
                newOriginOfSelection = Methods_di.DPMakePoint(mouse2DLocation.x - mouseBasedDragOffset.x, mouse2DLocation.y - mouseBasedDragOffset.y);
                dragOffset = Methods_di.DPMakePoint(newOriginOfSelection.x - groupMoveby.x, newOriginOfSelection.y - groupMoveby.y);
                // Snapping uses the step so far as the offset, an empty moving rectangle and knob
                // 0, and it acts on the selection's origin rather than on the mouse point.
                newOriginOfSelection = this.snapPoint(newOriginOfSelection, dragOffset, Constants_DI.DPZeroRect, 0, array_, theSnapObjectsState);
                if ((constrainDrag))
                {
                    if ((constrainHorizontal))
                        newOriginOfSelection.y = Methods_di.DPMinY(boundsOf2DSelection);
                    else
                        newOriginOfSelection.x = Methods_di.DPMinX(boundsOf2DSelection);
                }
                // Bounds manipulation starts only after the mouse has moved at least 1 unit, so a
                // plain click neither moves anything nor registers an undo.
                if ((!(groupMoved)))
                    if ((Math.Abs(mouse2DLocation.x - mouseLocationAtLastEvent.x) >= 1) || (Math.Abs(mouse2DLocation.y - mouseLocationAtLastEvent.y) >= 1))
                    {
                        // The threshold is measured from the press point, because
                        // mouseLocationAtLastEvent is never updated after it is first set.
                        groupMoved = true;
                        int index = array_.count();
                        while (((index--) > 0))
                        {
                            graphic = (DesignerGraphic)(array_.objectAtIndex(index));
                            graphic.start2DBoundsManipulationInView(_view);
                        }
                    }
                if ((groupMoved))
                {
                    dragOffset = Methods_di.DPMakePoint(newOriginOfSelection.x - groupMoveby.x, newOriginOfSelection.y - groupMoveby.y);
                    // A zero step does nothing, so holding the mouse still triggers no
                    // synchronization.
                    if (!Methods_di.DPIsPointAtZero(dragOffset))
                    {
                        int index = array_.count();
                        while (((index--) > 0))
                        {
                            graphic = (DesignerGraphic)(array_.objectAtIndex(index));
                            graphic.moveBy2D(dragOffset, this._view);
                            data.synchronizeAllWith(graphic, documentObject, isHasty);
                        }
                        if (!(isHasty))
                            this._banners.updateViewsPalette();
                        // A modifier-only event does not advance the reference origin. The next
                        // real mouse event then measures its offset from the last actual drag
                        // position.
                        if (event_.type() != NSEventType.NSFlagsChanged)
                            groupMoveby = newOriginOfSelection;
                    }
                }
                if ((peek != null))
                    event_ = peek;
                // A modifier change updates the constraint and snap state. A mouse event instead
                // picks the dominant axis by comparing how far the new origin is from the original
                // origin in x and in y.
                if (event_.type() == NSEventType.NSFlagsChanged)
                {
                    constrainDrag = ((event_.modifierFlags() & Constants_NS.NSShiftKeyMask) != 0);
                    theSnapObjectsState = snapsToObjectsWithEvent(event_);
                }
                else
                    constrainHorizontal = Math.Abs(mouse2DLocation.x - mouseBasedDragOffset.x - Methods_di.DPMinX(boundsOf2DSelection)) > Math.Abs(mouse2DLocation.y - mouseBasedDragOffset.y - Methods_di.DPMinY(boundsOf2DSelection));
            }

            ((Designer3DView)(_view)).stopAutoscroll();

            if ((groupMoved))
            {
                // The undo uses the total offset from the original origin, not the last
                // incremental step. One undo therefore reverses the whole drag.
                dragOffset = Methods_di.DPMakePoint(newOriginOfSelection.x - originOfGroup.x, newOriginOfSelection.y - originOfGroup.y);
                int index = array_.count();
                while (((index--) > 0))
                {
                    graphic = (DesignerGraphic)(array_.objectAtIndex(index));
                    // doTheMove is false because the graphics are already in place, so only an
                    // undo of the whole offset is registered for each of them.
                    invalidateGraphicAtPath(graphic.fullyQualifiedName(), dragOffset, false);
                    graphic.stop2DBoundsManipulationInView(_view);
                }
                if ((isHasty))
                    this._banners.updateViewsPalette();
                // The drag distance is added to the paste cascade delta, so later pastes follow
                // the offset at which the user placed the previous copy.
                this._pasteCascadeDelta.x += dragOffset.x;
                this._pasteCascadeDelta.y += dragOffset.y;
                this._view.document().undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable("Move Object", Constants_DI.UndoStrings, null));
            }
            // The root is redrawn whether or not the group moved.
            this.performanceSensitiveInvalidateGraphic(documentObject);
            // Knobs hidden for the drag are always restored, moved or not.
            this.setKnobsVisible(true);
            this.snapManager().reset();
            this._inDrag = false;
            return groupMoved;
        }
        /// <summary>
        /// 1 right after a copy, then one higher after each smart-object paste that added graphics.
        /// </summary>
        public virtual int pasteCascadeNumber()
        {
            return this._pasteCascadeNumber;
        }
        public virtual bool canDeleteSelectedGraphic()
        {
            DesignerDocumentData documentData = this._view.document().documentData();
            NSUndoManager undoManager = this._view.document().undoManager();
            Vector graphics = this.selectedGraphics();
            int graphicIndex = graphics.count();
            // An empty selection starts as false, and the loop then stops at the first graphic
            // that fails.
            bool success = graphicIndex > 0;
            DesignerGraphic graphic;
            while ((((success) && (graphicIndex-- > 0))))
            {
                graphic = (DesignerGraphic)(graphics.objectAtIndex(graphicIndex));
                // Deletion needs every selected graphic to be deletable. In a cutting diagram they
                // must also appear only there and not be groups. An empty selection is never
                // deletable.
                success = ((((bool)success)) && (((((bool)(graphic.isDeleteable())))
                            && (((((!((_view.isCuttingDiagram())))
                                || (((((bool)(graphic.appearsOnlyInCuttingDiagrams())))
                                            && (((!(graphic.isGroup())))))))))))));
            }
            return success;
        }
        /// <summary>
        /// Removes every selected graphic that passes the same tests as canDeleteSelectedGraphic,
        /// and hides every selected dimension that is visible in this view. Graphics that fail the
        /// tests are skipped and do not stop the command. The action is named and the data
        /// synchronized only if something was removed or hidden.
        /// </summary>
        public virtual void deleteSelectedGraphic()
        {
            DesignerDocumentData documentData = this._view.document().documentData();
            NSUndoManager undoManager = this._view.document().undoManager();
            Vector graphics = this.selectedGraphics();
            int graphicIndex = graphics.count(), dimensionIndex;
            bool deletedSomething = false;

            while (((graphicIndex--) > 0))
            {
                DesignerGraphic graphic = (DesignerGraphic)(graphics.objectAtIndex(graphicIndex));
                // removeGraphic reports whether it removed the graphic, and the results are
                // combined with OR.
                if ((graphic.isDeleteable()))
                    if (((!(_view.isCuttingDiagram())) || (((((bool)(graphic.appearsOnlyInCuttingDiagrams())))
                                    && (((!(graphic.isGroup()))))))))
                        deletedSomething |= documentData.removeGraphic(graphic, this._view, true);
            }
            graphics = this.selectedDimensions();
            dimensionIndex = graphics.count();
            while ((dimensionIndex-- > 0))
            {
                DesignerGraphic dimension = (DesignerGraphic)(graphics.objectAtIndex(dimensionIndex));
                // Deleting a dimension only hides it, and its undo toggles visibility back.
                if ((((TelnoNo.DataModel.DesignerGraphic)dimension).isSelectableInView(this._view)))
                {
                    // The undo that toggles visibility back is registered before the toggle itself
                    // runs.
                    undoManager.prepareWithInvocationTarget_Manual(this, new SEL("toggleVisibilityOfDimension:"), new object[] { dimension });
                    this.toggleVisibilityOfDimension((DesignerDimension)dimension);
                    deletedSomething = true;
                }
            }
            if ((deletedSomething))
            {
                undoManager.setActionName(Methods_NS.NSLocalizedStringFromTable("Delete", Constants_DI.UndoStrings, null));
                // A null group makes the sync cover the whole root after deletions.
                documentData.synchronizeAllWith((DesignerGroup)(null), this._view.rootObject(), this._view.isHasty());
            }
        }
        /// <summary>
        /// Copies the selected graphics to the general pasteboard as a flattened dictionary under
        /// the smart-object type, and starts a new paste cascade tied to these pasteboard contents.
        /// </summary>
        public virtual void copySelectedGraphic()
        {
            NSMutableDictionary dict = DesignerGroup.flattenGraphics(this.selectedGraphics(), this._view);
            NSPasteboard pb = NSPasteboard.generalPasteboard();
            pb.declareTypes(NSArray.arrayWithObjects(Constants_DI.DesignerSmartObjectType, null), null);
            // The clipboard payload is the dictionary's description encoded as ASCII.
            // pasteFromClipboard reads it back through documentDictionaryFromData.
            pb.setData(((NSObject)(dict)).description().dataUsingEncoding(NSStringEncoding.NSASCIIStringEncoding), Constants_DI.DesignerSmartObjectType);
            // The change count lets pasteFromClipboard tell whether the pasteboard still holds
            // this copy.
            this._pasteboardChangeCount = pb.changeCount();
            // Cascade number 1 makes the first paste land one delta from the originals, the second
            // two deltas, and so on.
            this._pasteCascadeNumber = 1;
            this._pasteCascadeDelta = Methods_di.DPMakePoint(Constants_DI.DesignerDefaultPasteCascadeDelta, Constants_DI.DesignerDefaultPasteCascadeDelta);
        }
        /// <summary>
        /// Enables pasting for smart-object or file-name data. It does not check for image types.
        /// </summary>
        public virtual bool canPasteFromClipboard()
        {
            NSPasteboard pb = NSPasteboard.generalPasteboard();
            return !(pb.availableTypeFromArray(NSArray.arrayWithObjects(Constants_DI.DesignerSmartObjectType, Constants_NS.NSFilenamesPboardType, null))== null);
        }
        /// <summary>
        /// Pastes from the general pasteboard. A raw image, or a single image file, is placed at
        /// (50, 50). Smart-object data is rebuilt, added and moved by the cascade offset. The
        /// action is named Paste only if something was added.
        /// </summary>
        public virtual void pasteFromClipboard()
        {
            NSPasteboard pb = NSPasteboard.generalPasteboard();
            NSString type = pb.availableTypeFromArray(NSArray.arrayWithObjects(Constants_DI.DesignerSmartObjectType, Constants_NS.NSFilenamesPboardType, null));
            bool status = false;
            // With no smart-object or file type on the pasteboard, a raw image is tried at the
            // fixed point (50,50).
            if (!((bool)(type)))
            {
                if (this.imageFromPasteboard(pb, Methods_di.DPMakePoint(50, 50)))
                    status = true;
            }
            else if (type.isEqualToString(Constants_NS.NSFilenamesPboardType))
            {
                NSArray list = (NSArray)(pb.propertyListForType(Constants_NS.NSFilenamesPboardType));
                // A file list is pasted only when it holds exactly one file.
                if (list.count() == 1)
                {
                    NSString name = (NSString)(list.objectAtIndex(0));
                    if (imageFromContentsOfFile(name, Methods_di.DPMakePoint(50, 50)))
                        status = true;
                }
            }
            else if (type.isEqualToString(Constants_DI.DesignerSmartObjectType))
            {
                NSNotificationCenter noteCenter = NSNotificationCenter.defaultCenter();
                DesignerDocumentData data = _view.document().documentData();
                // The stored description text is parsed back into a dictionary and rebuilt into
                // graphics for this document.
                NSMutableDictionary dict = data.documentDictionaryFromData(pb.dataForType(type));
                Vector pastedGraphics = DesignerGroup.unflattenGraphics(dict, this._view.document());
                int newChangeCount = pb.changeCount();
                // Pasted graphics are added in reverse order, last first.
                int index = pastedGraphics.count();

                // A change count different from the one recorded at copy time means something else
                // wrote to the pasteboard. The cascade then restarts at one step of the default
                // delta.
                if (_pasteboardChangeCount != newChangeCount)
                {
                    _pasteboardChangeCount = newChangeCount;
                    _pasteCascadeNumber = 1;
                    _pasteCascadeDelta = Methods_di.DPMakePoint(Constants_DI.DesignerDefaultPasteCascadeDelta, Constants_DI.DesignerDefaultPasteCascadeDelta);
                }
                if (index > 0)
                {
                    // The offset is read after any reset, so a pasteboard that was changed
                    // elsewhere pastes at one default delta.
                    DPPoint offset = _pasteCascadeDelta;
                    // The previous lock state is returned and restored after pasting, which keeps
                    // nested locks intact.
                    bool lockVariableTable = data.billOfMaterials().lockForSelectionChanges(true);
                    // clearSelection registers undo for the old selection before the pasted
                    // graphics are added.
                    clearSelection();
                    while ((index--) > 0)
                    {
                        DesignerGraphic graphic = (DesignerGraphic)(pastedGraphics.objectAtIndex(index));
                        // Each pasted graphic is prepared for parsing with the 'I' argument
                        // through a dynamic call, and then added to the document data before it is
                        // moved.
                        pastedGraphics.objectAtIndex(index).call(new SEL("prepareToParse:"),
                            new object[] { 'I' });
                        data.addGraphic(graphic, this._view, true);
                        // Each paste is offset by the cascade number times the delta. Example:
                        // with delta d, the first paste lands at d, the second at 2d and the third
                        // at 3d from the copied position.
                        if ((_pasteCascadeNumber > 0))
                        {
                            pastedGraphics.objectAtIndex(index).call(new SEL("moveBy2D:inView:"),
                                new object[] { Methods_di.DPMakePoint(_pasteCascadeNumber * offset.x, _pasteCascadeNumber * offset.y), 
                        _view});
                        }
                        // Each pasted graphic is synchronized right after its move, using the
                        // view's hasty flag.
                        data.synchronizeAllWith(graphic, _view.rootObject(), _view.isHasty());
                    }
                    // The cascade number increases only when something was pasted.
                    _pasteCascadeNumber += 1;
                    noteCenter.postNotificationName(Constants_DI.DesignerObjectDidChange, this);
                    noteCenter.postNotificationName(Constants_DI.DesignerRefreshBOMDataNotification, this);
                    data.billOfMaterials().lockForSelectionChanges(lockVariableTable);
                    data.redrawBOMShowingCuttingDiagram(_view.viewingData().showsCuttingDiagram());
                    status = true;
                }
            }
            if ((status))
                this._view.document().undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable("Paste", Constants_DI.UndoStrings, null));
        }
        /// <summary>
        /// Clones on option-drag. The selection is copied and pasted through the general
        /// pasteboard, and moveSelectedGraphicsWithEvent then drags whatever is selected after the
        /// paste. The clipboard is left holding the cloned graphics.
        /// </summary>
        public virtual void copyAndDragWithEvent(NSEvent event_)
        {
            DPPoint visibleSpaceLocation = this.locationOfMouseEvent(event_);
            // With no graphic under the mouse, the selection is cleared and selectGraphic receives
            // null, which it ignores, so an empty selection is copied.
            DesignerGraphic overGraphic = this.graphicUnderPoint(visibleSpaceLocation, false, false);
            // Cloning copies the graphic under the mouse unless it is already part of the
            // selection, in which case the whole selection is copied.
            if (!(overGraphic != null ? this.selectedItems().isSelected(overGraphic) : false))
            {
                this.clearSelection();
                this.selectGraphic(overGraphic);
            }
            this.copySelectedGraphic();
            this.pasteFromClipboard();
            this.moveSelectedGraphicsWithEvent(event_);
            ((NSUndoManager)(this._view.document().undoManager())).setActionName(Methods_NS.NSLocalizedStringFromTable("Clone Object", Constants_DI.UndoStrings, null));
        }
        /// <summary>
        /// Sorts by position relative to a reference graphic through the orderer. A list of zero or
        /// one item comes back unchanged as the same object.
        /// </summary>
        public virtual Vector orderGraphics(Vector list, DesignerGraphic graphic)
        {
            if (list.count() > 1)
            {
                ContextPointer context = Methods_di.DesignerOrdererMakeContextPointer(this._view, graphic);
                list = (Vector)list.sortedVectorUsingFunction(new SortFunctionEvent(TelnoNo.DataModel.DesignerOrderer.orderGraphicsRelativeToReferenceGraphic), context);
            }
            return list;
        }
        /// <summary>
        /// Tests whether two doubles are nearly equal. The difference is divided by a, so a zero a
        /// with a nonzero b gives an infinite ratio and false. The test is also not symmetric:
        /// compareA(1000, 1000.1) is false, while compareA(1000.1, 1000) is true.
        /// </summary>
        public virtual bool compareA(double a, double b)
        {
            // The exact-equality test comes first so two zeros match without dividing by zero.
            // Otherwise the difference is compared relative to a. Example: 1000 against 1000.05
            // gives 0.00005, which is under 0.0001, so they match.
            bool result = (a == b) || Math.Abs((a - b) / a) < 0.0001;
            return result;
        }
        /// <summary>
        /// Looks for a graphic lying on the edges of the selection's combined bounds, using
        /// compareA to allow for rounding. It returns null when no graphic meets any of the edge
        /// tests.
        /// </summary>
        public virtual DesignerGraphic cornerReferenceGraphic(Vector graphics)
        {
            DPRect bounds2D = (DPRect)(this._view.document().documentData().bounds2DForGraphics_inView((Vector)graphics, this._view));
            int i = graphics.count(), count = i;

            DesignerGraphic result = null;

            while ((i--) > 0)
            {
                DesignerGraphic graphic = ((DesignerGraphic)(graphics.objectAtIndex(i)));
                DPRect graphicBounds = graphic.bounds2DInView(this._view);

                bool ok01 = compareA(Methods_di.DPMinX(graphicBounds), Methods_di.DPMinX(bounds2D));
                bool ok02 = compareA(Methods_di.DPMinY(graphicBounds), Methods_di.DPMinY(bounds2D));
                bool ok03 = compareA(Methods_di.DPMaxX(graphicBounds), Methods_di.DPMaxX(bounds2D));
                bool ok04 = compareA(Methods_di.DPMaxY(graphicBounds), Methods_di.DPMaxY(bounds2D));

                // A graphic on both the min-X and the min-Y edge of the combined bounds is
                // returned at once. Graphics touching other corner combinations are kept only as a
                // fallback, and the last one visited wins.
                if (ok01)
                    if (ok02)
                        return graphic;
                if ((ok01) && ((ok03)) || (ok03 && ok02) || (ok03 && ok04))
                    result = graphic;
            }
            return result;
        }
        /// <summary>
        /// Fallback reference. Compares graphics in pairs by centre distance and returns the
        /// outer-loop graphic of the farthest pair found. Returns null if no compared pair is
        /// farther apart than 0.
        /// </summary>
        public virtual DesignerGraphic referenceGraphicByBruteForce(Vector graphics)
        {
            DesignerGraphic result = null;
            int i = graphics.count();
            double largestDistance = 0;
            while ((i--) > 0)
            {
                DesignerGraphic dataGraphic = (DesignerGraphic)(graphics.objectAtIndex(i));
                int j = i - 1;
                while ((j--) > 0)
                {
                    DesignerGraphic compGraphic = (DesignerGraphic)(graphics.objectAtIndex(j));
                    double dist = compGraphic.distanceToCenterOfGraphic(dataGraphic, this._view);
                    if ((dist > largestDistance))
                    {
                        largestDistance = dist;
                        result = dataGraphic;
                    }
                }
            }
            return result;
        }
        /// <summary>
        /// Orders a selection for distribution. A reference graphic is found from the corners, or
        /// by distance when none sits on a corner. The list is sorted relative to that reference
        /// and reversed if it would run right to left.
        /// </summary>
        public virtual Vector orderDistributableGraphics(Vector graphics)
        {
            DesignerGraphic graphic = this.cornerReferenceGraphic(graphics);
            int orderCount = (int)graphics.count();
            // When no graphic sits on a corner of the combined bounds, the reference falls back to
            // the farthest-apart pair.
            if ((!(graphic)))
                graphic = referenceGraphicByBruteForce(graphics);
            graphics = this.orderGraphics(graphics, graphic);

            // After ordering, the list is reversed if it runs right to left. Distribution then
            // always goes from the leftmost graphic to the rightmost.
            if (Methods_di.DPMinX(((DesignerGraphic)(graphics.objectAtIndex(0))).bounds2DInView(_view)) > Methods_di.DPMinX(((DesignerGraphic)(graphics.objectAtIndex(orderCount - 1))).bounds2DInView(_view)))
            {
                Vector result = Vector.vectorWithCapacity(orderCount);
                NSEnumerator enumerator = graphics.reverseObjectEnumerator();
                NSObject enumObject;
                while ((((enumObject = ((NSObject)(enumerator.nextObject()))))))
                    ((Vector)result).addObject(enumObject);
                graphics = result;
            }
            return graphics;
        }
        /// <summary>
        /// Example: for four graphics with widths 10, 20, 30 and 40, only 20 and 30 are summed,
        /// giving a width of 50. Heights are summed the same way.
        /// </summary>
        public virtual DPSize combinedSize(Vector graphics)
        {
            int i, count = graphics.count() - 1;
            DPSize sizeResult = Constants_DI.DPZeroSize;
            // The loop skips the first and last graphics. Only the ones between the two fixed ends
            // are summed, because only those get moved.
            for (i = 1; i < count; i++)
            {
                DPRect graphicBounds = (DPRect)(((NSObject)(graphics.objectAtIndex(i))).call(new SEL("bounds2DInView:"), new object[] {
                    this._view
                }));
                double graphicWidth = Methods_di.DPWidth(graphicBounds), graphicHeight = Methods_di.DPHeight(graphicBounds);
                sizeResult.width += graphicWidth;
                sizeResult.height += graphicHeight;
            }
            return sizeResult;
        }
        /// <summary>
        /// Spaces the interior graphics of the ordered selection evenly between the first and the
        /// last, either by centres along the line between their centres or by equal gaps between
        /// edges. Each graphic moves through invalidateGraphicAtPath, so each gets an undo entry
        /// under one Distribute action.
        /// </summary>
        public virtual void distributeObjectsOnCenters(bool distributeCenters)
        {
            Vector graphics = this.orderDistributableGraphics(this.selectedGraphics());
            // Selections shorter than three graphics have no interior graphic, so the loop moves
            // nothing.
            int i, lastIndex = graphics.count() - 1, firstIndex = 0;
            DPRect initialRect = ((DesignerGraphic)(graphics.objectAtIndex(firstIndex))).bounds2DInView(this._view);
            DPRect lastRect = ((DesignerGraphic)(graphics.objectAtIndex(lastIndex))).bounds2DInView(this._view);
            // rightToLeft is true when the first graphic's min y is greater than the last one's,
            // and it flips the vertical sense in both modes.
            bool rightToLeft = Methods_di.DPMinY(initialRect) > Methods_di.DPMinY(lastRect);
            double maxRange = 0, minCValue = 0;
            DPPoint spacePoint = default(DPPoint);
            DPRect dataFrame = default(DPRect);
            if ((distributeCenters))
            {
                // In centre mode, dataFrame spans from the first centre to the last, with its y
                // range ordered according to rightToLeft.
                dataFrame.origin.x = Methods_di.DPMidX(initialRect);
                dataFrame.origin.y = rightToLeft ? Methods_di.DPMidY(lastRect) : Methods_di.DPMidY(initialRect);
                dataFrame.size.width = Methods_di.DPMidX(lastRect) - Methods_di.DPMinX(dataFrame);
                dataFrame.size.height = (rightToLeft ? Methods_di.DPMidY(initialRect) : Methods_di.DPMidY(lastRect)) - Methods_di.DPMinY(dataFrame);
            }
            else
            {
                dataFrame.origin.x = Methods_di.DPMaxX(initialRect);
                dataFrame.origin.y = (rightToLeft ? Methods_di.DPMinY(initialRect) : Methods_di.DPMaxY(initialRect));
                dataFrame.size.width = Methods_di.DPMinX(lastRect) - Methods_di.DPMaxX(initialRect);
                dataFrame.size.height = (rightToLeft ? (Methods_di.DPMinY(initialRect) - Methods_di.DPMaxY(lastRect)) : (Methods_di.DPMinY(lastRect) - Methods_di.DPMaxY(initialRect)));
                spacePoint = dataFrame.origin;
                DPSize combinedSize = this.combinedSize(graphics);
                // The free horizontal space between the two fixed ends is split into lastIndex
                // equal gaps. Example: first maxX 10 and last minX 100 give a width of 90. With
                // interior widths 20 and 30 and lastIndex 3, each gap is (90-50)/3 ≈ 13.33.
                minCValue = (Methods_di.DPWidth(dataFrame) - combinedSize.width) / lastIndex;
            }

            // The first and last graphics stay fixed. Only those between them move.
            while ((i = ++firstIndex) < lastIndex)
            {
                DesignerGraphic currentGraphic = (DesignerGraphic)(graphics.objectAtIndex(i));
                DPRect initRect = (DPRect)(currentGraphic.bounds2DInView(this._view));
                double initRectWidth = Methods_di.DPWidth(initRect), initRectHeight = Methods_di.DPHeight(initRect);
                DPPoint newOrigin;

                if ((distributeCenters))
                {
                    // In centre mode each interior graphic gets the fraction i/lastIndex of the
                    // span between the first and last centres. Example: with lastIndex 4, graphic
                    // 1 sits at 0.25 and graphic 2 at 0.5.
                    minCValue = (double)i / (double)lastIndex;
                    // When the first graphic is above the last, the vertical fraction runs the
                    // other way, so the centres follow the line from first to last.
                    maxRange = (rightToLeft ? 1 - minCValue : minCValue);
                    // Example: centres at x 10 and 110 with lastIndex 4 put graphic 2's centre at
                    // 10 + 100 × 0.5 = 60, so a graphic 20 wide gets origin x 50.
                    newOrigin.x = Methods_di.DPMinX(dataFrame) + Methods_di.DPWidth(dataFrame) * minCValue - initRectWidth / 2;
                    newOrigin.y = Methods_di.DPMinY(dataFrame) + Methods_di.DPHeight(dataFrame) * maxRange - initRectHeight / 2;
                }
                else
                {
                    // In edge mode each graphic starts one gap after the previous graphic's right
                    // edge.
                    spacePoint.x += minCValue;
                    spacePoint.y += (rightToLeft ? -initRectHeight - maxRange : maxRange);
                    newOrigin.x = spacePoint.x;
                    newOrigin.y = spacePoint.y;
                    spacePoint.x += initRectWidth;
                    spacePoint.y += (rightToLeft ? 0 : initRectHeight);
                }
                // newOrigin becomes a displacement relative to the current origin, because
                // invalidateGraphicAtPath moves by an offset rather than to a point.
                newOrigin.x -= Methods_di.DPMinX(initRect);
                newOrigin.y -= Methods_di.DPMinY(initRect);
                this.invalidateGraphicAtPath(currentGraphic.fullyQualifiedName(), newOrigin, true);
            }
            ((NSUndoManager)(this._view.document().undoManager())).setActionName(Methods_NS.NSLocalizedStringFromTable("Distribute", Constants_DI.UndoStrings, null));
        }

        /// <summary>
        /// Main entry for a mouse-down in the view. It hit-tests, adjusts the selection and
        /// dispatches to the matching tracking method.
        /// </summary>
        public virtual void selectAndTrackMouseWithEvent(NSEvent event_)
        {
            DesignerSelection selection = this.selectedItems();

            int modifierKeys = event_.modifierFlags();
            bool shiftKeyDown = (modifierKeys & Constants_NS.NSShiftKeyMask) != 0,
                    optionKeyDown = (modifierKeys & Constants_NS.NSAlternateKeyMask) != 0,
                    commandKeyDown = (modifierKeys & Constants_NS.NSCommandKeyMask) != 0;
            DPPoint mouseLocation = this.locationOfMouseEvent(event_);
            // Holding command makes the hit test drill down into groups and faces.
            DesignerGraphic overGraphic = this.graphicUnderPoint(mouseLocation, false, commandKeyDown);
            bool overGraphicIsSelected = (overGraphic) != null ? selection.isSelected(overGraphic) : false;
            bool isDiagram = this._view.isCuttingDiagram();

            // The selection is cleared unless shift is held or the click landed on something
            // already selected, which allows a multi-item drag.
            if ((!(shiftKeyDown))&&(!(overGraphicIsSelected)))
                this.clearSelection();
            // Any open name edit is closed, and the hierarchy is told to abort its own edits,
            // before the click is handled.
            this.endEditing();
            NSNotificationCenter.defaultCenter().postNotificationName(Constants_DI.DesignerAbortEditingInHierarchy, null);
            // Dispatch order: empty space starts a rubberband. Then come dimensions, faces,
            // option-drag cloning and an unselected graphic. After that, a double click edits the
            // name (except for smart objects) and a shift click deselects. Last comes knob or drag
            // tracking on a graphic that is already selected.
            if (overGraphic== null)
                this.rubberbandSelectWithEvent(event_);
            else if (overGraphic.isDimension())
                this.selectAndTrackDimension((DesignerDimension)overGraphic, (bool)overGraphicIsSelected, event_);
            else if (overGraphic.isFace())
                this.selectAndTrackFace((DesignerFace)overGraphic, event_);
            else if (((optionKeyDown)) && (!((commandKeyDown))))
                this.copyAndDragWithEvent(event_);
            else if (!(overGraphicIsSelected))
                this.selectAndTrackGraphic(overGraphic, event_);
            else if (event_.clickCount() == 2)
                {if (!(overGraphic is DesignerSmartObject)) this.startEditingGraphic(overGraphic);}
            else if (((((bool)(shiftKeyDown))) && (!((bool)(optionKeyDown))) && ((selectedGraphics()).count() > 0)))
            {
                this.deselectGraphic(overGraphic);
                this.waitForMouseUp();
            }
            else
            {
                // On a selected graphic, a knob starts a resize, except in cutting diagrams.
                // Otherwise the selection is dragged, and a click that does not move it cycles to
                // the next graphic under the mouse.
                int knobUnderMouse = this.knobUnderPoint(mouseLocation, overGraphic);
                if (((knobUnderMouse) != 0) && (!(isDiagram)))
                    this.trackKnob(knobUnderMouse, overGraphic, event_);
                else if (!(this.moveSelectedGraphicsWithEvent(event_)))
                {
                    overGraphic = this.graphicUnderPoint(mouseLocation, true, commandKeyDown);
                    if (((overGraphic)))
                    {
                        this.clearSelection();
                        this.selectGraphic(overGraphic);
                    }
                }
            }
        }
        public virtual DesignerInspectorController inspector()
        {
            return this._inspector;
        }
        /// <summary>
        /// The overlay window's field editor. A null value means setupWindowAndController has not
        /// run yet.
        /// </summary>
        protected NSText _textEditor;
        protected DesignerDocumentWindowController _controller;
        /// <summary>
        /// The window that holds the view. Every tracking loop reads its events from it.
        /// </summary>
        protected NSWindow _window;
        /// <summary>
        /// The view every operation works through, set by setView. Where needed it is also cast to
        /// NSView or Designer3DView.
        /// </summary>
        protected IDesignerRenderingProtocol _view;
        protected DesignerBannersController _banners;
        protected DesignerInspectorController _inspector;
        /// <summary>
        /// Owned snap manager. The tracking methods reset it after each drag.
        /// </summary>
        protected DesignerSnapManager _snapManager;
        /// <summary>
        /// Pending timer from hideKnobsMomentarily, or null when none is scheduled.
        /// </summary>
        protected NSTimer _unhideKnobsTimer;
        protected NSView _editorView;
        protected DesignerGraphic _editingGraphic;
        protected DesignerGraphic _creatingGraphic;
        protected DesignerDimension _editingDimension;
        /// <summary>
        /// Graphics currently covered by the rubberband. It is created in init and never set to
        /// null.
        /// </summary>
        protected NSMutableSet _rubberbandGraphics;
        /// <summary>
        /// Last mouse position in view coordinates, read by updateCursorForEvent.
        /// </summary>
        protected DPPoint _mouseLocation;
        /// <summary>
        /// Step between successive pastes. It is reset to the default on selection changes and
        /// copies, and grown by each completed drag.
        /// </summary>
        protected DPPoint _pasteCascadeDelta;
        protected NSRect _rubberbandRect;
        /// <summary>
        /// Pasteboard change count recorded at the last copy, or updated when a paste finds a
        /// different one.
        /// </summary>
        protected int _pasteboardChangeCount;
        protected int _pasteCascadeNumber;
        protected bool _knobsAreVisible;
        protected bool _rubberbandIsDeselecting;
        protected bool _needsUpdateForSelectionChange;
        protected bool _inDrag;
        /// <summary>
        /// Shared cell for name editing, owned here and released in dealloc.
        /// </summary>
        protected NSCell _textCell;
        /// <summary>
        /// The overlay view and window come from the window controller in setupWindowAndController
        /// and are not released by this class.
        /// </summary>
        protected NSTextView _textOverlayView;
        protected NSWindow _textOverlayWindow;
    }
}
