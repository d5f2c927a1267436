/*
 * Runs the single preferences window: it loads its nib once at class setup, shows the shared
 * DesignerPreferences values in checkboxes, sliders and text fields, and writes user edits back
 * through the action methods. Changes arrive as notifications or direct calls that set a per-tab
 * dirty flag and then call redrawCurrentPreferences. That method refreshes only the selected tab
 * and clears its flag, so a hidden tab stays dirty until it is selected. The 2D and 3D views of
 * the current main document window are tracked, and they gate the dimension-distance and
 * ruler-color controls. It also derives five list-item colors from one saturation value and passes
 * the uninstall steps to the registration controller.
 */
using NextStep;
using SystemNS = System;

namespace TelnoNo.DataModel {
    public class DesignerPreferencesController : DesignerWindowController {
        protected DesignerInspectorController _inspector;
        protected DesignerApplicationController _applicationController;
        /// <summary>
        /// Set from the main document window together with _twoDView; a 3D redraw for the
        /// experimental rendering toggle happens only while this is non-null.
        /// </summary>
        protected Designer3DView _threeDView;
        /// <summary>
        /// Non-null only while a document window with a 2D view is main; it enables the distance
        /// controls and the ruler color wells.
        /// </summary>
        protected Designer2DView _twoDView;
        /// <summary>
        /// Shown in uninstallErrorTextField on the next preferences-tab refresh, not at once.
        /// </summary>
        protected string _uninstallErrorMessage;
        /// <summary>
        /// These five colors are derived together by updateListColorsForSaturation and are read
        /// through the getters below.
        /// </summary>
        protected NSColor _authoredAttributeColor;
        protected NSColor _dimensionalColor;
        protected NSColor _positionalColor;
        protected NSColor _graphicColor;
        protected NSColor _otherColor;
        /// <summary>
        /// Mirrors the uninstall checkbox and enables uninstallButton; it only becomes true after
        /// decommissionThisComputer(false) reports success.
        /// </summary>
        protected bool _allowUninstall;
        /// <summary>
        /// Has no initializer, so it starts false and lets initialize run its body once.
        /// </summary>
        private static bool NewPrefControllerClassIsInitialized;

    	public NSTabView preferencesTabView;
    	public NSTabViewItem tabForPreferences;
    	public NSTabViewItem tabForStationery;
    	public NSTabViewItem tabForLicense;
    	public NSButton autoHideCheckbox;
    	public NSButton windowSnapCheckbox;
    	public NSButton autoTileWindowsCheckbox;
    	public NSButton uninstallButtonEnableCheckbox;
    	public NSButton newDimensionsAreVisibleCheckbox;
    	public NSTextField distanceToDimensionLineTextField;
    	public NSButton uninstallButton;
    	public NSTextField uninstallErrorTextField;
    	public NSProgressIndicator uninstallEnableSpinner;
    	public NSTextField ownerNameTextField;
    	public NSSlider distanceToDimensionLineSlider;
    	public NSSlider listItemColorSaturationSlider;
    	public DesignerSnapManager objectSnapManager;
    	public DesignerSaturationView saturationView;
    	public DesignerLicensesManager licensesManager_;
    	public DesignerRegistrationController registrationController_;
    	public DesignerStationeryManager stationeryManager_;
    	public NSButton opensLastSavedFileOnRelaunchButton;
        /// <summary>
        /// Holds the two dirty flags read by redrawCurrentPreferences and the flag that
        /// ownerNameTextFieldAction checks.
        /// </summary>
        protected Definitions.__pcFlags _pcFlags;
        protected static DesignerPreferencesController _sharedPreferencesController;
        /// <summary>
        /// Static field initializer whose only job is to run initialize when the class is first
        /// used, so the shared controller exists before sharedPreferencesController is called.
        /// </summary>
        private static object callInitialize = DesignerPreferencesController.initialize();


        /// <summary>
        /// Creates the shared instance and runs init on it; the guard flag keeps a second call from
        /// replacing the instance.
        /// </summary>
        private static object initialize() {
            if (DesignerPreferencesController.NewPrefControllerClassIsInitialized == false) {
                DesignerPreferencesController.NewPrefControllerClassIsInitialized = true;
                DesignerPreferencesController._sharedPreferencesController = new DesignerPreferencesController();
                DesignerPreferencesController._sharedPreferencesController.init();
            }

            return null;
        }

        /// <summary>
        /// Keeps hue, brightness and alpha of the given color and replaces only its saturation,
        /// building a new calibrated color. getHue fills the four locals through ref, so their zero
        /// starting values are never used.
        /// </summary>
        public NSColor alterSaturation(float saturation, NSColor color) {
        	float hue = 0.0f;
        	float saturationCalc = 0.0f;
        	float brightness = 0.0f;
        	float alpha = 0.0f;

        	color.getHue(ref hue, ref saturationCalc, ref brightness, ref alpha);
        	color = NSColor.colorWithCalibratedHue(hue, saturation, brightness, alpha);
        	return color;
        }


        /// <summary>
        /// Scales one base saturation per category: with saturation 0.4, orange gets 0.6, yellow
        /// gets 0.8, and green, magenta and blue get 0.4. Callers must redraw or notify views
        /// afterwards, because the stored colors change without any notice.
        /// </summary>
        public void updateListColorsForSaturation(float saturation) {
            this._authoredAttributeColor = this.alterSaturation((float)(saturation * 1.5), NSColor.orangeColor());
            this._dimensionalColor = this.alterSaturation(saturation, NSColor.greenColor());
            this._positionalColor = this.alterSaturation((float)(saturation * 2.0), NSColor.yellowColor());
            this._graphicColor = this.alterSaturation(saturation, NSColor.magentaColor());
            this._otherColor = this.alterSaturation(saturation, NSColor.blueColor());
        }

        /// <summary>
        /// All setup runs only if the nib init returns non-null; in either case this is returned.
        /// </summary>
        public override NSObject init() {
            if (((NSObject)(object)this).initWithWindowNibName(Constants_DI.NameOfPreferencesWindow) != null) {
                // Assumes the shared document controller is a DesignerApplicationController; the
                // cast throws if it is not.
                this._applicationController = (DesignerApplicationController)((NSDocumentController)NSDocumentController.sharedDocumentController());
                this._inspector = DesignerInspectorController.sharedInspectorController();
                // Starts false so owner-name edits are ignored until selectTab opens the window.
                this._pcFlags.stupidWorkaroundPreventingFalseTextFieldActivities = false;
                this._allowUninstall = false;
                // Goes through the setter, which also marks the preferences tab dirty and tries a
                // redraw.
                this.setUninstallErrorMessage(Constants_NS.EmptyString);
                this.setAutosaveName(Constants_DI.NameOfPreferencesWindow);
                // Builds the list colors from the stored saturation before any view asks for them.
                this.updateListColorsForSaturation((float)DesignerPreferences.sharedPreferences().listItemColorSaturation());
            }

            return this;
        }

        public override void dealloc() {
            // Drops the three observer registrations made in setupNotifications before the object
            // goes away.
            NSNotificationCenter.defaultCenter().removeObserver((NSObject)(object)this);
            base.dealloc();
        }

        public DesignerRegistrationController registrationController() {
            return this.registrationController_;
        }

        public DesignerStationeryManager stationeryManager() {
            return this.stationeryManager_;
        }

        public DesignerLicensesManager licensesManager() {
            return this.licensesManager_;
        }

        public void setNeedsUpdateForPreferences(bool flag) {
            this._pcFlags.needsUpdateForPreferences = flag;
        }

        public void setNeedsUpdateForStationery(bool flag) {
            this._pcFlags.needsUpdateForStationery = flag;
        }

        /// <summary>
        /// Notification handler for preference changes; it also serves as the plain "refresh the
        /// preferences tab" call, with a null notification.
        /// </summary>
        public void updatePreferencesData(NSNotification notification) {
            this.setNeedsUpdateForPreferences(true);
            this.redrawCurrentPreferences();
        }

        public void updateStationeryData(NSNotification notification) {
            this.setNeedsUpdateForStationery(true);
            this.redrawCurrentPreferences();
        }

        /// <summary>
        /// Sent when the main document window changes, since both tabs can depend on it.
        /// </summary>
        public void updateAllData(NSNotification notification) {
            this.setNeedsUpdateForPreferences(true);
            this.setNeedsUpdateForStationery(true);
            this.redrawCurrentPreferences();
        }

        /// <summary>
        /// Clears the stationery dirty flag before pushing the relaunch setting into its button and
        /// refreshing the stationery manager's view.
        /// </summary>
        public void updateStationeryTab() {
            bool opensLastSavedFileOnRelaunch = DesignerPreferences.sharedPreferences().opensLastSavedFileOnRelaunch();
            this.setNeedsUpdateForStationery(false);
            this.opensLastSavedFileOnRelaunchButton.setState(opensLastSavedFileOnRelaunch ? Definitions.eButtonStates.NSOnState : Definitions.eButtonStates.NSOffState);
            this.stationeryManager_.updateView();
        }

        public IBAction opensLastSavedFileOnRelaunchButtonAction(NSObject sender) {
            DesignerPreferences.sharedPreferences().toggleOpensLastSavedFileOnRelaunch();
            return null;
        }

        /// <summary>
        /// Rebuilds every control on the preferences tab from the stored values and clears its
        /// dirty flag. The slider shows saturation times 10, so 0.5 becomes 5.0, and the
        /// listItemColorSaturationSliderAction divides by 10 to undo this. The text field shows the
        /// raw distance divided by 144 with two decimals, so 288 reads "2.00", while the slider
        /// holds the raw value.
        /// </summary>
        public void updatePreferencesTab() {
            DesignerPreferences designerPreferences1 = DesignerPreferences.sharedPreferences();
            double defaultDistance = designerPreferences1.defaultDistanceToDimensionLine();
            // Distance controls are enabled only while a 2D view is held.
            bool hasTwoDView = (SystemNS::Object)this._twoDView != null;
            this.setNeedsUpdateForPreferences(false);
            this.uninstallErrorTextField.setStringValue(this._uninstallErrorMessage);
            this.uninstallButtonEnableCheckbox.setState(this._allowUninstall ? Definitions.eButtonStates.NSOnState : Definitions.eButtonStates.NSOffState);
            this.uninstallButton.setEnabled(this._allowUninstall);
            this.autoHideCheckbox.setState(designerPreferences1.autoHideInspectorAndControls() ? Definitions.eButtonStates.NSOnState : Definitions.eButtonStates.NSOffState);
            this.newDimensionsAreVisibleCheckbox.setState(designerPreferences1.newDimensionsAreVisible() ? Definitions.eButtonStates.NSOnState : Definitions.eButtonStates.NSOffState);
            // These two checkboxes receive the stored values directly, not an on/off state mapped
            // from a bool.
            this.windowSnapCheckbox.setState(designerPreferences1.windowSnap());
            this.autoTileWindowsCheckbox.setState(designerPreferences1.autoTileWindows());
            this.ownerNameTextField.setStringValue(designerPreferences1.ownerName());
            this.objectSnapManager.updateView();
            this.listItemColorSaturationSlider.setDoubleValue(designerPreferences1.listItemColorSaturation() * 10.0);
            this.saturationView.setNeedsDisplay(true);
            this.distanceToDimensionLineTextField.setStringValue((string)NSString.stringWithFormat("{0:f2}", new object[] { defaultDistance / 144.0 }));
            this.distanceToDimensionLineTextField.setEnabled(hasTwoDView);
            this.distanceToDimensionLineSlider.setDoubleValue(defaultDistance);
            this.distanceToDimensionLineSlider.setEnabled(hasTwoDView);
        }

        public static DesignerPreferencesController sharedPreferencesController() {
            return DesignerPreferencesController._sharedPreferencesController;
        }

        /// <summary>
        /// The tab is selected only if the identifier is found; the code treats int.MaxValue as
        /// "not found". With openWindow set, a hidden window is shown, a minimized one is restored,
        /// and the window is then brought to the front.
        /// </summary>
        public void selectTab(NSObject identifier, bool openWindow) {
            NSWindow thisWindow = this.window();
            int finalItemIndex = this.preferencesTabView.indexOfTabViewItemWithIdentifier(identifier);
            if (finalItemIndex != int.MaxValue) {
                this.preferencesTabView.selectTabViewItemAtIndex(finalItemIndex);
                this.preferencesTabView.setNeedsDisplay(true);
            }

            if (openWindow) {
                if (thisWindow.isVisible() == false) {
                    this.showWindow(null);
                } else if (thisWindow.isMinimized()) {
                    thisWindow.Normalize();
                }

                thisWindow.orderFront(null);
                // Once set, this flag is never cleared outside init, so owner-name edits are saved
                // from the first time the window is opened this way.
                this._pcFlags.stupidWorkaroundPreventingFalseTextFieldActivities = true;
            }
        }

        public IBAction listItemColorSaturationSliderAction(NSObject sender) {
            // The slider runs at ten times the stored scale, so a slider value of 7 stores
            // saturation 0.7.
            double foo = (double)sender.call(new SEL("doubleValue"), new object[0]) / 10.0;
            DesignerPreferences.sharedPreferences().setListItemColorSaturation(foo);
            this.updateListColorsForSaturation((float)foo);
            // Both tabs are marked dirty; only the selected one is redrawn now.
            this.setNeedsUpdateForPreferences(true);
            this.setNeedsUpdateForStationery(true);
            this.redrawCurrentPreferences();
            // Inspectors, BOM and hierarchy views are told to redraw so they pick up the new list
            // colors.
            NSNotificationCenter.defaultCenter().postNotificationName(Constants_DI.DesignerUpdateAllInspectors, null);
            NSNotificationCenter.defaultCenter().postNotificationName(Constants_DI.DesignerRefreshBOMViewNotification, null);
            NSNotificationCenter.defaultCenter().postNotificationName(Constants_DI.DesignerRefreshHierarchyViewNotification, null);
            return null;
        }

        public IBAction distanceToDimensionLineSliderAction(NSObject sender) {
            // Stores the raw slider value; the text field is rewritten from it by
            // updatePreferencesTab.
            double distance = (double)sender.call(new SEL("doubleValue"), new object[0]);
            DesignerPreferences.sharedPreferences().setDefaultDistanceToDimensionLine(distance);
            this.updatePreferencesData(null);
            return null;
        }

        /// <summary>
        /// Walks every application window from last to first and marks both rulers of each document
        /// window's scroll view for redisplay. It uses isKindOfClass, so subclasses of
        /// DesignerDocumentWindowController are included.
        /// </summary>
        public void updateAllRulerViews() {
            NSArray windowArray = NSApplication.NSApp.windows();
            SystemNS::Type designerDocumentWindowControllerClass = typeof(DesignerDocumentWindowController);
            int i = windowArray.count();
            while (i-- > 0) {
                NSWindowController windowController = ((NSWindow)windowArray.objectAtIndex(i)).windowController();
                if ((NSObject)windowController != null && ((NSObject)windowController).isKindOfClass(designerDocumentWindowControllerClass)) {
                    DesignerDocumentWindowController aWindowController = (DesignerDocumentWindowController)windowController;
                    // Assumes relevantView sits inside a scroll view that has both rulers.
                    NSScrollView enclosingScrollView = ((NSView)(object)aWindowController.relevantView()).enclosingScrollView();
                    enclosingScrollView.horizontalRulerView().setNeedsDisplay(true);
                    enclosingScrollView.verticalRulerView().setNeedsDisplay(true);
                }
            }
        }

        public IBAction rulerColorWellAction(NSObject sender) {
            // Without a 2D view the chosen color is not stored at all.
            if ((NSObject)(object)this._twoDView != null) {
                DesignerPreferences.sharedPreferences().setRulerColor((NSColor)sender.call(new SEL("color"), new object[0]));
                this.updateAllRulerViews();
            }

            return null;
        }

        public IBAction rulerTicksColorWellAction(NSObject sender) {
            if ((NSObject)(object)this._twoDView != null) {
                DesignerPreferences.sharedPreferences().setRulerTicksColor((NSColor)sender.call(new SEL("color"), new object[0]));
                this.updateAllRulerViews();
            }

            return null;
        }

        public NSColor authoredAttributeColor() {
            return this._authoredAttributeColor;
        }

        public virtual NSColor positionalColor() {
            return this._positionalColor;
        }

        public NSColor dimensionalColor() {
            return this._dimensionalColor;
        }

        public NSColor graphicColor() {
            return this._graphicColor;
        }

        public NSColor otherColor() {
            return this._otherColor;
        }


        public IBAction ownerNameTextFieldAction(NSObject sender) {
            // Edits are stored only after selectTab has opened the window with openWindow true.
            if (this._pcFlags.stupidWorkaroundPreventingFalseTextFieldActivities) {
                string ownerName = (string)(NSString)sender.call(new SEL("stringValue"), new object[0]);
                DesignerPreferences designerPreferences = DesignerPreferences.sharedPreferences();
                designerPreferences.setOwnerName(ownerName);
            }

            return null;
        }

        public IBAction useAquaWindowStyleCheckboxAction(NSObject sender) {
            DesignerPreferences.sharedPreferences().toggleUseOfAquaWindowStyle();
            return null;
        }


        public IBAction elementsAreNamedMathematicallyCheckboxAction(NSObject sender) {
            DesignerPreferences.sharedPreferences().toggleElementsAreNamedMathematically();
            // Hierarchy data and view, and all inspectors, are refreshed so they show the new
            // naming scheme.
            NSNotificationCenter.defaultCenter().postNotificationName(Constants_DI.DesignerRefreshHierarchyDataNotification, null);
            NSNotificationCenter.defaultCenter().postNotificationName(Constants_DI.DesignerRefreshHierarchyViewNotification, null);
            NSNotificationCenter.defaultCenter().postNotificationName(Constants_DI.DesignerUpdateAllInspectors, null);
            return null;
        }

        public IBAction experimental3DRenderingCheckboxAction(NSObject sender) {
            DesignerPreferences.sharedPreferences().toggleExperimental3DRendering();
            if ((NSObject)(object)this._threeDView != null) {
                this._threeDView.setNeedsDisplay(true);
            }

            return null;
        }

        public IBAction newDimensionsAreVisibleCheckboxAction(NSObject sender) {
            DesignerPreferences.sharedPreferences().toggleNewDimensionsAreVisible();
            return null;
        }

        public IBAction authoringModeCheckboxAction(NSObject sender) {
            // The toggle returns the new mode; false means authoring mode.
            var willBeInDrawingMode = DesignerPreferences.sharedPreferences().toggleBetweenDrawingAndAuthoringMode();
            NSArray windows = NSApplication.NSApp.windows();
            int count = windows.count();

            while (count-- > 0) {
                NSWindow aWindow = (NSWindow)windows.objectAtIndex(count);
                NSWindowController windowController = aWindow.windowController();
                // isMemberOfClass matches only windows whose controller is exactly
                // DesignerDocumentWindowController, not subclasses, and only when switching into
                // authoring mode.
                if ((NSObject)windowController != null && ((NSObject)windowController).isMemberOfClass(typeof(DesignerDocumentWindowController)) && !willBeInDrawingMode) {
                    // The top document group of each such window is hidden if it is visible.
                    DesignerGroup group = ((DesignerDocumentWindowController)windowController).documentData().documentObject();
                    if (group.isVisible()) {
                        group.setIsVisible(false);
                    }
                }
            }

            if (!willBeInDrawingMode) {
                this._inspector.setShowsExpressions(false); // never show expressions when preferences is in authoring mode
            }

            NSNotificationCenter.defaultCenter().postNotificationName(Constants_DI.DesignerRefreshHierarchyDataNotification, null);
            NSNotificationCenter.defaultCenter().postNotificationName(Constants_DI.DesignerRefreshHierarchyViewNotification, null);
            NSNotificationCenter.defaultCenter().postNotificationName(Constants_DI.DesignerUpdateAllInspectors, null);
            return null;
        }

        public IBAction windowSnapCheckboxAction(NSObject sender) {
            DesignerPreferences.sharedPreferences().toggleWindowSnap();
            return null;
        }

        public IBAction autoTileWindowsCheckboxAction(NSObject sender) {
            // The returned value is the new tiling state; windows are tiled at once only when
            // tiling has just been turned on.
            bool isAutoTiling = DesignerPreferences.sharedPreferences().toggleAutoTilingOfWindows();
            DesignerBannersController.sharedBannersController().updateDesignWindowsForChildStatus(isAutoTiling);
            if (isAutoTiling) {
                this._applicationController.tileWindowsForWindow(null, false);
            }

            return null;
        }

        /// <summary>
        /// Refreshes only when the value actually changes, so repeated calls with the same value
        /// cost nothing.
        /// </summary>
        public void uninstallEnableAllowed(bool allowed) {
            if (this._allowUninstall != allowed) {
                this._allowUninstall = allowed;
                this.updatePreferencesData(null);
            }
        }

        public void animateUninstallEnableSpinner(bool animate) {
            if (animate) {
            }
        }

        /// <summary>
        /// Always marks the preferences tab dirty and redraws, even when the message is unchanged.
        /// </summary>
        public void setUninstallErrorMessage(string message) {
            this._uninstallErrorMessage = message;
            this.updatePreferencesData(null);
        }

        public IBAction uninstallButtonEnableCheckboxAction(NSObject sender) {
            // Checking the box first asks the registration controller to decommission with a false
            // argument; uninstall is enabled only if that returns true. Unchecking disables it
            // directly.
            Definitions.BOOL allowToUninstall = (Definitions.BOOL)(((NSButton)(object)sender).state() == Definitions.eButtonStates.NSOnState);
            if ((bool)allowToUninstall) {
                allowToUninstall = (Definitions.BOOL)this.registrationController_.decommissionThisComputer(false);
            }

            this.uninstallEnableAllowed((bool)allowToUninstall);
            return null;
        }

        /// <summary>
        /// Disables uninstall, deletes the application's persistent user-defaults domain, then
        /// quits the application.
        /// </summary>
        public virtual void uninstallAndQuit() {
            this.uninstallEnableAllowed(false);
            NSUserDefaults.standardUserDefaults().removePersistentDomainForName((NSString)"com.cyvovio.telnono");
            NSApplication.NSApp.terminate(this);
        }

        public virtual IBAction uninstallButtonAction(NSObject sender) {
            // Only calls decommissionThisComputer(true); any later steps depend on the
            // registration controller.
            this.registrationController_.decommissionThisComputer(true);
            return null;
        }

        public IBAction autoHideCheckboxAction(NSObject sender) {
            DesignerPreferences.sharedPreferences().toggleAutoHideInspectorAndControls();
            // Refreshes the tab so the checkbox shows the toggled state.
            this.updatePreferencesData(null);
            return null;
        }


        /// <summary>
        /// Returns true only when the stored view is replaced by a different one; callers use this
        /// to skip needless refreshes.
        /// </summary>
        public bool set2DView(Designer2DView twoDView) {
            var willBeChanges = this._twoDView != twoDView;
            this._twoDView = twoDView;
            return willBeChanges;
        }

        public void documentWindowChanged(NSNotification notification) {
            NSWindow theApplicationeWindow = (NSWindow)notification.object_();
            NSWindowController windowController = theApplicationeWindow.windowController();
            // Brings all application windows to the front before the document-window check.
            NSApplication.NSApp.arrangeInFront(null);
            if ((NSObject)windowController != null && ((NSObject)windowController).isKindOfClass(typeof(DesignerDocumentWindowController))) {
                DesignerDocumentWindowController thisController = (DesignerDocumentWindowController)windowController;
                // The 3D view is copied only when the 2D view changed, so the two stay paired with
                // the same window.
                if (this.set2DView(thisController.twoDView()))
                    this._threeDView = thisController.threeDView();

                // Runs for every document window that becomes main, even when the views did not
                // change.
                this.updateAllData(notification);
            }
        }

        public void documentWindowResigned(NSNotification notification) {
            NSWindow theApplicationeWindow = (NSWindow)notification.object_();
            // set2DView(null) returns true only if a 2D view was held, so resigning a non-document
            // window after one already cleared does nothing.
            if ((NSObject)theApplicationeWindow != null && this.set2DView(null)) {
                this._threeDView = null;
                this.updateAllData(notification);
            }
        }

        public void setupNotifications() {
            // Main-window changes keep the 2D and 3D views in step with the current document;
            // preference changes refresh the preferences tab.
            NSNotificationCenter.defaultCenter().addObserver((NSObject)(object)this, new Definitions.NotificationEvent(this.documentWindowChanged), Constants_NS.NSWindowDidBecomeMainNotification, null);
            NSNotificationCenter.defaultCenter().addObserver((NSObject)(object)this, new Definitions.NotificationEvent(this.documentWindowResigned), Constants_NS.NSWindowDidResignMainNotification, null);
            NSNotificationCenter.defaultCenter().addObserver((NSObject)(object)this, new Definitions.NotificationEvent(this.updatePreferencesData), Constants_DI.DesignerPreferenceDidChange, null);
        }

        /// <summary>
        /// Empties the tab view and adds back the three outlet tabs in the fixed order Preferences,
        /// License, Stationery, each with its own color.
        /// </summary>
        public void setupTabViews() {
            int count = this.preferencesTabView.numberOfTabViewItems();

            while (count-- > 0) {
                // Always takes index 0, because each removal shifts the remaining items down.
                NSTabViewItem dummyItem = (NSTabViewItem)this.preferencesTabView.tabViewItemAtIndex(0);
                ((NSObject)(object)dummyItem).retain();
                this.preferencesTabView.removeTabViewItem(dummyItem);
            }

            this.preferencesTabView.addTabViewItem(this.tabForPreferences);
            this.tabForPreferences.setColor(NSColor.purpleColor());
            this.preferencesTabView.addTabViewItem(this.tabForLicense);
            this.tabForLicense.setColor(NSColor.blueColor());
            this.preferencesTabView.addTabViewItem(this.tabForStationery);
            this.tabForStationery.setColor(NSColor.cyanColor());
        }

        /// <summary>
        /// Tab-view delegate callback; switching tabs is what brings a dirty hidden tab up to date.
        /// </summary>
        public void tabView_didSelectTabViewItem(NSTabView tabView, NSTabViewItem tabViewItem) {
            this.redrawCurrentPreferences();
        }

        /// <summary>
        /// The window reference is taken before the base call. Setting both delegates is what makes
        /// windowDidMove and tabView_didSelectTabViewItem get called.
        /// </summary>
        public override void windowDidLoad() {
            NSWindow preferencesWindow = this.window();
            base.windowDidLoad();
            ((NSObject)(object)preferencesWindow).setDelegate(this);
            ((NSObject)(object)this.preferencesTabView).setDelegate(this);
            this.setupNotifications();
            this.setupTabViews();
        }

        public void windowDidMove(NSNotification notification) {
            // Lets the application controller snap the preferences window after each move.
            this._applicationController.snapWindow(this.window(), true);
        }

        /// <summary>
        /// Refreshes the selected tab only if its dirty flag is set; the update methods clear the
        /// flag. The license tab has no refresh path here.
        /// </summary>
        public void redrawCurrentPreferences() {
            NSString whichTab = (NSString)this.preferencesTabView.selectedTabViewItem().identifier();
            if (this._pcFlags.needsUpdateForPreferences && whichTab.isEqualToString(Constants_DI.DesignerPreferencesKey)) {
                this.updatePreferencesTab();
            }

            if (this._pcFlags.needsUpdateForStationery && whichTab.isEqualToString(Constants_DI.DesignerTemplatesKey)) {
                this.updateStationeryTab();
            }
        }
    }
}
