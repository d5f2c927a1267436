/*
 * Runs the singleton "Controls" window, which has a toolbar and four collapsible palettes (units,
 * grid, views and scale). The palettes show and edit the viewing state of whichever design
 * document window is main. When a document window becomes main, documentWindowChanged makes its
 * controller current through setCurrentController. That call re-targets the document, refreshes
 * the palettes and the inspector, and from then on geometry, viewing data and the units manager
 * are read through the current controller. Most control actions change that state, register an
 * undo record and name the undo action, then call the update methods so the controls reflect the
 * result. Palette visibility is kept in user defaults: initialize registers it, and each toggle
 * writes it back.
 */
using System;
using NextStep;

namespace TelnoNo.DataModel
{
	public class DesignerBannersController : DesignerWindowController
	{

        /// <summary>
        /// Used both as the window's autosave name and as its title whenever no document controller
        /// is current.
        /// </summary>
        protected static string NameOfControlsWindow = (string)NSObject.ns("Controls");
        /// <summary>
        /// validateMenuItem compares these four strings with rendering-mode menu item titles to
        /// decide which item is checked. selectRenderingModeMenuAction passes the same titles on to
        /// the current controller.
        /// </summary>
        public static NSString twoD = NSObject.ns("2D");
        public static NSString ThreeD = NSObject.ns("3D");
        public static NSString Details = NSObject.ns("Details");
        public static NSString Materials = NSObject.ns("Materials");

        /// <summary>
        /// Toolbar item identifiers. The toolbar delegate method builds items only for Save, Zoom
        /// and Views; the rest appear only in the identifier lists.
        /// </summary>
        public static NSString AuthoringModeToolbarItemIdentifier = NSObject.ns("Authoring");
        /// <summary>
        /// Identifies the toolbar, so its user customisation is autosaved under this name.
        /// </summary>
        public static NSString DesignerControlsToolbarIdentifier = NSObject.ns("TelnoNo Controls Toolbar");
        public static NSString SaveDocToolbarItemIdentifier = NSObject.ns("Save");

        public static NSString ViewsToolbarItemIdentifier = NSObject.ns("Views");
        public static NSString UnitsToolbarItemIdentifier = NSObject.ns("Units");
        public static NSString RulerToolbarItemIdentifier = NSObject.ns("Ruler");
        public static NSString GridToolbarItemIdentifier = NSObject.ns("Grid");
        public static NSString ZoomToolbarItemIdentifier = NSObject.ns("Zoom");

        /// <summary>
        /// Labels at the two ends of the saw kerf slider, chosen in updateProgrammableView by
        /// whether the metric unit type is selected.
        /// </summary>
        public static NSString metricMinimum = NSObject.ns("1 mm");
        public static NSString metricMaximum = NSObject.ns("10.0 mm");
        public static NSString americanMinimum = NSObject.ns("1/16\"");
        public static NSString americanMaximum = NSObject.ns("3/8\"");

		/// <summary>
		/// The four banners, in the order setupControlPalettes added them: units, grid, views,
		/// scale. heightOfVisiblePalettes and equalOrHigherVisibleView index into it, so the order
		/// of the setupBanner calls defines the indices.
		/// </summary>
		protected NSMutableArray _palettes;
		/// <summary>
		/// Formatters used only to render the saw kerf value next to its slider. init configures
		/// them differently for metric and for inches.
		/// </summary>
		protected DesignerMeasurementFormatter _americanFormatter;
        protected DesignerMeasurementFormatter _metricFormatter;
		protected DesignerApplicationController _applicationController;
        /// <summary>
        /// The document window controller whose state the palettes display, or null when no design
        /// window is current. relevantView, viewingData and geometry all return null in that case,
        /// and most update methods test for it.
        /// </summary>
        protected DesignerDocumentWindowController _currentController;

		protected bool		_unitsNeedUpdate, _gridNeedsUpdate, _toolsNeedUpdate, _viewsNeedUpdate, _scaleNeedsUpdate, _statusNeedsUpdate;
        protected uint      _pad;

		/// <summary>
		/// Becomes the window's content view in windowDidLoad; banners are shown or hidden relative
		/// to it.
		/// </summary>
		public NSView				        controlView;
		/// <summary>
		/// The four collapsible banners, registered with orders 0 to 3 by setupControlPalettes.
		/// </summary>
		public DesignerInformationView	    gridPalette;
		public DesignerInformationView	    viewsPalette;
		public DesignerInformationView	    unitsPalette;
        public DesignerInformationView	    scalePalette;

		public NSTextField		            calculatorMeasurementUnitsTextField;
		public NSPopUpButton	            calculatorMeasurementUnitsPopup;
		public NSPopUpButton	            rulerMeasurementUnitsPopup;
		public NSTextField		            calculatorLabelTextField;
		public NSTextField		            decimalDigitsTextField;
		public NSButton			            showsLargerUnitsCheckbox;
		public NSStepper		            decimalDigitsStepper;
		public NSMatrix			            availableUnitsMatrix;
		public NSButton			            usesDecimalsCheckbox;
		public NSButton			            linkedUnitsButton;
		public NSButton			            lockUnitsCheckbox;
		public NSSlider			            superZoomSlider;
		public NSSlider			            zoomSlider;
		public NSButton			            scaleExactnessButton;
		public NSTextField		            zoomFormattedTextfield;
        public NSSlider			            fisheyeSlider;
        public NSSlider			            sawKerfSlider;

        /// <summary>
        /// Hosts orientationsView and kerfSliderView; updateProgrammableView shows at most one of
        /// the two at a time.
        /// </summary>
        public NSView                       programmableView;
        public NSMatrix			            performanceMatrix;
        public NSButton			            showsNamesCheckbox;
        public NSSlider			            transparencySlider;
        public NSTextField                  sawKerfTextField;
        public NSMatrix                     orientation2DMatrix;
        public NSButton			            showsHiddenCheckbox;
        public NSButton			            snapsToGridCheckbox;
        public NSButton			            showsOriginCheckbox;
        public NSButton			            showsFineGridCheckbox;
        public NSButton			            showsPrintAreaCheckbox;
        public NSButton			            snapsToObjectsCheckbox;
        public NSButton			            showsCoarseGridCheckbox;
        public NSButton			            showsDocumentObjectCheckbox;
        public NSButton			            fitDesignInWindowButton;
        public NSButton			            moveOriginToCenterButton;
        public NSButton			            centerDocumentObjectButton;
        public NSButton			            showsAllDimensionsCheckbox;
        public NSTextField                  sawKerfMinimumTextField;
        public NSTextField                  sawKerfMaximumTextField;
        public NSButton                     showsCuttingDiagramCheckbox;
        public DesignerInformationView      kerfSliderView;
        public DesignerInformationView      orientationsView;

		public NSSlider			            fineGridLinesPerUnitSlider;
		public NSSlider			            unitsPerCoarseGridLineSlider;
		public NSTextField		            unitsPerCoarseGridLineTextField;
		public NSTextField		            fineGridLinesPerUnitTextField;
		public NSTextField		            coarseGridLabelTextField;
		public NSTextField		            fineGridLabelTextField;
        /// <summary>
        /// Lazily created singleton returned by sharedBannersController.
        /// </summary>
        protected static DesignerBannersController _globalController;

        /// <summary>
        /// Makes initialize idempotent, so the defaults are registered only once even if initialize
        /// is called again.
        /// </summary>
        private static bool didInit = false;
        static DesignerBannersController() { initialize(); } // Cocoa sends +initialize before the class's first use

        /// <summary>
        /// Throws before any nib loading if the application controller reports the running AppKit
        /// unsupported, so no half-built controller is returned. It then loads the "Banners" nib;
        /// windowDidLoad finishes setup when the window loads. The shared document controller is
        /// cast to the application controller, and the two kerf formatters are built. The autosave
        /// name lets the window frame persist between launches.
        /// </summary>
        public override NSObject init()
        {
			if(!DesignerApplicationController.worksInCurrentAppKitVersion())
				throw new Exception("cannot load Banners controller because app doesn't work in current app kit");

            initWithWindowNibName("Banners");

            _palettes = new NSMutableArray(4);
			_applicationController = (DesignerApplicationController)NSDocumentController.sharedDocumentController();
			_identifier = 0;

			// The metric formatter shows one decimal digit with 2 fine grid lines per unit. The
			// inch formatter uses 64 fine grid lines per unit and otherwise keeps its defaults.
			_metricFormatter = (DesignerMeasurementFormatter)new DesignerMeasurementFormatter().initWithUnits(DesignerUnitsManager.measurementUnitForName(NSObject.ns("Millimeters")),null);
			_americanFormatter = (DesignerMeasurementFormatter)new DesignerMeasurementFormatter().initWithUnits(DesignerUnitsManager.measurementUnitForName(NSObject.ns("Inches")),null);
			_metricFormatter.setDecimalDigits(1);
			_metricFormatter.setUsesDecimals(true);
			_metricFormatter.setFineGridLinesPerUnit(2);
			_americanFormatter.setFineGridLinesPerUnit(64);

			setAutosaveName((NSString)NameOfControlsWindow);

			return this;
		}

        /// <summary>
        /// Registered defaults act only as fallbacks when the user has stored nothing: the units
        /// and grid palettes start hidden, while views and scale start visible.
        /// setupControlPalettes reads these same keys. The argument list ends with a null
        /// terminator.
        /// </summary>
        public static void initialize()
        {
            if(didInit)
                return;
            didInit = true;

            NSDictionary defs = NSDictionary.dictionaryWithObjectsAndKeys(
				NSNumber.numberWithBool(false), "BannerUnitsPaletteIsVisible",
				NSNumber.numberWithBool(false), "BannerGridPaletteIsVisible",
				NSNumber.numberWithBool(true), "BannerViewsPaletteIsVisible",
                NSNumber.numberWithBool(true), "BannerScalePaletteIsVisible",
                null);
			NSUserDefaults.standardUserDefaults().registerDefaults(defs);
        }

		/// <summary>
		/// Returns the same instance after the first call. The first call runs init and therefore
		/// can throw if the AppKit check fails.
		/// </summary>
		public static DesignerBannersController sharedBannersController()
		{
            if(!_globalController)
				_globalController = (DesignerBannersController)new DesignerBannersController().init();
			return _globalController;
		}

		/// <summary>
		/// Unregisters the observers added in setupNotifications before the base teardown runs, so
		/// no notification reaches a destroyed controller.
		/// </summary>
		public override void dealloc()
		{
			NSNotificationCenter.defaultCenter().removeObserver(this);
			base.dealloc();
		}

		/// <summary>
		/// These three accessors forward to the current document controller and yield null without
		/// one; many callers rely on that null to disable controls.
		/// </summary>
		public IDesignerRenderingProtocol relevantView()
		{
			if(_currentController != null) return _currentController.relevantView();
			else return null;
		}

		public DesignerViewingData viewingData()
		{
			if(_currentController != null) return _currentController.viewingData();
			else return null;
		}

		public DesignerGeometry geometry()
		{
			if(_currentController != null) return _currentController.geometry();
			else return null;
		}

        public void invalidateGraphic(DesignerNode graphic)
        {
            documentData().invalidateGraphic(graphic);
        }

		/// <summary>
		/// Fills both unit popups from the units manager's list. It runs whenever the current
		/// controller changes and whenever the available-units mask changes, so the popup items
		/// follow the allowed units.
		/// </summary>
		public void setupUnitsManager()
		{
			DesignerUnitsManager unitsManager_ = unitsManager();
			if(unitsManager_ != null) unitsManager_.loadMeasurementUnitsInto(calculatorMeasurementUnitsPopup);
			if(unitsManager_ != null) unitsManager_.loadMeasurementUnitsInto(rulerMeasurementUnitsPopup);
		}

		/// <summary>
		/// Only re-enables redrawing on the current view; without a current view it does nothing.
		/// </summary>
		public void updateFrameForCurrentView()
		{
			if(relevantView() != null) relevantView().setAllowsRedraw(true);
		}

		/// <summary>
		/// Each update method is called in turn. The views, grid and units updates return early
		/// when their palette is hidden; the scale update always runs.
		/// </summary>
		public void updateAllPalettes()
		{
			updateViewsPalette();
			updateScalePalette();
            updateGridPalette();
			updateUnitsPalette();
		}

		/// <summary>
		/// Ignores the document's display name, so the window keeps the title that updateTitle
		/// sets.
		/// </summary>
		public override NSString windowTitleForDocumentDisplayName(NSString displayName)
		{
			return title();
		}

		/// <summary>
		/// With a current controller titled "Chair", the window reads "Controls (Chair)"; with none
		/// it reads "Controls". Synchronising afterwards pushes the stored title to the window.
		/// </summary>
		public override void updateTitle()
		{
            NSString newTitle;
			if(_currentController) newTitle = NSString.stringWithFormat("Controls ({0})", _currentController.title());
            else newTitle = (NSString)NameOfControlsWindow;
			this.setTitle(newTitle);
			this.synchronizeWindowTitleWithDocumentName();
		}

		/// <summary>
		/// Without a current controller, the stored title goes straight to the window instead of
		/// through the base synchronisation.
		/// </summary>
		public override void synchronizeWindowTitleWithDocumentName()
		{
            if(_currentController) base.synchronizeWindowTitleWithDocumentName();
            else window().setTitle(title());
        }

		public DesignerDocumentWindowController currentController()
		{
			return _currentController;
		}

		/// <summary>
		/// Acts only when the auto-tile preference is on. It walks all application windows from
		/// last to first and passes each one owned by a document window controller to this class's
		/// removeChildWindow. That method detaches the window and can also change the current
		/// controller.
		/// </summary>
		public virtual void orphanChildWindows()
		{
			if(DesignerPreferences.sharedPreferences().autoTileWindows())
			{
				System.Type windowController = typeof(DesignerDocumentWindowController);
				NSArray windows;
				int windowIndex;

				windows = NSApplication.NSApp.windows();
				windowIndex = windows.count();
				while(windowIndex-- > 0)
				{
					NSWindow childWindow = (NSWindow)windows.objectAtIndex(windowIndex);
					if(childWindow.windowController() != null && childWindow.windowController().isKindOfClass(windowController))
						removeChildWindow(childWindow);
				}
			}
		}

		/// <summary>
		/// The counterpart of orphanChildWindows. It applies the same preference check and window
		/// filter, and passes each matching window to this class's addChildWindow.
		/// </summary>
		public virtual void readoptChildWindows()
		{
			if(DesignerPreferences.sharedPreferences().autoTileWindows())
			{
				System.Type windowController = typeof(DesignerDocumentWindowController);
				NSArray windows;
				int windowIndex;

				windows = NSApplication.NSApp.windows();
				windowIndex = windows.count();
				while(windowIndex-- > 0)
				{
					NSWindow childWindow = (NSWindow)windows.objectAtIndex(windowIndex);
					if(childWindow.windowController() != null && childWindow.windowController().isKindOfClass(windowController))
						addChildWindow(childWindow);
				}
			}
		}

		/// <summary>
		/// Acts only when the auto-hide preference is on. Child windows are detached first, so
		/// ordering out the controls window does not take the document windows with it. Both the
		/// controls window and the inspector window are then hidden.
		/// </summary>
		public virtual void hideInspectorAndControls()
		{
			if(DesignerPreferences.sharedPreferences().autoHideInspectorAndControls())
			{
				DesignerInspectorController inspectorController = DesignerInspectorController.sharedInspectorController();
				NSWindow inspectorWindow = inspectorController.window();
				NSWindow controlWindow = window();
				orphanChildWindows();
				controlWindow.orderOut(this);
				inspectorWindow.orderOut(this);
			}
		}

		/// <summary>
		/// Does nothing while the controls window is visible. Otherwise it re-attaches children,
		/// then brings the inspector, the controls window and finally the current document window
		/// to the front, so the document ends up on top. It needs a current controller;
		/// setCurrentController calls it only with a non-null one.
		/// </summary>
		public virtual void revealInspectorAndControls()
		{
			NSWindow controlWindow = window();
			if(!controlWindow.isVisible())
			{
				DesignerInspectorController inspectorController = DesignerInspectorController.sharedInspectorController();
				NSWindow inspectorWindow = inspectorController.window();
				readoptChildWindows();
                inspectorWindow.orderFront(this);
				controlWindow.orderFront(this);
                currentController().window().orderFront(this);
			}
		}

		/// <summary>
		/// Changes nothing but the title when the same controller is passed again. A null
		/// controller hides the inspector and controls. Any other controller reveals them, adopts
		/// its document, points the document data at it, reloads the unit popups, refreshes every
		/// palette and the inspector, and posts an object-did-change notification. The title is
		/// updated in every case.
		/// </summary>
		public void setCurrentController(DesignerDocumentWindowController controller)
		{
			if(_currentController != controller)
			{
				DesignerInspectorController inspectorController = DesignerInspectorController.sharedInspectorController();
				NSWindow inspectorWindow = inspectorController.window();
				NSWindow controlWindow = window();
				DesignerDocument document = controller != null?(DesignerDocument)controller.document():null;

				if(controller != null) document = (DesignerDocument)controller.document();
				// Assigned before hide or reveal runs, because revealInspectorAndControls reads
				// currentController() to bring the new document window forward.
				_currentController = controller;
				if(controller == null )
				{
					hideInspectorAndControls();
				}
				else
				{
					revealInspectorAndControls();
					setDocument(document);
					if(document != null) document.documentData().setCurrentController(controller);
					setupUnitsManager();
					updateAllPalettes();
					inspectorController.updateCommonArea();
					inspectorController.updateColorsTab();
					NSNotificationCenter.defaultCenter().postNotificationName(Constants_DI.DesignerObjectDidChange, this);
				}
			}
			updateTitle();
		}

        /// <summary>
        /// Runs on every main-window change, as registered in setupNotifications. Windows not owned
        /// by a DesignerDocumentWindowController are ignored. A newly main document window becomes
        /// the current controller, and the controls window is ordered front. The loop at the end
        /// then re-enables redraw on every document window's view, including windows that did not
        /// change.
        /// </summary>
        public void documentWindowChanged(NSNotification notification)
        {
            NSString notificationName = notification.name();
            NSWindow notifyingWindow = (NSWindow)notification.object_();
            System.Type designerWindowController = typeof(DesignerDocumentWindowController);
            NSWindowController notifyingController = notifyingWindow.windowController();

            if(notifyingController && notifyingController.isKindOfClass(designerWindowController))
            {
                DesignerDocumentWindowController documentController = (DesignerDocumentWindowController)notifyingController;
                NSWindow controlWindow = window();
                NSArray windows = NSApplication.NSApp.windows();
                int windowIndex = windows.count();

                if(documentController != _currentController)
                {
                    if(DesignerPreferences.sharedPreferences().autoTileWindows()) {
                        // These are NSWindow's own child-window methods, not this class's
                        // overloads. Detaching and re-attaching with above-ordering puts the new
                        // main window at the top of the child list without changing the current
                        // controller here.
                        controlWindow.removeChildWindow(notifyingWindow);
                        controlWindow.addChildWindow(notifyingWindow,Definitions.NSWindowOrderingMode.NSWindowAbove);
                    }
                    setCurrentController(documentController);
                    controlWindow.orderFront(null);
                    updateViewsPalette();
                }

                while(windowIndex-- > 0)
                {
                    controlWindow = (NSWindow)windows.objectAtIndex(windowIndex);
                    notifyingController = controlWindow.windowController();
                    if(notifyingController && notifyingController.isKindOfClass(typeof(DesignerDocumentWindowController)))
                    {
                        documentController = (DesignerDocumentWindowController)notifyingController;
                        documentController.relevantView().setAllowsRedraw(true);
                    }
                }
            }
        }

        public void addChildWindow(NSWindow window)
        {
			if(DesignerPreferences.sharedPreferences().autoTileWindows())
            {
			}
        }

        /// <summary>
        /// Detaches the window from the controls window. If it belonged to the current controller,
        /// the last remaining child window becomes current; for example, with children A and B
        /// where B is removed, A becomes current. When no child is left, the controller becomes
        /// null, both programmable subviews are hidden and the inspector is cleared.
        /// </summary>
        public void removeChildWindow(NSWindow window)
        {
            DesignerDocumentWindowController controller = (DesignerDocumentWindowController)window.windowController();
            NSWindow controlWindow = this.window();

            controlWindow.removeChildWindow(window);
            if(_currentController == controller)
            {
                NSArray windows = controlWindow.childWindows();
                int windowIndex = windows.count();

                controller = windowIndex <= 0?null:(DesignerDocumentWindowController)((NSWindow)windows.objectAtIndex(windowIndex - 1)).windowController();
                setCurrentController(controller);
                if(controller == null)
                {
                    updateAllPalettes();
                    orientationsView.setIsVisible(false);
                    kerfSliderView.setIsVisible(false);
                    DesignerInspectorController.sharedInspectorController().updateAllData(null);
                }
            }
        }

		/// <summary>
		/// Needs a current controller; validateMenuItem disables this item otherwise. Controller
		/// state is saved through the document data before any window closes. The document's
		/// windows are then closed from last to first.
		/// </summary>
		public IBAction closeDesignMenuAction(NSObject sender)
		{
			DesignerDocument document = (DesignerDocument)_currentController.document();
			NSArray windowControllers = document.windowControllers();

			document.documentData().saveControllers();
			int windowControllerIndex= windowControllers.count();
			while(windowControllerIndex-- > 0)
			{
				NSWindowController windowController = (NSWindowController)windowControllers.objectAtIndex(windowControllerIndex);
				windowController.window().performClose(sender);
			}
			return null;
		}

		/// <summary>
		/// Same precondition as closeDesignMenuAction: validateMenuItem enables this only with a
		/// current controller.
		/// </summary>
		public IBAction closeWindowMenuAction(NSObject sender)
		{
			_currentController.window().performClose(sender);
			return null;
		}

		/// <summary>
		/// Registers two observers with any sender allowed. Main-window changes go to
		/// documentWindowChanged, and the cutting-diagram toggle notification goes to
		/// toggleShowsCuttingDiagram. dealloc removes both.
		/// </summary>
		public void setupNotifications()
		{
			NSNotificationCenter notificationCenter = NSNotificationCenter.defaultCenter();

			notificationCenter.addObserver(this,new Definitions.NotificationEvent(documentWindowChanged),
                Constants_NS.NSWindowDidBecomeMainNotification,null);
			notificationCenter.addObserver(this,new Definitions.NotificationEvent(toggleShowsCuttingDiagram),
                Constants_DI.DesignerToggleRefersToDiagramNotification, null);
		}

		/// <summary>
		/// The content view is swapped for controlView before the palettes are set up, because
		/// setupBanner shows or hides banners relative to controlView. The toolbar is attached
		/// before the banners are registered.
		/// </summary>
		public override void windowDidLoad()
		{
            NSWindow window = this.window();

            base.windowDidLoad();
            window.setAcceptsMouseMovedEvents(true);
			window.setMovableByWindowBackground(false);
			window.setContentView(controlView);
			setupNotifications();
            updateTitle();

			setupToolbar(window);
			setupControlPalettes();
		}

		/// <summary>
		/// Child windows whose controller reports position 'B' are re-tiled by the application
		/// controller. The flag passed is true only when the given controller is this one. Every
		/// child window must have a DesignerWindowController for the cast to succeed.
		/// </summary>
		public void adjustChildWindows(DesignerWindowController windowController)
		{
			NSWindow wnd = window();
			NSArray childWindows = wnd.childWindows();
			int childWindowIndex = childWindows.count();

			while(childWindowIndex-- > 0)
			{
				wnd = (NSWindow)childWindows.objectAtIndex(childWindowIndex);
				if(((DesignerWindowController)wnd.windowController()).position() == 'B')
					_applicationController.tileDocumentWindow(wnd,windowController != null && windowController.isEqualTo(this));
			}
		}

		/// <summary>
		/// With true, every visible document window is attached above the controls window; with
		/// false, all children are detached. It uses NSWindow's own methods directly, so the
		/// current controller is never changed here.
		/// </summary>
		public void updateDesignWindowsForChildStatus(bool childStatus)
		{
			NSWindow controlsWindow = window();
			if(childStatus)
			{
				System.Type windowController = typeof(DesignerDocumentWindowController);
				NSArray windows = NSApplication.NSApp.windows();
				int windowIndex = windows.count();
				
				while(windowIndex-- > 0)
				{
					NSWindow window = (NSWindow)windows.objectAtIndex(windowIndex);
					if(window.isVisible() && window.windowController() != null && window.windowController().isKindOfClass(windowController))
						controlsWindow.addChildWindow(window,Definitions.NSWindowOrderingMode.NSWindowAbove);
				}
			}
			else
			{
				NSArray windows = controlsWindow.childWindows();
				int windowIndex = windows.count();

				while(windowIndex-- > 0) controlsWindow.removeChildWindow((NSWindow)windows.objectAtIndex(windowIndex));
			}
		}

		/// <summary>
		/// Re-tiles around this window and then the child windows. toggleBanner calls this with a
		/// null notification, which is not read.
		/// </summary>
		public override void windowDidResize(NSNotification notification)
		{
			NSWindow childWindow = window();
			
			_applicationController.tileWindowsForWindow(childWindow,true);
			adjustChildWindows(this);
		}

		/// <summary>
		/// Re-tiles and snaps the moved window. After a 0.2 second delay it sends afterTheMove: to
		/// the inspector with a false argument.
		/// </summary>
		public void windowDidMove(NSNotification notification)
		{
			NSWindow window = this.window();
			NSNumber changedSelection = NSNumber.numberWithBool(false);

			_applicationController.tileWindowsForWindow(window,false);
			_applicationController.snapWindow(window, true);

			((NSObject)DesignerInspectorController.sharedInspectorController()).performSelector(new SEL("afterTheMove:"), changedSelection, 0.2);
		}

        /// <summary>
        /// The view type is '2', '3', 'M' or 'D', or a space when there is no viewing data.
        /// Zoom-related items need a current window showing 2D or 3D. Toggle items also get their
        /// checkmark from the viewing data and are disabled when there is none. Unknown actions are
        /// enabled.
        /// </summary>
        public override bool validateMenuItem(NSMenuItem item)
		{
			SEL action = item.action();
			NSString sTitle = item.title();
			DesignerViewingData viewingData_ = viewingData();
			DesignerGeometry geometry_ = geometry();
			char viewType = viewingData_?viewingData_.viewType():' ';
			bool is3DRendering = (viewType == '3');
			bool is2DRendering = (viewType == '2');
			bool windowAvailable = _currentController != null;
			bool enableZoomingMenu = windowAvailable && (is2DRendering || is3DRendering);

			// Both close actions dereference the current controller, so they are enabled only when
			// one exists.
			if((action == new SEL("closeWindowMenuAction:")) || (action == new SEL("closeDesignMenuAction:")))
				return _currentController != null;

			//Zooming Menu
			else if((action == new SEL("zoomOutMenuAction:")) || (action == new SEL("zoomInMenuAction:")))
				return enableZoomingMenu;

			else if(action == new SEL("moveOriginToCenterAction:"))
				return enableZoomingMenu && !geometry_.offset3DToOriginIsZero();
			
			else if(action == new SEL("showsOriginMenuAction:"))
			{
				if(viewingData_ != null)
				{
					item.setState(viewingData_.showsOrigin()?1:0);
					return enableZoomingMenu;
				}
				return false;
			}
			
			else if(action == new SEL("showsCoarseGridMenuAction:"))
			{
				if(viewingData_ != null)
				{
					item.setState(viewingData_.showsCoarseGrid()?1:0);
					return enableZoomingMenu;
				}
				return false;
			}
			
			else if(action == new SEL("showsFineGridMenuAction:"))
			{
				if(viewingData_ != null)
				{
					item.setState(viewingData_.showsFineGrid()?1:0);
					return enableZoomingMenu;
				}
				return false;
			}

			else if(action == new SEL("showsNamesCheckboxAction:"))
			{
				if(viewingData_ != null)
				{
					item.setState(viewingData_.showsNames()?1:0);
					return enableZoomingMenu;
				}
				return false;
			}

			else if(action == new SEL("showsAllDimensionsCheckboxAction:"))
			{
				if(viewingData_ != null)
				{
					item.setState(viewingData_.showsDimensions()?1:0);
					return enableZoomingMenu;
				}
				return false;
			}

			else if(action == new SEL("changeViewMenuItemAction:"))
			{
				// View changes are disabled while the cutting diagram is shown. Otherwise the item
				// whose title parses to the current orientation is checked and disabled, since
				// choosing it again would change nothing.
				if(viewingData_ != null && viewingData_.showsCuttingDiagram()) return false;
				char orientation = DesignerGeometry.orientationFromString(sTitle);
				bool state = false;
				if(geometry_ != null) state = geometry_.orientation() == orientation;

				item.setState(state?1:0);
				return enableZoomingMenu && !state;
			}

			else if(action == new SEL("selectRenderingModeMenuAction:"))
			{
				// Checks the item whose title matches the current view type, such as view type '3'
				// with title "3D", and disables it. The other modes stay enabled whenever a window
				// is current.
				bool isMaterials = viewType == 'M';
				bool isDetails = viewType == 'D';
				bool is3DTitle = sTitle.isEqualToString(ThreeD);
				bool is2DTitle = sTitle.isEqualToString(twoD);
				bool isMaterialsTitle = sTitle.isEqualToString(Materials);
				bool isDetailsTitle = sTitle.isEqualToString(Details);
				bool isChecked = is3DRendering && is3DTitle || is2DRendering && is2DTitle ||
					isMaterials && isMaterialsTitle || isDetails && isDetailsTitle;

				item.setState(isChecked?1:0);
				return windowAvailable && !isChecked;
			}
			else return true;
		}

		/// <summary>
		/// Sums the frame heights of the visible banners only. For example, visible views at 120
		/// and scale at 80 with units and grid hidden gives 200.
		/// </summary>
		public double heightOfVisiblePalettes()
		{
			int paletteIndex = _palettes.count();
			double result = 0;

			while(paletteIndex-- > 0)
			{
				DesignerInformationView view = (DesignerInformationView)_palettes.objectAtIndex(paletteIndex);
				if(view.isVisible()) result += view.frame().size.height;
			}
			return result;
		}

		/// <summary>
		/// Walks from the given index toward 0 and returns the first visible banner, or null if all
		/// are hidden. With units (0) visible and grid (1) hidden, index 1 yields the units banner.
		/// </summary>
		public DesignerInformationView equalOrHigherVisibleView(int index)
		{
			while(index >= 0)
			{
				DesignerInformationView view = (DesignerInformationView)_palettes.objectAtIndex(index--);
				if(view.isVisible()) return view;
			}
			return null;
		}

		public void relayoutBanners()
		{
		}

		public void updateVisibilityOfView(DesignerInformationView view, NSView superView)
		{
		}

		/// <summary>
		/// Appends to _palettes, so the call order fixes each banner's index. The order argument is
		/// stored on the banner itself.
		/// </summary>
		public void setupBanner(DesignerInformationView banner, int order, bool isVisible)
		{
			_palettes.addObject(banner);
			banner.setIsVisible(isVisible);
			banner.setOrder(order);
			updateVisibilityOfView(banner,controlView);
		}

		/// <summary>
		/// Writes each palette's visibility under the same keys that initialize registered, so the
		/// next launch restores them.
		/// </summary>
		public virtual void saveBannerStateInUserDefaults()
		{
			NSUserDefaults defaults = NSUserDefaults.standardUserDefaults();

			defaults.setBool(unitsPalette.isVisible(),"BannerUnitsPaletteIsVisible");
			defaults.setBool(gridPalette.isVisible(),"BannerGridPaletteIsVisible");
			defaults.setBool(viewsPalette.isVisible(),"BannerViewsPaletteIsVisible");
			defaults.setBool(scalePalette.isVisible(),"BannerScalePaletteIsVisible");
		}

		/// <summary>
		/// Orders 0 to 3 match the indices in _palettes because the banners are appended in this
		/// same sequence.
		/// </summary>
		public void setupControlPalettes()
		{
			NSUserDefaults defaults = NSUserDefaults.standardUserDefaults();

			setupBanner(unitsPalette,0,defaults.boolForKey("BannerUnitsPaletteIsVisible"));
			setupBanner(gridPalette,1,defaults.boolForKey("BannerGridPaletteIsVisible"));
			setupBanner(viewsPalette,2,defaults.boolForKey("BannerViewsPaletteIsVisible"));
			setupBanner(scalePalette,3,defaults.boolForKey("BannerScalePaletteIsVisible"));
			relayoutBanners();
		}

		/// <summary>
		/// After the visibility flips, the layout and window tiling are redone. Then only the
		/// toggled palette is refreshed: update methods skip hidden palettes, so a palette that
		/// just became visible may hold stale values. The new state is saved at the end.
		/// </summary>
		public void toggleBanner(DesignerInformationView banner)
		{
			banner.setFrameOrigin(Methods_NS.NSMakePoint(0, -1000)); // Forces redisplay
			NSWindow window = this.window();

			banner.toggleVisibility();
			updateVisibilityOfView(banner,controlView);
			relayoutBanners();
			this.windowDidResize(null);
			if(banner == unitsPalette) updateUnitsPalette();
			else if(banner == viewsPalette) updateViewsPalette();
			else if(banner == gridPalette) updateGridPalette();
			else if(banner == scalePalette) updateScalePalette();
			saveBannerStateInUserDefaults();
		}

        public void toggleUnitsPalette(NSObject sender)
		{
			toggleBanner(unitsPalette);
		}
		
		public void toggleGridPalette(NSObject sender)
		{
			toggleBanner(gridPalette);
		}
		
		public void toggleViewsPalette(NSObject sender)
		{
			toggleBanner(viewsPalette);
		}

		public void toggleScalePalette(NSObject sender)
		{
			toggleBanner(scalePalette);
		}

        /// <summary>
        /// Allows user customisation with configuration autosaved under the toolbar identifier and
        /// icon-only display. Items come from this controller acting as delegate, through toolbar
        /// and the two identifier lists.
        /// </summary>
        public void setupToolbar(NSWindow window)
		{
            NSToolbar toolbar = new NSToolbar().initWithIdentifier(DesignerControlsToolbarIdentifier);

            toolbar.setAllowsUserCustomization(true);
			toolbar.setAutosavesConfiguration(true);
			toolbar.setDisplayMode(Definitions.NSToolbarDisplayMode.NSToolbarDisplayModeIconOnly);
            toolbar.setDelegate(this);
            window.setToolbar(toolbar);
        }

		/// <summary>
		/// Updates every toolbar item whose identifier matches, so duplicate items all receive the
		/// new label, tooltip and image.
		/// </summary>
		public void setLabel(NSString label, NSString toolTip, NSString image, NSString identifier)
		{
            NSToolbar toolbar = window().toolbar();
            NSArray items = toolbar.items();
			int itemIndex = items.count();
			while(itemIndex-- > 0)
			{
                NSToolbarItem item = (NSToolbarItem)items.objectAtIndex(itemIndex);
                if(identifier.isEqualTo(item.itemIdentifier()))
				{
					item.setLabel(label);
                    item.setToolTip(toolTip);
                    item.setImage(NSImage.imageNamed(image));
                }
			}
		}

        public NSToolbarItem newToolBarItem(NSString identifier, NSString label, NSString paletteLabel, NSString toolTip, NSString image, NSObject target, SEL action)
        {
            NSToolbarItem item = (NSToolbarItem)new NSToolbarItem().initWithItemIdentifier(identifier);

            item.setLabel(label);
			item.setPaletteLabel(paletteLabel);
            item.setToolTip(toolTip);
            item.setImage(NSImage.imageNamed(image));
            item.setTarget(target);
            item.setAction(action);
            return item;
        }

        /// <summary>
        /// Save targets the application controller's saveDocument:, while Zoom and Views toggle
        /// palettes on this controller. The standard print, separator, space and customise
        /// identifiers are supplied by the toolbar itself; any other identifier yields null.
        /// </summary>
        public NSToolbarItem toolbar(NSToolbar toolbar, NSString identifier, bool willBeInserted)
		{
            if(identifier.isEqual(SaveDocToolbarItemIdentifier))
                return newToolBarItem(SaveDocToolbarItemIdentifier, 
					NSObject.ns("Save"), NSObject.ns("Save"), NSObject.ns("Save Your Document"), NSObject.ns("SaveDocument"), 
					_applicationController,new SEL("saveDocument:"));
            else if(identifier.isEqual(ZoomToolbarItemIdentifier))
                return newToolBarItem(ZoomToolbarItemIdentifier, 
					NSObject.ns("Scale"), NSObject.ns("Scale"), NSObject.ns("Show Scale Palette"), NSObject.ns("Zoom"),
					this,new SEL("toggleScalePalette:"));
            else if(identifier.isEqual(ViewsToolbarItemIdentifier))
                return newToolBarItem(ViewsToolbarItemIdentifier, 
					NSObject.ns("Views"), NSObject.ns("Views"), NSObject.ns("Show Views Palette"), NSObject.ns("Views"), 
					this,new SEL("toggleViewsPalette:"));
            else
                return null;
		}

        /// <summary>
        /// The default toolbar in left-to-right order, null-terminated.
        /// </summary>
        public NSArray toolbarDefaultItemIdentifiers(NSToolbar toolbar)
		{
			return NSArray.arrayWithObjects(
				SaveDocToolbarItemIdentifier,
				Constants_NS.NSToolbarPrintItemIdentifier,
				Constants_NS.NSToolbarSeparatorItemIdentifier,
				ViewsToolbarItemIdentifier,
				ZoomToolbarItemIdentifier,
				GridToolbarItemIdentifier,
				UnitsToolbarItemIdentifier,
				Constants_NS.NSToolbarFlexibleSpaceItemIdentifier,
				Constants_NS.NSToolbarCustomizeToolbarItemIdentifier,
				null);
		}

        public NSArray toolbarAllowedItemIdentifiers(NSToolbar toolbar)
		{
			return NSArray.arrayWithObjects(
				SaveDocToolbarItemIdentifier,
				Constants_NS.NSToolbarPrintItemIdentifier,
				Constants_NS.NSToolbarCustomizeToolbarItemIdentifier,
				Constants_NS.NSToolbarFlexibleSpaceItemIdentifier,
				Constants_NS.NSToolbarSpaceItemIdentifier,
				Constants_NS.NSToolbarSeparatorItemIdentifier,
				ZoomToolbarItemIdentifier,
				ViewsToolbarItemIdentifier,
				GridToolbarItemIdentifier,
				UnitsToolbarItemIdentifier,
				null);
		}

		/// <summary>
		/// Save is enabled only with a valid license and an attached document that has unsaved
		/// edits. Print needs a valid license and at least one open document. Every other item
		/// stays enabled.
		/// </summary>
		public override bool validateToolbarItem(NSToolbarItem toolbarItem)
		{
			NSDocumentController documentController = NSDocumentController.sharedDocumentController();
			NSString itemIdentifier = toolbarItem.itemIdentifier();
			bool licenseIsValid = DesignerLicensesManager.activeLicenseIsValid();

			if(itemIdentifier.isEqual(SaveDocToolbarItemIdentifier)) return licenseIsValid && document() != null && document().isDocumentEdited();
			else if(itemIdentifier.isEqual(Constants_NS.NSToolbarPrintItemIdentifier))
				return licenseIsValid && documentController != null && documentController.documents().count() != 0;
			else return true;
		}

		/// <summary>
		/// Returns without touching controls when the palette is hidden. cuttingDiagramAvailable is
		/// true for 2D or 3D views only. Each checkbox is forced off when that is false, and the
		/// short-circuit means viewingData_ is read only when a 2D or 3D window exists.
		/// </summary>
		public void updateViewsPalette()
		{
            if(viewsPalette.isVisible())
			{
				IDesignerRenderingProtocol currentView = _currentController == null?null:_currentController.relevantView();
				DesignerViewingData viewingData_ = viewingData();
				DesignerGeometry geometry_ = geometry();
				DesignerGroup docObject = currentView == null?null:currentView.rootObject();
				// Row 0 of the performance matrix means not hasty, or no view; row 1 means hasty.
				// The selection is made below.
				int hasty = currentView == null?0:(currentView.isHasty()?1:0);
				char viewType = viewingData_ == null?' ':viewingData_.viewType();
				bool windowAvailable = _currentController != null;
				// True only when a view exists and its root object holds no graphics; the fit
				// button is then disabled.
				bool hasNoObjects = currentView != null && currentView.rootObject().graphics().count() < 1;
				bool enableObjectSnap = DesignerPreferences.sharedPreferences().objectSnapEnabled();
				// The && short-circuit keeps the document object, view and geometry from being
				// dereferenced when no window is current.
				bool centerButtonEnabled = windowAvailable && !docObject.isCenteredForThisView(currentView);
				bool fitButtonEnabled = windowAvailable && !currentView.fitsObjectsAll(true);
				bool originButtonEnabled = windowAvailable && !geometry_.offset3DToOriginIsZero();
				bool is2D = windowAvailable && viewType == '2';
				bool is3D = windowAvailable && viewType == '3';
				bool cuttingDiagramAvailable = is2D || is3D;

				// Refreshed first, so the orientation and kerf subviews agree with the checkbox
				// states set below.
				updateProgrammableView();
				((NSControl)fitDesignInWindowButton).setEnabled(cuttingDiagramAvailable && fitButtonEnabled && !hasNoObjects);
				((NSControl)centerDocumentObjectButton).setEnabled(cuttingDiagramAvailable && centerButtonEnabled);
				((NSControl)moveOriginToCenterButton).setEnabled(cuttingDiagramAvailable && originButtonEnabled);
				((NSControl)performanceMatrix).setEnabled(is2D);
				performanceMatrix.selectCellAtRow(hasty,0);
				((NSControl)fisheyeSlider).setEnabled(is3D);
				if(geometry_ != null) ((NSControl)fisheyeSlider).setDoubleValue(geometry_.perspectivity());
				((NSControl)transparencySlider).setEnabled(cuttingDiagramAvailable);
				// The slider shows transparency, not opacity; opacity 0.75 shows as 0.25.
				// transparencySliderAction inverts it back.
				if(viewingData_ != null) ((NSControl)transparencySlider).setDoubleValue(1 - viewingData_.opacity());
				((NSControl)showsHiddenCheckbox).setEnabled(cuttingDiagramAvailable);
                showsHiddenCheckbox.setState(!cuttingDiagramAvailable || !viewingData_.showsHiddenDimensions()?
					Definitions.eButtonStates.NSOffState:Definitions.eButtonStates.NSOnState);
                ((NSControl)showsOriginCheckbox).setEnabled(cuttingDiagramAvailable);
                showsOriginCheckbox.setState(!cuttingDiagramAvailable || !viewingData_.showsOrigin()?
					Definitions.eButtonStates.NSOffState:Definitions.eButtonStates.NSOnState);
                ((NSControl)showsAllDimensionsCheckbox).setEnabled(cuttingDiagramAvailable);
                showsAllDimensionsCheckbox.setState(!cuttingDiagramAvailable  || !viewingData_.showsDimensions()?
					Definitions.eButtonStates.NSOffState:Definitions.eButtonStates.NSOnState);
				((NSControl)showsNamesCheckbox).setEnabled(cuttingDiagramAvailable);
				showsNamesCheckbox.setState(!cuttingDiagramAvailable || !viewingData_.showsNames()?
					Definitions.eButtonStates.NSOffState:Definitions.eButtonStates.NSOnState);
				((NSControl)showsPrintAreaCheckbox).setEnabled(cuttingDiagramAvailable);
				showsPrintAreaCheckbox.setState(!cuttingDiagramAvailable || !viewingData_.showsPrintArea()?
					Definitions.eButtonStates.NSOffState:Definitions.eButtonStates.NSOnState);
				((NSControl)showsCoarseGridCheckbox).setEnabled(cuttingDiagramAvailable);
				showsCoarseGridCheckbox.setState(!cuttingDiagramAvailable || !viewingData_.showsCoarseGrid()?
					Definitions.eButtonStates.NSOffState:Definitions.eButtonStates.NSOnState);
				((NSControl)showsFineGridCheckbox).setEnabled(cuttingDiagramAvailable);
				showsFineGridCheckbox.setState(!cuttingDiagramAvailable || !viewingData_.showsFineGrid()?
					Definitions.eButtonStates.NSOffState:Definitions.eButtonStates.NSOnState);
				((NSControl)snapsToGridCheckbox).setEnabled(cuttingDiagramAvailable);
				snapsToGridCheckbox.setState(!cuttingDiagramAvailable || !viewingData_.snapsToGrid()?
					Definitions.eButtonStates.NSOffState:Definitions.eButtonStates.NSOnState);
				((NSControl)snapsToObjectsCheckbox).setEnabled(cuttingDiagramAvailable);
				snapsToObjectsCheckbox.setState(!cuttingDiagramAvailable || !enableObjectSnap?
					Definitions.eButtonStates.NSOffState:Definitions.eButtonStates.NSOnState);
				// The document object's own visibility, which showsDocumentObjectCheckboxAction toggles.
				((NSControl)showsDocumentObjectCheckbox).setEnabled(cuttingDiagramAvailable);
				showsDocumentObjectCheckbox.setState(!cuttingDiagramAvailable || !documentData().documentObject().isVisible()?
					Definitions.eButtonStates.NSOffState:Definitions.eButtonStates.NSOnState);
			}
		}

		/// <summary>
		/// Toggles grid snapping on the current view's data and refreshes the palette. The undo
		/// record passes the sender back to this controller, and the undo action is named.
		/// </summary>
		public IBAction snapsToGridMenuAction(NSObject sender)
		{
			NSUndoManager undoManager = this.undoManager();

			if(viewingData()) viewingData().toggleSnapsToGrid();
			updateViewsPalette();
			if(undoManager)
			{
				undoManager.prepareWithInvocationTarget(this,sender);
				undoManager.setActionName(Methods_NS.NSLocalizedStringFromTable("Grid Snap", Constants_DI.UndoStrings,null));
			}
			return null;
		}

		/// <summary>
		/// Toggles the application-wide object-snap preference rather than per-view data. It posts
		/// a preference-changed notification so other observers pick up the new value.
		/// </summary>
		public IBAction snapsToObjectsCheckboxAction(NSObject sender)
		{
			NSUndoManager undoManager = this.undoManager();

			if(undoManager != null)	undoManager.prepareWithInvocationTarget(this,sender);
			if(DesignerPreferences.sharedPreferences()) DesignerPreferences.sharedPreferences().toggleObjectSnapEnabled();
			updateViewsPalette();
			NSNotificationCenter.defaultCenter().postNotificationName(Constants_DI.DesignerPreferenceDidChange,this);
			if(undoManager != null) undoManager.setActionName(
				Methods_NS.NSLocalizedStringFromTable("Toggle Smart Snap", Constants_DI.UndoStrings,null));
			return null;
		}

		/// <summary>
		/// Needs a document with an undo manager. It flips the visibility of the root document
		/// object, which is the value the views palette checkbox reads.
		/// </summary>
		public IBAction showsDocumentObjectCheckboxAction(NSObject sender)
		{
			DesignerDocument document = (DesignerDocument)this.document();
			DesignerGroup docObject = document.documentData().documentObject();
			NSUndoManager undoManager = document.undoManager();

			docObject.setIsVisible(!docObject.isVisible());
			documentData().setAllowsRedraw(true);
			updateViewsPalette();
			undoManager.prepareWithInvocationTarget(this,sender);
			undoManager.setActionName(Methods_NS.NSLocalizedStringFromTable("Show Document Object",Constants_DI.UndoStrings,null));
			return null;
		}

        /// <summary>
        /// True only when geometry exists, perspective is exactly 0 and the geometry is flagged
        /// exact, so any perspective makes the scale inexact.
        /// </summary>
        public virtual bool scaleIsExact()
        {
			bool result = false;
			DesignerGeometry geometry_ = geometry();

			if(geometry_ != null) result = (geometry_.perspectivity() == 0) && geometry_.scaleIsExact();
			return result;
        }

        /// <summary>
        /// When the scale is exact, the zoom factor is snapped to the fine zoom factor the units
        /// manager finds nearest, and the 2D origin is recomputed. The exactness flag is returned;
        /// updateFineGridLinesPerUnit uses it to decide whether a zoom refresh is needed.
        /// </summary>
        public virtual bool adjustForExactScaling()
        {
            double fineZoomFactor = 0;
            DesignerGeometry geometry_ = geometry();
            bool isExact = scaleIsExact();

            if(isExact)
            {
                if(unitsManager() != null && geometry_ != null) fineZoomFactor = unitsManager().fineZoomFactorNearestTo(geometry_.zoomFactor());
                if(geometry_ != null) geometry_.setZoomFactor(fineZoomFactor);
                if(documentData() != null) documentData().updateOrigin2D();
            }
            return isExact;
        }

		/// <summary>
		/// Captures the old opacity for undo, which stays 0 when there is no viewing data. It
		/// applies the new opacity and invalidates the whole graphic by passing null.
		/// </summary>
		public void adjustOpacity(double opacity)
		{
			double past = 0;
			DesignerViewingData viewData = null;

			if(_currentController != null) viewData = _currentController.viewingData();
			if(viewData)
			{
				past = viewData.opacity();
				viewData.setOpacity(opacity);
			}
			if(_currentController)  _currentController.invalidateGraphic(null);
			updateViewsPalette();
			if(undoManager()) undoManager().prepareWithInvocationTarget(this,past);
		}

		public IBAction transparencySliderAction(NSObject sender)
		{
			// The slider holds transparency, so a value of 0.3 becomes opacity 0.7.
			double value = 1 - ((NSSlider)sender).doubleValue();
			adjustOpacity(value);
			if(undoManager()) undoManager().setActionName(
				Methods_NS.NSLocalizedStringFromTable("Set Opacity",Constants_DI.UndoStrings,null));
			return null;
		}

		/// <summary>
		/// The change applies only to 3D views; both palettes are refreshed before and after. A
		/// non-zero perspective makes scaleIsExact false, so adjustForExactScaling then leaves the
		/// zoom untouched. The old perspective is recorded for undo.
		/// </summary>
		public void adjustPerspectivity(double perspectivity)
		{
            updateViewsPalette();
            updateScalePalette();
			if(relevantView() != null && relevantView().is3DView())
			{
				DesignerGeometry geometry_ = geometry();
				double past = geometry_.perspectivity();

                if(geometry_ != null) geometry_.setPerspectivity(perspectivity);
                adjustForExactScaling();
				if(_currentController) _currentController.invalidateGraphic(null);
				if(undoManager() != null) undoManager().prepareWithInvocationTarget(this,past);
			}
            updateViewsPalette();
            updateScalePalette();
		}

		public IBAction fisheyeSliderAction(NSObject sender)
		{
			// The slider's value is used directly as the perspective amount, with no inversion.
			double value = ((NSSlider)sender).floatValue();
			adjustPerspectivity(value);
			if(undoManager()) undoManager().setActionName(
				Methods_NS.NSLocalizedStringFromTable("Adjust Perspective",Constants_DI.UndoStrings,null));
			return null;
		}

		/// <summary>
		/// Toggles the fine grid and forces the document to redraw, then records undo with the
		/// sender.
		/// </summary>
		public IBAction showsFineGridMenuAction(NSObject sender)
		{
			NSUndoManager undoManager = this.undoManager();

			if(viewingData() != null) viewingData().toggleShowsFineGrid();
			updateViewsPalette();
            if(documentData()) documentData().setAllowsRedraw(true);
			if(undoManager != null)
			{
				undoManager.prepareWithInvocationTarget(this,sender);
				undoManager.setActionName(Methods_NS.NSLocalizedStringFromTable("Resolution Grid", Constants_DI.UndoStrings,null));
			}
			return null;
		}

		/// <summary>
		/// Same pattern as the fine grid toggle, for the coarse grid.
		/// </summary>
		public IBAction showsCoarseGridMenuAction(NSObject sender)
		{
			NSUndoManager undoManager = this.undoManager();

			if(viewingData() != null) viewingData().toggleShowsCoarseGrid();
			updateViewsPalette();
            if(documentData() != null) documentData().setAllowsRedraw(true);
            if(undoManager != null)
			{
				undoManager.prepareWithInvocationTarget(this,sender);
				undoManager.setActionName(Methods_NS.NSLocalizedStringFromTable("Coarse Grid", Constants_DI.UndoStrings,null));
			}
			return null;
		}

		public IBAction fitDesignInWindowButtonAction(NSObject sender)
		{
			// Passing true fits all objects into the view; fitSelectedObjectsMenuAction passes
			// false for the selection only.
			if(_currentController != null) _currentController.relevantView().fitObjectsAll(true);
            if(document() != null) document().undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable("Center Document", Constants_DI.UndoStrings, null));
			return null;
		}

		public IBAction centerDocumentObjectButtonAction(NSObject sender)
		{
			DesignerDocument document = (DesignerDocument)this.document();
			// The undo action is named only when centering reports that something moved.
			if(document != null && _currentController != null && document.documentData().centerObjectsAll(true,_currentController.relevantView()))
				document.undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable("Center Document", Constants_DI.UndoStrings, null));
			return null;
		}

		public IBAction centerAllObjectsMenuAction(NSObject sender)
		{
			DesignerDocument document = (DesignerDocument)this.document();
			// The first argument picks all objects (true) or the selected ones (false). Both this
			// method and the next need a document and a current controller.
			if(document.documentData().centerObjectsAll(true,_currentController.relevantView()))
				document.undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable("Center All Objects", Constants_DI.UndoStrings, null));
			return null;
		}
		
		public IBAction centerSelectedObjectsMenuAction(NSObject sender)
		{
			DesignerDocument document = (DesignerDocument)this.document();
			if(document.documentData().centerObjectsAll(false,_currentController.relevantView()))
				document.undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable("Center Selected Objects", Constants_DI.UndoStrings, null));
			return null;
		}

		public IBAction fitSelectedObjectsMenuAction(NSObject sender)
		{
			// Needs a current controller and a document; only the selected objects are fitted.
			_currentController.relevantView().fitObjectsAll(false);
			document().undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable("Center Selected Objects", Constants_DI.UndoStrings, null));
			return null;
		}

		/// <summary>
		/// Copies the old origin for undo before overwriting it, then recomputes the 2D origin and
		/// marks the 2D bounds for update. It releases the passed point after use, so callers hand
		/// over a point they own. Without geometry nothing changes.
		/// </summary>
		public void moveOriginTo(ThreeDPoint origin)
		{
			DesignerGeometry geometry_ = geometry();
			DesignerDocumentData documentData_ = documentData();

			if(geometry_ != null)
			{
				ThreeDPoint past = (ThreeDPoint)geometry_.offset3DToOrigin().copy();
				undoManager().prepareWithInvocationTarget(this,past);
				geometry_.setOffset3DToOrigin(origin);
				documentData_.updateOrigin2D();
                documentData_.set2DBoundsNeedUpdating(true,true,false);
                origin.release();
				updateFrameForCurrentView();
				updateViewsPalette();
				updateScalePalette();
			}
		}

		public IBAction moveOriginToCenterAction(NSObject sender)
		{
			// Creates a new point placed at the centre and hands ownership to moveOriginTo, which
			// releases it.
			moveOriginTo((ThreeDPoint)DesignerAttributeVector.newWithIdentifier(typeof(ThreeDPoint),Enums.ePointFrom.ePointCenter,'v'));
			if(undoManager() != null) undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable("Center Origin", Constants_DI.UndoStrings, null));
			return null;
		}

		/// <summary>
		/// Toggles name labels and forces a redraw; the undo record carries null rather than the
		/// sender.
		/// </summary>
		public IBAction showsNamesCheckboxAction(NSObject sender)
		{
			NSUndoManager undoManager = this.undoManager();

			if(viewingData()) viewingData().toggleShowsNames();
			updateViewsPalette();
			if(documentData()) documentData().setAllowsRedraw(true);
			if(undoManager != null) 
			{
				undoManager.prepareWithInvocationTarget(this,null);
				undoManager.setActionName(Methods_NS.NSLocalizedStringFromTable("Names", Constants_DI.UndoStrings,null));
			}
			return null;
		}

		/// <summary>
		/// Same pattern for the print-area margin.
		/// </summary>
		public IBAction showsPrintAreaCheckboxAction(NSObject sender)
		{
			NSUndoManager undoManager = this.undoManager();

			if(viewingData() != null) viewingData().toggleShowsPrintArea();
			updateViewsPalette();
			if(documentData() != null) documentData().setAllowsRedraw(true);
			if(undoManager != null)
			{
				undoManager.prepareWithInvocationTarget(this,null);
				undoManager.setActionName(Methods_NS.NSLocalizedStringFromTable("Print Margin", Constants_DI.UndoStrings,null));
			}
			return null;
		}

		/// <summary>
		/// Uses the document's own undo manager when a document is attached. Dimensions change the
		/// drawing's 2D extent, so the bounds are marked for update.
		/// </summary>
		public IBAction showsAllDimensionsCheckboxAction(NSObject sender)
		{
			NSUndoManager undoManager = null;
			DesignerDocument document = null;
			if(this.document()) 
			{
				document = (DesignerDocument)this.document();
				undoManager = document.undoManager();
			}

			if(viewingData()) viewingData().toggleShowsDimensions();
			updateViewsPalette();
			updateFrameForCurrentView();
			if(document != null) document.documentData().set2DBoundsNeedUpdating(true,true,false);
            if(undoManager != null)
			{
				undoManager.prepareWithInvocationTarget(this,null);
				undoManager.setActionName(Methods_NS.NSLocalizedStringFromTable("Dimensions", Constants_DI.UndoStrings,null));
			}
			return null;
		}

		/// <summary>
		/// Sets hidden dimensions and invisible objects to the same flag, marks the 2D bounds for
		/// update, and posts dimension and object changes. The undo record carries the opposite
		/// flag.
		/// </summary>
		public void revealHidden(bool revealHidden)
		{
			DesignerViewingData viewingData_ = viewingData();
			DesignerDocument document = (DesignerDocument)this.document();

			if(viewingData_)
			{
				viewingData_.setShowsHiddenDimensions(revealHidden);
				viewingData_.setShowsInvisibleObjects(revealHidden);
			}
			if(document) 
			{
				document.documentData().set2DBoundsNeedUpdating(true,true,false);
				updateFrameForCurrentView();
			}
			NSNotificationCenter.defaultCenter().postNotificationName(Constants_DI.DesignerDimensionsDidChange, this);
			NSNotificationCenter.defaultCenter().postNotificationName(Constants_DI.DesignerObjectDidChange,this);
			updateViewsPalette();
			if(document && document.undoManager())
			{
				document.undoManager().prepareWithInvocationTarget(this,!revealHidden);
			}
		}

		public IBAction showsHiddenCheckboxAction(NSObject sender)
		{
			// The checkbox state after the click is the requested new value.
			revealHidden(((NSButton)sender).state() == Definitions.eButtonStates.NSOnState);
			if(undoManager()) undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable("Hidden", Constants_DI.UndoStrings, null));
			return null;
		}

		/// <summary>
		/// Chooses one of three layouts. When the view is neither 2D nor 3D, both subviews are
		/// hidden. A 2D view showing the cutting diagram gets the kerf slider, and any other 2D or
		/// 3D view gets the orientation matrix. The cutting-diagram checkbox is forced off and
		/// disabled for 3D.
		/// </summary>
		public void updateProgrammableView()
		{
			DesignerViewingData viewData = viewingData();
			DesignerGeometry geometry_ = _currentController != null?_currentController.relevantView().geometry():null;
			int orientationIndex = DesignerFace.indexOfFace(geometry_ != null?geometry_.orientation():' ');
			char viewType = viewData != null?viewData.viewType():' ';
			bool windowAvailable = _currentController != null;
			bool showsCuttingDiagram = viewData != null?viewData.showsCuttingDiagram():false;
			bool is2D = windowAvailable && viewType == '2';
			bool is3D = windowAvailable && viewType == '3';

			if(!is2D && !is3D)
			{
                orientationsView.setIsVisible(false);
                kerfSliderView.setIsVisible(false);
			}
			else if(showsCuttingDiagram && !is3D)
			{
				DesignerUnitsManager unitsManager_ = unitsManager();
				// Unit type 1 being selected is treated as metric; this picks the kerf range
				// labels, slider limits, tick count and formatter.
				bool isMetric = unitsManager_.selectedUnitType(1);
				double pastKerf = unitsManager_.sawKerf();
				DesignerMeasurementFormatter kerfFormatter = isMetric?_metricFormatter:_americanFormatter;

                kerfSliderView.setIsVisible(true);
                orientationsView.setIsVisible(false);
				sawKerfMinimumTextField.setStringValue(isMetric?metricMinimum:americanMinimum);
				sawKerfMaximumTextField.setStringValue(isMetric?metricMaximum:americanMaximum);
				sawKerfSlider.setMinValue(isMetric?2.834646f:4.5f);
				sawKerfSlider.setMaxValue(isMetric?28.34646f:27f);
				sawKerfSlider.setNumberOfTickMarks(isMetric?19:21);
				// Snaps the stored kerf to the nearest tick and writes it back to the units
				// manager, so afterwards the stored kerf always equals a tick value.
				pastKerf = sawKerfSlider.closestTickMarkValueToValue(pastKerf);
				sawKerfSlider.setFloatValue((float)pastKerf);
				unitsManager_.setSawKerf(pastKerf);
				sawKerfTextField.setStringValue(kerfFormatter.format(pastKerf,false,true));
			}
			else
			{
				//Handle Orientation Matrix
				orientationsView.setIsVisible(true);
				((NSControl)orientation2DMatrix).setEnabled(is2D && !showsCuttingDiagram || is3D);
				// A face index is laid out two rows high: row = index % 2 and column = index / 2.
				// Index 3 selects row 1, column 1, and index 4 selects row 0, column 2.
				orientation2DMatrix.selectCellAtRow(orientationIndex % 2, orientationIndex / 2);
                kerfSliderView.setIsVisible(false);
			}
			// Re-applied after the visibility flags change so the programmable view shows the
			// correct subview.
			updateVisibilityOfView(orientationsView,programmableView);
			updateVisibilityOfView(kerfSliderView,programmableView);
			//Handle Cutting Diagram Checkbox
			showsCuttingDiagramCheckbox.setState(is3D?false:showsCuttingDiagram);
			((NSControl)showsCuttingDiagramCheckbox).setEnabled(is3D?false:windowAvailable);
		}

		/// <summary>
		/// Stores the slider value as the kerf and then lets updateProgrammableView snap it to a
		/// tick and redisplay the formatted text. No undo is recorded.
		/// </summary>
		public IBAction sawKerfSliderAction(NSObject sender)
		{
			double newKerf = ((NSSlider)sender).floatValue();

			if(unitsManager() != null)
			{
				unitsManager().setSawKerf(newKerf);
				updateProgrammableView();
			}
			return null;
		}

		public void logWithReason(NSString reason)
		{
			documentData().cuttingList().logWithReason(reason);
		}

		/// <summary>
		/// The undo record captures the state before the change. The whole change, including
		/// setting the flag, redrawing the bill of materials, posting the refresh notifications and
		/// updating the 2D view and palettes, runs only when an undo manager exists.
		/// </summary>
		public void showsCuttingDiagramStateChangedTo(bool showsCuttingDiagram)
		{
			NSUndoManager undoManager_ = this.undoManager();
			NSNotificationCenter notificationCenter = NSNotificationCenter.defaultCenter();

			bool state = viewingData().showsCuttingDiagram();
			if(undoManager_ != null)
			{
				undoManager_.prepareWithInvocationTarget(this, state);
				undoManager_.setActionName(Methods_NS.NSLocalizedStringFromTable("Show Cutting Diagram", Constants_DI.UndoStrings, null));
				if(viewingData() == null) return;
                viewingData().setShowsCuttingDiagram(showsCuttingDiagram);
                documentData().redrawBOMShowingCuttingDiagram(showsCuttingDiagram);

                notificationCenter.postNotificationName(Constants_DI.DesignerRefreshBOMDataNotification,null);
                notificationCenter.postNotificationName(Constants_DI.DesignerRefreshHierarchyDataNotification,null);

                notificationCenter.postNotificationName(Constants_DI.DesignerAttributeDidChange, this);
                notificationCenter.postNotificationName(Constants_DI.DesignerObjectDidChange, this);
                notificationCenter.postNotificationName(Constants_DI.DesignerRefreshHierarchySelectionsNotification,null);
                _currentController.update2DView(null);
                updateAllPalettes();
            }
        }

        public IBAction showsCuttingDiagramCheckboxAction(NSObject sender)
		{
			// The checkbox's state after the click is passed on as the requested cutting-diagram
			// state.
			bool state = ((NSButton)sender).state() == Definitions.eButtonStates.NSOnState;
			showsCuttingDiagramStateChangedTo(state);
			return null;
		}

		public void toggleShowsCuttingDiagram(NSNotification notification)
		{
			// When driven by the notification, the opposite of the current state is passed on,
			// so the undo record captures the state before the change.
			bool showsCuttingDiagram = !viewingData().showsCuttingDiagram();
			showsCuttingDiagramStateChangedTo(showsCuttingDiagram);
        }

		/// <summary>
		/// Removes subviews from last to first without marking the view for display.
		/// </summary>
		public void removeAllSubViewsFrom(NSView view)
		{
			NSArray subViews = view.subviews();
			int lastSubViewIndex = subViews.count();

			while(lastSubViewIndex-- > 0) ((NSView)subViews.objectAtIndex(lastSubViewIndex)).removeFromSuperviewWithoutNeedingDisplay();
		}

		public IBAction selectRenderingModeMenuAction(NSObject sender)
		{
			// The menu item title, matching one of the rendering-mode strings, selects both the
			// tab and the mode.
			_currentController.selectTabAndRenderingMode(((NSMenuItem)sender).title());
			return null;
		}

		public IBAction showsOriginMenuAction(NSObject sender) 
		{
			NSUndoManager undoManager = this.undoManager();
			DesignerDocumentData documentData_ = documentData();

			if(viewingData() != null) viewingData().toggleShowsOrigin();
            updateViewsPalette();
            if(documentData_ != null)
			{
				documentData_.setAllowsRedraw(true);
				documentData_.setNeedsDisplay(true);
			}
			if(undoManager != null)
			{
				undoManager.prepareWithInvocationTarget(this,null);
				undoManager.setActionName(Methods_NS.NSLocalizedStringFromTable("Show Origin Crosshairs", Constants_DI.UndoStrings,null));
			}
			return null;
		}

        public IBAction changeViewMenuItemAction(NSObject sender)
		{
            // Both view-change actions pass an orientation title on; the menu version uses the
            // item title, while changeView uses the selected cell of a matrix.
            if(_currentController != null) _currentController.changeView(((NSMenuItem)sender).title());
            return null;
		}

		public IBAction changeView(NSObject sender)
		{
			if(_currentController != null) _currentController.changeView((NSString)((NSControl)sender).selectedCell().call(new SEL("title")));
			return null;
		}


        /// <summary>
        /// Unlike the other palette updates, this always runs. Scale controls are enabled only for
        /// views other than 'D' and 'M', and the exactness button and zoom text also need an
        /// orthogonal normal orientation. The slider is inverted: a fine zoom factor of 0.2 shows
        /// as 0.8. The zoom text is empty whenever it is disabled.
        /// </summary>
        public virtual void updateScalePalette()
        {
            char viewType = ' ';
            bool scaleButtonEnabled = false;
            DesignerGeometry geometry_ = geometry();

            if(viewingData() != null) viewType = viewingData().viewType();

            bool viewingWindowAvailable = _currentController && (viewType != 'D' && viewType != 'M');
            if(geometry_ != null) scaleButtonEnabled = viewingWindowAvailable && geometry_.isInOrthogonalNormalOrientation();
            scaleExactnessButton.setState(scaleIsExact()?Definitions.eButtonStates.NSOnState:Definitions.eButtonStates.NSOffState);
            ((NSControl)scaleExactnessButton).setEnabled(scaleButtonEnabled);
            if(geometry_ != null)
            {
                double fineZoomFactor = geometry_.fineZoomFactor();
                ((NSControl)zoomSlider).setDoubleValue(1 - fineZoomFactor);
            }
            ((NSControl)zoomSlider).setEnabled(viewingWindowAvailable);

			DesignerUnitsManager unitsManager_ = unitsManager();
            if(unitsManager_ != null) ((NSControl)zoomFormattedTextfield).setStringValue(!scaleButtonEnabled?
                                          Constants_NS.EmptyString:unitsManager_.zoomIndicatorLong(geometry_.zoomFactor()));
            ((NSControl)zoomFormattedTextfield).setEnabled(scaleButtonEnabled);
        }

        public void setIsHasty(bool isHasty)
        {
            // Records the opposite mode for undo before switching.
            if(undoManager() != null) undoManager().prepareWithInvocationTarget(this, !isHasty);
            if(relevantView() != null) relevantView().setIsHasty(isHasty);
            updateViewsPalette();
        }

        public IBAction performanceButtonsAction(NSObject sender)
        {
            NSString title = ((NSMatrix)sender).selectedCell().title();
			// A cell titled "Inform" selects normal mode; any other title selects hasty mode.
			setIsHasty(!title.isEqualToString((NSObject)"Inform"));
            if(undoManager() != null) undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable("Inform and Go Fast", Constants_DI.UndoStrings, null));
            return null;
        }

        /// <summary>
        /// Syncs the ruler units with the geometry's coarse grid units, then refreshes the units,
        /// grid and scale palettes and redraws. It needs geometry whenever a units manager exists,
        /// and it always needs document data.
        /// </summary>
        public void updateForZoom()
        {
			DesignerDocumentData documentData_ = documentData();

			if(unitsManager() != null) unitsManager().setRulerMeasurementUnits(geometry().coarseGridUnits());
            updateUnitsPalette();
            updateGridPalette();
            updateScalePalette();
			if(documentData_) documentData_.set2DBoundsNeedUpdating(true,true,false);
			updateFrameForCurrentView();
			documentData_.setAllowsRedraw(true);
			documentData_.setNeedsDisplay(true);
        }
        /// <summary>
        /// The undo record targets setScaleIsExact:fineZoomFactor: with the current exactness and
        /// fine factor, so undo restores through the fine-factor setter rather than this one.
        /// </summary>
        public virtual void setScaleIsExact_zoomFactor(bool scaleIsExact, double zoomFactor)
        {
            DesignerGeometry geometry_ = geometry();

            undoManager().prepareWithInvocationTarget_Manual(this,
                new SEL("setScaleIsExact:fineZoomFactor:"),geometry_.scaleIsExact(),geometry_.fineZoomFactor());
            geometry_.setScaleIsExact(scaleIsExact);
            geometry_.setZoomFactor(zoomFactor);
            documentData().updateOrigin2D();
            adjustForExactScaling();
            updateForZoom();
            updateViewsPalette();
        }

        /// <summary>
        /// Clamps the fine zoom factor to 0 through 1: 1.04 becomes 1, and -0.02 becomes 0. After
        /// setting it, exact-scale snapping and the zoom refresh run.
        /// </summary>
        public void setScaleIsExact_fineZoomFactor(bool scaleIsExact, double fineZoomFactor)
        {
            DesignerGeometry geometry_ = geometry();

            undoManager().prepareWithInvocationTarget(this,geometry_.scaleIsExact(),geometry_.fineZoomFactor());
            geometry_.setScaleIsExact(scaleIsExact);
            if(fineZoomFactor < 0) fineZoomFactor = 0; else if(fineZoomFactor > 1) fineZoomFactor = 1;
            geometry_.setFineZoomFactor(fineZoomFactor);
            documentData().updateOrigin2D();
            adjustForExactScaling();
            updateForZoom();
            updateViewsPalette();
        }

        public IBAction zoomSliderAction(NSObject sender)
        {
			// The slider is inverted, so a slider value of 0.7 gives a fine zoom factor of 0.3.
			// Exactness is kept as it is.
			if(geometry() != null) setScaleIsExact_fineZoomFactor(geometry().scaleIsExact(), 1 - ((NSSlider)sender).doubleValue());
            if(undoManager() != null) undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable("Change Scale", Constants_DI.UndoStrings, null));
            return null;
        }

		public IBAction scaleExactnessButtonAction(NSObject sender)
		{
			// Keeps the current fine zoom factor and changes only exactness; snapping then applies
			// if the new state is exact.
			if(geometry() != null) setScaleIsExact_fineZoomFactor(((NSButton)sender).state() == Definitions.eButtonStates.NSOnState, geometry().fineZoomFactor());
			if(undoManager() != null) undoManager().setActionName(
				Methods_NS.NSLocalizedStringFromTable("Scale Exactness", Constants_DI.UndoStrings, null));
			return null;
		}
        
        /// <summary>
        /// Tries up to 10 growing steps from the starting fine factor and stops once the value has
        /// moved past the start in the direction of factor. With factor -0.02 from 0.5, it tries
        /// 0.48. If exact snapping pulls that back to 0.5, it tries 0.46, and so on. A negative
        /// factor lowers the fine factor and is labelled "Zoom In".
        /// </summary>
        public virtual IBAction zoomBy(float factor) //The minus sign works on scale factor!
		{
			DesignerGeometry geometry_ = geometry();
			double pastFineZoomFactor = geometry_.fineZoomFactor();
			
			for(int increment = 1; increment <= 10; increment++)
			{
 				if((factor < 0) && geometry_.fineZoomFactor() < pastFineZoomFactor) break;
				if(factor > 0 && geometry_.fineZoomFactor() > pastFineZoomFactor) break;
				setScaleIsExact_fineZoomFactor(geometry_.scaleIsExact(),pastFineZoomFactor + factor * increment);
			}
            undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable(factor < 0?"Zoom In":"Zoom Out", Constants_DI.UndoStrings, null));
			((Designer3DView)relevantView()).setupCamera();
			updateFrameForCurrentView();
            updateViewsPalette();
            updateScalePalette();
			return null;
        }

        public IBAction zoomOutMenuAction(NSObject sender) //The minus sign works on scale factor!
		{
			// A positive step raises the fine zoom factor, which is labelled "Zoom Out".
			zoomBy(0.02f);
			return null;
        }

        public IBAction zoomInMenuAction(NSObject sender)
		{
			zoomBy(-0.02f);
			return null;
		}

		/// <summary>
		/// Returns early while the palette is hidden. If the popups' selected titles differ from
		/// the units manager's ruler or calculator units, they are reselected. The update flag then
		/// makes the method post hierarchy, attribute and object refresh notifications at the end.
		/// </summary>
		public void updateUnitsPalette()
		{
            if(unitsPalette.isVisible())
			{
				DesignerGridUnit oldRuler = null;
				NSString nameOfRuler = "";
				double displayFactor_ = 0;
				NSString nameOfMeasurementUnits = "";
				DesignerUnitsManager unitsManager_ = unitsManager();
				DesignerGeometry geometry_ = geometry();

				if(unitsManager_ != null)
				{
					oldRuler = unitsManager_.rulerMeasurementUnits();
					nameOfRuler = oldRuler.name(); 
					nameOfMeasurementUnits = unitsManager_.calculatorMeasurementUnits().name();
					displayFactor_ = unitsManager_.displayFactor();
				}
				bool windowAvailable = (_currentController != null);
				bool update = false;

				if(geometry_ != null) ((NSControl)superZoomSlider).setDoubleValue(1 - geometry_.superZoomFactor());
				((NSControl)superZoomSlider).setEnabled(windowAvailable);

				// The linked-units button shows On when units are not synchronized.
				// linkedUnitsButtonAction reverses it the same way, so the two agree.
				if(unitsManager_ != null) linkedUnitsButton.setState(unitsManager_.unitsAreSynchronized()?
					Definitions.eButtonStates.NSOffState:Definitions.eButtonStates.NSOnState);
				((NSControl)linkedUnitsButton).setEnabled(windowAvailable);

				if(unitsManager_ != null) lockUnitsCheckbox.setState(unitsManager_.unitsAreLocked()?
					Definitions.eButtonStates.NSOnState:Definitions.eButtonStates.NSOffState);
				((NSControl)lockUnitsCheckbox).setEnabled(windowAvailable);

				if(unitsManager_ != null)
				{
					showsLargerUnitsCheckbox.setState(unitsManager_.showsLargerUnits()?
						Definitions.eButtonStates.NSOnState:Definitions.eButtonStates.NSOffState);
					((NSControl)showsLargerUnitsCheckbox).setEnabled(windowAvailable &&  unitsManager_.largeRulerSpacing() > 0);
				}

				if(unitsManager_ != null) 
				{
					showsLargerUnitsCheckbox.setTitle(unitsManager_.rulerSpacingVerbiage());
					usesDecimalsCheckbox.setState(unitsManager_.usesDecimals()?
						Definitions.eButtonStates.NSOnState:Definitions.eButtonStates.NSOffState);
				}
				((NSControl)usesDecimalsCheckbox).setEnabled(windowAvailable);

				if(unitsManager_ != null) ((NSControl)decimalDigitsTextField).setIntValue((int)unitsManager_.decimalDigits());
				((NSControl)decimalDigitsTextField).setEnabled(windowAvailable);

				if(unitsManager_ != null) ((NSControl)decimalDigitsStepper).setIntValue((int)unitsManager_.decimalDigits());
				((NSControl)decimalDigitsStepper).setEnabled(windowAvailable);
				((NSControl)rulerMeasurementUnitsPopup).setEnabled(windowAvailable);
				((NSControl)availableUnitsMatrix).setEnabled(windowAvailable);
				// The calculator popup can be used only when the units are unlinked.
				if(unitsManager_ != null) ((NSControl)calculatorMeasurementUnitsPopup).setEnabled(windowAvailable && !unitsManager_.unitsAreSynchronized());
				((NSControl)calculatorMeasurementUnitsTextField).setEnabled(windowAvailable);
				((NSControl)calculatorLabelTextField).setEnabled(windowAvailable);

				if(nameOfRuler && !nameOfRuler.isEqualToString(rulerMeasurementUnitsPopup.titleOfSelectedItem()))
				{
					NSPopUpButton button = rulerMeasurementUnitsPopup;
					uint itemIndex = (uint)button.indexOfItemWithTitle(nameOfRuler);

					update = true;
					if(itemIndex != 2147483647u) button.selectItemAtIndex((int)itemIndex);
				}
				if(nameOfMeasurementUnits && !nameOfMeasurementUnits.isEqualToString(calculatorMeasurementUnitsPopup.titleOfSelectedItem()))
				{
					calculatorMeasurementUnitsPopup.selectItemWithTitle(nameOfMeasurementUnits);
					update = true;
				}
				if(displayFactor_ != 0)
				{
					// With a ruler abbreviation of "in", the label reads "1in printed =".
					calculatorLabelTextField.setStringValue(NSString.stringWithFormat("1{0} printed =",oldRuler.abbreviation()));
					// Shows how many calculator units one printed ruler unit stands for: the zoom
					// factor times the size of the ruler unit, divided by the display factor.
					if(geometry_ != null) calculatorMeasurementUnitsTextField.setDoubleValue
						(geometry_.zoomFactor() * oldRuler.doubleValue()/displayFactor_);
				}
				else
				{
					// A zero display factor would make the calculation divide by zero, so a
					// message is shown in the field instead.
					calculatorLabelTextField.setStringValue(Constants_NS.EmptyString);
					calculatorMeasurementUnitsTextField.setStringValue("divide by zero error");
				}
				// Rows 0 to 2 of the matrix mirror whether unit types 0 to 2 are selected in the
				// units manager.
				int availableUnitsCount = 3;
				while(availableUnitsCount-- > 0)
				{
					NSCell	cell = availableUnitsMatrix.cellAtRow(availableUnitsCount,0);
					if(unitsManager() != null) cell.setState(unitsManager().selectedUnitType(availableUnitsCount)?
						Definitions.eButtonStates.NSOnState:Definitions.eButtonStates.NSOffState);
				}
				if(update)
				{
					DesignerAttribute selectedAttribute = DesignerInspectorController.sharedInspectorController().selectedAttribute();
					NSNotificationCenter.defaultCenter().postNotificationName(Constants_DI.DesignerRefreshHierarchyDataNotification,null);
					if(selectedAttribute) 
						NSNotificationCenter.defaultCenter().postNotificationName(Constants_DI.DesignerAttributeDidChange,selectedAttribute);
					NSNotificationCenter.defaultCenter().postNotificationName(Constants_DI.DesignerObjectDidChange,null);
				}
			}
		}

		/// <summary>
		/// Reformats the document with the units manager and invalidates the document object. It
		/// then posts four refresh notifications; without document data, only the notifications are
		/// posted.
		/// </summary>
		public void updateForUnitsChange()
		{
			DesignerDocumentData documentData_ = documentData();

			if(documentData_ != null)
			{
				DesignerGraphic docObject = documentData_.documentObject();
				documentData_.setNeedsFormatting(1);
				documentData_.applyFormatter(unitsManager());
				documentData_.invalidateGraphic(docObject);
			}

			NSNotificationCenter.defaultCenter().postNotificationName(Constants_DI.DesignerRefreshHierarchyDataNotification,null);
			NSNotificationCenter.defaultCenter().postNotificationName(Constants_DI.DesignerRefreshHierarchyViewNotification,null);
			NSNotificationCenter.defaultCenter().postNotificationName(Constants_DI.DesignerRefreshBOMDataNotification,null);
			NSNotificationCenter.defaultCenter().postNotificationName(Constants_DI.DesignerUpdateAllInspectors,null);
		}

		/// <summary>
		/// Records the previous calculator units for undo before switching.
		/// </summary>
		public void changeCalculatorMeasurementUnits(DesignerGridUnit calculatorMeasurementUnits)
		{
			undoManager().prepareWithInvocationTarget(this,unitsManager().calculatorMeasurementUnits());
			undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable("Change Displayed Units", Constants_DI.UndoStrings, null));
			unitsManager().setCalculatorMeasurementUnits(calculatorMeasurementUnits);
			updateUnitsPalette();
		}

        public IBAction setCalculatorMeasurementUnitsAction(NSObject sender)
		{
			changeCalculatorMeasurementUnits(DesignerUnitsManager.measurementUnitForName(((NSPopUpButton)sender).selectedItem().title()));
			return null;
		}

		/// <summary>
		/// The target of the "changeZoomFactor:::::" undo records. It first registers its own
		/// inverse with the current values. The last flag of that inverse is true when the units or
		/// mask differ from the requested ones. With changeUnits it also applies the mask, reloads
		/// the popups if the mask changed, notifies the cutting diagram, and runs the full units
		/// refresh.
		/// </summary>
		public void changeZoomFactor(double zoomFactor, double fineZoomFactor,
			DesignerGridUnit coarseGridUnits, uint availableUnitsMask, bool changeUnits)
		{
			DesignerUnitsManager unitsManager_ = unitsManager();
			DesignerGeometry geometry_ = geometry();
			DesignerDocumentData documentData_ = documentData();

			undoManager().prepareWithInvocationTarget(this,
				geometry_.zoomFactor(), geometry_.fineZoomFactor(), geometry_.coarseGridUnits(),
				unitsManager().availableUnitsMask(),
				(coarseGridUnits != geometry_.coarseGridUnits()|| availableUnitsMask != unitsManager().availableUnitsMask()));
			if(!changeUnits)
			{
				unitsManager_.setRulerMeasurementUnits(coarseGridUnits);
				geometry_.setFineZoomFactor(fineZoomFactor,zoomFactor);
				documentData_.updateOrigin2D();
				updateForZoom();
			}
			else
			{
				if(unitsManager_.setAvailableUnitsMask(availableUnitsMask))
				{
					setupUnitsManager();
					NSNotificationCenter.defaultCenter().postNotificationName(Constants_DI.DesignerCuttingDiagramShouldChange,null);
				}
				unitsManager_.setRulerMeasurementUnits(coarseGridUnits);
				geometry_.setFineZoomFactor(fineZoomFactor,zoomFactor);
				documentData_.updateOrigin2D();
				updateForZoom();
				updateForUnitsChange();
			}
		}

        /// <summary>
        /// Reselecting the current coarse grid unit does nothing. Otherwise the old zoom, fine zoom
        /// and mask are captured first. The zoom factor is recomputed for the new unit and exact
        /// snapping is applied. The undo record is registered with changeUnits true.
        /// </summary>
        public IBAction setRulerMeasurementUnitsAction(NSObject sender)
		{
			DesignerGeometry geometry_ = geometry();
			DesignerGridUnit coarseGridUnits = geometry_.coarseGridUnits();
			NSString nameOfRulerMeasurementUnits = ((NSPopUpButton)sender).selectedItem().title();

			if(!nameOfRulerMeasurementUnits.isEqualToString(coarseGridUnits.name()))
			{
				DesignerUnitsManager unitsManager_ = unitsManager();
				NSUndoManager undoManager_ = this.undoManager();
				double pastZoomFactor = geometry_ != null?geometry_.zoomFactor():0;
				double pastFineZoomFactor = geometry_ != null?geometry_.fineZoomFactor():0;
				uint pastMask = unitsManager_.availableUnitsMask();

				unitsManager_.setRulerMeasurementUnitsFromString(nameOfRulerMeasurementUnits);
				geometry_.computeZoomFactor();
                adjustForExactScaling();
				updateForZoom();
				updateForUnitsChange();
				undoManager_.prepareWithInvocationTarget_Manual(this, new SEL("changeZoomFactor:::::"),
					pastZoomFactor,
					pastFineZoomFactor,
					coarseGridUnits,pastMask,
					true);
				undoManager_.setActionName(Methods_NS.NSLocalizedStringFromTable("Change Units", Constants_DI.UndoStrings, null));
			}
			return null;
		}

        /// <summary>
        /// The slider is inverted. The previous units, mask and zoom factors are captured before
        /// the change. changeUnits is true only when the coarse grid unit object or the mask
        /// changed; units are compared by reference.
        /// </summary>
        public IBAction superZoomSliderAction(NSObject sender)
		{
			NSUndoManager undoManager_ = this.undoManager();
			bool changeUnits = false;
			uint pastMask = 0;
			DesignerGridUnit pastUnits = null;
			double pastZoomFactor = 0;
			double pastFineZoomFactor = 0;
			DesignerUnitsManager unitsManager_ = unitsManager();
			DesignerGeometry geometry_ = geometry();
			double newSuperZoom = 1 - ((NSSlider)sender).doubleValue();

			if(geometry_ != null) 
			{
				pastUnits = geometry_.coarseGridUnits();
				pastZoomFactor = geometry_.zoomFactor();
				pastFineZoomFactor = geometry_.fineZoomFactor();
			}
			if(unitsManager_) pastMask = unitsManager_.availableUnitsMask();
			if(geometry_) geometry_.setSuperZoomFactor(newSuperZoom);
			if(documentData() != null) documentData().updateOrigin2D();
			adjustForExactScaling();
			updateForZoom();
			updateForUnitsChange();
			if(geometry_ != null && unitsManager_ != null)
				changeUnits = pastUnits != geometry_.coarseGridUnits() || pastMask != unitsManager_.availableUnitsMask();
			if(undoManager_ != null)
			{
				undoManager_.prepareWithInvocationTarget_Manual(this, new SEL("changeZoomFactor:::::"),
					pastZoomFactor,
					pastFineZoomFactor,
					pastUnits,
					pastMask,
					changeUnits);
				undoManager_.setActionName(Methods_NS.NSLocalizedStringFromTable("Super Zoom", Constants_DI.UndoStrings, null));
			}
            return null;
        }

        public IBAction calculatorMeasurementUnitsTextFieldAction(NSObject sender)
		{
			DesignerGridUnit pastUnits = null;
			DesignerGridUnit nearestUnits = null;
			DesignerUnitsManager unitsManager_ = unitsManager();
			DesignerGeometry geometry_ = geometry();

			if(geometry_ != null) 
			{
				pastUnits = geometry_.coarseGridUnits();
				nearestUnits = pastUnits;
			}

			NSUndoManager undoManager_ = this.undoManager();
			// The typed value, calculator units for one printed ruler unit, is converted to a zoom
			// factor by the display factor divided by the size of the ruler unit. For example, with
			// inches for both, typing 2 gives a zoom factor of 2.
			double pixels = ((NSTextField)sender).doubleValue() * unitsManager_.displayFactor()/unitsManager_.rulerMeasurementUnits().doubleValue();
			double pastZoomFactor = geometry_.zoomFactor();
			double pastFineZoomFactor = geometry_.fineZoomFactor();
			uint pastMask = unitsManager_.availableUnitsMask();


			//What zoom level is closer to requested one
			if(!unitsManager_.unitsAreLocked()) nearestUnits = unitsManager_.measurementUnitsNearestTo(pixels);
			unitsManager_.setRulerMeasurementUnits(nearestUnits);
			geometry_.setZoomFactor(pixels);
			documentData().updateOrigin2D();
			adjustForExactScaling();
			updateForZoom();
			updateForUnitsChange();
			bool changeUnits = pastUnits != geometry_.coarseGridUnits() || pastMask != unitsManager_.availableUnitsMask();
			undoManager_.prepareWithInvocationTarget_Manual(this, new SEL("changeZoomFactor:::::"),
				pastZoomFactor,
				pastFineZoomFactor,
				pastUnits,
				pastMask,
				changeUnits);
			undoManager_.setActionName(Methods_NS.NSLocalizedStringFromTable("Set Scale", Constants_DI.UndoStrings, null));
			return null;
		}

		/// <summary>
		/// Two undo records are registered: one for the link state and calculator units, and one
		/// for the zoom. The new state is applied only when an undo manager exists, but the zoom
		/// refresh always runs.
		/// </summary>
		public void setUnitsAreSynchronized(bool unitsAreSynchronized, DesignerGridUnit calculatorMeasurementUnits)
		{
			DesignerUnitsManager unitsManager_ = unitsManager();
			DesignerGeometry geometry_ = geometry();
			NSUndoManager undoManager_ = this.undoManager();

			if(undoManager_ != null)
			{
				if(unitsManager_ != null)
					undoManager_.prepareWithInvocationTarget(this,unitsManager_.unitsAreSynchronized(),
						unitsManager_.calculatorMeasurementUnits());
				if(geometry_ != null && unitsManager_ != null)
					undoManager_.prepareWithInvocationTarget_Manual(this, new SEL("changeZoomFactor:::::"),
						geometry_.zoomFactor(), geometry_.fineZoomFactor(), geometry_.coarseGridUnits(),
						unitsManager_.availableUnitsMask(),
						false);
				if(unitsManager_ != null)
				{
					unitsManager_.setCalculatorMeasurementUnits(calculatorMeasurementUnits);
					unitsManager_.setUnitsAreSynchronized(unitsAreSynchronized);
				}
            }
			updateForZoom();
		}

        public IBAction linkedUnitsButtonAction(NSObject sender)
		{
			// A button state of On means unlinked, so synchronized is its negation.
			if(unitsManager() != null) setUnitsAreSynchronized(((NSButton)sender).state() != Definitions.eButtonStates.NSOnState, unitsManager().calculatorMeasurementUnits());
			if(undoManager() != null) undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable("Enable Units Popup", Constants_DI.UndoStrings, null));
			return null;
		}

		/// <summary>
		/// The old lock state is recorded and the new one applied only when an undo manager exists;
		/// the zoom refresh always runs.
		/// </summary>
		public void setUnitsAreLocked(bool unitsAreLocked)
		{
			if(undoManager() != null)
			{
				undoManager().prepareWithInvocationTarget(this,unitsManager().unitsAreLocked());
				unitsManager().setUnitsAreLocked(unitsAreLocked);
			}
			updateForZoom();
		}

        public IBAction lockUnitsCheckboxAction(NSObject sender)
		{
            setUnitsAreLocked(((NSButton)sender).state() == Definitions.eButtonStates.NSOnState);
			if(undoManager() != null) undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable("Lock Units", Constants_DI.UndoStrings, null));
			return null;
        }

        /// <summary>
        /// Bit n of the mask is set when row n is on, so rows 0 and 2 give 5. If the current coarse
        /// unit becomes unavailable, the unit nearest the old zoom factor takes its place and the
        /// zoom is reapplied. The refreshes at the end run even when no button is on, and that
        /// resets the matrix from the units manager.
        /// </summary>
        public IBAction availableUnitsMatrixAction(NSObject sender)
		{
			uint availableUnitsMask = 0;
			int availableUnitsCount = 3;

			while(availableUnitsCount-- > 0)
			{
				NSMatrix matrix = (NSMatrix)sender;
				NSCell	 cell = matrix.cellAtRow(availableUnitsCount,0);

				if(cell.state() != 0) availableUnitsMask |= 1U << availableUnitsCount;
			}

			if(availableUnitsMask != 0) // No empty press
			{
				DesignerUnitsManager unitsManager_ = unitsManager();
				DesignerGeometry geometry_ = geometry();
				NSUndoManager undoManager_ = this.undoManager();
				DesignerGridUnit pastUnits = geometry_.coarseGridUnits();
				double pastFineZoomFactor = geometry_.fineZoomFactor();
				double pastZoomFactor = geometry_.zoomFactor();
				uint pastMask = unitsManager_.availableUnitsMask();
				bool changeUnits = false;

				if(unitsManager_.setAvailableUnitsMask(availableUnitsMask))
				{
					setupUnitsManager();
					changeUnits = true;
				}
                DesignerGridUnit newGridUnits;
				if(!unitsManager_.unitIsAvailable(pastUnits))
				{
					newGridUnits = unitsManager_.measurementUnitsNearestTo(pastZoomFactor);
					unitsManager_.setRulerMeasurementUnits(newGridUnits);
					geometry_.setZoomFactor(pastZoomFactor);
                    documentData().updateOrigin2D();
					changeUnits = true;
				}
                DesignerGridUnit newCalcUnits;
				// The calculator units are replaced only while unlinked and when they are no
				// longer available.
				if(!unitsManager_.unitsAreSynchronized() && !unitsManager_.unitIsAvailable(unitsManager_.calculatorMeasurementUnits()))
				{
					newCalcUnits = unitsManager_.measurementUnitsNearestTo(unitsManager_.displayFactor()/72);
					unitsManager_.setCalculatorMeasurementUnits(newCalcUnits);
				}
                adjustForExactScaling();
				undoManager_.prepareWithInvocationTarget_Manual(this, new SEL("changeZoomFactor:::::"),
                    pastZoomFactor,
					pastFineZoomFactor,
					pastUnits,
					pastMask,
					changeUnits);
				undoManager_.setActionName(Methods_NS.NSLocalizedStringFromTable("Change Available Units", Constants_DI.UndoStrings, null));
			}
			updateForZoom();
			updateForUnitsChange();
			updateViewsPalette();
			return null;
        }

		public void setShowsLargerUnits(bool showsLargerUnits)
		{
			DesignerUnitsManager unitsManager_ = unitsManager();
			if(undoManager() != null)
			{
				// Records the previous setting for undo, then applies it and reformats the
				// document.
				undoManager().prepareWithInvocationTarget(this,unitsManager_.showsLargerUnits());
			}
			if(unitsManager_ != null) unitsManager_.setShowsLargerUnits(showsLargerUnits);
			updateForUnitsChange();
			updateUnitsPalette();
		}

        public IBAction showsLargerUnitsCheckboxAction(NSObject sender)
		{
			setShowsLargerUnits(((NSButton)sender).state() == Definitions.eButtonStates.NSOnState);
			if(undoManager()) undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable("Show Larger Units", Constants_DI.UndoStrings, null));
			return null;
		}

		/// <summary>
		/// Records the previous decimals setting, applies the new one, and refreshes formatting,
		/// units and scale.
		/// </summary>
		public void setUsesDecimals(bool usesDecimals)
		{
			DesignerUnitsManager unitsManager_ = unitsManager();

			if(undoManager() != null)
			{
				undoManager().prepareWithInvocationTarget(this,unitsManager_.usesDecimals());
			}
			if(unitsManager_) unitsManager_.setUsesDecimals(usesDecimals);
			updateForUnitsChange();
			updateUnitsPalette();
			updateScalePalette();
		}

        public IBAction usesDecimalsCheckboxAction(NSObject sender)
		{
			setUsesDecimals(((NSButton)sender).state() == Definitions.eButtonStates.NSOnState);
			if(undoManager()) undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable("Use Decimals", Constants_DI.UndoStrings, null));
			return null;
		}

		/// <summary>
		/// Clamps to 1 through 9: 12 becomes 9, and 0 becomes 1. Undo and the change happen only
		/// when the clamped value differs from the current one. The units palette is always
		/// refreshed, so the field and stepper show the clamped value.
		/// </summary>
		public void setDecimalDigits(int decimalDigits)
		{
			DesignerUnitsManager unitsManager_ = unitsManager();
			uint pastDigits = unitsManager_.decimalDigits();

			decimalDigits = decimalDigits < 1?1:decimalDigits > 9?9:decimalDigits;
			if(decimalDigits != (int)pastDigits)
			{
				undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable("Set Decimal Digits", Constants_DI.UndoStrings, null));
				undoManager().prepareWithInvocationTarget(this,(int)unitsManager_.decimalDigits());
				unitsManager_.setDecimalDigits((uint)decimalDigits);
				updateForUnitsChange();
				updateScalePalette();
			}
			updateUnitsPalette();
		}

        public IBAction decimalDigitsTextFieldAction(NSObject sender)
		{
			setDecimalDigits(((NSControl)sender).intValue());
			return null;
        }

        public IBAction decimalDigitsStepperAction(NSObject sender)
		{
			setDecimalDigits(((NSControl)sender).intValue());
			return null;
        }

		/// <summary>
		/// Does nothing while the palette is hidden. The coarse label uses the singular unit name
		/// when exactly one unit lies between coarse lines, and the lowercase name otherwise.
		/// </summary>
		public void updateGridPalette()
		{
			double fineGridLinesPerUnit = 0;
			double unitsPerCoarseGridLine = 0;
			NSString singularName = "";
			DesignerGridUnit rulerMeasurementUnits = null;

			if(gridPalette.isVisible())
			{
				DesignerUnitsManager unitsManager_ = unitsManager();

				if(unitsManager_ != null) 
				{
					rulerMeasurementUnits = unitsManager_.rulerMeasurementUnits();
					singularName=rulerMeasurementUnits.singular();
					fineGridLinesPerUnit = unitsManager_.fineGridLinesPerUnit();
					unitsPerCoarseGridLine = unitsManager_.unitsPerCoarseGridLine();
				}
				bool windowAvailable = (_currentController != null);

				((NSControl)unitsPerCoarseGridLineTextField).setEnabled(windowAvailable);
				if(unitsManager_ != null) ((NSControl)unitsPerCoarseGridLineTextField).setDoubleValue(unitsPerCoarseGridLine);
				((NSControl)unitsPerCoarseGridLineSlider).setEnabled(windowAvailable);
				if(unitsManager_ != null) ((NSControl)unitsPerCoarseGridLineSlider).setDoubleValue(unitsPerCoarseGridLine);

				((NSControl)coarseGridLabelTextField).setEnabled(windowAvailable);
				if(unitsManager_ != null) ((NSControl)coarseGridLabelTextField).setStringValue(!unitsManager_?Constants_NS.EmptyString:
					((unitsPerCoarseGridLine == 1)?singularName:rulerMeasurementUnits.lowercase()));

				((NSControl)fineGridLinesPerUnitTextField).setEnabled(windowAvailable);
				((NSControl)fineGridLinesPerUnitSlider).setEnabled(windowAvailable);
				((NSControl)fineGridLabelTextField).setEnabled(windowAvailable);
				if(unitsManager_ != null) 
				{
					((NSControl)fineGridLinesPerUnitTextField).setDoubleValue(fineGridLinesPerUnit);
					((NSControl)fineGridLinesPerUnitSlider).setDoubleValue(fineGridLinesPerUnit);
					((NSControl)fineGridLabelTextField).setStringValue(!unitsManager_?Constants_NS.EmptyString:singularName);
				}
			}
		}

		/// <summary>
		/// Acts only when the units manager reports that the value changed. It then reformats and
		/// redraws, reapplies the zoom if exact scaling snapped, resynchronises all objects with
		/// the root, and records the old and new values for undo. The grid palette is refreshed
		/// either way.
		/// </summary>
		public void updateFineGridLinesPerUnit(double fineGridLinesPerUnit, double previous)
		{
			if(unitsManager() != null)
			{
				if(unitsManager().setFineGridLinesPerUnit(fineGridLinesPerUnit))
				{
					DesignerDocumentData documentData_ = documentData();

					documentData_.setNeedsFormatting(1);
					documentData_.setAllowsRedraw(true);
					if(adjustForExactScaling()) updateForZoom();
					documentData_.synchronizeAllWith(null,_currentController.relevantView().rootObject(),false);
					undoManager().prepareWithInvocationTarget(this,previous,fineGridLinesPerUnit);
					undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable("Change Precision",Constants_DI.UndoStrings,null));
				}
				gridPalette.setNeedsDisplay(true);
				updateGridPalette();
			}
		}

		public IBAction fineGridLinesPerUnitAction(NSObject sender)
		{
			double pastFineGridLinesPerUnit = 0;
			if(unitsManager()) pastFineGridLinesPerUnit = unitsManager().fineGridLinesPerUnit();
			// Rounds half up, then clamps to 1 through 32: 7.5 becomes 8, 40 becomes 32, and 0.2
			// rounds to 0 and is raised to 1.
			double fineGridLinesPerUnit = System.Math.Floor(((NSControl)sender).doubleValue() + 0.5);
			fineGridLinesPerUnit = fineGridLinesPerUnit < 1?1:fineGridLinesPerUnit > 32?32:fineGridLinesPerUnit;
			updateFineGridLinesPerUnit(fineGridLinesPerUnit,pastFineGridLinesPerUnit);
			return null;
		}

		/// <summary>
		/// Only a change reported by the units manager triggers a redraw and an undo record holding
		/// the old and new values; the palette is refreshed either way.
		/// </summary>
		public void updateUnitsPerCoarseGridLineAction(double unitsPerCoarseGridLine, double previous)
		{
			if(unitsManager().setUnitsPerCoarseGridLine(unitsPerCoarseGridLine))
			{
				documentData().setAllowsRedraw(true);
				undoManager().prepareWithInvocationTarget(this,previous,unitsPerCoarseGridLine);
			}
			gridPalette.setNeedsDisplay(true);
			updateGridPalette();
		}

		public IBAction unitsPerCoarseGridLineAction(NSObject sender)
		{
			double pastUnitsPerCoarseGridLine = 0;
			if(unitsManager() != null) pastUnitsPerCoarseGridLine = unitsManager().unitsPerCoarseGridLine();
			double unitsPerCoarseGridLine = ((NSControl)sender).doubleValue();
			// Clamps to 0.5 through 25 with no rounding: 0.2 becomes 0.5, and 30 becomes 25.
			unitsPerCoarseGridLine = unitsPerCoarseGridLine < 0.5?0.5:unitsPerCoarseGridLine > 25?25:unitsPerCoarseGridLine;
			updateUnitsPerCoarseGridLineAction(unitsPerCoarseGridLine,pastUnitsPerCoarseGridLine);
			if(undoManager()) undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable("Change Coarse Grid", Constants_DI.UndoStrings, null));
			return null;
		}
	}
}
