/*
 * Drives one window onto a designer document: a tab view whose tabs select a rendering mode,
 * holding a 2D drawing, a 2D cutting diagram, a 3D view, a details outline and a bill of
 * materials. The per-window DesignerViewingData holds the view type, the cutting diagram flag, the
 * position and the frame. relevantView, geometry and relevantViewManager all read it to pick the
 * view that receives edits, orientation changes and title text. Holding Option while choosing a
 * tab or orientation first opens an undoable copy of the window through copyWithZone and
 * addWindowController. Saved state is read back during windowDidLoad via initFromCachedValues
 * before the frame and tab are applied, and it is written out by propertyListRepresentation.
 */
using NextStep;
using NextStep.Definitions;
using static NextStep.Constants_NS;
using static NextStep.Constants_DI;
using static NextStep.Methods_NS;

namespace TelnoNo.DataModel
{
    public class DesignerDocumentWindowController : DesignerWindowController
    {
        /// <summary>
        /// Obtained in init by casting the shared document controller; it tiles copies, snaps moved
        /// or resized windows, restores the saved frame and supplies the zoom frame.
        /// </summary>
        protected DesignerApplicationController _applicationController;
        protected DesignerInspectorController _inspector;
        /// <summary>
        /// Shared palette controller: this window becomes its child in windowDidLoad and is removed
        /// in windowWillClose, and its title is refreshed whenever this window's title or current
        /// controller changes.
        /// </summary>
        protected DesignerBannersController _banners;
        /// <summary>
        /// Created in init and released in dealloc; every relevant* accessor reads its view type
        /// and cutting diagram flag, so changing it redirects edits, orientation changes and title
        /// text to another view.
        /// </summary>
        protected DesignerViewingData _viewingData;

        /// <summary>
        /// The overlay view and its borderless, transparent window are built in awakeFromNib at the
        /// document window's frame at that moment.
        /// </summary>
        public NSTextView _textOverlayView;
        public NSWindow _textOverlayWindow;

        protected bool _needsUpdateForDetails;
        /// <summary>
        /// While true, Option-choosing a tab opens a new window instead; selectTabForMode clears it
        /// around programmatic selection.
        /// </summary>
        protected bool _allowAutoCreation;
        protected uint _pad;
        /// <summary>
        /// twoDPluginView and twoDCuttingDiagramPluginView take turns inside twoDContainingView
        /// according to the cutting diagram flag (see setup2DView); threeDPluginView lives in
        /// threeDContainingView.
        /// </summary>
        public NSView twoDPluginView;
        public NSView threeDPluginView;
        public NSView twoDContainingView;
        public NSView threeDContainingView;
        public NSView twoDCuttingDiagramPluginView;
        /// <summary>
        /// Tab item identifiers are rendering mode strings, turned into view type characters by
        /// DesignerViewingData.viewTypeForRenderingMode.
        /// </summary>
        public NSTabView tabView_;
        /// <summary>
        /// These three renderers receive every broadcast call below (invalidateGraphic, display,
        /// setNeedsDisplay, setAllowsRedraw, invalidateCaches, updateOrigin2D).
        /// </summary>
        public Designer2DView twoDView_;
        public Designer3DView threeDView_;
        public Designer2DCuttingDiagram twoDCuttingDiagram;
        //These are used to display data associated with each kind of tab
        public NSTabViewItem twoDTab;
        public NSTabViewItem threeDTab;
        public NSTabViewItem detailsTab;
        public NSTabViewItem materialsTab;
        public DesignerCuttingDiagramController cuttingDiagramController_;
        /// <summary>
        /// Unregistered from the default notification center both in windowWillClose and in
        /// dealloc.
        /// </summary>
        public DesignerHierarchyController objectHierarchyController_;
        public DesignerBOMController materialsController_;
        public NSOutlineView materialsView;
        
        #region OVERRIDES
        /// <summary>
        /// After the base class shows the window, _autosaveName is assigned as the window's frame
        /// name.
        /// </summary>
        public override void showWindow(NSObject sender)
        {
            base.showWindow(sender);
            window().frameUsingName = _autosaveName;
        }

        #endregion
        #region OBJECTORIENTED OPERATIONS
        /// <summary>
        /// Re-entry guard for validateMenuItem: while the banners controller is validating an item,
        /// any nested call here answers true without delegating again.
        /// </summary>
        private bool alreadyBeenHere = false;

        public bool canBecomeKeyWindow()
        {
            return true;
        }

        /// <summary>
        /// Returns null when the AppKit version check fails, so callers get no controller.
        /// _identifier 0 marks the first window; updateTitle adds "(copy n)" only for a nonzero
        /// value. Cascading is off; placement comes from nonreactiveSetFrame in windowDidLoad and
        /// from tileDocumentWindow for copies.
        /// </summary>
        public override NSObject init()
        {
            if (!DesignerApplicationController.worksInCurrentAppKitVersion()) return null;

            initWithWindowNibName("Document");
            _banners = DesignerBannersController.sharedBannersController();
            _applicationController = (DesignerApplicationController)NSDocumentController.sharedDocumentController();
            _inspector = DesignerInspectorController.sharedInspectorController();
            _viewingData = (DesignerViewingData)new DesignerViewingData().init();
            _allowAutoCreation = true;
            _identifier = 0;
            setShouldCascadeWindows(false);
            return this;
        }

        /// <summary>
        /// Both this controller and its hierarchy controller are removed as observers before the
        /// viewing data is released and the base class deallocates.
        /// </summary>
        public override void dealloc()
        {
            var center = NSNotificationCenter.defaultCenter();
            center.removeObserver(this);
            center.removeObserver(objectHierarchyController_);
            _viewingData.release();
            base.dealloc();
        }

        /// <summary>
        /// The overlay window is borderless, buffered, clear and non-opaque, so only its text view,
        /// placed at (0, 350) with size 100 x 20, draws anything.
        /// </summary>
        public override void awakeFromNib()
        {
            _textOverlayWindow = (NSWindow)new DesignerTextOverlayWindow().
                initWithContentRect(window().frame(), Constants_NS.NSBorderlessWindowMask, NSBackingStoreType.NSBackingStoreBuffered, false);

            _textOverlayView = (NSTextView)new NSTextView().initWithFrame(Methods_NS.NSMakeRect(0.0, 350.0, 100.0, 20.0));
            _textOverlayWindow.contentView().addSubview(_textOverlayView);
            _textOverlayWindow.setBackgroundColor(NSColor.clearColor());
            _textOverlayWindow.setOpaque(false);
        }

        /// <summary>
        /// Registers addWindowController: as its undo, and addWindowController: registers this
        /// method in turn, so opening a copy can be undone and redone repeatedly. The controller is
        /// detached from the document before its window is closed.
        /// </summary>
        public void removeWindowController(DesignerDocumentWindowController oldController)
        {
            DesignerDocument document = (DesignerDocument)this.document();
            NSUndoManager undoManager = document.undoManager();
            undoManager.prepareWithInvocationTarget_Manual(this, new SEL("addWindowController:"), new object[] { oldController });

            document.removeWindowController(oldController); //avoids the notification "NSWindowWillCloseNotification"
            oldController.window().performClose(null);
        }

        public void addWindowController(DesignerDocumentWindowController newController)
        {
            DesignerDocument document = (DesignerDocument)this.document();
            // With no document there is nothing to attach to, and no undo is registered.
            if (document)
            {
                document.addWindowController(newController);
                NSUndoManager undoManager = document.undoManager();
                undoManager.prepareWithInvocationTarget_Manual(this, new SEL("removeWindowController:"), new object[] { newController });
            }
        }

        /// <summary>
        /// The zone is ignored; a fresh controller goes through init (the same nib, shared
        /// controllers and new viewing data) and is attached to this document with an undo entry.
        /// </summary>
        public NSObject copyWithZone(NSZone zone)
        {
            var result = (DesignerDocumentWindowController)((NSObject)new DesignerDocumentWindowController()).init();

            addWindowController(result);
            return result;
        }

        /// <summary>
        /// The copy is shown, tiled by the application controller without animation, and made the
        /// banners' current controller, so palettes and the banner title follow the new window.
        /// </summary>
        public DesignerDocumentWindowController newDesignWindow()
        {
            var result =(DesignerDocumentWindowController) copy();
            result.showWindow(this);
            this._applicationController.tileDocumentWindow(result.window(), false);
            this._banners.setCurrentController(result);
            this._banners.updateTitle();
            return result;
        }

        /// <summary>
        /// Ends any field editor in the window, then tells the relevant view manager editing ended.
        /// It is called before view switches, orientation changes, resizes, moves, closing and
        /// resigning first responder, so typed values are committed first.
        /// </summary>
        public void concludeAllTextFieldEdits()
        {
            window().endEditingFor(null);
            relevantViewManager().textDidEndEditing(null);
        }

        /// <summary>
        /// The cutting diagram flag, the tab index and the relevant view are read before
        /// setViewType, so they describe the previous view type; undo uses that old tab index.
        /// </summary>
        public void selectViewType(char viewType)
        {
            NSNotificationCenter defaultCenter = NSNotificationCenter.defaultCenter();
            DesignerDocument currentDocument = (DesignerDocument)document();
            DesignerDocumentData documentData = (currentDocument != null) ? currentDocument.documentData() : null;
            NSUndoManager undoManager = (currentDocument != null) ? currentDocument.undoManager() : null;
            IDesignerRenderingProtocol viewType2D = relevantView();
            bool csFlag = _viewingData.showsCuttingDiagram();
            int viewTabIndex = _viewingData.viewTabIndex();

            _viewingData.setViewType(viewType);
            concludeAllTextFieldEdits();

            // '3' lays out again through windowDidResize, 'M' redraws the bill of materials with
            // the old cutting diagram flag, and '2' invalidates the root graphic around marking
            // the 2D bounds stale; any other type, such as 'D', only refreshes title, palettes and
            // observers below.
            switch (viewType)
            {
                case '3':
                {
                    viewType2D.setAllowsRedraw(true);
                    windowDidResize(null);
                    break;
                }
                case 'M':
                {
                    if (documentData != null) documentData.redrawBOMShowingCuttingDiagram(csFlag);
                    break;
                }
                case '2':
                {
                    var viewManager = viewType2D.viewManager();
                    var rootGraphic = viewType2D.rootObject();
                    windowDidResize(null);
                    viewType2D.invalidateGraphic(rootGraphic);
                    if (documentData != null) documentData.set2DBoundsNeedUpdating(true, true, false);
                    viewType2D.invalidateGraphic(rootGraphic);
                    break;
                }
            }

            updateTitle();
            _banners.updateAllPalettes();
            tabView_.setNeedsDisplay(true);

            // Observers are told both attributes and objects changed, with this controller as
            // sender, so inspectors reload for the newly shown view.
            defaultCenter.postNotificationName(DesignerAttributeDidChange, this);
            defaultCenter.postNotificationName(DesignerObjectDidChange, this);

            // The undo target is the tab view itself: undoing reselects the old tab, which runs
            // tabView_willSelectTabViewItem and so comes back through this method.
            if ((undoManager) != null)     undoManager.prepareWithInvocationTarget_Manual(this.tabView_, new SEL("selectTabViewItemAtIndex:"), new object[] { viewTabIndex });
            if ((undoManager) != null)     undoManager.setActionName(NSLocalizedStringFromTable((NSString)("Switch Between View Types"), (NSString)UndoStrings));
        }

        /// <summary>
        /// An unknown identifier (index -1) or an index above 3 falls back to tab 0; for example 5
        /// becomes 0. Auto creation is switched off around the selection, so a held Option key
        /// cannot spawn a window, and its previous value is restored afterwards.
        /// </summary>
        public void selectTabForMode(NSString mode)
        {
            int index = tabView_.indexOfTabViewItemWithIdentifier(mode);
            bool csFlag = _allowAutoCreation;
            index = index < 0 ? 0 : (index > 3) ? 0 : index;
            _allowAutoCreation = false;
            tabView_.selectTabViewItemAtIndex(index);
            _allowAutoCreation = csFlag;
        }

        /// <summary>
        /// With Option held, the mode is applied to a newly opened copy instead of this window.
        /// </summary>
        public void selectTabAndRenderingMode(NSString mode)
        {
            DesignerDocumentWindowController window = this;
            if ((NSApplication.NSApp.currentEvent().modifierFlags() & NSAlternateKeyMask) != 0) window = newDesignWindow();
            window.selectTabForMode(mode);
        }

        public DesignerWindowController newDesignWindowInMode(NSString mode)
        {
            DesignerDocumentWindowController newWindow = newDesignWindow();
            newWindow.selectTabForMode(mode);
            return newWindow;
        }

        /// <summary>
        /// With auto creation on and Option held, the chosen mode opens in a new window and false
        /// is returned, so this window keeps its current tab.
        /// </summary>
        public bool tabView_shouldSelectTabViewItem(NSTabView tabView, NSTabViewItem tabViewItem)
        {
            bool csFlag = (_allowAutoCreation && (NSApplication.NSApp.currentEvent().modifierFlags() & NSAlternateKeyMask) != 0);
            if (csFlag) newDesignWindowInMode((NSString)tabViewItem.identifier());
            return !csFlag;
        }

        /// <summary>
        /// Every accepted tab change is routed through selectViewType with the view type mapped
        /// from the tab's identifier.
        /// </summary>
        public void tabView_willSelectTabViewItem(NSTabView tabView, NSTabViewItem tabViewItem)
        {
            NSString mode = (NSString)tabViewItem.identifier();
            char viewType = DesignerViewingData.viewTypeForRenderingMode(mode);
            selectViewType(viewType);
        }

        /// <summary>
        /// Works on the relevant view's own geometry, so only the current view changes orientation.
        /// The root graphic is invalidated before and after the change, so both the old and new
        /// layouts get redrawn; non-OpenGL views also mark the 2D bounds stale. The hierarchy is
        /// refreshed through a notification with the document as sender.
        /// </summary>
        public void changeViewTo(char orientation)
        {
            DesignerDocument document = (DesignerDocument)this.document();
            IDesignerRenderingProtocol relatedView = relevantView();
            var detailGeometry = geometry();
            var rootGraphic = relevantRootObject();
            NSUndoManager undoManager = document ? document.undoManager() : null;

            if (undoManager)
            {
                // Records the orientation as it was before this change for undo.
                undoManager.prepareWithInvocationTarget(this, new object[] { detailGeometry.orientation() });
            }
            concludeAllTextFieldEdits();
            relatedView.invalidateGraphic(rootGraphic);
            detailGeometry.setOrientation(orientation);
            detailGeometry.orientOpenGLSameAsGraphicView();
            if (!relatedView.isOpenGLView())
            {
                var documentData = document ? document.documentData() : null;
                detailGeometry.orientOpenGLSameAsGraphicView();
                if (documentData != null) documentData.set2DBoundsNeedUpdating(true, true, false);
            }
            relatedView.invalidateGraphic(rootGraphic);
            relatedView.setAllowsRedraw(true);
            detailGeometry.updateOrigin2D();
            NSNotificationCenter.defaultCenter().postNotificationName(DesignerRefreshHierarchyDataNotification, document);
            updateTitle();
            _banners.updateViewsPalette();
        }

        /*IBAction*/
        public IBAction changeView(NSString title)
        {
            bool openNewDocument = false;
            // The title string is parsed into an orientation character; with Option held, the
            // change goes to a new window while the undo action name is set on this controller's
            // undo manager.
            char orientation = DesignerGeometry.orientationFromString(title);
            openNewDocument = (NSApplication.NSApp.currentEvent().modifierFlags() & NSAlternateKeyMask) != 0;
            var window = this;
            if (openNewDocument) window = newDesignWindow();
            window.changeViewTo(orientation);
            _banners.updateTitle();
            if (undoManager()) undoManager().setActionName(NSLocalizedStringFromTable((NSString)"Change View", (NSString)UndoStrings));
            return null;
        }

        /*IBAction*/
        public IBAction changeViewMenuItemAction(NSObject sender)
        {
            // The menu item's title is passed on as the orientation string, so menu titles must be
            // strings orientationFromString understands.
            changeView((NSString)sender.call(new SEL("title")));
            return null;
        }

        /// <summary>
        /// Forwards to all three renderers whether or not they are showing, so a hidden view is
        /// already current when its tab is chosen.
        /// </summary>
        public void invalidateGraphic(DesignerNode graphic)
        {
            twoDView_.invalidateGraphic(graphic);
            threeDView_.invalidateGraphic(graphic);
            twoDCuttingDiagram.invalidateGraphic(graphic);
        }

        public void display()
        {
            // The window is shown before each view is told to display.
            window().show();
            twoDView().display();
            threeDView().display();
            twoDCuttingDiagram.display();
        }

        public void setNeedsDisplay(bool flag)
        {
            twoDView_.setNeedsDisplay(flag);
            threeDView_.setNeedsDisplay(flag);
            twoDCuttingDiagram.setNeedsDisplay(flag);
        }

        public void setAllowsRedraw(bool flag)
        {
            twoDView_.setAllowsRedraw(flag);
            threeDView_.setAllowsRedraw(flag);
            twoDCuttingDiagram.setAllowsRedraw(flag);
        }

        public void invalidateCaches()
        {
            twoDView_.invalidateCaches();
            threeDView_.invalidateCaches();
            twoDCuttingDiagram.invalidateCaches();
        }

        public void updateOrigin2D()
        {
            twoDView_.updateOrigin2D();
            threeDView_.updateOrigin2D();
            twoDCuttingDiagram.updateOrigin2D();
        }

        public void synchronizeRulerOriginWithGeometry()
        {
        }

        //Get the 2D view object
        public Designer2DView twoDView() { return twoDView_; }

        //Get the 3D view object
        public Designer3DView threeDView() { return threeDView_; }

        //Get the text overlay view
        public NSTextView textOverlayView() { return _textOverlayView; }

        //Get the text overlay window
        public NSWindow textOverlayWindow() { return _textOverlayWindow; }

        //Get the viewing data
        public DesignerViewingData viewingData() { return _viewingData; }

        public Designer2DCuttingDiagram cuttingDiagramView() { return twoDCuttingDiagram; }

        public DesignerBOMController materialsController() { return materialsController_; }

        public DesignerHierarchyController objectHierarchyController() { return objectHierarchyController_; }

        public DesignerCuttingDiagramController cuttingDiagramController() { return cuttingDiagramController_; }
        #endregion
        #region CONCENIENCE METHODS
        /*
            * Relevant methods
            */
        public Designer2DView relevant2DView() { return (_viewingData.showsCuttingDiagram()) ? twoDCuttingDiagram : twoDView_; }

        /// <summary>
        /// Resolved through relevantView, so it follows the current view type and cutting diagram
        /// flag.
        /// </summary>
        public DesignerViewManager relevantViewManager() { return relevantView().viewManager(); }

        public DesignerGroup relevantRootObject() { return relevantView().rootObject(); }

        /// <summary>
        /// Each renderer owns a separate geometry; this returns the one belonging to the relevant
        /// view.
        /// </summary>
        public DesignerGeometry geometry() { var result = relevantView().geometry(); return result; }

        /// <summary>
        /// View type '3' yields the 3D view; every other type, including 'D' and 'M', yields the
        /// cutting diagram when the flag returned by showsCuttingDiagram is set and the plain 2D
        /// view otherwise.
        /// </summary>
        public IDesignerRenderingProtocol relevantView()
        {
            bool is3D = _viewingData.showsCuttingDiagram();
            char viewType = _viewingData.viewType();
            switch (viewType)
            {
                case '3':
                    {
                        return threeDView_;
                    }
                default:
                    {
                        return is3D ? twoDCuttingDiagram : twoDView_;
                    }
            }
        }

        /// <summary>
        /// With the flag set, twoDPluginView is removed and the cutting diagram plugin view
        /// attached; with it clear, the reverse. The container loses origin.y from its height and
        /// gets x = 0: a content rect at (10, 30) sized 500 x 400 gives a container at (0, 30)
        /// sized 500 x 370, and the attached view then fills the container's bounds.
        /// </summary>
        public void setup2DView()
        {
            bool csFlag = _viewingData.showsCuttingDiagram();
            var detachingView = csFlag ? twoDPluginView : twoDCuttingDiagramPluginView;
            var attachingView = csFlag ? twoDCuttingDiagramPluginView : twoDPluginView;
            NSRect contentRect = tabView_.contentRect();
            if ((detachingView).isDescendantOf(twoDContainingView)) detachingView.removeFromSuperviewWithoutNeedingDisplay();
            if (!attachingView.isDescendantOf(twoDContainingView)) twoDContainingView.addSubview(attachingView);
            attachingView.setFrame(contentRect);
            contentRect.size.height -= contentRect.origin.y; contentRect.origin.x = 0;
            twoDContainingView.setFrame(contentRect);
            attachingView.setFrame(twoDContainingView.bounds());
        }

        /// <summary>
        /// The target view is chosen before setup2DView swaps the plugin views; it is then resized
        /// and its root graphic invalidated.
        /// </summary>
        public void update2DView(NSNotification notification)
        {
            var graphicsView = _viewingData.showsCuttingDiagram() ? twoDCuttingDiagram : twoDView_;
            setup2DView();
            graphicsView.resizeView();
            graphicsView.invalidateGraphic(graphicsView.rootObject(), false);
            updateTitle();
        }

        /// <summary>
        /// The plugin view, the 3D view's enclosing scroll view and the container all take the tab
        /// view's content rect; the plugin view is added only if not already inside the container.
        /// </summary>
        public void setup3DView()
        {
            var tabBounds = this.tabView_.contentRect();
            var scrollView = threeDView_.enclosingScrollView();
            if (!(threeDPluginView).isDescendantOf(threeDContainingView)) threeDContainingView.addSubview(threeDPluginView);
            threeDPluginView.setFrame(tabBounds);
            scrollView.setFrame(tabBounds);
            threeDContainingView.setFrame(tabBounds);
        }

        public void update3DView(NSNotification notification)
        {
            setup3DView();
            threeDView_.invalidateGraphic(threeDView_.rootObject(), false);
            updateTitle();
        }

        /// <summary>
        /// The display name is ignored and the title composed by updateTitle is returned, so
        /// synchronizeWindowTitleWithDocumentName keeps the composed title.
        /// </summary>
        public override NSString windowTitleForDocumentDisplayName(NSString displayName)
        {
            return title();
        }

        /// <summary>
        /// Does nothing without document data. The title is built from the document title, " (copy
        /// n)" for a nonzero identifier, " - ", then a mode word (the verbose orientation for '2'
        /// and '3', "Details" or "Materials"), then, when the cutting diagram is shown outside 3D,
        /// a suffix reading "from Cutting Diagram" for 'M' and "of Cutting Diagram" otherwise.
        /// </summary>
        public override void updateTitle()
        {
            if (documentData() == null) return;
            int viewType = _viewingData.viewType();
            var titleBase = documentData().titleName();
            var csString = Constants_DI.EmptyString;
            var graphicScaleString = Constants_DI.EmptyString;
            switch (viewType)
            {
                case '2':
                case '3':
                    {
                        graphicScaleString = DesignerGeometry.verboseStringFromOrientation(geometry().orientation());
                        break;
                    }
                case 'D':
                    {
                        graphicScaleString = (NSString)"Details";
                        break;
                    }
                case 'M':
                    {
                        graphicScaleString = (NSString)"Materials";
                        break;
                    }
                default:
                    {
                        break;
                    }
            }
            if (_identifier != 0) titleBase = NSString.stringWithFormat("{0} (copy {1})", titleBase, _identifier);
            if (_viewingData.showsCuttingDiagram() && viewType != '3')
            {
                csString = NSString.stringWithFormat("{0} {1} Cutting Diagram", csString, (viewType == 'M') ? "from" : "of");
            }
            titleBase = NSString.stringWithFormat("{0} - {1}{2}", titleBase, graphicScaleString, csString);
            setTitle(titleBase);
            synchronizeWindowTitleWithDocumentName();
            _banners.updateTitle();
        }

        /// <summary>
        /// The saved frame for name is applied first. For the untitled key the window is then moved
        /// to x = 0 and resized to 660 x 554, with its top edge 72 points lower: a frame at y =
        /// 100, height 600 becomes y = 74, top 628 instead of 700.
        /// </summary>
        public void setupWindowFrameUsingName(NSString name)
        {
            NSRect frame = new NSRect();
            NSWindow window = this.window();
            window.setFrameUsingName(name);
            if (name.isEqualToString(DesignerUntitledKey))
            { //- make it more reasonable
                frame = window.frame();
                frame.origin.x = 0;
                frame.origin.y += frame.size.height - 626;
                frame.size.width = 660; frame.size.height = 554;
                window.setFrame(frame, false);
            }
        }

        /// <summary>
        /// initFromCachedValues must run before the position, frame and tab are applied, because it
        /// fills _viewingData, which those steps read. The tab goes through selectTabForMode, so
        /// restoring it never opens a copy window.
        /// </summary>
        public override void windowDidLoad()
        {
            var d = (DesignerDocument)document();
            var window = this.window();
            base.windowDidLoad();

            window.setAcceptsMouseMovedEvents(true);
            window.setMovableByWindowBackground(false);
            _banners.addChildWindow(window);
            _inspector.updateToolCursor(null);
            cuttingDiagramController_.setupNotifications();
            initFromCachedValues();
            setPosition(_viewingData != null ? _viewingData.position() : '\0');
            _applicationController.nonreactiveSetFrame(_viewingData != null ? _viewingData.windowFrame() : Constants_NS.NSZeroRect, window);
            selectTabForMode(_viewingData != null ? _viewingData.renderingMode() : NSObject.ns(""));
            objectHierarchyController_.setupObjectHierarchyView();
            materialsController_.setDocument(d, _viewingData);
            _banners.updateAllPalettes();
        }

        /// <summary>
        /// Commits edits and detaches from the banners before the window goes; the palettes are
        /// refreshed without it.
        /// </summary>
        public override void windowWillClose(NSNotification aNotification)
        {
            var center = NSNotificationCenter.defaultCenter();
            center.removeObserver(objectHierarchyController_);
            concludeAllTextFieldEdits();
            _banners.removeChildWindow(window());
            _banners.updateAllPalettes();
        }

        /// <summary>
        /// The new frame is snapped and stored in the viewing data. Both 2D plugin views get the
        /// container's visible rect, with the one in use set last, and then both the 2D and 3D
        /// layouts are rebuilt.
        /// </summary>
        public override void windowDidResize(NSNotification notification)
        {
            var window = this.window();
            bool csFlag = _viewingData.showsCuttingDiagram();

            concludeAllTextFieldEdits();
            _applicationController.snapWindow(window, false);
            _inspector.readjustWindowWasAtLeft(false);
            _viewingData.setWindowFrame(window.frame());
            NSRect parentRect = twoDContainingView.visibleRect();
            if (csFlag)
            {
                twoDPluginView.setFrame(parentRect);
                twoDCuttingDiagramPluginView.setFrame(parentRect);
            }
            else
            {
                twoDCuttingDiagramPluginView.setFrame(parentRect);
                twoDPluginView.setFrame(parentRect);
            }
            update2DView(null);
            update3DView(null);
        }

        public void windowDidMove(NSNotification notification)
        {
            concludeAllTextFieldEdits();
            _applicationController.snapWindow(window(), true);
            NSRect rect = window().frame();
            float right = (float)NSMaxY(rect);
            float left = (float)NSMinY(_banners.window().frame());
            // Position is 'B' only when the window's maximum Y exactly equals the banners window's
            // minimum Y minus 5, otherwise 'R': with the banners at minY 600, maxY 595 gives 'B'
            // and 594 gives 'R'.
            char position = ((float)right == (left - 5) ? 'B' : 'R');
            setPosition(position);
            // The position and frame are stored in the viewing data as well, so
            // propertyListRepresentation saves them.
            _viewingData.setPosition(position);
            _viewingData.setWindowFrame(rect);
        }

        /// <summary>
        /// Edits are committed and the base class is called, but false is returned whatever the
        /// base class answers.
        /// </summary>
        public override bool resignFirstResponder()
        {
            concludeAllTextFieldEdits();
            base.resignFirstResponder();
            return false;
        }

        public NSRect windowWillUseStandardFrame(NSWindow window, NSRect defaultFrame)
        {
            // The proposed default frame is ignored; the zoom size comes from the application
            // controller.
            return _applicationController.standardFrameForWindow(window);
        }

        /*IBAction*/
        public IBAction centerSelectedObjectsMenuAction(NSObject sender)
        {
            // This and the next three zoom and fit actions only forward to the banners controller
            // with the same sender.
            _banners.centerSelectedObjectsMenuAction(sender);
            return null;
        }

        /*IBAction*/
        public IBAction fitSelectedObjectsMenuAction(NSObject sender)
        {
            _banners.fitSelectedObjectsMenuAction(sender);
            return null;
        }

        /*IBAction*/
        public IBAction zoomOutMenuAction(NSObject sender)
        {
            _banners.zoomOutMenuAction(sender);
            return null;
        }

        /*IBAction*/
        public IBAction zoomInMenuAction(NSObject sender)
        {
            _banners.zoomInMenuAction(sender);
            return null;
        }

        /*IBAction*/
        public IBAction sameDocument(NSObject sender)
        {
            // The copy is attached through addWindowController, which registers the undo that this
            // action name labels.
            newDesignWindow();
            undoManager().setActionName(NSLocalizedStringFromTable((NSString)"Open A Copy", (NSString)UndoStrings));
            return null;
        }

        /// <summary>
        /// Fit and center are always enabled, "sameDocument:" needs a current controller in the
        /// banners, and every other item is decided by the banners under the re-entry guard.
        /// </summary>
        public override bool validateMenuItem(NSMenuItem item)
        {
            if (alreadyBeenHere == false)
            {
                SEL action = (SEL)item.action();
                bool retVal = true;
                if (action == new SEL("fitSelectedObjectsMenuAction:") || action == new SEL("centerSelectedObjectsMenuAction:")) return true;
                if (action == new SEL("sameDocument:")) return (_banners.currentController() != null);
                alreadyBeenHere = true;
                retVal = _banners.validateMenuItem(item);
                alreadyBeenHere = false;
                return retVal;
            }
            else return true;
        }

        public override NSMutableDictionary propertyListRepresentation()
        {
            var plist = NSMutableDictionary.dictionary();
            // The frame is refreshed first, so the saved frame matches the window at save time.
            _viewingData.setWindowFrame(window().frame());
            plist.setObject(((DesignerViewingData)_viewingData).propertyListRepresentation(), (NSString)DesignerViewingDataKey);
            plist.setObject(((DesignerGeometry)twoDCuttingDiagram.geometry()).propertyListRepresentation(), (NSString)DesignerCuttingDiagramGeometryKey);
            plist.setObject(((DesignerGeometry)threeDView_.geometry()).propertyListRepresentation(), (NSString)Designer3DGeometryKey);
            plist.setObject(((DesignerGeometry)twoDView_.geometry()).propertyListRepresentation(), (NSString)Designer2DGeometryKey);
            return plist;
        }

        /// <summary>
        /// The shared viewing data and the units manager are attached before the saved geometry is
        /// read, and setupFromController runs last in either case.
        /// </summary>
        public void setupDataForView(IDesignerRenderingProtocol view,NSMutableDictionary dict,NSString key)
        {
            var plist = (NSMutableDictionary)dict.objectForKey(key);
            var geometry = view.geometry();
            view.setViewingData(_viewingData);
            geometry.setUnitsManager(unitsManager());
            // With no saved entry, the geometry keeps its default zoom, whose fine zoom factor is
            // worked out again now that the units manager is attached.
            if (plist != null) geometry.initFromPropertyListRepresentation(plist);
            else geometry.setZoomFactor(geometry.zoomFactor());
            view.setupFromController();
        }

        public override NSObject initFromPropertyListRepresentation(NSDictionary dict)
        {
            var viewingData = (NSMutableDictionary)dict.objectForKey(DesignerViewingDataKey);
            // When this single geometry entry is present, every view below reads that one entry
            // instead of its own key.
            var combineCSGeometry = dict.objectForKey(DesignerGeometryKey) != null;
            if (viewingData != null) _viewingData.initFromPropertyListRepresentation(viewingData);
            cuttingDiagramController().setViewingData(_viewingData);
            setupDataForView(twoDCuttingDiagram, (NSMutableDictionary)dict, combineCSGeometry ? DesignerGeometryKey : DesignerCuttingDiagramGeometryKey);
            setupDataForView(twoDView_, (NSMutableDictionary)dict, combineCSGeometry ? DesignerGeometryKey : DesignerGraphicsGeometryKey);
            setupDataForView(twoDView_, (NSMutableDictionary)dict, combineCSGeometry ? DesignerGeometryKey : Designer2DGeometryKey);
            setupDataForView(threeDView_, (NSMutableDictionary)dict, combineCSGeometry ? DesignerGeometryKey : Designer3DGeometryKey);
            return this;
        }

        /// <summary>
        /// When the document dictionary has a controllers array, the entry at _identifier is used.
        /// If _identifier is out of range, the current controller's identifier is used when it is
        /// in range, else entry 0: with two entries and identifier 3, a current controller with
        /// identifier 1 picks entry 1, and one with identifier 5 picks entry 0.
        /// </summary>
        public void initFromCachedValues()
        {
            DesignerDocumentData document = documentData();
            NSMutableDictionary d = document ? document.documentDictionary() : null;
            NSMutableDictionary dict = d;
            NSObject controllers = (d) ? d.objectForKey(DesignerControllersKey) : null;
            // With no controllers entry, dict stays the whole document dictionary and is read
            // directly as this controller's saved state.
            if (controllers == null)
            {
                if (d != null)
                {
                    NSObject csResult = d.objectForKey(DesignerControllersKey);
                    controllers = csResult;
                    if (csResult && controllers.isKindOfClass(typeof(NSDictionary))) dict = controllers as NSMutableDictionary;
                }
            }
            else
            {
                NSArray controllerList = (NSArray)controllers;
                int count = controllerList.count(), csIndex = _identifier;
                int curCtlrIndex = 0;
                if (csIndex >= count)
                {
                    curCtlrIndex = ((bool)document.currentController()) ? document.currentController().identifier() : 0;
                    csIndex = (curCtlrIndex < count) ? curCtlrIndex : 0;
                }
                dict = (NSMutableDictionary)controllerList.objectAtIndex(csIndex);
            }
            if (dict!=null) this.initFromPropertyListRepresentation(dict);
            // After any restore, the cutting diagram's orientation is always forced to 'F',
            // whatever was saved.
            twoDCuttingDiagram.geometry().setOrientation('F');
        }

#endregion 
    public override void setDocumentEdited(bool flag)
        {
            base.setDocumentEdited(flag);
        }

    }
}
