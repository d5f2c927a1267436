/*
 * Runs the designer's inspector window as one shared controller that mirrors the current
 * document's selection into its tabs (object, attribute, layout, colors, library, repeat, rotate)
 * and turns control actions into edits on the selected graphics and attributes. It keeps no
 * document of its own: each query goes through the banners controller's current document window
 * controller, then its relevant view and view manager, so most accessors yield null when no
 * document window is current. Notifications registered in setupNotifications only set per-tab
 * "needs update" flags in _icFlags and call redrawCurrentInspector. That method refreshes the
 * common area and then only the visible tab whose flag is set. Most edits register an undo
 * invocation and give it a localized action name.
 */
using System;
using NextStep;
using NextStep.Definitions;

namespace TelnoNo.DataModel
{
	/// <summary>
	/// Public fields are interface outlets and helper controllers used by the tab updaters and
	/// actions. Protected fields hold the cached views, the shared controllers and the packed flag
	/// state.
	/// </summary>
	public class DesignerInspectorController : DesignerWindowController
	{
		/// <summary>
		/// Class asked for a creation cursor when the selected tool is neither 0 nor 1.
		/// selectObjectCreationToolAction sets it to DesignerBlock for column 2, DesignerCylinder
		/// for column 3, and null for any other column.
		/// </summary>
		protected Type _currentGraphicClass;
		/// <summary>
		/// Taken in init by casting the shared document controller. Used for window snapping,
		/// tiling, screen rects and the standard zoom frame.
		/// </summary>
		protected DesignerApplicationController _applicationController;
		/// <summary>
		/// Every document-related accessor here starts from this object's currentController, so it
		/// decides which document the inspector reflects.
		/// </summary>
		protected DesignerBannersController _banners;
		/// <summary>
		/// Replaced only when set2DView reports a different 2D view, and cleared together with
		/// _twoDView when the main window resigns.
		/// </summary>
		protected Designer3DView _threeDView;
		/// <summary>
		/// Compared by reference in set2DView to detect a switch of document view; conditionally
		/// released in dealloc.
		/// </summary>
		protected Designer2DView _twoDView;
		/// <summary>
		/// Both rotation-axis fields are set to -1 in init.
		/// </summary>
		protected int _bottomAxisOfRotation;
		protected int _topAxisOfRotation;
		/// <summary>
		/// Exposed through graphicsMenu(); the trailing underscore separates the field from that
		/// accessor.
		/// </summary>
		public NSMenu graphicsMenu_;
		public NSButton autoSwitchInspectorsCheckbox;
		public NSButton showsExpressionFormsCheckbox;
		public NSButton showsExpressionsCheckbox;
		/// <summary>
		/// The selected column is the tool number: 0 gives the arrow cursor, 1 the magnifier, and 2
		/// and 3 pick the block and cylinder creation classes. updateCommonArea reselects row 0 at
		/// the stored tool's column.
		/// </summary>
		public NSMatrix objectCreationToolsMatrix;
		public NSTextField toolInstructionsTextField;
		/// <summary>
		/// Container that updateVisibility adds the four navigation popups back into after they
		/// have been detached.
		/// </summary>
		public NSBox inspectSomethingBox;
		public NSTextField nameTextField;
		/// <summary>
		/// Lists the containing graphic and its ancestors up to the document; an item's index is
		/// the number of parent steps to walk.
		/// </summary>
		public NSPopUpButton containingHierarchyPopup;
		/// <summary>
		/// Lists the children of a single selected group, in the group's graphics() order, so an
		/// index maps straight back to a child.
		/// </summary>
		public NSPopUpButton containedObjectsPopup;
		public NSPopUpButton attributeReferencesPopup;
		public NSPopUpButton attributeDependenciesPopup;
		/// <summary>
		/// setupTabViews removes tabForGroup and tabForRotate from inspectorTabView. tabForObjects,
		/// tabForLayout and tabForRepeat are compared by reference when deciding on active wells
		/// and on tab switching.
		/// </summary>
		public NSTabViewItem tabForGroup;
		public NSTabViewItem tabForColors;
		public NSTabView inspectorTabView;
		public NSTabViewItem tabForRotate;
		public NSTabViewItem tabForRepeat;
		public NSTabViewItem tabForLayout;
		public NSTabViewItem tabForLibrary;
		public NSTabViewItem tabForObjects;
		public NSTabViewItem tabForAttributes;
		public DesignerSmartObjectsManager smartObjectsManager_;
		public DesignerRepeatController repeatController_;
		public NSMatrix alignEdgesMatrix;
		public NSButton alignToGridButton;
		public NSButton centerDocumentObjectButton;
		public NSButton fitSelectedObjectsButton;
		public NSButton centerSelectedObjectsButton;
		public NSButton alignHorizontalCentersButton;
		public NSButton alignVerticalCentersButton;
		public NSButton makeWidthEqualsHeightButton;
		public NSButton makeEqualHeightsButton;
		public NSButton makeEqualWidthsButton;
		public NSMatrix distributionMethodMatrix;
		public NSMatrix rotateClockwiseMatrix;
		public NSButton groupCheckbox;
		public NSButton ungroupCheckbox;
		/// <summary>
		/// init gives this controller order 1 and top3DAngleController order 0. setAngleForX routes
		/// x, y or z to each controller by its axis().
		/// </summary>
		public Designer3DAngleController bottom3DAngleController;
		public Designer3DAngleController top3DAngleController;
		/// <summary>
		/// Shows the selected graphic's quaternion, or the identity quaternion when nothing is
		/// selected (updateRotateTab).
		/// </summary>
		public Designer3DOrientationView orientationDisplay;
		public NSButton objectSelectabilityCheckbox;
		/// <summary>
		/// A DesignerLockButton rather than a plain checkbox. It is set up as a standalone button
		/// in setupObjectTab and reads its state from the node passed to updateStateForNode.
		/// </summary>
		public DesignerLockButton objectDeleteabilityCheckbox;
		public NSButton showsObjectCheckbox;
		public NSButton showsNameCheckbox;
		public NSButton showsContainedObjectsCheckbox;
		public NSButton showsContainedNamesCheckbox;
		public NSButton showsContainedDimensionsCheckbox;
		public NSButton fillCheckbox;
		public NSButton lineCheckbox;
		public NSColorWell fillColorWell;
		public NSColorWell lineColorWell;
		public NSSlider lineWidthSlider;
		public NSTableView dimensionsView;
		public NSTextField lineWidthTextField;
		public NSTextField objectTypeLabel;
		public NSPopUpButton objectTypePopup;
		/// <summary>
		/// Becomes the delegate of dimensionsView in windowDidLoad. Its data repository is the
		/// single selected graphic's bounds3D, or null otherwise.
		/// </summary>
		public DesignerDimensionsController dimensionsController;
		/// <summary>
		/// The slider and its text field show transparency as a percentage, (1 - opacity) * 100,
		/// not opacity.
		/// </summary>
		public NSSlider objectTransparencySlider;
		public NSTextField objectTransparencyTextField;
		public NSButton addAuthoredAttributeButtonInObjectTab;
		public NSButton showsDimensionsCheckbox;
		public NSButton useAsPrototypeButton;
		public NSButton snapsToContainedObjectsCheckbox;
		public NSButton propagateFillButton;
		public NSButton propagateLineButton;
		public NSButton containedObjectSelectabilityCheckbox;
		public NSButton showAsOneObjectInBOMCheckbox;
		/// <summary>
		/// Item index equals the repeater axis plus one, so item 0 stands for "no axis" and
		/// accumulatingDimensionPopupButtonAction subtracts one again.
		/// </summary>
		public NSPopUpButton accumulatingDimensionPopupButton;
		public NSTextField attributeExpressionTextField;
		public NSTextField attributeValueTextField;
		public NSTextField attributeErrorTextField;
		public NSTextField authoredAttributeWarning;
		public NSTextField attributeFullNameTextField;
		/// <summary>
		/// Cells are tagged with characters; the selected cell's tag is the expression form passed
		/// to the document data, and cells 'd', 's' and 'n' are enabled one by one in
		/// updateAttributeTab.
		/// </summary>
		public NSMatrix attributeExpressionFormMatrix;
		public NSButton addAuthoredAttributeButtonInAttributeTab;
		public NSButton showFullyQualifiedNamesCheckbox;
		public NSButton mentionDocumentByNameCheckbox;
		public NSButton mentionDocumentCheckbox;
		public NSButton attributeShowsUnitsCheckbox;
		public NSButton attributeSearchObjectFirstCheckbox;
		public NSButton attributeAllowDeletionCheckbox;
		public NSButton attributeDeleteButton;
		public NSButton attributeAllowPromotionToGroupCheckbox;
		public NSButton attributePromoteToGroupCheckbox;
		/// <summary>
		/// The value lock uses state authority 'V' and the expression lock 'E' (setupAttributeTab).
		/// updateAttributeTab reads the value lock's state to enable the value and units controls.
		/// </summary>
		public DesignerLockButton attributeValueLockButton;
		public DesignerLockButton attributeExpressionLockButton;
		/// <summary>
		/// Receives the selected attribute, an enable flag and the units manager, and is told per
		/// edited control whether to look up attribute names.
		/// </summary>
		public DesignerAutoCompletionFormatter autoCompletionFormatter_;
		/// <summary>
		/// Color wells for the colors tab; each mirrors one color of the current document's viewing
		/// data and is cleared and disabled when no document is current.
		/// </summary>
		public NSColorWell dimensionsColorWell;
		public NSColorWell hiddenDimensionsColorWell;
		public NSColorWell selectedDimensionsColorWell;
		public NSColorWell selectedFacesColorWell;
		public NSColorWell printAreaOutlineColorWell;
		public NSColorWell fineGridColorWell;
		public NSColorWell coarseGridColorWell;
		/// <summary>
		/// The three axis wells carry tags that axisColorWellAction passes on as the axis index to
		/// setColor.
		/// </summary>
		public NSColorWell xAxisColorWell;
		public NSColorWell yAxisColorWell;
		public NSColorWell zAxisColorWell;
		public NSColorWell orientationCubetteColorWell;
		/// <summary>
		/// These five colors are only handed out by their accessors further down.
		/// </summary>
		protected NSColor _authoredAttributeColor;
		protected NSColor _positionalColor;
		protected NSColor _dimensionalColor;
		protected NSColor _graphicColor;
		protected NSColor _otherColor;
		/// <summary>
		/// Lazily created singleton returned by sharedInspectorController.
		/// </summary>
		protected static DesignerInspectorController _globalController;
		/// <summary>
		/// Packed state: the selected tool, the expression display switches, auto-switching, the
		/// attribute deletion and promotion permissions, and one needsUpdate flag per tab consumed
		/// by redrawCurrentInspector.
		/// </summary>
		protected NextStep.Definitions.__icFlags _icFlags;

		public IBAction rotateClockwiseMatrixAction(NSObject sender)
		{
			// The selected cell's integer tag is read as a character orientation. updateLayoutTab
			// disables cells 'R' and 'T' while the cutting diagram is shown.
			char orientation = (char)((NSMatrix)sender).selectedCell().tag();
			if (relevantViewManager() != null)
				relevantViewManager().rotateClockwiseForOrientation(orientation);
			return null;
		}

		/// <summary>
		/// The first call constructs and initializes the instance; every later call returns that
		/// same object.
		/// </summary>
		public static DesignerInspectorController sharedInspectorController()
		{
			if (_globalController == null)
				_globalController = (DesignerInspectorController)new DesignerInspectorController().init();
			return _globalController;
		}

		public override NSObject init()
		{
			// Throws before any state is set, so no partly initialized controller is stored as the
			// singleton.
			if (!DesignerApplicationController.worksInCurrentAppKitVersion())
				throw new Exception("doesn't work in current app kit version");
			initWithWindowNibName((string)Constants_DI.NameOfInspectorsWindow);
			// A plain C# cast: if the shared document controller is not a
			// DesignerApplicationController, this throws InvalidCastException.
			_applicationController = (DesignerApplicationController)NSDocumentController.sharedDocumentController();
			_banners = DesignerBannersController.sharedBannersController();
			_topAxisOfRotation = -1;
			_bottomAxisOfRotation = -1;
			_currentGraphicClass = null;
			_icFlags.showsExpressions = false;
			_icFlags.showsExpressionForms = false;
			_icFlags.allowAttributeDeletion = false;
			// Top controller gets order 0 and bottom gets order 1.
			top3DAngleController.setOrder(0);
			bottom3DAngleController.setOrder(1);
			setAutosaveName(Constants_DI.NameOfInspectorsWindow);
			// Calls the base setPosition rather than this class's override, so restoring the saved
			// arrangement does not write it back to preferences.
			base.setPosition(DesignerPreferences.sharedPreferences().windowArrangement());
			// Marks all seven tabs dirty and redraws, so the first display reflects whatever
			// document is current.
			updateAllData(null);
			return this;
		}

		public override void dealloc()
		{
			// Releases the cached views, then detaches every observer added in setupNotifications
			// before the base teardown.
			conditionalRelease(_twoDView);
			conditionalRelease(_threeDView);
			NSNotificationCenter.defaultCenter().removeObserver(this);
			base.dealloc();
		}

		public int selectedTool()
		{
			// The tool is stored as a short in _icFlags; setSelectedTool narrows the int it
			// receives.
			return _icFlags.selectedTool;
		}

		public void setSelectedTool(int selectedTool)
		{
			_icFlags.selectedTool = (short)selectedTool;
		}

		public Type currentGraphicClass()
		{
			return _currentGraphicClass;
		}

		public void setCurrentGraphicClass(Type currentGraphicClass)
		{
			_currentGraphicClass = currentGraphicClass;
		}

		public DesignerDocumentWindowController documentController()
		{
			// Every document accessor below derives from this value. It is null when the banners
			// controller has no current document window.
			return _banners.currentController();
		}

		/// <summary>
		/// This and the next accessors share a pattern: forward to the current document window
		/// controller, or return null when there is none.
		/// </summary>
		public DesignerGeometry geometry()
		{
			DesignerDocumentWindowController documentController = this.documentController();
			return documentController != null ? documentController.geometry() : null;
		}

		public override NSDocument document()
		{
			DesignerDocumentWindowController documentController = this.documentController();
			return documentController != null ? documentController.document() : null;
		}

		public DesignerViewingData viewingData()
		{
			DesignerDocumentWindowController documentController = this.documentController();
			return documentController != null ? documentController.viewingData() : null;
		}

		/// <summary>
		/// Returns the same object as relevantView(), under the protocol's name.
		/// </summary>
		public IDesignerRenderingProtocol DesignerRenderingProtocol()
		{
			DesignerDocumentWindowController documentController = this.documentController();
			return documentController != null ? documentController.relevantView() : null;
		}

		public Designer2DCuttingDiagram cuttingDiagramView()
		{
			DesignerDocumentWindowController documentController = this.documentController();
			return documentController != null ? documentController.cuttingDiagramView() : null;
		}

		public DesignerSmartObjectsManager smartObjectsManager()
		{
			return smartObjectsManager_;
		}

		public NSMenu graphicsMenu()
		{
			return graphicsMenu_;
		}

		public DesignerGridRect gridRect()
		{
			// Calls documentData() with no null check, so it needs a current document.
			return documentData().gridRect();
		}

		public DesignerSelection selectedItems()
		{
			// Selection is read from the document data here. The
			// selectedGraphics/selectedAttributes family reads it from the view manager instead.
			return documentData() != null ? documentData().selectedItems() : null;
		}

		public DesignerViewManager relevantViewManager()
		{
			// Null propagates: no document controller gives no view, and no view gives no view
			// manager.
			IDesignerRenderingProtocol renderer = relevantView();
			return renderer != null ? renderer.viewManager() : null;
		}

		public IDesignerRenderingProtocol relevantView()
		{
			return documentController() != null ? documentController().relevantView() : null;
		}

		public Vector selectedGraphics()
		{
			DesignerViewManager viewManager = relevantViewManager();
			return viewManager != null ? viewManager.selectedGraphics() : null;
		}

		public Vector selectedAttributes()
		{
			DesignerViewManager viewManager = relevantViewManager();
			return viewManager != null ? viewManager.selectedAttributes() : null;
		}

		public DesignerAttribute selectedAttribute()
		{
			DesignerViewManager viewManager = relevantViewManager();
			return viewManager != null ? viewManager.selectedAttribute() : null;
		}

		public DesignerGraphic selectedGraphic()
		{
			DesignerViewManager viewManager = relevantViewManager();
			return viewManager != null ? viewManager.selectedGraphic() : null;
		}

		/// <summary>
		/// Both select actions do nothing when there is no view manager, and always return null as
		/// their action result.
		/// </summary>
		public IBAction selectAll(NSObject sender)
		{
			DesignerViewManager viewManager = relevantViewManager();
			if (viewManager != null)
				viewManager.selectAll();
			return null;
		}

		public IBAction deselectAll(NSObject sender)
		{
			DesignerViewManager viewManager = relevantViewManager();
			if (viewManager != null)
				viewManager.deselectAll();
			return null;
		}

		public void deselectAllGraphics()
		{
			// These three helpers call selectedItems() without a null check, so they need a
			// current document.
			selectedItems().deselectAllForClass(typeof(DesignerGraphic));
		}

		public void deselectAllFaces()
		{
			selectedItems().deselectAllForClass(typeof(DesignerFace));
		}

		public void deselectAllAttributes()
		{
			selectedItems().deselectAllForClass(typeof(DesignerAttribute));
		}

		public void setShowsExpressionForms(bool showsExpressionForms)
		{
			_icFlags.showsExpressionForms = showsExpressionForms;
		}

		public void setShowsExpressions(bool showsExpressions)
		{
			_icFlags.showsExpressions = showsExpressions;
		}

		public bool showsExpressions()
		{
			return _icFlags.showsExpressions;
		}

		public bool showsExpressionForms()
		{
			// Forms count as shown only when expressions are shown too. With showsExpressionForms
			// true and showsExpressions false, this returns false.
			return _icFlags.showsExpressionForms && _icFlags.showsExpressions;
		}

		public DesignerRepeater repeater()
		{
			DesignerRepeater repeater = null;
			if (selectedItems() != null) {
				// Finds a repeater among the document selection's graphics. If the repeater has a
				// parent, it is also recorded there as the parent group's preferred repeater, so
				// calling this accessor changes state.
				repeater = DesignerRepeater.repeaterWithin(selectedItems().selectedGraphics());
				if (repeater != null && repeater.parent() != null)
					((DesignerGroup)repeater.parent()).setPreferredRepeater(repeater);
			}
			return repeater;
		}

		public void setFullNameString(NSString @string)
		{
			// sets the attribute full name window (below the current level of attribute definition)
			NSString current = attributeFullNameTextField.stringValue();
			// A null argument is treated as the empty-string constant.
			if (@string == null)
				@string = Constants_DI.EmptyString;
			// The field is rewritten only when its text differs, so an unchanged value leaves it
			// untouched.
			if (!current.isEqualToString(@string)) {
				@string.retain();
				attributeFullNameTextField.setStringValue((string)@string);
			}
		}

		public void setNeedsUpdateForLibrary(bool flag)
		{
			// Each setter only records a flag. Nothing redraws until redrawCurrentInspector runs
			// and finds the matching tab visible.
			_icFlags.needsUpdateForLibrary = flag;
		}

		public void setNeedsUpdateForColors(bool flag)
		{
			_icFlags.needsUpdateForColors = flag;
		}

		public void setNeedsUpdateForRotate(bool flag)
		{
			_icFlags.needsUpdateForRotate = flag;
		}

		public void setNeedsUpdateForLayout(bool flag)
		{
			_icFlags.needsUpdateForLayout = flag;
		}

		public void setNeedsUpdateForRepeat(bool flag)
		{
			_icFlags.needsUpdateForRepeat = flag;
		}

		public void setNeedsUpdateForObjects(bool flag)
		{
			_icFlags.needsUpdateForObjects = flag;
		}

		public void setNeedsUpdateForAttributes(bool flag)
		{
			_icFlags.needsUpdateForAttributes = flag;
		}

		// NOTIFICATION TARGETS

		public void updateLibraryData(NSNotification notification)
		{
			// The notification targets below mark one tab dirty and redraw. A hidden tab keeps its
			// flag set until it is shown, because tabView_didSelectTabViewItem redraws again.
			setNeedsUpdateForLibrary(true);
			redrawCurrentInspector();
		}

		public void updateLayoutData(NSNotification notification)
		{
			setNeedsUpdateForLayout(true);
			redrawCurrentInspector();
		}

		public void updateRotateData(NSNotification notification)
		{
			setNeedsUpdateForRotate(true);
			redrawCurrentInspector();
		}

		public void updateRepeatData(NSNotification notification)
		{
			setNeedsUpdateForRepeat(true);
			redrawCurrentInspector();
		}

		public void updateObjectData(NSNotification notification)
		{
			setNeedsUpdateForObjects(true);
			redrawCurrentInspector();
		}

		public void updateAttributeData(NSNotification notification)
		{
			setNeedsUpdateForAttributes(true);
			redrawCurrentInspector();
		}

		public void updateColorsData(NSNotification notification)
		{
			setNeedsUpdateForColors(true);
			redrawCurrentInspector();
		}

		public void updateAllData(NSNotification notification)
		{
			// Marks all seven tabs before one redraw. Used at init, when a document window becomes
			// main, on the update-all notification and after hierarchy navigation.
			setNeedsUpdateForLibrary(true);
			setNeedsUpdateForColors(true);
			setNeedsUpdateForRotate(true);
			setNeedsUpdateForLayout(true);
			setNeedsUpdateForRepeat(true);
			setNeedsUpdateForObjects(true);
			setNeedsUpdateForAttributes(true);
			redrawCurrentInspector();
		}

		// TAB VIEW

		public void selectTab(NSObject identifier, bool openWindow, bool insist)
		{
			// Proceeds if the window object exists or the window is already loaded.
			NSWindow window = this.window();
			if (window != null || isWindowLoaded()) {
				int index = inspectorTabView.indexOfTabViewItemWithIdentifier(identifier);
				// int.MaxValue is the not-found result for the identifier lookup; an unknown
				// identifier leaves the tab unchanged but still lets openWindow act.
				if (index != int.MaxValue) {
					NSTabViewItem selectedTabViewItem = inspectorTabView.selectedTabViewItem();
					// Switches when insisting, when auto-switch is on, or when the current tab is
					// not Layout and is not Repeat with a repeater selected. Example: on Layout
					// with insist false and auto-switch off, the tab stays. repeater() is only
					// called in the last case, and it has side effects.
					if (insist || _icFlags.autoSwitchInspectors || (!ReferenceEquals(selectedTabViewItem, tabForLayout) && (!ReferenceEquals(selectedTabViewItem, tabForRepeat) || repeater() == null))) {
						inspectorTabView.selectTabViewItemAtIndex(index);
						inspectorTabView.setNeedsDisplay(true);
					}
				}
				// Shows the window if hidden, then orders it to the front even when it was already
				// visible.
				if (openWindow) {
					if (!window.isVisible())
						showWindow(null);
					window.orderFront(null);
				}
			}
		}

		public void updateTabViewType()
		{
			// Position 'R' puts the tabs on the left edge of the tab view; any other position puts
			// them on the right.
			bool columnPosition = position() == 'R';
			bool versionIsOlder = DesignerApplicationController.olderThanSystemVersion(0x1030);
			NSTabViewType newTabViewType = columnPosition ? NSTabViewType.NSLeftTabsBezelBorder : NSTabViewType.NSRightTabsBezelBorder;
			NSRect frame = inspectorTabView.frame();
			// Frame x offset by version test and position: older and 'R' gives 0, older otherwise
			// -10, newer and 'R' 1, newer otherwise -2.
			frame.origin.x = versionIsOlder ? (columnPosition ? 0 : -10) : (columnPosition ? 1 : -2);
			inspectorTabView.setTabViewType(newTabViewType);
			inspectorTabView.setFrame(frame);
		}

		public void tabView_didSelectTabViewItem(NSTabView tabView, NSTabViewItem tabViewItem)
		{
			// Redrawing on tab selection applies any update flag left pending for the newly shown
			// tab. endEditingFor(null) then ends any field editing in the window.
			redrawCurrentInspector();
			window().endEditingFor(null);
		}

		public IBAction openObjectInspector(NSObject sender)
		{
			// The three open actions pass insist = true, so they switch tabs regardless of
			// auto-switch or the current tab.
			selectTab(Constants_DI.DesignerObjectKey, true, true);
			return null;
		}

		public IBAction openLibraryInspector(NSObject sender)
		{
			selectTab(Constants_DI.DesignerLibraryKey, true, true);
			return null;
		}

		public IBAction openAttributeInspector(NSObject sender)
		{
			selectTab(Constants_DI.DesignerAttributeKey, true, true);
			return null;
		}

		// OBJECT

		public void updateToolCursor(NSNotification notification)
		{
			// Tool 0 gives the arrow and tool 1 the magnifier constant. Any other tool asks
			// _currentGraphicClass for creationCursorConstrained: with false, so the class must be
			// set before a tool of 2 or more is used.
			NSCursor cursor = NSCursor.arrowCursor();
			switch (selectedTool()) {
				case 0:
					cursor = NSCursor.arrowCursor();
					break;
				case 1:
					cursor = Constants_DI.MagnifierCursor;
					break;
				default:
					// Dynamic class-method call through the selector; the returned object is cast
					// to NSCursor.
					cursor = (NSCursor)NSObject.class_call(_currentGraphicClass, new SEL("creationCursorConstrained:"), new object[] { false });
					break;
			}
			// Gated on relevantView but sent to its view manager through a dynamic setCursor:
			// call.
			if (relevantView() != null)
				relevantViewManager().call(new SEL("setCursor:"), new object[] { cursor });
		}

		public IBAction selectObjectCreationToolAction(NSObject sender)
		{
			// Columns 0 and 1 leave the graphic class null. Tool and class are stored before
			// updateToolCursor because the cursor choice reads both.
			int newTool = objectCreationToolsMatrix.selectedColumn();
			Type newGraphicClass = null;
			switch (newTool) {
				case 2:
					newGraphicClass = typeof(DesignerBlock);
					break;
				case 3:
					newGraphicClass = typeof(DesignerCylinder);
					break;
			}
			setSelectedTool(newTool);
			setCurrentGraphicClass(newGraphicClass);
			updateToolCursor(null);
			return null;
		}

		public IBAction showsExpressionsCheckboxAction(NSObject sender)
		{
			// Posts abort-editing to the hierarchy before redrawing, then marks the object and
			// repeat tabs, whose displays depend on expression visibility.
			_icFlags.showsExpressions = ((NSButton)sender).state() == eButtonStates.NSOnState;
			NSNotificationCenter.defaultCenter().postNotificationName(Constants_DI.DesignerAbortEditingInHierarchy, null);
			setNeedsUpdateForObjects(true);
			setNeedsUpdateForRepeat(true);
			redrawCurrentInspector();
			return null;
		}

		public IBAction showsExpressionFormsCheckboxAction(NSObject sender)
		{
			// Same sequence as the expressions checkbox. showsExpressionForms() still reports
			// false unless expressions are also shown.
			_icFlags.showsExpressionForms = ((NSButton)sender).state() == eButtonStates.NSOnState;
			NSNotificationCenter.defaultCenter().postNotificationName(Constants_DI.DesignerAbortEditingInHierarchy, null);
			setNeedsUpdateForObjects(true);
			setNeedsUpdateForRepeat(true);
			redrawCurrentInspector();
			return null;
		}

		public IBAction autoSwitchInspectorsCheckboxAction(NSObject sender)
		{
			// The button state is read through a dynamic state call and compared with the on
			// state, so a mixed state counts as off.
			_icFlags.autoSwitchInspectors = (eButtonStates)sender.call(new SEL("state"), new object[0]) == eButtonStates.NSOnState;
			NSNotificationCenter.defaultCenter().postNotificationName(Constants_DI.DesignerRefreshHierarchyViewNotification, null);
			updateLayoutData(null);
			return null;
		}

		// COMMON_AREA

		public NSObject selectedItem()
		{
			// Only a single selection counts. Off the attribute tab it returns the one selected
			// graphic; on the attribute tab it returns the one selected attribute; anything else
			// yields null. Example: two graphics selected on the object tab gives null.
			DesignerDocumentWindowController controller = documentController();
			if (controller != null) {
				// The selected tab's identifier is compared as a string with the attribute key
				// constant.
				NSString selectedTabItemIdentifier = (NSString)inspectorTabView.selectedTabViewItem().identifier();
				bool selectingAttribute = selectedTabItemIdentifier.isEqualToString(Constants_DI.DesignerAttributeKey);
				// Calls count() on selectedGraphics() and selectedAttributes() directly, so both
				// must be non-null whenever a document controller exists.
				bool selectingObject = !selectingAttribute && selectedGraphics().count() == 1;
				bool selectingAttributeObject = selectingAttribute && selectedAttributes().count() == 1;
				if (selectingObject)
					return selectedGraphic();
				if (selectingAttributeObject)
					return selectedAttribute();
			}
			return null;
		}

		public DesignerGraphic containingGraphic()
		{
			// Starts from the view's root object, which is also the answer when nothing single is
			// selected.
			IDesignerRenderingProtocol view = relevantView();
			DesignerGraphic groupGraphic = null;
			if (view != null) {
				DesignerNode node = (DesignerNode)selectedItem();
				groupGraphic = view.rootObject();
				if (node != null) {
					bool isGraphic = node.isGraphic();
					bool isAttribute = node.isAttribute();
					// A selected graphic yields its parent, or null when it is the root itself. A
					// selected attribute yields its parent graphic.
					if (isGraphic)
						groupGraphic = node.isEqualTo(groupGraphic) ? null : (DesignerGraphic)node.parent();
					else if (isAttribute)
						groupGraphic = node.parentGraphic();
				}
			}
			return groupGraphic;
		}

		public void updateSelectionTypeTextField()
		{
			// Label text is the attribute key constant for attributes and the design-group
			// constant for direct children of the document; other nodes show their own key, and
			// nothing selected shows the empty string.
			DesignerNode node = (DesignerNode)selectedItem();
			NSString name = Constants_DI.EmptyString;
			if (node != null) {
				if (node.isAttribute()) {
					name = Constants_DI.DesignerAttributeKey;
				} else if (node.parent() != null && node.parent().isDocument()) {
					name = Constants_DI.DesignerDesignGroup;
				} else {
					name = node.key();
				}
			}
			objectTypeLabel.setStringValue((string)name);
		}

		public void updateNameTextField()
		{
			NSObject node = selectedItem();
			NSString name = Constants_DI.EmptyString;
			bool editable = false;

			if (node != null) {
				// isGraphic and isAttribute are invoked dynamically on the untyped selection.
				bool isGraphic = (bool)node.call(new SEL("isGraphic"), new object[0]);
				bool isAttribute = (bool)node.call(new SEL("isAttribute"), new object[0]);
				// Graphics are always renamable; attributes only when isKeyEditable allows it. A
				// null name falls back to the empty string.
				editable = isGraphic || (isAttribute && ((DesignerAttribute)node).isKeyEditable());
				name = isGraphic ? ((DesignerGraphic)node).objectValue() : isAttribute ? ((DesignerAttribute)node).key() : Constants_DI.EmptyString;
				name = name != null ? name : Constants_DI.EmptyString;
			}
			nameTextField.setStringValue((string)name);
			nameTextField.setEnabled(editable);
		}

		public IBAction nameTextFieldAction(NSObject sender)
		{
			NSObject node = selectedItem();
			if (node != null) {
				// The repeater test comes first, so a repeater node goes to the repeat controller
				// even if it would also answer isGraphic.
				if (((BaseNSObject)node).isRepeater())
					repeatController_.selectedObjectNameTextFieldAction(sender);
				else if ((bool)node.call(new SEL("isGraphic"), new object[0]))
					objectNameTextFieldAction(sender);
				else if ((bool)node.call(new SEL("isAttribute"), new object[0]))
					attributeKeyTextFieldAction(sender);
			}
			return null;
		}

		// Popup Boxes

		public void updateVisibility(bool visible, NSPopUpButton popup)
		{
			// Retaining before removeFromSuperview keeps a hidden popup alive while detached. The
			// descendant check stops a visible popup from being added to the box twice.
			if (!visible)
				((NSPopUpButton)popup.retain()).removeFromSuperview();
			else if (!popup.isDescendantOf(inspectSomethingBox))
				inspectSomethingBox.addSubview(popup);
		}

		public void setupContainingHierarchyPopup()
		{
			// Item 0 is the containing graphic and each later item is one parent further up,
			// stopping before the document. Example: a block in group G under root R gives items G
			// and R.
			DesignerNode node = containingGraphic();
			bool visible = false;
			containingHierarchyPopup.removeAllItems();
			while (node != null && !node.isDocument()) {
				containingHierarchyPopup.addItemWithTitle(node.objectValue());
				node = node.parent();
				visible = true;
			}
			updateVisibility(visible, containingHierarchyPopup);
		}

		public IBAction containingHierarchyPopupAction(NSObject sender)
		{
			// Resolved before clearSelection, since containingGraphic depends on the current
			// selection.
			DesignerGraphic node = containingGraphic();
			if (node == null)
				return null;
			int index = containingHierarchyPopup.indexOfSelectedItem();
			relevantViewManager().clearSelection();
			// Walks as many parents as the chosen index, matching the order used to build the
			// popup; index 0 keeps the containing graphic itself.
			while (node != null && (index-- > 0))
				node = (DesignerGraphic)node.parent();
			if (node != null) {
				// On successful selection the object tab is forced open. Then all tabs are marked
				// dirty and redrawn.
				if (selectGraphicWithUpdate(node))
					openObjectInspector(null);
			}
			updateAllData(null);
			redrawCurrentInspector();
			return null;
		}

		public void setupContainedObjectsPopup()
		{
			// just rebuilds the whole menu
			bool visible = false;
			containedObjectsPopup.removeAllItems();
			Vector selected = selectedGraphics();
			int selectedCount = selected != null ? selected.count() : 0;
			// Items appear only for exactly one selected graphic that is a group. The popup order
			// matches graphics(), which the action relies on when indexing.
			if (selectedCount == 1) {
				DesignerGraphic graphic = selectedGraphic();
				if (graphic.isGroup()) {
					Vector graphics = ((DesignerGroup)graphic).graphics();
					int i, count;
					count = graphics.count();
					for (i = 0; i < count; i++) {
						DesignerGraphic containedGraphic = (DesignerGraphic)graphics.objectAtIndex(i);
						NSString name = containedGraphic.objectValue();
						containedObjectsPopup.addItemWithTitle(name);
					}
					visible = count > 0;
				}
			}
			updateVisibility(visible, containedObjectsPopup);
		}

		public IBAction containedObjectsPopupAction(NSObject sender)
		{
			DesignerGroup graphic = (DesignerGroup)selectedGraphic();
			Vector selected = selectedGraphics();
			if (graphic != null && selected != null && (selected.count() == 1) && graphic.isGroup()) {
				NSNotificationCenter center = NSNotificationCenter.defaultCenter();
				int index = containedObjectsPopup.indexOfSelectedItem();
				// The popup index is used directly on graphics(), so the group's children must be
				// in the same order as when the popup was built.
				DesignerGraphic containedGraphic = (DesignerGraphic)graphic.graphics().objectAtIndex(index);
				// Deselect and announce the change before selecting the child, then allow redraw
				// and mark the object and repeat tabs.
				deselectAll(sender);
				center.postNotificationName(Constants_DI.DesignerSelectionDidChange, null);
				selectedItems().select(containedGraphic);
				documentData().setAllowsRedraw(true);
				containedGraphic.updateForChanges();
				setNeedsUpdateForObjects(true);
				setNeedsUpdateForRepeat(true);
				redrawCurrentInspector();
			}
			return null;
		}

		// REPEAT

		public void detectNeedToSwitchCuttingDiagramModeFromAttribute(DesignerAttribute attribute)
		{
			DesignerGraphic graphic = (DesignerGraphic)attribute.actualParent();
			// Posts the toggle-diagram notification when the attribute's graphic is neither the
			// view's root object nor a descendant of it.
			if (attribute != null && graphic != null && !graphic.isOrHasAncestorInGraphics((Vector)NSArray.arrayWithObject(relevantView().rootObject())))
				NSNotificationCenter.defaultCenter().postNotificationName(Constants_DI.DesignerToggleRefersToDiagramNotification, null);
		}

		public void updateSelectedAttribute(DesignerAttribute attribute)
		{
			NSNotificationCenter center = NSNotificationCenter.defaultCenter();
			DesignerSelection selection = selectedItems();
			// Possible diagram toggling happens first. Then the selection is cleared, the change
			// announced, and the attribute and its substructures selected.
			detectNeedToSwitchCuttingDiagramModeFromAttribute(attribute);
			selection.deselectAll();
			center.postNotificationName(Constants_DI.DesignerSelectionDidChange, null);
			selection.select(attribute);
			selection.selectSubstructuresForAttribute(attribute);
			documentData().setAllowsRedraw(true);
			// Three notifications carry the attribute so the hierarchy and views can follow. The
			// attribute tab is then forced open and marked dirty.
			center.postNotificationName(Constants_DI.DesignerRefreshHierarchySelectionsNotification, attribute);
			center.postNotificationName(Constants_DI.DesignerSelectionInViewsShouldChange, attribute);
			center.postNotificationName(Constants_DI.DesignerSelectionDidChange, attribute);
			selectTab(Constants_DI.DesignerAttributeKey, true, true);
			updateAttributeData(null);
		}

		// ATTRIBUTE

		public void setupAttributeDependenciesPopup()
		{
			bool visible = false;
			attributeDependenciesPopup.removeAllItems();
			Vector selected = selectedAttributes();
			// Built only for a single selected attribute. Each dependent attribute adds its fully
			// qualified key in dependentAttributes order, which the action indexes back into.
			if (selected != null && (selected.count() == 1)) {
				DesignerAttribute attribute = selectedAttribute();
				NSArray dependentAttributes = attribute != null ? attribute.dependentAttributes() : null;
				int i, count = dependentAttributes != null ? dependentAttributes.count() : 0;
				for (i = 0; i < count; i++) {
					NSString fullyQualifiedKey = dependentAttributes != null ? ((DesignerAttribute)dependentAttributes.objectAtIndex(i)).fullyQualifiedKey() : NSObject.ns("");
					attributeDependenciesPopup.addItemWithTitle(fullyQualifiedKey);
					visible = true;
				}
			}
			updateVisibility(visible, attributeDependenciesPopup);
		}

		public IBAction attributeDependenciesPopupAction(NSObject sender)
		{
			Vector selected = selectedAttributes();
			if (selected != null && selected.count() == 1) {
				int index = attributeDependenciesPopup.indexOfSelectedItem();
				DesignerAttribute attribute = selectedAttribute();
				// The index is applied to dependentAttributes(), so that list must not have
				// changed since the popup was filled.
				DesignerAttribute dependentAttribute = (DesignerAttribute)attribute.dependentAttributes().objectAtIndex(index);
				updateSelectedAttribute(dependentAttribute);
			}
			return null;
		}

		public void setupAttributeReferencesPopup()
		{
			bool visible = false;
			attributeReferencesPopup.removeAllItems();
			Vector selected = selectedAttributes();
			// Enumerates the referenced dictionary's values for a single selected attribute.
			if (selected != null && (selected.count() == 1)) {
				DesignerAttribute attribute = selectedAttribute();
				NSMutableDictionary referencedAttributes = attribute != null ? attribute.referencedAttributes() : null;
				NSEnumerator enumerator = referencedAttributes != null ? ((NSDictionary)referencedAttributes).objectEnumerator() : null;
				DesignerAttribute attributeInEnumeration;
				while (enumerator != null && (attributeInEnumeration = (DesignerAttribute)enumerator.nextObject()) != null) {
					NSString title = Constants_DI.DesignerSpacingKey;
					// An attribute whose name equals the spacing key is listed under that
					// constant; any other attribute is listed under its key().
					if (!attributeInEnumeration.name().isEqualToString(Constants_DI.DesignerSpacingKey))
						title = attributeInEnumeration.key();
					attributeReferencesPopup.addItemWithTitle(title);
					visible = true;
				}
			}
			updateVisibility(visible, attributeReferencesPopup);
		}

		public IBAction attributeReferencesPopupAction(NSObject sender)
		{
			Vector selected = selectedAttributes();
			if (selected != null && (selected.count() == 1)) {
				NSString title = attributeReferencesPopup.titleOfSelectedItem();
				DesignerAttribute attribute = selectedAttribute();
				NSMutableDictionary referencedAttributes = attribute.referencedAttributes();
				DesignerAttribute referencedAttribute = (DesignerAttribute)((NSDictionary)referencedAttributes).objectForKey(title);
				// The title is first used as a dictionary key. If that fails and the title is the
				// spacing constant, the values are scanned for the attribute with that name. When
				// the scan finds none, it ends with null, and null is what gets passed on.
				if ((referencedAttribute == null) && title.isEqualToString(Constants_DI.DesignerSpacingKey)) {
					NSEnumerator enumerator = ((NSDictionary)referencedAttributes).objectEnumerator();
					while ((referencedAttribute = (DesignerAttribute)enumerator.nextObject()) != null) {
						if (referencedAttribute.name().isEqualToString(Constants_DI.DesignerSpacingKey))
							break;
					}
				}
				updateSelectedAttribute(referencedAttribute);
			}
			return null;
		}

		// ATTRIBUTE_ACTIONS

		public void updateCommonArea()
		{
			// Runs on every redraw before any tab-specific update, whichever tab is visible.
			DesignerPreferences preferences = DesignerPreferences.sharedPreferences();
			NSColor color = preferences.instructionsColor();
			bool enable = preferences.enabledForAuthoring();
			autoSwitchInspectorsCheckbox.setState(_icFlags.autoSwitchInspectors);
			// The forms checkbox is enabled only while expressions are shown, and reads on only
			// when both flags are set.
			showsExpressionFormsCheckbox.setEnabled(_icFlags.showsExpressions);
			showsExpressionFormsCheckbox.setState(_icFlags.showsExpressions && _icFlags.showsExpressionForms ? eButtonStates.NSOnState : eButtonStates.NSOffState);
			showsExpressionsCheckbox.setState(_icFlags.showsExpressions ? eButtonStates.NSOnState : eButtonStates.NSOffState);
			// Keeps the tool matrix in step with the stored tool number, which may have been
			// changed programmatically.
			objectCreationToolsMatrix.selectCellAtRow(0, _icFlags.selectedTool);
			toolInstructionsTextField.setTextColor(color);
			updateNameTextField();
			updateSelectionTypeTextField();
			// All four navigation popups are rebuilt from scratch on every redraw.
			setupContainingHierarchyPopup();
			setupContainedObjectsPopup();
			setupAttributeReferencesPopup();
			setupAttributeDependenciesPopup();
		}

		public void setupAttributeTab()
		{
			// Each lock button is given its state authority character before being configured as a
			// standalone button.
			attributeValueLockButton.setStateAuthority('V');
			attributeValueLockButton.setupAsStandaloneButton();
			attributeExpressionLockButton.setStateAuthority('E');
			attributeExpressionLockButton.setupAsStandaloneButton();
		}

		public void updateAttributeAndHierarchyInspectors(DesignerNode node)
		{
			NSNotificationCenter center = NSNotificationCenter.defaultCenter();
			// Marks the attribute tab and asks the hierarchy to reload both its data and its view.
			// The node argument is not read.
			updateAttributeData(null);
			center.postNotificationName(Constants_DI.DesignerRefreshHierarchyDataNotification, null);
			center.postNotificationName(Constants_DI.DesignerRefreshHierarchyViewNotification, null);
		}

		public void updateAttributeTab()
		{
			DesignerGraphic parent = null;
			Vector attributes = null;
			bool isDocumentAttribute = false;
			DesignerPreferences preferences = DesignerPreferences.sharedPreferences();
			DesignerAttribute attribute = selectedAttribute();
			// The parent is the attribute's actual parent graphic. The attribute counts as a
			// document attribute when that graphic's own parent is the document.
			if (attribute != null)
				parent = (DesignerGraphic)attribute.actualParent();
			if (selectedAttributes() != null)
				attributes = selectedAttributes();
			if (parent != null && parent.parent() != null)
				isDocumentAttribute = parent.parent().isDocument();

			// False when the selection list is null, so every single-attribute control below
			// disables.
			bool isSingleAttribute = attributes != null ? attributes.count() == 1 : false;
			bool shouldFullyQualifyNames = preferences.fullyQualifyNames();
			bool shouldMentionDocument = preferences.mentionDocument();
			bool factorsAreAvailable = documentController() != null;
			// Cleared at the start so a redraw triggered while updating does not repeat this work.
			setNeedsUpdateForAttributes(false);
			// The enabling rules form a chain: fully-qualified names need one attribute and a
			// document; mention-document also needs fully qualified names on; by-name additionally
			// needs mention-document on.
			showFullyQualifiedNamesCheckbox.setState(shouldFullyQualifyNames);
			showFullyQualifiedNamesCheckbox.setEnabled(isSingleAttribute && factorsAreAvailable);
			mentionDocumentByNameCheckbox.setState(preferences.mentionDocumentByName());
			mentionDocumentByNameCheckbox.setEnabled(isSingleAttribute && factorsAreAvailable && shouldFullyQualifyNames && shouldMentionDocument);
			mentionDocumentCheckbox.setState(shouldMentionDocument);
			mentionDocumentCheckbox.setEnabled(isSingleAttribute && factorsAreAvailable && shouldFullyQualifyNames);
			// Multiple attributes, no attribute or a document attribute give the add-to-document
			// title; a single attribute on an object gives add-to-object.
			// addAuthoredAttributeButtonAction passes this title on.
			if (!isSingleAttribute || isDocumentAttribute)
				addAuthoredAttributeButtonInAttributeTab.setTitle(Constants_DI.DesignerAddAttributeToDocument);
			else
				addAuthoredAttributeButtonInAttributeTab.setTitle(Constants_DI.DesignerAddAttributeToObject);
			addAuthoredAttributeButtonInAttributeTab.setEnabled(isSingleAttribute && factorsAreAvailable);
			autoCompletionFormatter_.setAttribute(attribute);
			autoCompletionFormatter_.setEnable(attribute != null);
			// With no attribute, every attribute control is blanked and disabled and both lock
			// buttons are updated for null.
			if (attribute == null) {
				attributeExpressionFormMatrix.deselectAllCells();
				attributeExpressionFormMatrix.setEnabled(false);
				attributeValueTextField.setStringValue((string)Constants_DI.EmptyString);
				attributeValueTextField.setEnabled(false);
				attributeErrorTextField.setStringValue((string)Constants_DI.EmptyString);
				attributeExpressionTextField.setStringValue((string)Constants_DI.EmptyString);
				attributeExpressionTextField.setEnabled(false);
				attributeShowsUnitsCheckbox.setState(eButtonStates.NSOffState);
				attributeShowsUnitsCheckbox.setEnabled(false);
				attributeSearchObjectFirstCheckbox.setState(eButtonStates.NSOffState);
				attributeSearchObjectFirstCheckbox.setEnabled(false);
				attributeValueLockButton.updateStateForNode(null);
				attributeValueLockButton.setEnabled(false);
				attributeExpressionLockButton.updateStateForNode(null);
				attributeExpressionLockButton.setEnabled(false);
				authoredAttributeWarning.setStringValue((string)Constants_DI.EmptyString);
				attributeAllowDeletionCheckbox.setState(eButtonStates.NSOffState);
				attributeAllowDeletionCheckbox.setEnabled(false);
				attributeDeleteButton.setEnabled(false);
				attributeAllowPromotionToGroupCheckbox.setState(eButtonStates.NSOffState);
				attributeAllowPromotionToGroupCheckbox.setEnabled(false);
				attributePromoteToGroupCheckbox.setEnabled(false);
				setFullNameString(Constants_DI.EmptyString);
			} else {
				NSString key = attribute.key();
				NSString error = attribute.error();
				NSString value = attribute.objectValueUsing(unitsManager());
				NSString expression = attribute.objectValue();
				// True when the cutting diagram is shown and parentIsParent() is false; it
				// disables editing of the value, the expression and both locks.
				bool isCuttingDiagram = viewingData().showsCuttingDiagram() && !attribute.parentIsParent();
				bool parentIsDocument = false;
				if (attribute != null && attribute.actualParent() != null && attribute.actualParent().parent() != null)
					parentIsDocument = attribute.actualParent().parent().isDocument();
				bool expressionIsLocked = attribute.expressionIsLocked();
				bool attributeGraphicIsParent = false;
				// False only when the parent graphic is a repeater and the key is the count key;
				// every other attribute with a parent counts as belonging to its graphic.
				if (parent != null)
					attributeGraphicIsParent = !((BaseNSObject)parent).isRepeater() || !key.isEqualToString(Constants_DI.DesignerCountKey);
				bool isAuthoredAttribute = attribute.isAuthored();
				// Deletion needs a graphic-owned, single, authored attribute that is not a
				// pseudo-constant. Promotion also needs the attribute to have no dependents (count
				// below 1).
				bool modAllowAttributeDeletion = attributeGraphicIsParent && isSingleAttribute && attribute.isAuthored() && !attribute.isPseudoConstant();
				bool modAllowAttributePromotion = modAllowAttributeDeletion && (attribute.dependentAttributes().count() < 1);
				// The mod flags combine those rules with the user's allow checkboxes, held in
				// _icFlags.
				bool modDeleteAttribute = attributeGraphicIsParent && _icFlags.allowAttributeDeletion;
				bool modPromoteAttribute = attributeGraphicIsParent && _icFlags.allowAttributePromotion;
				eButtonStates expressionIsLockedState = (isSingleAttribute && expressionIsLocked) ? eButtonStates.NSOnState : eButtonStates.NSOffState;
				eButtonStates searchesObjectFirstState = (isSingleAttribute && attribute.searchesObjectFirst()) ? eButtonStates.NSOnState : eButtonStates.NSOffState;
				eButtonStates showsUnitsState = (isSingleAttribute && attribute.showsUnits()) ? eButtonStates.NSOnState : eButtonStates.NSOffState;
				// Warning trace: deletion not allowed gives empty; promote permission on gives the
				// cannot-undo-promotion warning; promotion possible gives empty; otherwise the
				// deletion warning. Example: an authored attribute with two dependents and
				// promotion off shows the deletion warning.
				NSString warningString = !modAllowAttributeDeletion ? Constants_DI.EmptyString : modPromoteAttribute ? Constants_DI.DesignerCantUndoPromotionWarning : modAllowAttributePromotion ? Constants_DI.EmptyString : Constants_DI.DesignerAttributeDeletionWarning;
				// For several attributes, key, value, error and expression are all shown blank.
				if (!isSingleAttribute || (key == null))
					key = Constants_DI.EmptyString;
				if (!isSingleAttribute || (value == null))
					value = Constants_DI.EmptyString;
				if (!isSingleAttribute || (error == null))
					error = Constants_DI.EmptyString;
				if (!isSingleAttribute || (expression == null))
					expression = Constants_DI.EmptyString;
				// With several attributes both states start off, because isSingleAttribute is
				// false. They become on if any selected attribute shows units or has a locked
				// expression. Example: three attributes, one locked, gives a locked display.
				if (!isSingleAttribute) {
					int numSelectedAttributes = attributes.count();
					while (numSelectedAttributes-- > 0) {
						DesignerAttribute selectedAttribute = (DesignerAttribute)attributes.objectAtIndex(numSelectedAttributes);
						showsUnitsState = ((showsUnitsState == eButtonStates.NSOnState) || selectedAttribute.showsUnits()) ? eButtonStates.NSOnState : eButtonStates.NSOffState;
						expressionIsLockedState = ((expressionIsLockedState == eButtonStates.NSOnState) || selectedAttribute.expressionIsLocked()) ? eButtonStates.NSOnState : eButtonStates.NSOffState;
					}
				}
				// Form cells are re-enabled only when the expression is unlocked; otherwise they
				// keep earlier enabled states and the matrix as a whole is disabled. 'd' needs a
				// non-authored attribute; 's' and 'n' also exclude document attributes.
				if (!expressionIsLocked) {
					attributeExpressionFormMatrix.cellWithTag('d').setEnabled(!isAuthoredAttribute);
					attributeExpressionFormMatrix.cellWithTag('s').setEnabled(!isAuthoredAttribute && !isDocumentAttribute);
					attributeExpressionFormMatrix.cellWithTag('n').setEnabled(!isAuthoredAttribute && !isDocumentAttribute);
				}
				// Deselect first so exactly the cell tagged with the attribute's current form ends
				// up selected.
				attributeExpressionFormMatrix.deselectAllCells();
				attributeExpressionFormMatrix.setEnabled(isSingleAttribute && !expressionIsLocked);
				attributeExpressionFormMatrix.selectCellWithTag(attribute.expressionForm());
				attributeExpressionTextField.setStringValue((string)(NSString)expression.retain());
				attributeExpressionTextField.setEnabled(isSingleAttribute && (expressionIsLockedState == eButtonStates.NSOffState) && !isCuttingDiagram);
				attributeErrorTextField.setStringValue((string)(NSString)error.retain());
				attributeSearchObjectFirstCheckbox.setState(searchesObjectFirstState);
				attributeSearchObjectFirstCheckbox.setEnabled(isSingleAttribute && !expressionIsLocked && !parentIsDocument);
				attributeValueLockButton.updateStateForNode(attribute);
				attributeValueLockButton.setEnabled(isSingleAttribute && !isCuttingDiagram);
				attributeShowsUnitsCheckbox.setState(showsUnitsState);
				// Reads the value lock's state right after updateStateForNode set it, so the lock
				// must be updated before the units checkbox and value field.
				attributeShowsUnitsCheckbox.setEnabled(isSingleAttribute && (attributeValueLockButton.state() == eButtonStates.NSOffState));
				attributeValueTextField.setStringValue((string)(NSString)value.retain());
				attributeValueTextField.setEnabled(isSingleAttribute && !isCuttingDiagram && (attributeValueLockButton.state() == eButtonStates.NSOffState));
				attributeExpressionLockButton.updateStateForNode(attribute);
				attributeExpressionLockButton.setEnabled(isSingleAttribute && !isCuttingDiagram);
				authoredAttributeWarning.setStringValue((string)warningString);
				attributeAllowDeletionCheckbox.setState(modDeleteAttribute ? eButtonStates.NSOnState : eButtonStates.NSOffState);
				attributeAllowDeletionCheckbox.setEnabled(isSingleAttribute && modAllowAttributeDeletion);
				attributeDeleteButton.setEnabled(modDeleteAttribute && modAllowAttributeDeletion);
				attributeAllowPromotionToGroupCheckbox.setState(modPromoteAttribute ? eButtonStates.NSOnState : eButtonStates.NSOffState);
				attributeAllowPromotionToGroupCheckbox.setEnabled(isSingleAttribute && modAllowAttributeDeletion && !isDocumentAttribute);
				attributePromoteToGroupCheckbox.setEnabled(modPromoteAttribute && modAllowAttributeDeletion && !isDocumentAttribute);
				// The full name appears only for one attribute with fully-qualified names on;
				// otherwise it is blanked.
				setFullNameString((isSingleAttribute && shouldFullyQualifyNames) ? attribute.abstractDescriptionUsing(unitsManager()) : Constants_DI.EmptyString);
			}
		}

		public IBAction attributeValueLockButtonAction(NSObject sender)
		{
			// The lock buttons handle their own level change; these actions only forward the
			// sender.
			attributeValueLockButton.setLockLevelAction(sender);
			return null;
		}

		public IBAction attributeExpressionLockButtonAction(NSObject sender)
		{
			attributeExpressionLockButton.setLockLevelAction(sender);
			return null;
		}

		public DesignerAutoCompletionFormatter autoCompletionFormatter()
		{
			return autoCompletionFormatter_;
		}

		public bool control(NSControl control, NSText fieldEditor)
		{
			// Attribute lookup is turned on only while the expression field is the control being
			// edited. Returning true always lets editing proceed.
			bool isExpressionTextField = ReferenceEquals(control, attributeExpressionTextField);
			autoCompletionFormatter_.setShouldLookupForAttribute(isExpressionTextField);
			return true;
		}

		public IBAction attributeValueTextFieldAction(NSObject sender)
		{
			Vector attributes = selectedAttributes();
			// Acts only on exactly one selected attribute. The selection list must be non-null
			// here.
			if (attributes.count() == 1) {
				DesignerAttribute attribute = selectedAttribute();
				DesignerDocument document = (DesignerDocument)this.document();
				// The text is read dynamically from the sender. The undo name is set after the
				// document data performs and records the update.
				document.documentData().updateAttribute_withValueFromString_inView(attribute, (NSString)sender.call(new SEL("stringValue"), new object[0]), relevantView());
				document.undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable((NSString)"Set Attribute Value", Constants_DI.UndoStrings, null));
			}
			return null;
		}

		public IBAction attributeExpressionTextFieldAction(NSObject sender)
		{
			Vector attributes = selectedAttributes();
			if (attributes.count() == 1) {
				DesignerAttribute attribute = selectedAttribute();
				DesignerDocument document = (DesignerDocument)this.document();
				NSTextField textField = (NSTextField)sender;
				NSString expression = (NSString)textField.stringValue().retain();
				// Editing the expression text always sets form 'c'.
				document.documentData().updateAttribute_withExpression_expressionForm_inView(attribute, expression, 'c', relevantView());
				document.undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable((NSString)"Set Attribute Expression", Constants_DI.UndoStrings, null));
			}
			return null;
		}

		public IBAction attributeExpressionFormMatrixAction(NSObject sender)
		{
			Vector attributes = selectedAttributes();
			if (attributes.count() == 1) {
				DesignerAttribute attribute = selectedAttribute();
				DesignerDocument document = (DesignerDocument)this.document();
				// Re-submits the attribute's current string with the new form tag. Nothing happens
				// when the matrix has no selected cell.
				NSString expression = attribute.stringValue();
				NSCell selectedCell = ((NSMatrix)sender).selectedCell();
				if (selectedCell != null) {
					char expressionForm = (char)selectedCell.tag();
					document.documentData().updateAttribute_withExpression_expressionForm_inView(attribute, expression, expressionForm, relevantView());
					document.undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable((NSString)"Set Attribute Expression", Constants_DI.UndoStrings, null));
				}
			}
			return null;
		}

		public virtual bool isValidIdentifier(NSString name)
		{
			// Only the first character is checked: it must not be a decimal digit. "2x" fails and
			// "x2" passes; callers rule out empty strings first.
			return !NSCharacterSet.decimalDigitCharacterSet().characterIsMember(name.characterAtIndex(0u));
		}

		public IBAction attributeKeyTextFieldAction(NSObject sender)
		{
			Vector attributes = selectedAttributes();
			if (attributes.count() == 1) {
				DesignerAttribute attribute = selectedAttribute();
				NSString key = ((NSTextField)sender).stringValue();
				// The key must be non-null, non-empty and a valid identifier, and the document
				// data must accept the update, before the undo action is named.
				if (key != null && (key.length() != 0) && isValidIdentifier(key) && documentData().updateAttribute4_withKey_inView(attribute, (NSString)key.retain(), relevantView()))
					((NSResponder)this).undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable((NSString)"Set Attribute Key", Constants_DI.UndoStrings, null));
			}
			return null;
		}

		public void setShowsUnits(bool showsUnits, DesignerAttribute attribute)
		{
			NSUndoManager undoManager = ((NSResponder)this).undoManager();
			// Undo is registered with the previous value and the attribute before the change, so
			// undoing calls back with the old state.
			undoManager.prepareWithInvocationTarget(this, new object[] { attribute.showsUnits(), attribute });
			attribute.setShowsUnits(showsUnits);
			// The attribute is flagged for formatting and reformatted with the units manager, so
			// its displayed value picks up the unit change.
			attribute.setNeedsFormatting(1);
			attribute.applyFormatter(unitsManager());
			updateAttributeAndHierarchyInspectors(attribute);
		}

		public IBAction attributeShowsUnitsCheckboxAction(NSObject sender)
		{
			int selectedCount = 0;
			Vector selected = null;
			DesignerSelection selection = selectedItems();
			if (selection != null) {
				// Uses the document selection's attribute list rather than the view manager's.
				// Attributes are processed from last to first.
				selected = selection.selectedAttributes();
				selectedCount = selected.count();
			}
			if (selected != null && (selectedCount != 0)) {
				// Despite its name, this variable holds the shows-units checkbox state applied to
				// each attribute.
				bool showsExpressions = (eButtonStates)sender.call(new SEL("state"), new object[0]) == eButtonStates.NSOnState;
				while (selectedCount-- > 0) {
					DesignerAttribute attribute = (DesignerAttribute)selected.objectAtIndex(selectedCount);
					setShowsUnits(showsExpressions, attribute);
				}
				if (((NSResponder)this).undoManager() != null)
					((NSResponder)this).undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable((NSString)"Set Shows Units", Constants_DI.UndoStrings, null));
			}
			return null;
		}

		public void setAttributeSearchesObjectFirst(bool searchesObjectFirst, DesignerAttribute attribute)
		{
			// Attributes owned directly by a child of the document are skipped, matching the
			// checkbox being disabled for them in updateAttributeTab.
			if (attribute.actualParent().parent().isDocument())
				return;
			NSUndoManager undoManager = ((NSResponder)this).undoManager();
			undoManager.prepareWithInvocationTarget(this, new object[] { attribute.searchesObjectFirst(), attribute });
			attribute.setAttributeSearchesObjectFirst(searchesObjectFirst);
			// After the flag changes, the attribute is parsed and then unparsed with the units
			// manager so its text reflects the new lookup order.
			attribute.parse();
			attribute.unparse(unitsManager());
			updateAttributeAndHierarchyInspectors(attribute);
		}

		public IBAction attributeSearchObjectFirstCheckboxAction(NSObject sender)
		{
			Vector attributes = selectedAttributes();
			if (attributes.count() == 1) {
				DesignerAttribute attribute = selectedAttribute();
				bool showIt = (eButtonStates)sender.call(new SEL("state"), new object[0]) == eButtonStates.NSOnState;
				setAttributeSearchesObjectFirst(showIt, attribute);
				((NSResponder)this).undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable((NSString)"Searches Object", Constants_DI.UndoStrings, null));
			}
			return null;
		}

		public IBAction addAuthoredAttributeButtonAction(NSObject sender)
		{
			// The sender's title decides the target, document or object, as set by the tab
			// updaters.
			if (documentController() != null)
				relevantViewManager().addAuthoredAttributeTo((NSString)sender.call(new SEL("title"), new object[0]));
			return null;
		}

		public IBAction attributeDeleteButtonAction(NSObject sender)
		{
			DesignerAttribute attribute = null;
			DesignerGraphic @object = null;
			NSNotificationCenter center = NSNotificationCenter.defaultCenter();
			// The attribute and its parent graphic are captured before the selection is cleared.
			attribute = selectedAttribute();
			if (attribute != null)
				@object = attribute.parentGraphic();
			// Deletion permission is reset first, so it never carries over to the next attribute.
			_icFlags.allowAttributeDeletion = false;
			if (selectedItems() != null)
				selectedItems().deselectAll();
			center.postNotificationName(Constants_DI.DesignerSelectionDidChange, null);
			// Removal happens after deselection and the selection-change notification.
			if (attribute != null)
				@object.removeAuthoredAttribute(attribute);
			if (@object != null)
				updateAttributeAndHierarchyInspectors(@object);
			return null;
		}

		public IBAction attributeAllowDeletionCheckboxAction(NSObject sender)
		{
			// Deletion and promotion permissions exclude each other: this click changes deletion
			// only while promotion is off, and the promotion checkbox obeys the reverse rule.
			if (!_icFlags.allowAttributePromotion) {
				_icFlags.allowAttributeDeletion = (eButtonStates)sender.call(new SEL("state"), new object[0]) == eButtonStates.NSOnState;
				updateAttributeData(null);
			}
			return null;
		}

		public IBAction attributeAllowPromotionToGroupCheckboxAction(NSObject sender)
		{
			if (!_icFlags.allowAttributeDeletion) {
				_icFlags.allowAttributePromotion = (eButtonStates)sender.call(new SEL("state"), new object[0]) == eButtonStates.NSOnState;
				updateAttributeData(null);
			}
			return null;
		}

		public IBAction attributePromoteToGroupCheckboxAction(NSObject sender)
		{
			DesignerGraphic parent = null;
			DesignerGroup objectParent = null;
			NSNotificationCenter center = NSNotificationCenter.defaultCenter();
			DesignerAttribute attribute = selectedAttribute();
			if (attribute != null) {
				// The attribute moves up one level: from its parent graphic to that graphic's
				// parent group, and its parent pointer is reset with false.
				parent = attribute.parentGraphic();
				objectParent = (DesignerGroup)parent.parent();
			}
			// Promotion permission is cleared before the move, as deletion permission is on
			// delete.
			_icFlags.allowAttributePromotion = false;
			if (parent != null)
				parent.removeAuthoredAttribute(attribute);
			if (objectParent != null)
				objectParent.addAuthoredAttribute(attribute);
			if (attribute != null)
				attribute.setParent(objectParent, false);
			if (objectParent != null)
				updateAttributeAndHierarchyInspectors(objectParent);
			center.postNotificationName(Constants_DI.DesignerSelectionDidChange, attribute);
			center.postNotificationName(Constants_DI.DesignerRefreshHierarchySelectionsNotification, objectParent);
			return null;
		}

		public virtual bool setForFullyQualifyingNames(bool flag)
		{
			// The previous preference is captured first and registered for undo on this
			// controller, then the new flag is applied.
			bool oldFullyQualifyingNames = DesignerPreferences.sharedPreferences().fullyQualifyNames();
			((NSResponder)this).undoManager().prepareWithInvocationTarget(this, new object[] { oldFullyQualifyingNames });
			((NSResponder)this).undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable((NSString)"Set Fully Qualify Names", Constants_DI.UndoStrings, null));
			DesignerPreferences.sharedPreferences().setForFullyQualifyingNames(flag);
			updateAttributeData(null);
			// The BOM is redrawn too because qualified names can appear there.
			documentData().redrawBOMShowingCuttingDiagram(viewingData().showsCuttingDiagram());

			// Returns the previous setting; the two mention-document setters below return false
			// instead.
			return oldFullyQualifyingNames;
		}

		public IBAction showFullyQualifiedNamesCheckboxAction(NSObject sender)
		{
			bool showIt = (eButtonStates)sender.call(new SEL("state"), new object[0]) == eButtonStates.NSOnState;
			setForFullyQualifyingNames(showIt);
			return null;
		}

		public virtual bool setMentionDocumentByNameInFullyQualifiedName(bool flag)
		{
			bool oldMentionDocumentByName = DesignerPreferences.sharedPreferences().mentionDocumentByName();
			((NSResponder)this).undoManager().prepareWithInvocationTarget(this, new object[] { oldMentionDocumentByName });
			((NSResponder)this).undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable((NSString)"Set Mention Document By Name", Constants_DI.UndoStrings, null));
			DesignerPreferences.sharedPreferences().setMentionDocumentByNameInFullyQualifiedName(flag);
			updateAttributeData(null);
			return false;
		}

		public IBAction mentionDocumentByNameCheckboxAction(NSObject sender)
		{
			DesignerAttribute attribute = selectedAttribute();
			// Both mention-document checkboxes act only while an attribute is selected.
			if (attribute != null) {
				bool showIt = (eButtonStates)sender.call(new SEL("state"), new object[0]) == eButtonStates.NSOnState;
				setMentionDocumentByNameInFullyQualifiedName(showIt);
			}
			return null;
		}

		public virtual bool setMentionDocumentInFullyQualifiedName(bool flag)
		{
			bool oldMentionDocument = DesignerPreferences.sharedPreferences().mentionDocument();
			((NSResponder)this).undoManager().prepareWithInvocationTarget(this, new object[] { oldMentionDocument });
			((NSResponder)this).undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable((NSString)"Set Mention Document", Constants_DI.UndoStrings, null));
			DesignerPreferences.sharedPreferences().setMentionDocumentInFullyQualifiedName(flag);
			updateAttributeData(null);
			return false;
		}

		public IBAction mentionDocumentCheckboxAction(NSObject sender)
		{
			DesignerAttribute attribute = selectedAttribute();
			if (attribute != null) {
				bool showIt = (eButtonStates)sender.call(new SEL("state"), new object[0]) == eButtonStates.NSOnState;
				setMentionDocumentInFullyQualifiedName(showIt);
			}
			return null;
		}

		// Colors

		public void updateColorsTab()
		{
			// When no document is current, each well shows the clear color and is disabled.
			// Otherwise viewingData must be non-null.
			DesignerViewingData viewingData = this.viewingData();
			NSColor clear = NSColor.clearColor();
			bool documentIsAvailable = documentController() != null;
			setNeedsUpdateForColors(false);
			dimensionsColorWell.setColor(!documentIsAvailable ? clear : viewingData.dimensionsColor());
			dimensionsColorWell.setEnabled(documentIsAvailable);
			hiddenDimensionsColorWell.setColor(!documentIsAvailable ? clear : viewingData.hiddenDimensionsColor());
			hiddenDimensionsColorWell.setEnabled(documentIsAvailable);
			selectedDimensionsColorWell.setColor(!documentIsAvailable ? clear : viewingData.selectedDimensionsColor());
			selectedDimensionsColorWell.setEnabled(documentIsAvailable);
			selectedFacesColorWell.setColor(!documentIsAvailable ? clear : viewingData.selectedFacesColor());
			selectedFacesColorWell.setEnabled(documentIsAvailable);
			orientationCubetteColorWell.setColor(!documentIsAvailable ? clear : viewingData.orientationCubetteColor());
			orientationCubetteColorWell.setEnabled(documentIsAvailable);
			printAreaOutlineColorWell.setColor(!documentIsAvailable ? clear : viewingData.printAreaOutlineColor());
			printAreaOutlineColorWell.setEnabled(documentIsAvailable);
			coarseGridColorWell.setColor(!documentIsAvailable ? clear : viewingData.coarseGridColor());
			coarseGridColorWell.setEnabled(documentIsAvailable);
			fineGridColorWell.setColor(!documentIsAvailable ? clear : viewingData.fineGridColor());
			fineGridColorWell.setEnabled(documentIsAvailable);
			// Axis colors are fetched by index: 0, 1 and 2 for the x, y and z wells.
			xAxisColorWell.setColor(!documentIsAvailable ? clear : viewingData.colorForAxis(0));
			xAxisColorWell.setEnabled(documentIsAvailable);
			yAxisColorWell.setColor(!documentIsAvailable ? clear : viewingData.colorForAxis(1));
			yAxisColorWell.setEnabled(documentIsAvailable);
			zAxisColorWell.setColor(!documentIsAvailable ? clear : viewingData.colorForAxis(2));
			zAxisColorWell.setEnabled(documentIsAvailable);
		}

		public IBAction dimensionsColorWellAction(NSObject sender)
		{
			// Each well action writes the color to the viewing data if present and allows the
			// document to redraw if present.
			if (viewingData() != null)
				viewingData().setDimensionsColor(((NSColorWell)sender).color());
			if (documentData() != null)
				documentData().setAllowsRedraw(true);
			return null;
		}

		public IBAction hiddenDimensionsColorWellAction(NSObject sender)
		{
			if (viewingData() != null)
				viewingData().setHiddenDimensionsColor(((NSColorWell)sender).color());
			if (documentData() != null)
				documentData().setAllowsRedraw(true);
			return null;
		}

		public IBAction selectedDimensionsColorWellAction(NSObject sender)
		{
			if (viewingData() != null)
				viewingData().setSelectedDimensionsColor(((NSColorWell)sender).color());
			if (documentData() != null)
				documentData().setAllowsRedraw(true);
			return null;
		}

		public IBAction selectedFacesColorWellAction(NSObject sender)
		{
			if (viewingData() != null)
				viewingData().setSelectedFacesColor(((NSColorWell)sender).color());
			if (documentData() != null)
				documentData().setAllowsRedraw(true);
			return null;
		}

		public IBAction printAreaOutlineColorWellAction(NSObject sender)
		{
			if (viewingData() != null)
				viewingData().setPrintAreaOutlineColor(((NSColorWell)sender).color());
			if (documentData() != null)
				documentData().setAllowsRedraw(true);
			return null;
		}

		public virtual IBAction orientationCubetteColorWellAction(NSObject sender)
		{
			// Unlike its siblings, this action also invalidates the document data's caches after
			// allowing redraw.
			viewingData().setOrientationCubetteColor(((NSColorWell)sender).color());
			documentData().setAllowsRedraw(true);
			documentData().invalidateCaches();
			return null;
		}

		public IBAction fineGridColorWellAction(NSObject sender)
		{
			if (viewingData() != null)
				viewingData().setFineGridColor(((NSColorWell)sender).color());
			if (documentData() != null)
				documentData().setAllowsRedraw(true);
			return null;
		}

		public IBAction coarseGridColorWellAction(NSObject sender)
		{
			if (viewingData() != null)
				viewingData().setCoarseGridColor(((NSColorWell)sender).color());
			if (documentData() != null)
				documentData().setAllowsRedraw(true);
			return null;
		}

		public void setColor(NSColor color, int axis)
		{
			DesignerViewingData viewingData = this.viewingData();
			// The rotate tab is marked and redraw allowed only when viewingData.setColor reports a
			// change.
			if (viewingData != null && viewingData.setColor(color, axis)) {
				setNeedsUpdateForRotate(true);
				documentData().setAllowsRedraw(true);
			}
		}

		public IBAction axisColorWellAction(NSObject sender)
		{
			// The well's tag is the axis index.
			setColor(((NSColorWell)sender).color(), ((NSColorWell)sender).tag());
			return null;
		}

		public NSColor authoredAttributeColor()
		{
			return _authoredAttributeColor;
		}

		public NSColor positionalColor()
		{
			return _positionalColor;
		}

		public NSColor dimensionalColor()
		{
			return _dimensionalColor;
		}

		public NSColor graphicColor()
		{
			return _graphicColor;
		}

		public NSColor otherColor()
		{
			return _otherColor;
		}

		public bool selectGraphicWithUpdate(DesignerGraphic graphic)
		{
			// A null graphic returns false with no side effects.
			if (graphic != null) {
				NSNotificationCenter center = NSNotificationCenter.defaultCenter();
				// Hierarchy selection is announced before the view manager selects. After the
				// inspector redraw, views and object observers are notified.
				center.postNotificationName(Constants_DI.DesignerRefreshHierarchySelectionsNotification, graphic);
				relevantView().viewManager().selectGraphic(graphic, false);
				documentData().invalidateGraphic(graphic);
				setNeedsUpdateForObjects(true);
				setNeedsUpdateForRepeat(true);
				redrawCurrentInspector();
				graphic.updateForChanges();
				center.postNotificationName(Constants_DI.DesignerSelectionInViewsShouldChange, null);
				center.postNotificationName(Constants_DI.DesignerObjectDidChange, null);
				return true;
			} else
				return false;
		}

		public void updateLibraryTab()
		{
			// The flag is checked again here and cleared before the update, so these updaters can
			// also be called directly.
			if (_icFlags.needsUpdateForLibrary) {
				setNeedsUpdateForLibrary(false);
				smartObjectsManager_.updateView();
			}
		}

		public void updateRepeatTab()
		{
			if (_icFlags.needsUpdateForRepeat) {
				setNeedsUpdateForRepeat(false);
				repeatController_.updateView();
			}
		}

		public DesignerRepeatController repeatController()
		{
			return repeatController_;
		}

		public void updateRotateTab()
		{
			Vector selectedGraphics = this.selectedGraphics();
			Designer3DGraphic selectedGraphic = (Designer3DGraphic)this.selectedGraphic();
			// Calls count() without a null check, so a view manager must exist.
			int numSelectedGraphics = selectedGraphics.count();
			bool someGraphicIsSelected = numSelectedGraphics > 0;
			setNeedsUpdateForRotate(false);
			top3DAngleController.update();
			bottom3DAngleController.update();
			// Identity quaternion used when nothing is selected; otherwise the selected graphic,
			// cast to Designer3DGraphic, supplies its own.
			float[] ident = { 1, 0, 0, 0 };
			orientationDisplay.setQuaternion(someGraphicIsSelected ? selectedGraphic.quaternion() : ident);
			orientationDisplay.displayIfNeeded();
		}

		public void setAngle(float[] angles, int axisOfRotation)
		{
			Designer3DGraphic activeGraphic = (Designer3DGraphic)selectedGraphic();
			ThreeDAngle threeDAngle = activeGraphic.threeDAngleForAxis(axisOfRotation);
			// Writes into angles at the axis index, so angles needs room for every axis asked for.
			angles[axisOfRotation] = threeDAngle.angle();
		}

		public void getEulerAngles(float[] angles)
		{
			// Fills indices 0, 1 and 2 from the selected 3D graphic; the array needs at least
			// three elements.
			setAngle(angles, 0);
			setAngle(angles, 1);
			setAngle(angles, 2);
		}

		public void setAngle(float angle, Designer3DAngleController angleController)
		{
		}

		public void setAngleForX(float x, float y, float z, Designer3DAngleController angleController)
		{
			// Each controller takes the one component matching its axis(); the other two values
			// are ignored.
			switch (angleController.axis()) {
				case 0:
					angleController.setAngle(x);
					break;
				case 1:
					angleController.setAngle(y);
					break;
				case 2:
					angleController.setAngle(z);
					break;
			}
		}

		public void setRotationSlidersX(float x, float y, float z)
		{
			// Both controllers are set before the rotate tab is marked and redrawn.
			setAngleForX(x, y, z, top3DAngleController);
			setAngleForX(x, y, z, bottom3DAngleController);
			updateRotateData(null);
		}

		// LAYOUT

		public void updateLayoutTab()
		{
			IDesignerRenderingProtocol view = relevantView();
			Vector graphics = selectedGraphics();
			// A null selection counts as zero graphics.
			int graphicsCount = graphics != null ? graphics.count() : 0;
			bool graphicsAreOnCuttingDiagram = viewingData() != null ? viewingData().showsCuttingDiagram() : false;
			bool atLeastOneGraphicIsSelected = graphicsCount > 0;
			bool atLeastTwoGraphicsAreSelected = graphicsCount > 1;
			bool atLeastThreeGraphicsAreSelected = graphicsCount > 2;
			// When there is no view, this defaults to true, which disables the center-document
			// button.
			bool everythingIsNaturallyPositioned = view != null ? view.rootObject().isCenteredForThisView(view) : true; // everything is naturally positioned and unrotated if the document is centered.
			setNeedsUpdateForLayout(false);
			// disable buttons as necessary here.
			if (centerDocumentObjectButton != null)
				centerDocumentObjectButton.setEnabled(!everythingIsNaturallyPositioned);
			// Group needs all selected objects to share a parent; ungroup needs at least one
			// selected group. Both are off without a view.
			groupCheckbox.setEnabled(view != null ? view.viewManager().allSelectedObjectsHaveSameParent() : false);
			ungroupCheckbox.setEnabled(view != null ? view.viewManager().atLeastOneGroupIsSelected() : false);
			// Thresholds: one or more graphics enable grid alignment, fit and center. Two or more
			// enable edge and center alignment and equal sizes. Three or more enable distribution.
			// Example: two graphics leave distribution disabled.
			alignToGridButton.setEnabled(atLeastOneGraphicIsSelected);
			fitSelectedObjectsButton.setEnabled(atLeastOneGraphicIsSelected);
			centerSelectedObjectsButton.setEnabled(atLeastOneGraphicIsSelected);
			// Size-changing buttons are also disabled while the cutting diagram is shown.
			makeWidthEqualsHeightButton.setEnabled(atLeastOneGraphicIsSelected && !graphicsAreOnCuttingDiagram);
			alignEdgesMatrix.setEnabled(atLeastTwoGraphicsAreSelected);
			alignHorizontalCentersButton.setEnabled(atLeastTwoGraphicsAreSelected);
			alignVerticalCentersButton.setEnabled(atLeastTwoGraphicsAreSelected);
			makeEqualHeightsButton.setEnabled(atLeastTwoGraphicsAreSelected && !graphicsAreOnCuttingDiagram);
			makeEqualWidthsButton.setEnabled(atLeastTwoGraphicsAreSelected && !graphicsAreOnCuttingDiagram);
			distributionMethodMatrix.setEnabled(atLeastThreeGraphicsAreSelected);
			// The 'R' and 'T' rotate cells are disabled in the cutting diagram, matching the tags
			// read by rotateClockwiseMatrixAction.
			rotateClockwiseMatrix.cellWithTag('R').setEnabled(!graphicsAreOnCuttingDiagram);
			rotateClockwiseMatrix.cellWithTag('T').setEnabled(!graphicsAreOnCuttingDiagram);
		}

		public IBAction alignTopEdgesMenuAction(NSObject sender)
		{
			// These forwarding actions check the document controller, then call
			// relevantViewManager() directly, so a current document must also have a view manager.
			if (documentController() != null)
				relevantViewManager().alignTopEdges();
			return null;
		}

		public IBAction alignRightEdgesMenuAction(NSObject sender)
		{
			if (documentController() != null)
				relevantViewManager().alignRightEdges();
			return null;
		}

		public IBAction alignBottomEdgesMenuAction(NSObject sender)
		{
			if (documentController() != null)
				relevantViewManager().alignBottomEdges();
			return null;
		}

		public IBAction alignLeftEdgesMenuAction(NSObject sender)
		{
			if (documentController() != null)
				relevantViewManager().alignLeftEdges();
			return null;
		}

		public IBAction alignToGridButtonAction(NSObject sender)
		{
			if (documentController() != null)
				relevantViewManager().alignToGrid();
			return null;
		}

		public IBAction alignHorizontalCentersButtonAction(NSObject sender)
		{
			if (documentController() != null)
				relevantViewManager().alignHorizontalCenters();
			return null;
		}

		public IBAction alignVerticalCentersButtonAction(NSObject sender)
		{
			if (documentController() != null)
				relevantViewManager().alignVerticalCenters();
			return null;
		}

		public IBAction makeEqualWidthsButtonAction(NSObject sender)
		{
			if (documentController() != null)
				relevantViewManager().makeSameWidth();
			return null;
		}

		public IBAction makeEqualHeightsButtonAction(NSObject sender)
		{
			if (documentController() != null)
				relevantViewManager().makeSameHeight();
			return null;
		}

		public IBAction makeWidthEqualsHeightButtonAction(NSObject sender)
		{
			if (documentController() != null)
				relevantViewManager().makeNaturalSize();
			return null;
		}

		public IBAction centerSelectedObjectsButtonAction(NSObject sender)
		{
			// These three go through the banners controller rather than the view manager.
			if (documentController() != null)
				_banners.centerSelectedObjectsMenuAction(sender);
			return null;
		}

		public IBAction centerDocumentObjectButtonAction(NSObject sender)
		{
			if (documentController() != null)
				_banners.centerDocumentObjectButtonAction(sender);
			return null;
		}

		public IBAction fitSelectedObjectsButtonAction(NSObject sender)
		{
			if (documentController() != null)
				_banners.fitSelectedObjectsMenuAction(sender);
			return null;
		}

		public IBAction alignEdgesMatrixAction(NSObject sender)
		{
			// The selected cell's tag character picks the edge: T, B, L or R.
			switch ((char)((NSMatrix)sender).selectedCell().tag()) {
				case 'T':
					alignTopEdgesMenuAction(null);
					break;
				case 'B':
					alignBottomEdgesMenuAction(null);
					break;
				case 'L':
					alignLeftEdgesMenuAction(null);
					break;
				case 'R':
					alignRightEdgesMenuAction(null);
					break;
				case 'S':
					break;
			}
			return null;
		}

		public IBAction distributionMethodMatrixAction(NSObject sender)
		{
			char distributionMethodMatrixMode = (char)((NSMatrix)sender).selectedCell().tag();
			if (documentController() != null) {
				// Tag 'C' distributes on centers; any other tag distributes with false.
				bool onCenters = distributionMethodMatrixMode == 'C';
				relevantViewManager().distributeObjectsOnCenters(onCenters);
			}
			return null;
		}

		public IBAction groupObjectsAction(NSObject sender)
		{
			if (documentController() != null) {
				// After grouping or ungrouping, the object tab is marked and redrawn.
				relevantViewManager().groupSelectedObjects();
				updateObjectData(null);
			}
			return null;
		}

		public IBAction ungroupObjectsAction(NSObject sender)
		{
			if (documentController() != null) {
				relevantViewManager().ungroupSelectedObjects();
				updateObjectData(null);
			}
			return null;
		}

		public bool set2DView(Designer2DView twoDView)
		{
			try {
				// Reports whether the reference changed; null to null gives false.
				bool newView = !ReferenceEquals(_twoDView, twoDView);
				_twoDView = twoDView;
				// Only a newly set, non-null view hands the formatter a units manager. Any
				// non-null view has redraw allowed and is displayed, even when unchanged.
				if (newView && _twoDView != null)
					autoCompletionFormatter().setUnitsManager(unitsManager());
				if (_twoDView != null) {
					_twoDView.setAllowsRedraw(true);
					_twoDView.display();
				}
				return newView;
			} catch (Exception e) {
				throw e;
			}
		}

		public void documentWindowChanged(NSNotification notification)
		{
			NSWindow theCurrentWindow = (NSWindow)notification.object_();
			NSWindowController theCurrentWindowController = theCurrentWindow.windowController();
			// Arranges the application's windows in front before checking the window's controller.
			NSApplication.NSApp.arrangeInFront(null);
			if (theCurrentWindowController != null && theCurrentWindowController.isKindOfClass(typeof(DesignerDocumentWindowController))) {
				DesignerDocumentWindowController documentWindowController = (DesignerDocumentWindowController)theCurrentWindowController;
				try {
					// The 3D view is replaced only when the 2D view changed. All tabs are
					// refreshed for any document window controller.
					if (set2DView(documentWindowController.twoDView()))
						_threeDView = documentWindowController.threeDView();
				} catch (Exception e) {
					throw e;
				}
				updateAllData(notification);
			}
		}

		public void documentWindowResigned(NSNotification notification)
		{
			NSWindow theResigningWindow = (NSWindow)notification.object_();
			if (theResigningWindow != null) {
				// Views are cleared and tabs refreshed only if a 2D view was actually set, so a
				// second resign does nothing.
				if (set2DView(null)) {
					_threeDView = null;
					updateAllData(notification);
				}
			}
		}

		public virtual NSColorWell __currentActiveColorWell()
		{
			NSColorWell activeWell = null;
			// Only the object tab's wells count. The fill well is preferred when both report
			// active.
			if (inspectorTabView.selectedTabViewItem().isEqual(tabForObjects)) {
				if (fillColorWell.isActive())
					activeWell = fillColorWell;
				else if (lineColorWell.isActive())
					activeWell = lineColorWell;
			}
			return activeWell;
		}

		public void graphicChanged(NSNotification notification)
		{
			NSColorWell activeWell = __currentActiveColorWell();
			DesignerDocumentWindowController documentController = this.documentController();
			// Refreshes only when the changed object is among the selected graphics; a refresh
			// marks four tabs, not the attribute tab.
			if (documentController != null && selectedGraphics().containsObject(notification.object_())) {
				NSNotificationCenter.defaultCenter().postNotificationName(Constants_DI.DesignerRefreshHierarchyViewNotification, null);
				setNeedsUpdateForRotate(true);
				setNeedsUpdateForLayout(true);
				setNeedsUpdateForObjects(true);
				setNeedsUpdateForRepeat(true);
				redrawCurrentInspector();
			}
			// Redrawing may deactivate the wells: updateObjectTab does so on a selection change or
			// an empty selection. Reactivating afterwards keeps the previously active well active.
			if (activeWell != null)
				activeWell.activate(true);
		}

		public void selectionChanged(NSNotification notification)
		{
			NSColorWell activeWell = __currentActiveColorWell();
			// Deletion permission is reset on every selection change.
			_icFlags.allowAttributeDeletion = false;
			NSNotificationCenter.defaultCenter().postNotificationName(Constants_DI.DesignerRefreshHierarchyViewNotification, null);
			setNeedsUpdateForRotate(true);
			setNeedsUpdateForLayout(true);
			setNeedsUpdateForObjects(true);
			setNeedsUpdateForRepeat(true);
			redrawCurrentInspector();
			if (activeWell != null)
				activeWell.activate(true);
		}

		// OBJECT

		public void updateObjectTab()
		{
			DesignerViewManager viewManager = relevantViewManager();
			DesignerRepeater repeater = this.repeater();
			Vector selected = selectedGraphics();
			int selectedCount = selected != null ? selected.count() : 0;
			bool documentIsAvailable = documentController() != null;
			bool isAFollower = false;
			setNeedsUpdateForObjects(false);
			// No repeater gives item 0, disabled. Otherwise item axis + 1 is shown, enabled only
			// when the repeater shows as one BOM object. Example: axis 2 selects item 3.
			if (repeater == null) {
				accumulatingDimensionPopupButton.selectItemAtIndex(0);
				accumulatingDimensionPopupButton.setEnabled(false);
			} else {
				int repeaterAxis = repeater.repeaterAxis();
				accumulatingDimensionPopupButton.selectItemAtIndex(repeaterAxis + 1);
				accumulatingDimensionPopupButton.setEnabled(repeater.showAsOneObjectInBOM());
			}
			if (selectedCount == 1) {
				DesignerGraphic graphic = (DesignerGraphic)selected.objectAtIndex(0);
				NSString graphicKey = graphic.key();
				// Stored as transparency. Opacity 0.25 gives 0.75, shown as 75 after the int
				// truncation below.
				double opacity = (1 - graphic.opacity());
				bool drawsFill = graphic.drawsFill();
				bool drawsStroke = graphic.drawsStroke();
				bool is3DGraphic = graphic.is3DGraphic();
				bool isGroup = graphic.isGroup();
				// True when the graphic's parent is the document. For such a graphic the add
				// button gets the add-to-document title.
				isAFollower = graphic.parent() != null ? graphic.parent().isDocument() : false;
				// The view manager's selection-change flag is read here and cleared further down.
				// While set, both color wells are deactivated before their new colors are loaded.
				bool updateForSelectionChange = viewManager.needsUpdateForSelectionChange();
				eButtonStates selectabilityState = graphic.isSelectable() ? eButtonStates.NSOnState : eButtonStates.NSOffState;
				eButtonStates visibilityState = graphic.isVisible() ? eButtonStates.NSOnState : eButtonStates.NSOffState;
				eButtonStates showsDimensionsState = graphic.showsDimensions() ? eButtonStates.NSOnState : eButtonStates.NSOffState;
				eButtonStates showsNameState = graphic.showsName() ? eButtonStates.NSOnState : eButtonStates.NSOffState;
				eButtonStates diagramPrototypeState = ReferenceEquals(graphic, documentData() != null ? documentData().prototypeGraphic() : null) ? eButtonStates.NSOnState : eButtonStates.NSOffState;
				eButtonStates fillPropagationState = eButtonStates.NSOffState;
				eButtonStates linePropagationState = eButtonStates.NSOffState;
				eButtonStates showsContainedNamesState = eButtonStates.NSOffState;
				eButtonStates showsContainedObjectsState = eButtonStates.NSOffState;
				eButtonStates containedDimensionsState = eButtonStates.NSOffState;
				eButtonStates snapsToChildrenState = eButtonStates.NSOffState;
				eButtonStates containedObjectSelectabilityState = eButtonStates.NSOffState;
				eButtonStates followerState = eButtonStates.NSOffState;
				if (isGroup) {
					DesignerGroup groupGraphic = (DesignerGroup)graphic;
					fillPropagationState = groupGraphic.propagatesFill() ? eButtonStates.NSOnState : eButtonStates.NSOffState;
					linePropagationState = groupGraphic.propagatesLine() ? eButtonStates.NSOnState : eButtonStates.NSOffState;
					showsContainedNamesState = groupGraphic.showsContainedNames() ? eButtonStates.NSOnState : eButtonStates.NSOffState;
					followerState = groupGraphic.showAsOneObjectInBOM() ? eButtonStates.NSOnState : eButtonStates.NSOffState;
					showsContainedObjectsState = groupGraphic.showsContainedObjects() ? eButtonStates.NSOnState : eButtonStates.NSOffState;
					snapsToChildrenState = groupGraphic.snapsToContainedObjects() ? eButtonStates.NSOnState : eButtonStates.NSOffState;
					containedDimensionsState = groupGraphic.showsContainedDimensions() ? eButtonStates.NSOnState : eButtonStates.NSOffState;
					containedObjectSelectabilityState = groupGraphic.containedObjectSelectability() ? eButtonStates.NSOnState : eButtonStates.NSOffState;
					if (isAFollower)
						graphicKey = Constants_DI.DesignerDesignGroup;
				}
				viewManager.setNeedsUpdateForSelectionChange(false);
				objectDeleteabilityCheckbox.setEnabled(true);
				showAsOneObjectInBOMCheckbox.setEnabled(isGroup);
				showAsOneObjectInBOMCheckbox.setState(followerState);
				containedObjectSelectabilityCheckbox.setEnabled(isGroup);
				containedObjectSelectabilityCheckbox.setState(containedObjectSelectabilityState);
				objectSelectabilityCheckbox.setState(selectabilityState);
				objectSelectabilityCheckbox.setEnabled(true);
				objectDeleteabilityCheckbox.updateStateForNode(graphic);
				showsObjectCheckbox.setState(visibilityState);
				showsObjectCheckbox.setEnabled(true);
				fillCheckbox.setState(drawsFill ? eButtonStates.NSOnState : eButtonStates.NSOffState);
				fillCheckbox.setEnabled(graphic.canDrawFill());
				if (updateForSelectionChange)
					fillColorWell.deactivate();
				fillColorWell.setColor(graphic.fillColor() != null ? graphic.fillColor() : NSColor.clearColor());
				// A well stays enabled when the group propagates its color, even if the graphic
				// itself draws none.
				fillColorWell.setEnabled(drawsFill || (fillPropagationState == eButtonStates.NSOnState));
				propagateFillButton.setState(fillPropagationState);
				propagateFillButton.setEnabled(isGroup);
				objectTransparencySlider.setDoubleValue((int)(100 * opacity));
				objectTransparencySlider.setEnabled(drawsFill);
				objectTransparencyTextField.setDoubleValue((int)(100 * opacity));
				objectTransparencyTextField.setEnabled(drawsFill);
				if (updateForSelectionChange)
					lineColorWell.deactivate();
				lineCheckbox.setState(drawsStroke ? eButtonStates.NSOnState : eButtonStates.NSOffState);
				lineCheckbox.setEnabled(graphic.canDrawStroke());
				lineColorWell.setColor(graphic.strokeColor() != null ? graphic.strokeColor() : NSColor.clearColor());
				lineColorWell.setEnabled(drawsStroke || (linePropagationState == eButtonStates.NSOnState));
				lineWidthSlider.setDoubleValue(graphic.strokeLineWidth());
				lineWidthSlider.setEnabled(drawsStroke);
				lineWidthTextField.setDoubleValue(graphic.strokeLineWidth());
				lineWidthTextField.setEnabled(drawsStroke);
				propagateLineButton.setState(linePropagationState);
				propagateLineButton.setEnabled(isGroup);
				dimensionsController.setDataRepository(graphic.bounds3D());
				dimensionsView.deselectAll(null);
				dimensionsView.reloadData();
				dimensionsController.updateView();
				showsNameCheckbox.setState(showsNameState);
				// The name checkbox is disabled for hidden graphics.
				showsNameCheckbox.setEnabled(!(visibilityState == eButtonStates.NSOffState));
				showsDimensionsCheckbox.setState(showsDimensionsState);
				showsDimensionsCheckbox.setEnabled(is3DGraphic);
				showsContainedNamesCheckbox.setState(showsContainedNamesState);
				showsContainedNamesCheckbox.setEnabled(isGroup);
				showsContainedObjectsCheckbox.setState(showsContainedObjectsState);
				showsContainedObjectsCheckbox.setEnabled(isGroup);
				showsContainedDimensionsCheckbox.setState(containedDimensionsState);
				showsContainedDimensionsCheckbox.setEnabled(isGroup);
				snapsToContainedObjectsCheckbox.setState(snapsToChildrenState);
				snapsToContainedObjectsCheckbox.setEnabled(isGroup);
				addAuthoredAttributeButtonInObjectTab.setTitle(isAFollower ? Constants_DI.DesignerAddAttributeToDocument : Constants_DI.DesignerAddAttributeToObject);
				useAsPrototypeButton.setState(diagramPrototypeState);
				useAsPrototypeButton.setEnabled(is3DGraphic);
			} else if (selectedCount > 1) {
				// Multi-selection states combine as follows. The first graphic seen sets the
				// value; any later difference gives the mixed state, which then stays mixed,
				// because mixed differs from both on and off. Example: visible, hidden, visible
				// gives on, mixed, mixed.
				eButtonStates selectability = eButtonStates.NSOffState;
				eButtonStates visibility = eButtonStates.NSOffState;
				eButtonStates showingName = eButtonStates.NSOffState;
				eButtonStates drawingFill = eButtonStates.NSOffState;
				eButtonStates drawingLine = eButtonStates.NSOffState;
				eButtonStates showingDimension = eButtonStates.NSOffState;
				eButtonStates graphicIsBeingUsedAsPrototype = eButtonStates.NSOffState;
				eButtonStates logicalPropagatingFill = eButtonStates.NSOffState;
				eButtonStates logicalPropagatingLine = eButtonStates.NSOffState;
				eButtonStates logicalShowingContainedName = eButtonStates.NSOffState;
				eButtonStates logicalShowingChildren = eButtonStates.NSOffState;
				eButtonStates logicalShowingChildDimensions = eButtonStates.NSOffState;
				eButtonStates logicalSnappingToChildren = eButtonStates.NSOffState;
				eButtonStates logicalContainedObjectSelectability = eButtonStates.NSOffState;
				eButtonStates logicalFollower = eButtonStates.NSOffState;
				eButtonStates canDelete = eButtonStates.NSOffState;
				// Colors and opacity shown come from the graphic at index 0, captured before the
				// loop.
				DesignerGraphic aGraphic = (DesignerGraphic)selected.objectAtIndex(0);
				NSColor oldFillColor = aGraphic.fillColor();
				NSColor oldStrokeColor = aGraphic.strokeColor();
				double oldOpacityValue = 1 - aGraphic.opacity();
				bool isFirst = true;
				bool anyGroupIsAFollower = false;
				bool anyGraphicIsA3DGraphic = false;
				bool isAToolGroup = aGraphic.isGroup();
				// The loop runs from the last index down, so when it ends aGraphic and
				// isAToolGroup describe index 0. Line width and the contained-names enabled state
				// use that graphic.
				while (selectedCount-- > 0) {
					aGraphic = (DesignerGraphic)selected.objectAtIndex(selectedCount);
					isAToolGroup = aGraphic.isGroup();
					bool is3DGraphic = aGraphic.is3DGraphic();
					bool graphicIsPrototype = ReferenceEquals(aGraphic, documentData().prototypeGraphic());
					if (isAToolGroup) {
						DesignerGroup aDesignerGroup = (DesignerGroup)aGraphic;
						eButtonStates currentPropagatingFill = aDesignerGroup.propagatesFill() ? eButtonStates.NSOnState : eButtonStates.NSOffState;
						eButtonStates currentPropagatingLine = aDesignerGroup.propagatesLine() ? eButtonStates.NSOnState : eButtonStates.NSOffState;
						eButtonStates currentDisplayingName = aDesignerGroup.showsContainedNames() ? eButtonStates.NSOnState : eButtonStates.NSOffState;
						eButtonStates currentShowingChildren = aDesignerGroup.showsContainedObjects() ? eButtonStates.NSOnState : eButtonStates.NSOffState;
						eButtonStates currentSnappingToChildren = aDesignerGroup.snapsToContainedObjects() ? eButtonStates.NSOnState : eButtonStates.NSOffState;
						eButtonStates currentShowingChildDimensions = aDesignerGroup.showsContainedDimensions() ? eButtonStates.NSOnState : eButtonStates.NSOffState;
						eButtonStates currentContainedObjectSelectability = aDesignerGroup.containedObjectSelectability() ? eButtonStates.NSOnState : eButtonStates.NSOffState;
						eButtonStates currentFollower = aDesignerGroup.showAsOneObjectInBOM() ? eButtonStates.NSOnState : eButtonStates.NSOffState;
						// Set for any group in the selection; the group checkboxes below are
						// enabled from it.
						anyGroupIsAFollower = true;
						logicalPropagatingFill = isFirst ? currentPropagatingFill : (logicalPropagatingFill != currentPropagatingFill ? eButtonStates.NSMixedState : currentPropagatingFill);
						logicalPropagatingLine = isFirst ? currentPropagatingLine : (logicalPropagatingLine != currentPropagatingLine ? eButtonStates.NSMixedState : currentPropagatingLine);
						logicalShowingContainedName = isFirst ? currentDisplayingName : (logicalShowingContainedName != currentDisplayingName ? eButtonStates.NSMixedState : currentDisplayingName);
						logicalShowingChildren = isFirst ? currentShowingChildren : (logicalShowingChildren != currentShowingChildren ? eButtonStates.NSMixedState : currentShowingChildren);
						logicalShowingChildDimensions = isFirst ? currentShowingChildDimensions : (logicalShowingChildDimensions != currentShowingChildDimensions ? eButtonStates.NSMixedState : currentShowingChildDimensions);
						logicalSnappingToChildren = isFirst ? currentSnappingToChildren : (logicalSnappingToChildren != currentSnappingToChildren ? eButtonStates.NSMixedState : currentSnappingToChildren);
						logicalContainedObjectSelectability = isFirst ? currentContainedObjectSelectability : (logicalContainedObjectSelectability != currentContainedObjectSelectability ? eButtonStates.NSMixedState : currentContainedObjectSelectability);
						logicalFollower = isFirst ? currentFollower : (logicalFollower != currentFollower ? eButtonStates.NSMixedState : currentFollower);
					}
					eButtonStates allowsDeletion = aGraphic.isDeleteable() ? eButtonStates.NSOnState : eButtonStates.NSOffState;
					eButtonStates isSelectable = aGraphic.isSelectable() ? eButtonStates.NSOnState : eButtonStates.NSOffState;
					eButtonStates isVisible = aGraphic.isVisible() ? eButtonStates.NSOnState : eButtonStates.NSOffState;
					eButtonStates wouldShowName = aGraphic.showsName() ? eButtonStates.NSOnState : eButtonStates.NSOffState;
					eButtonStates drawsFill = aGraphic.drawsFill() ? eButtonStates.NSOnState : eButtonStates.NSOffState;
					eButtonStates drawsStroke = aGraphic.drawsStroke() ? eButtonStates.NSOnState : eButtonStates.NSOffState;
					eButtonStates shouldShowDimensions = aGraphic.showsDimensions() ? eButtonStates.NSOnState : eButtonStates.NSOffState;
					eButtonStates isPrototype = graphicIsPrototype ? eButtonStates.NSOnState : eButtonStates.NSOffState;
					canDelete = isFirst ? allowsDeletion : (canDelete != allowsDeletion ? eButtonStates.NSMixedState : allowsDeletion);
					selectability = isFirst ? isSelectable : (selectability != isSelectable ? eButtonStates.NSMixedState : isSelectable);
					visibility = isFirst ? isVisible : (visibility != isVisible ? eButtonStates.NSMixedState : isVisible);
					showingName = isFirst ? wouldShowName : (showingName != wouldShowName ? eButtonStates.NSMixedState : wouldShowName);
					drawingFill = isFirst ? drawsFill : (drawingFill != drawsFill ? eButtonStates.NSMixedState : drawsFill);
					drawingLine = isFirst ? drawsStroke : (drawingLine != drawsStroke ? eButtonStates.NSMixedState : drawsStroke);
					showingDimension = isFirst ? shouldShowDimensions : (showingDimension != shouldShowDimensions ? eButtonStates.NSMixedState : shouldShowDimensions);
					graphicIsBeingUsedAsPrototype = isFirst ? isPrototype : (graphicIsBeingUsedAsPrototype != isPrototype ? eButtonStates.NSMixedState : isPrototype);
					anyGraphicIsA3DGraphic |= is3DGraphic;
					isFirst = false;
				}
				objectDeleteabilityCheckbox.setEnabled(true);
				showAsOneObjectInBOMCheckbox.setEnabled(anyGroupIsAFollower);
				showAsOneObjectInBOMCheckbox.setState(logicalFollower);
				containedObjectSelectabilityCheckbox.setEnabled(anyGroupIsAFollower);
				containedObjectSelectabilityCheckbox.setState(logicalContainedObjectSelectability);
				objectSelectabilityCheckbox.setState(selectability);
				objectSelectabilityCheckbox.setEnabled(true);
				objectDeleteabilityCheckbox.updateStateForNode(null);
				showsObjectCheckbox.setState(visibility);
				showsObjectCheckbox.setEnabled(true);
				fillCheckbox.setState(drawingFill);
				fillCheckbox.setEnabled(true);
				fillColorWell.setColor(oldFillColor);
				fillColorWell.setEnabled(true);
				propagateFillButton.setState(logicalPropagatingFill);
				propagateFillButton.setEnabled(anyGroupIsAFollower);
				objectTransparencySlider.setDoubleValue(100 * oldOpacityValue);
				objectTransparencySlider.setEnabled(true);
				objectTransparencyTextField.setDoubleValue(100 * oldOpacityValue);
				objectTransparencyTextField.setEnabled(true);
				lineCheckbox.setState(drawingLine);
				lineCheckbox.setEnabled(true);
				lineColorWell.setColor(oldStrokeColor);
				lineColorWell.setEnabled(true);
				lineWidthSlider.setDoubleValue(aGraphic.strokeLineWidth());
				lineWidthSlider.setEnabled(true);
				lineWidthTextField.setDoubleValue(aGraphic.strokeLineWidth());
				// With several graphics the width slider stays enabled but the width text field is
				// disabled.
				lineWidthTextField.setEnabled(false);
				propagateLineButton.setState(logicalPropagatingLine);
				propagateLineButton.setEnabled(anyGroupIsAFollower);
				dimensionsController.setDataRepository(null);
				dimensionsController.updateView();
				dimensionsView.deselectAll(null);
				dimensionsView.reloadData();
				showsNameCheckbox.setState(showingName);
				showsNameCheckbox.setEnabled(!(visibility == eButtonStates.NSOffState));
				showsDimensionsCheckbox.setState(showingDimension);
				showsDimensionsCheckbox.setEnabled(anyGraphicIsA3DGraphic);
				showsContainedNamesCheckbox.setState(logicalShowingContainedName);
				showsContainedNamesCheckbox.setEnabled(isAToolGroup);
				showsContainedObjectsCheckbox.setState(logicalShowingChildren);
				showsContainedObjectsCheckbox.setEnabled(anyGroupIsAFollower);
				showsContainedDimensionsCheckbox.setState(logicalShowingChildDimensions);
				showsContainedDimensionsCheckbox.setEnabled(anyGroupIsAFollower);
				snapsToContainedObjectsCheckbox.setState(logicalSnappingToChildren);
				snapsToContainedObjectsCheckbox.setEnabled(anyGroupIsAFollower);
				objectTypeLabel.setStringValue((string)Constants_DI.EmptyString);
				addAuthoredAttributeButtonInObjectTab.setTitle(Constants_DI.DesignerAddAttributeToDocument);
				useAsPrototypeButton.setState(eButtonStates.NSOffState);
				useAsPrototypeButton.setEnabled(false);
			} else {
				// With no selection, controls revert to defaults: wells deactivated and white,
				// transparency 0, line width 0.5, everything disabled.
				objectDeleteabilityCheckbox.setEnabled(false);
				showAsOneObjectInBOMCheckbox.setEnabled(false);
				showAsOneObjectInBOMCheckbox.setState(false);
				containedObjectSelectabilityCheckbox.setEnabled(false);
				containedObjectSelectabilityCheckbox.setState(false);
				objectSelectabilityCheckbox.setState(eButtonStates.NSOffState);
				objectSelectabilityCheckbox.setEnabled(false);
				objectDeleteabilityCheckbox.updateStateForNode(null);
				showsObjectCheckbox.setState(eButtonStates.NSOffState);
				showsObjectCheckbox.setEnabled(false);
				fillCheckbox.setState(eButtonStates.NSOffState);
				fillCheckbox.setEnabled(false);
				fillColorWell.deactivate();
				fillColorWell.setColor(NSColor.whiteColor());
				fillColorWell.setEnabled(false);
				propagateFillButton.setState(eButtonStates.NSOffState);
				propagateFillButton.setEnabled(false);
				objectTransparencySlider.setDoubleValue(0);
				objectTransparencySlider.setEnabled(false);
				objectTransparencyTextField.setStringValue("0");
				objectTransparencyTextField.setEnabled(false);
				lineCheckbox.setState(eButtonStates.NSOffState);
				lineCheckbox.setEnabled(false);
				lineColorWell.deactivate();
				lineColorWell.setColor(NSColor.whiteColor());
				lineColorWell.setEnabled(false);
				lineWidthSlider.setDoubleValue(0.5);
				lineWidthSlider.setEnabled(false);
				lineWidthTextField.setDoubleValue(0.5);
				lineWidthTextField.setEnabled(false);
				propagateLineButton.setState(eButtonStates.NSOffState);
				propagateLineButton.setEnabled(false);
				dimensionsController.setDataRepository(null);
				dimensionsController.updateView();
				dimensionsView.deselectAll(null);
				dimensionsView.reloadData();
				showsNameCheckbox.setState(false);
				showsNameCheckbox.setEnabled(false);
				showsDimensionsCheckbox.setState(eButtonStates.NSOffState);
				showsDimensionsCheckbox.setEnabled(false);
				showsContainedNamesCheckbox.setState(eButtonStates.NSOffState);
				showsContainedNamesCheckbox.setEnabled(false);
				showsContainedObjectsCheckbox.setState(eButtonStates.NSOffState);
				showsContainedObjectsCheckbox.setEnabled(false);
				showsContainedDimensionsCheckbox.setState(eButtonStates.NSOffState);
				showsContainedDimensionsCheckbox.setEnabled(false);
				snapsToContainedObjectsCheckbox.setState(eButtonStates.NSOffState);
				snapsToContainedObjectsCheckbox.setEnabled(false);
				addAuthoredAttributeButtonInObjectTab.setTitle(Constants_DI.DesignerAddAttributeToDocument);
				useAsPrototypeButton.setState(eButtonStates.NSOffState);
				useAsPrototypeButton.setEnabled(false);
			}
			// Adding an attribute depends only on a document being current, whatever the
			// selection.
			addAuthoredAttributeButtonInObjectTab.setEnabled(documentIsAvailable);
		}

		public void setupObjectTab()
		{
			objectDeleteabilityCheckbox.setupAsStandaloneButton();
		}

		public void adjustContainedObjectSelectability(bool containedObjectSelectability, DesignerGroup group)
		{
			// The previous state is captured, the group changed and redraw allowed, and then undo
			// is registered with the old state.
			bool oldContainedObjectSelectabilityState = group.containedObjectSelectability();
			group.setContainedObjectSelectability(containedObjectSelectability);
			group.didChange();
			documentData().setAllowsRedraw(true);
			((NSResponder)this).undoManager().prepareWithInvocationTarget(this, new object[] { oldContainedObjectSelectabilityState, group });
		}

		public IBAction containedObjectSelectabilityCheckboxAction(NSObject sender)
		{
			if (documentController() != null) {
				Vector selected = selectedGraphics();
				bool selectabilityFlag = (eButtonStates)sender.call(new SEL("state"), new object[0]) != eButtonStates.NSOffState;
				bool everyGroupIsAFollower = false;
				int graphicsCount = selected.count();
				if (graphicsCount > 0) {
					while (graphicsCount-- > 0) {
						// The as-cast skips anything that is not a DesignerGroup. The undo action
						// is named only when at least one group was changed.
						DesignerGroup item = selected.objectAtIndex(graphicsCount) as DesignerGroup;
						if (item != null && item.isGroup()) {
							adjustContainedObjectSelectability(selectabilityFlag, item);
							everyGroupIsAFollower = true;
						}
					}
					if (everyGroupIsAFollower)
						((NSResponder)this).undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable((NSString)"Enable Selection of Contained Objects", Constants_DI.UndoStrings, null));
				}
			}
			return null;
		}

		public void adjustRepeaterAxis(int repeaterAxis, DesignerRepeater repeater)
		{
			DesignerDocument document = (DesignerDocument)this.document();
			int oldRepeaterAxis = repeater.repeaterAxis();
			// After the axis changes, the follower's expressions are updated, the BOM redrawn, the
			// repeater updated and the repeat view refreshed, and then undo is recorded with the
			// old axis.
			repeater.setRepeaterAxis(repeaterAxis);
			((DesignerFollower)repeater.follower()).updateExpressionsAsFollower();
			// the following redraws the BOM.
			document.documentData().redrawBOMShowingCuttingDiagram(viewingData().showsCuttingDiagram());
			repeater.updateForChanges();
			repeatController_.updateView();
			document.undoManager().prepareWithInvocationTarget(this, new object[] { oldRepeaterAxis, repeater });
		}

		public IBAction accumulatingDimensionPopupButtonAction(NSObject sender)
		{
			DesignerRepeater repeater = this.repeater();
			if (repeater != null) {
				// Reverses the +1 mapping from updateObjectTab: item 0 gives axis -1 and item 3
				// gives axis 2.
				int repeaterAxis = ((NSPopUpButton)sender).indexOfSelectedItem() - 1;
				adjustRepeaterAxis(repeaterAxis, repeater);
			}
			return null;
		}

		public void adjustShownAsOneObjectInBOM(bool showAsOneObjectInBOM, DesignerGroup group)
		{
			DesignerDocument document = (DesignerDocument)this.document();
			DesignerDocumentData data = document.documentData();
			bool oldShowAsOneObjectInBOMState = group.showAsOneObjectInBOM();
			group.setShowAsOneObjectInBOM(showAsOneObjectInBOM);
			// Turning the option on creates a follower in the document; turning it off removes it.
			if (showAsOneObjectInBOM)
				group.createFollowerWithinDocument(document, false);
			else
				group.removeFollowerWithinDocument(document, false);
			// The document data is re-parented with null and true, and the BOM redrawn, before
			// undo is registered with the old state.
			data.setParent(null, true);
			data.redrawBOMShowingCuttingDiagram(viewingData().showsCuttingDiagram());
			((NSResponder)this).undoManager().prepareWithInvocationTarget(this, new object[] { oldShowAsOneObjectInBOMState, group });
		}

		public IBAction showAsOneObjectInBOMCheckboxAction(NSObject sender)
		{
			if (documentController() != null) {
				Vector selected = selectedGraphics();
				bool showAsOneObjectInBOM = (eButtonStates)sender.call(new SEL("state"), new object[0]) != eButtonStates.NSOffState;
				bool everyGroupIsFollower = false;
				int graphicsCount = selected.count();
				if (graphicsCount > 0) {
					while (graphicsCount-- > 0) {
						DesignerGroup item = selected.objectAtIndex(graphicsCount) as DesignerGroup;
						if (item != null && item.isGroup()) {
							adjustShownAsOneObjectInBOM(showAsOneObjectInBOM, item);
							everyGroupIsFollower = true;
						}
					}
					if (everyGroupIsFollower)
						((NSResponder)this).undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable((NSString)"Include Group in BOM", Constants_DI.UndoStrings, null));
				}
			}
			return null;
		}

		public void setupObjectTypePopup()
		{
			// Four short class names are added and the popup left disabled; its action does
			// nothing.
			objectTypePopup.addItemWithTitle((NSString)DesignerNode.shortClassName(typeof(DesignerGroup)).retain());
			objectTypePopup.addItemWithTitle((NSString)DesignerNode.shortClassName(typeof(DesignerBlock)).retain());
			objectTypePopup.addItemWithTitle((NSString)DesignerNode.shortClassName(typeof(DesignerCylinder)).retain());
			objectTypePopup.addItemWithTitle((NSString)DesignerNode.shortClassName(typeof(DesignerSmartObject)).retain());
			objectTypePopup.setEnabled(false);
		}

		public IBAction objectTypePopupAction(NSObject sender)
		{
			return null;
		}

		public IBAction snapsToContainedObjectsCheckboxAction(NSObject sender)
		{
			if (documentController() != null) {
				// The toggle is delegated to the view manager; the sender's state is not read.
				relevantViewManager().setSnapsToObjectsContainedInSelection();
				updateObjectData(null);
				((NSResponder)this).undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable((NSString)"Snap to Contained Objects", Constants_DI.UndoStrings, null));
			}
			return null;
		}

		public IBAction propagateFillButtonAction(NSObject sender)
		{
			if (documentController() != null) {
				Vector selected = selectedGraphics();
				int graphicsCount = selected.count();
				bool propagatingFill = (eButtonStates)sender.call(new SEL("state"), new object[0]) != eButtonStates.NSOffState;
				if (graphicsCount > 0) {
					while (graphicsCount-- > 0) {
						DesignerGraphic item = (DesignerGraphic)selected.objectAtIndex(graphicsCount);
						if (item.isGroup()) {
							((DesignerGroup)item).setPropagatesFill(propagatingFill);
							// Only groups are affected. Turning propagation on pushes the fill
							// down at once and signals a change; turning it off only clears the
							// flag. The line action follows the same rule.
							if (propagatingFill) {
								((DesignerGroup)item).propagateFill();
								item.didChange();
							}
						}
					}
					((NSResponder)this).undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable((NSString)"Apply Fill Color to Contained Objects", Constants_DI.UndoStrings, null));
				}
			}
			return null;
		}

		public IBAction propagateLineButtonAction(NSObject sender)
		{
			if (documentController() != null) {
				Vector selected = selectedGraphics();
				int graphicsCount = selected.count();
				bool propagatingLine = (eButtonStates)sender.call(new SEL("state"), new object[0]) != eButtonStates.NSOffState;
				if (graphicsCount > 0) {
					while (graphicsCount-- > 0) {
						DesignerGraphic item = (DesignerGraphic)selected.objectAtIndex(graphicsCount);
						if (item.isGroup()) {
							((DesignerGroup)item).setPropagatesLine(propagatingLine);
							if (propagatingLine) {
								((DesignerGroup)item).propagateLine();
								item.didChange();
							}
						}
					}
					((NSResponder)this).undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable((NSString)"Apply Outline Color to Contained Objects", Constants_DI.UndoStrings, null));
				}
			}
			return null;
		}

		public void useAsPrototype(DesignerGraphic graphic)
		{
			DesignerDocument document = (DesignerDocument)this.document();
			DesignerDocumentData documentData = document.documentData();
			NSUndoManager undoManager = document.undoManager();
			// Undo records the previous prototype, which may be null.
			undoManager.prepareWithInvocationTarget(this, new object[] { documentData.prototypeGraphic() });
			undoManager.setActionName(Methods_NS.NSLocalizedStringFromTable((NSString)"Use As Prototype", Constants_DI.UndoStrings, null));
			documentData.setPrototypeGraphic(graphic);
			updateObjectData(null);
		}

		public IBAction useAsPrototypeButtonAction(NSObject sender)
		{
			if (documentController() != null) {
				Vector selection = selectedGraphics();
				// Only a single selected graphic can become the prototype.
				if (selection.count() == 1)
					useAsPrototype((DesignerGraphic)selection.objectAtIndex(0));
			}
			return null;
		}

		public IBAction showsNameCheckboxAction(NSObject sender)
		{
			if (documentController() != null) {
				Vector selected = selectedGraphics();
				bool showingName = (eButtonStates)sender.call(new SEL("state"), new object[0]) != eButtonStates.NSOffState;
				int graphicsCount = selected.count();
				if (graphicsCount > 0) {
					while (graphicsCount-- > 0) {
						// Applies to every selected graphic, groups or not.
						DesignerGraphic item = (DesignerGraphic)selected.objectAtIndex(graphicsCount);
						item.setShowsName(showingName);
						item.didChange();
					}
					((NSResponder)this).undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable((NSString)"Show Name", Constants_DI.UndoStrings, null));
				}
			}
			return null;
		}

		public void changeName(NSString name, DesignerNode item)
		{
			// The old name is copied before setObjectValue, so undo restores the original text.
			NSString oldName = (NSString)item.objectValue().copyWithZone(null).retain();
			item.setObjectValue(name);
			item.updateForChanges();
			// Graphics also signal a change and mark their 2D bounds for update so the shown name
			// is re-laid out.
			if (item.isGraphic()) {
				item.didChange();
				((DesignerGraphic)item).set2DBoundsNeedUpdating(true, true, true);
			}
			documentData().setAllowsRedraw(true);
			setNeedsUpdateForObjects(true);
			setNeedsUpdateForRepeat(true);
			redrawCurrentInspector();
			((NSResponder)this).undoManager().prepareWithInvocationTarget(this, new object[] { oldName, item });
		}

		public IBAction objectNameTextFieldAction(NSObject sender)
		{
			NSString name = ((NSTextField)sender).stringValue();
			// An empty name or no document just refreshes the object tab, which puts back the old
			// name.
			if (documentController() == null || name.length() == 0)
				updateObjectData(null);
			else {
				DesignerDocument document = (DesignerDocument)this.document();
				NSUndoManager undoManager = document.undoManager();
				Vector selectedGraphics = this.selectedGraphics();
				int count = selectedGraphics.count();
				bool wasDocumentSet = false;
				// A name starting with a digit is rejected the same way, with a refresh and no
				// rename.
				if (!isValidIdentifier(name)) {
					updateObjectData(null);
					return null;
				}
				while (count-- > 0) {
					DesignerNode item = (DesignerNode)selectedGraphics.objectAtIndex(count);
					// Graphics from last to first. Items already carrying the name are skipped. An
					// item whose parent is the document data passes the document data itself to
					// changeName.
					if (!name.isEqualToString(item.objectValue())) {
						DesignerNode parent = item.parent();
						if (parent != null) {
							DesignerDocumentData data = document.documentData();
							// In a group that containsGraphicNamed reports already has the name,
							// the item is skipped. Renaming two siblings to "A" can therefore
							// rename only the later-indexed one.
							if (parent.isEqualTo(data))
								item = data;
							else if (parent.isGroup() && ((DesignerGroup)parent).containsGraphicNamed(name))
								continue;
						}
						changeName(name, item);
						wasDocumentSet = true;
					}
				}
				if (wasDocumentSet)
					undoManager.setActionName(Methods_NS.NSLocalizedStringFromTable((NSString)"Set Object Name", Constants_DI.UndoStrings, null));
			}
			return null;
		}

		public IBAction fillColorWellAction(NSObject sender)
		{
			DesignerDocumentData documentData = this.documentData();
			if (documentData != null) {
				NSColor color = ((NSColorWell)sender).color();
				Vector selectedGraphics = this.selectedGraphics();
				int count = selectedGraphics.count();
				bool wasDocumentSet = false;
				if (count > 0) {
					// Results of setFillColor are ORed, so redraw and undo happen only if at least
					// one graphic reported a change.
					while (count-- > 0)
						wasDocumentSet |= ((DesignerGraphic)selectedGraphics.objectAtIndex(count)).setFillColor(color);
					if (wasDocumentSet) {
						NSUndoManager undoManager = ((NSResponder)this).undoManager();
						documentData.setAllowsRedraw(true);
						// The undo entry targets the document data and only re-allows redraw.
						undoManager.prepareWithInvocationTarget_Manual(documentData, new SEL("setAllowsRedraw:"), new object[] { true });
						undoManager.setActionName(Methods_NS.NSLocalizedStringFromTable((NSString)"Set Object Color", Constants_DI.UndoStrings, null));
					}
				}
			}
			return null;
		}

		public void adjustFill(bool fillFlag, DesignerGraphic graphic)
		{
			bool oldFillState = graphic.drawsFill();
			graphic.setDrawsFill(fillFlag);
			graphic.didChange();
			documentData().setAllowsRedraw(true);
			((NSResponder)this).undoManager().prepareWithInvocationTarget(this, new object[] { oldFillState, graphic });
		}

		public IBAction fillCheckboxAction(NSObject sender)
		{
			if (documentController() != null) {
				Vector selectedGraphics = this.selectedGraphics();
				int count = selectedGraphics.count();
				bool fillGraphic = (eButtonStates)sender.call(new SEL("state"), new object[0]) == eButtonStates.NSOnState;
				NSString actionName = (NSString)(fillGraphic ? "Fill Object with Color" : "Clear Object");
				if (count > 0) {
					while (count-- > 0) {
						DesignerGraphic graphic = (DesignerGraphic)selectedGraphics.objectAtIndex(count);
						// A graphic with no fill color gets white before its fill is turned on;
						// the undo name reflects filling or clearing.
						if (fillGraphic && graphic.fillColor() == null)
							graphic.setFillColor(NSColor.whiteColor());
						adjustFill(fillGraphic, graphic);
					}
					((NSResponder)this).undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable(actionName, Constants_DI.UndoStrings, null));
				}
			}
			return null;
		}

		public IBAction lineColorWellAction(NSObject sender)
		{
			DesignerDocumentData documentData = this.documentData();
			if (documentData != null) {
				Vector selectedGraphics = this.selectedGraphics();
				int count = selectedGraphics.count();
				NSColor selectedColor = ((NSColorWell)sender).color();
				bool wasDocumentSet = false;
				if (count > 0) {
					while (count-- > 0)
						wasDocumentSet |= ((DesignerGraphic)selectedGraphics.objectAtIndex(count)).setStrokeColor(selectedColor);
					if (wasDocumentSet) {
						NSUndoManager undoManager = ((NSResponder)this).undoManager();
						documentData.setAllowsRedraw(true);
						undoManager.prepareWithInvocationTarget_Manual(documentData, new SEL("setAllowsRedraw:"), new object[] { true });
						undoManager.setActionName(Methods_NS.NSLocalizedStringFromTable((NSString)"Set Wireframe Color", Constants_DI.UndoStrings, null));
					}
				}
			}
			return null;
		}

		public void adjustStroke(bool strokeFlag, DesignerGraphic graphic)
		{
			bool oldStrokeState = graphic.drawsStroke();
			graphic.setDrawsStroke(strokeFlag);
			graphic.didChange();
			documentData().setAllowsRedraw(true);
			((NSResponder)this).undoManager().prepareWithInvocationTarget(this, new object[] { oldStrokeState, graphic });
		}

		public IBAction lineCheckboxAction(NSObject sender)
		{
			if (documentController() != null) {
				Vector selectedGraphics = this.selectedGraphics();
				int count = selectedGraphics.count();
				bool strokeGraphic = (eButtonStates)sender.call(new SEL("state"), new object[0]) != eButtonStates.NSOffState;
				if (count > 0) {
					while (count-- > 0) {
						DesignerGraphic graphic = (DesignerGraphic)selectedGraphics.objectAtIndex(count);
						// A graphic with no stroke color gets black before its outline is turned
						// on.
						if (strokeGraphic && graphic.strokeColor() == null)
							graphic.setStrokeColor(NSColor.blackColor());
						adjustStroke(strokeGraphic, graphic);
					}
					((NSResponder)this).undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable((NSString)"Show Wireframe", Constants_DI.UndoStrings, null));
				}
			}
			return null;
		}

		public IBAction lineWidthSliderAction(NSObject sender)
		{
			if (documentController() != null) {
				Vector selectedGraphics = this.selectedGraphics();
				int count = selectedGraphics.count();
				// Slider values are applied unclamped and copied into the text field.
				double newWidth = (double)sender.call(new SEL("doubleValue"), new object[0]);
				if (count > 0) {
					while (count-- > 0)
						((DesignerGraphic)selectedGraphics.objectAtIndex(count)).setStrokeLineWidth(newWidth);
					lineWidthTextField.setDoubleValue(newWidth);
					((NSResponder)this).undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable((NSString)"Set Line Width", Constants_DI.UndoStrings, null));
				}
			}
			return null;
		}

		public IBAction lineWidthTextFieldAction(NSObject sender)
		{
			if (documentController() != null) {
				Vector selectedGraphics = this.selectedGraphics();
				int count = selectedGraphics.count();
				double newWidth = (double)sender.call(new SEL("doubleValue"), new object[0]);

				// Typed widths are clamped to 0.5–10: 12 becomes 10 and 0.2 becomes 0.5. The field
				// itself is not rewritten.
				newWidth = (newWidth < 0.5) ? 0.5 : ((newWidth > 10) ? 10 : newWidth);
				if (count > 0) {
					while (count-- > 0)
						((DesignerGraphic)selectedGraphics.objectAtIndex(count)).setStrokeLineWidth(newWidth);
					((NSResponder)this).undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable((NSString)"Set Line Width", Constants_DI.UndoStrings, null));
				}
			}
			return null;
		}

		public void adjustOpacity(double opacity, DesignerGraphic graphic)
		{
			// Undo is registered per graphic with its own previous opacity.
			double oldOpacity = graphic.opacity();
			graphic.setOpacity(opacity);
			graphic.didChange();
			((NSResponder)this).undoManager().prepareWithInvocationTarget(this, new object[] { oldOpacity, graphic });
		}

		public void adjustOpacity(double opacity)
		{
			if (documentController() != null) {
				Vector selectedGraphics = this.selectedGraphics();
				int count = selectedGraphics.count();
				if (count > 0)
					while (count-- > 0)
						adjustOpacity(opacity, (DesignerGraphic)selectedGraphics.objectAtIndex(count));
				((NSResponder)this).undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable((NSString)"Set Opacity", Constants_DI.UndoStrings, null));
			}
		}

		public IBAction objectTransparencySliderAction(NSObject sender)
		{
			double sliderOpacityValue = (double)sender.call(new SEL("doubleValue"), new object[0]);
			// The slider gives transparency in percent, so opacity is 1 - value/100, clamped to
			// 0–1. Example: 30 gives 0.7 and 120 gives 0 after clamping.
			double opacity = 1.0 - sliderOpacityValue / 100;
			opacity = (opacity < 0) ? 0 : ((opacity > 1) ? 1 : opacity);
			adjustOpacity(opacity);
			return null;
		}

		public IBAction objectTransparencyTextFieldAction(NSObject sender)
		{
			double sliderOpacityValue = (double)sender.call(new SEL("doubleValue"), new object[0]);
			// Same conversion and clamp as the slider.
			double opacity = 1 - sliderOpacityValue / 100;
			opacity = (opacity < 0) ? 0 : ((opacity > 1) ? 1 : opacity);
			adjustOpacity(opacity);
			return null;
		}

		public void adjustSelectability(bool selectabilityFlag)
		{
			Vector selectedGraphics = this.selectedGraphics();
			int count = selectedGraphics.count();
			if (count > 0) {
				while (count-- > 0)
					((DesignerGraphic)selectedGraphics.objectAtIndex(count)).setIsSelectable(selectabilityFlag);
				// After all graphics change, the view's frame is updated. Undo registers the
				// negated flag for the whole selection rather than each graphic's prior value.
				relevantView().updateFrame();
				((NSResponder)this).undoManager().prepareWithInvocationTarget(this, new object[] { !selectabilityFlag });
			}
		}

		public IBAction objectSelectabilityCheckboxAction(NSObject sender)
		{
			if (documentController() != null) {
				bool selectabilityFlag = (eButtonStates)sender.call(new SEL("state"), new object[0]) != eButtonStates.NSOffState;
				adjustSelectability(selectabilityFlag);
				((NSResponder)this).undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable((NSString)"Change Selectability", Constants_DI.UndoStrings, null));
			}
			return null;
		}

		public void adjustDeleteability(bool deleteabilityFlag)
		{
			Vector selectedGraphics = this.selectedGraphics();
			int count = selectedGraphics.count();
			if (count > 0) {
				while (count-- > 0)
					((DesignerGraphic)selectedGraphics.objectAtIndex(count)).setIsDeleteable(deleteabilityFlag);
				((NSResponder)this).undoManager().prepareWithInvocationTarget(this, new object[] { !deleteabilityFlag });
			}
		}

		public IBAction objectDeleteabilityCheckboxAction(NSObject sender)
		{
			if (documentController() != null) {
				// Only the on state counts here, so a mixed checkbox means false. The other
				// checkbox actions test for not-off, so mixed means true.
				bool deleteabilityFlag = (eButtonStates)sender.call(new SEL("state"), new object[0]) == eButtonStates.NSOnState;
				adjustDeleteability(deleteabilityFlag);
				((NSResponder)this).undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable((NSString)"Change Deleteability", Constants_DI.UndoStrings, null));
			}
			return null;
		}

		public void adjustShowsObject(bool visibilityFlag)
		{
			Vector selectedGraphics = this.selectedGraphics();
			int count = selectedGraphics.count();
			if (count > 0) {
				while (count-- > 0) {
					DesignerGraphic graphic = (DesignerGraphic)selectedGraphics.objectAtIndex(count);
					// Each graphic gets willChange and didChange around the visibility change,
					// with its 2D bounds flagged for update.
					graphic.willChange();
					graphic.setIsVisible(visibilityFlag);
					graphic.set2DBoundsNeedUpdating(true, true, true);
					graphic.didChange();
				}
				// Hiding also affects the BOM, so it is redrawn before the view's frame is
				// updated.
				documentData().redrawBOMShowingCuttingDiagram(viewingData().showsCuttingDiagram());
				relevantView().updateFrame();
				((NSResponder)this).undoManager().prepareWithInvocationTarget(this, new object[] { !visibilityFlag });
			}
		}

		public IBAction showsObjectCheckboxAction(NSObject sender)
		{
			if (documentController() != null) {
				bool visibilityFlag = (eButtonStates)sender.call(new SEL("state"), new object[0]) != eButtonStates.NSOffState;
				adjustShowsObject(visibilityFlag);
				((NSResponder)this).undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable((NSString)"Change Visibility", Constants_DI.UndoStrings, null));
			}
			return null;
		}

		public void adjustShowsContainedObjects(bool visibilityFlag)
		{
			Vector selectedGraphics = this.selectedGraphics();
			int count = selectedGraphics.count();
			if (count > 0) {
				while (count-- > 0) {
					DesignerGraphic graphic = (DesignerGraphic)selectedGraphics.objectAtIndex(count);
					// Only groups change. The contained-names variant below does not update the
					// view frame; the contained-dimensions one does.
					if (graphic.isGroup()) {
						DesignerGroup group = (DesignerGroup)graphic;
						group.willChange();
						group.setShowsContainedObjects(visibilityFlag);
						group.set2DBoundsNeedUpdating(true, true, true);
						group.didChange();
					}
				}
				relevantView().updateFrame();
				((NSResponder)this).undoManager().prepareWithInvocationTarget(this, new object[] { !visibilityFlag });
			}
		}

		public IBAction showsContainedObjectsCheckboxAction(NSObject sender)
		{
			if (documentController() != null) {
				bool visibilityFlag = (eButtonStates)sender.call(new SEL("state"), new object[0]) != eButtonStates.NSOffState;
				adjustShowsContainedObjects(visibilityFlag);
				((NSResponder)this).undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable((NSString)"Change Visibility of Contained Objects", Constants_DI.UndoStrings, null));
			}
			return null;
		}

		public void adjustShowsContainedNames(bool visibilityFlag)
		{
			Vector selectedGraphics = this.selectedGraphics();
			int count = selectedGraphics.count();
			if (count > 0) {
				while (count-- > 0) {
					DesignerGraphic graphic = (DesignerGraphic)selectedGraphics.objectAtIndex(count);
					if (graphic.isGroup()) {
						DesignerGroup group = (DesignerGroup)graphic;
						group.willChange();
						group.setShowsContainedNames(visibilityFlag);
						group.set2DBoundsNeedUpdating(true, true, true);
						group.didChange();
					}
				}
				((NSResponder)this).undoManager().prepareWithInvocationTarget(this, new object[] { !visibilityFlag });
			}
		}

		public IBAction showsContainedNamesCheckboxAction(NSObject sender)
		{
			if (documentController() != null) {
				bool visibilityFlag = (eButtonStates)sender.call(new SEL("state"), new object[0]) != eButtonStates.NSOffState;
				adjustShowsContainedNames(visibilityFlag);
				((NSResponder)this).undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable((NSString)"Change Visibility of Names of Contained Objects", Constants_DI.UndoStrings, null));
			}
			return null;
		}

		public void adjustShowsContainedDimensions(bool visibilityFlag)
		{
			Vector selectedGraphics = this.selectedGraphics();
			int count = selectedGraphics.count();
			if (count > 0) {
				while (count-- > 0) {
					DesignerGraphic graphic = (DesignerGraphic)selectedGraphics.objectAtIndex(count);
					if (graphic.isGroup()) {
						DesignerGroup group = (DesignerGroup)graphic;
						group.willChange();
						group.setShowsContainedDimensions(visibilityFlag);
						group.set2DBoundsNeedUpdating(true, true, true);
						group.didChange();
					}
				}
				relevantView().updateFrame();
				((NSResponder)this).undoManager().prepareWithInvocationTarget(this, new object[] { !visibilityFlag });
			}
		}

		public IBAction showsContainedDimensionsCheckboxAction(NSObject sender)
		{
			if (documentController() != null) {
				bool visibilityFlag = (eButtonStates)sender.call(new SEL("state"), new object[0]) != eButtonStates.NSOffState;
				adjustShowsContainedDimensions(visibilityFlag);
				if (((NSResponder)this).undoManager() != null)
					((NSResponder)this).undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable((NSString)"Change Visibility of Dimensions of Contained Objects", Constants_DI.UndoStrings, null));
			}
			return null;
		}

		public bool showsAllDimensions()
		{
			// Both report false when no document is current.
			return documentController() != null && viewingData().showsDimensions();
		}

		public bool showsHiddenDimensions()
		{
			return documentController() != null && viewingData().showsHiddenDimensions();
		}

		public void setShowsDimensions(bool visible)
		{
			int graphicsCount = 0;
			NSUndoManager undoManager = ((NSResponder)this).undoManager();
			Vector selectedGraphics = this.selectedGraphics();
			if (selectedGraphics != null)
				graphicsCount = selectedGraphics.count();
			if (graphicsCount > 0) {
				while (graphicsCount-- > 0) {
					DesignerGraphic graphic = (DesignerGraphic)selectedGraphics.objectAtIndex(graphicsCount);
					// Each graphic changes between willChange and didChange. Redraw and undo
					// happen only if at least one graphic was selected.
					graphic.willChange();
					graphic.setShowsDimensions(visible);
					graphic.set2DBoundsNeedUpdating(true, true, true);
					graphic.didChange();
				}
				if (documentData() != null)
					documentData().setAllowsRedraw(true);
				if (undoManager != null) {
					undoManager.prepareWithInvocationTarget(this, new object[] { !visible });
					undoManager.setActionName(Methods_NS.NSLocalizedStringFromTable((NSString)"Set Shows Dimensions", Constants_DI.UndoStrings, null));
				}
			}
		}

		public IBAction showsDimensionsCheckboxAction(NSObject sender)
		{
			setShowsDimensions((eButtonStates)sender.call(new SEL("state"), new object[0]) != eButtonStates.NSOffState);
			return null;
		}

		public virtual bool validateRepeaterMenuItem(SEL action)
		{
			Vector selectedGraphics = this.selectedGraphics();
			// objectAtIndex(0) is read only when the selection is non-null and non-empty.
			DesignerGraphic graphic = selectedGraphics != null && selectedGraphics.count() > 0 ? (DesignerGraphic)selectedGraphics.objectAtIndex(0) : null;
			int graphicsCount = selectedGraphics != null ? selectedGraphics.count() : 0;
			// Compares by reference with the document data's document object.
			bool graphicIsRoot = graphic != null ? ReferenceEquals(graphic, ((DesignerDocument)document()).documentData().documentObject()) : false;
			// Valid only for exactly one graphic that is not the document object and not a group,
			// with no repeater in the selection and no cutting diagram. repeater() also records a
			// preferred repeater as a side effect.
			bool validMenuItem = (repeater() == null) && !graphicIsRoot && (graphicsCount == 1) &&
				graphic != null && !graphic.isGroup() && !relevantView().isCuttingDiagram();
			return validMenuItem;
		}

		public NSRect windowWillUseStandardFrame(NSWindow window, NSRect defaultFrame)
		{
			return _applicationController.standardFrameForWindow(window);
		}

		public override bool validateMenuItem(NSMenuItem item)
		{
			Vector selected = selectedGraphics();
			int graphicsCount = selected != null ? selected.count() : 0;
			SEL action = item.action();
			// Selectors in this group need at least one selected graphic.
			if ((action == new SEL("deselectAll:")) || (action == new SEL("alignToGridButtonAction:"))
				|| (action == new SEL("objectRotationButtonAction:")) || (action == new SEL("makeWidthEqualsHeightButtonAction:"))
				|| (action == new SEL("centerSelectedObjectsButtonAction:")))
				return graphicsCount > 0;
			else if (action == new SEL("ungroupObjectsAction:"))
				return relevantViewManager() != null ? relevantViewManager().atLeastOneGroupIsSelected() : false;
			else if ((action == new SEL("groupObjectsAction:")) || (action == new SEL("alignTopEdgesMenuAction:")) || (action == new SEL("alignLeftEdgesMenuAction:"))
				|| (action == new SEL("alignRightEdgesMenuAction:")) || (action == new SEL("alignBottomEdgesMenuAction:"))
				|| (action == new SEL("makeEqualWidthsButtonAction:")) || (action == new SEL("makeEqualHeightsButtonAction:"))
				|| (action == new SEL("alignVerticalCentersButtonAction:")) || (action == new SEL("alignHorizontalCentersButtonAction:")))
				return graphicsCount > 1;
			else if ((action == new SEL("addAuthoredAttributeButtonAction:"))
				&& !item.title().hasSuffix(Constants_DI.DesignerDocumentKey)) {
				// Applies only when the item's title does not end with the document key. It then
				// needs at least one selected graphic or attribute.
				Vector selectedAttributes = this.selectedAttributes();
				int attributesCount = selectedAttributes != null ? selectedAttributes.count() : 0;
				return (graphicsCount > 0) || (attributesCount > 0);
			}
			// Any action not listed above is always enabled.
			return true;
		}

		public void setupNotifications()
		{
			NSNotificationCenter center = NSNotificationCenter.defaultCenter();
			// Each observer uses a null object, so it hears the notification from any sender.
			// dealloc removes them all.
			center.addObserver(this, new NotificationEvent(documentWindowChanged), Constants_NS.NSWindowDidBecomeMainNotification, null);
			center.addObserver(this, new NotificationEvent(documentWindowResigned), Constants_NS.NSWindowDidResignMainNotification, null);
			center.addObserver(this, new NotificationEvent(graphicChanged), Constants_DI.DesignerGraphicDidChange, null);
			center.addObserver(this, new NotificationEvent(selectionChanged), Constants_DI.DesignerSelectionDidChange, null);
			center.addObserver(this, new NotificationEvent(updateObjectData), Constants_DI.DesignerObjectDidChange, null);
			center.addObserver(this, new NotificationEvent(updateRepeatData), Constants_DI.DesignerRepeaterDidChange, null);
			center.addObserver(this, new NotificationEvent(updateAttributeData), Constants_DI.DesignerAttributeDidChange, null);
			center.addObserver(this, new NotificationEvent(updateAllData), Constants_DI.DesignerUpdateAllInspectors, null);
		}

		public virtual void setupTabViews()
		{
			// Removes the group and rotate tabs; the method is virtual, so a subclass can override
			// it.
			inspectorTabView.removeTabViewItem(tabForGroup);
			inspectorTabView.removeTabViewItem(tabForRotate);
		}

		public override void windowDidLoad()
		{
			base.windowDidLoad();
			// Runs after the nib loads. It sets delegates, registers notifications, trims tabs,
			// configures the object and attribute tabs, sets the cursor and then the tab layout,
			// which depends on the stored position.
			dimensionsView.setDelegate(dimensionsController);
			setupNotifications();
			inspectorTabView.setDelegate(this);
			setupTabViews();
			setupObjectTab();
			setupAttributeTab();
			updateToolCursor(null);
			updateTabViewType();
		}

		public override void windowDidResize(NSNotification notification)
		{
			NSWindow window = this.window();
			// Snaps the window first. Position 'C' re-tiles around it and 'B' adjusts the banners'
			// child windows; other positions only snap.
			_applicationController.snapWindow(window, false);
			switch (position()) {
				case 'C':
					_applicationController.tileWindowsForWindow(window, true);
					break;
				case 'B':
					_banners.adjustChildWindows(null);
					break;
			}
		}

		public void readjustWindowWasAtLeft(bool wasAtLeft)
		{
			// Only in position 'R', and only when the banners window and the inspector occupy
			// equal screen rectangles.
			if (position() == 'R') {
				NSRect bannersRect = _applicationController.screenRectFor(_banners);
				NSRect inspectorsRect = _applicationController.screenRectFor(this);
				if (Methods_NS.NSEqualRects(bannersRect, inspectorsRect))
					_applicationController.moveInspectorToTheRight(wasAtLeft);
			}
		}

		public void afterTheMove(NSNumber wasAtLeft)
		{
			_banners.adjustChildWindows(null);
			readjustWindowWasAtLeft(wasAtLeft.boolValue());
			// Balances the retain taken in windowDidMove before the delayed call.
			wasAtLeft.release();
		}

		public void windowDidMove(NSNotification notification)
		{
			NSWindow window = this.window();
			char position = this.position();
			// wasAtLeft is true for positions 'C' and 'B'.
			bool wasAtLeft = (position == 'C') || (position == 'B');
			// Retained so the number survives until afterTheMove runs and releases it.
			NSNumber wasAtLeftObject = (NSNumber)NSNumber.numberWithBool(wasAtLeft).retain();
			_applicationController.tileWindowsForWindow(window, false);
			_applicationController.snapWindow(window, true);
			// The follow-up runs 0.2 seconds later, after tiling and snapping are done.
			if (wasAtLeft || position == 'B')
				performSelector(new SEL("afterTheMove:"), wasAtLeftObject, (NSTimeInterval)0.2f);
		}

		public override void setPosition(char position)
		{
			base.setPosition(position);
			// Every position change made through this override is stored as the preferred window
			// arrangement.
			DesignerPreferences.sharedPreferences().setWindowArrangement(position);
		}

		public void redrawCurrentInspector()
		{
			NSString tabIdentifier = (NSString)inspectorTabView.selectedTabViewItem().identifier();
			updateCommonArea();
			// Each tab updater runs only when its flag is set and its tab is the visible one.
			// Flags for hidden tabs wait until the tab is selected.
			if (_icFlags.needsUpdateForLibrary && tabIdentifier.isEqualToString(Constants_DI.DesignerLibraryKey))
				updateLibraryTab();
			if (_icFlags.needsUpdateForColors && tabIdentifier.isEqualToString(Constants_DI.DesignerColorsKey))
				updateColorsTab();
			if (_icFlags.needsUpdateForRotate && tabIdentifier.isEqualToString(Constants_DI.DesignerRotateKey))
				updateRotateTab();
			if (_icFlags.needsUpdateForLayout && tabIdentifier.isEqualToString(Constants_DI.DesignerLayoutKey))
				updateLayoutTab();
			if (_icFlags.needsUpdateForRepeat && tabIdentifier.isEqualToString(Constants_DI.DesignerRepeatKey))
				updateRepeatTab();
			if (_icFlags.needsUpdateForObjects && tabIdentifier.isEqualToString(Constants_DI.DesignerObjectKey))
				updateObjectTab();
			if (_icFlags.needsUpdateForAttributes && tabIdentifier.isEqualToString(Constants_DI.DesignerAttributeKey))
				updateAttributeTab();
		}
	}
}
