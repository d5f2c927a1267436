/*
 * Drives an inspector pane for a repeater. updateView reads the inspector's current repeater and
 * selection and pushes their state into the outlet controls, enabling, setting or clearing each
 * one. It ends by calling updateSpacingsTable, which also stores the repeater as the table's data
 * repository. Most control actions check for a document controller and pass the control's value to
 * an update method. That method reads the old value, applies the new one, refreshes the view and
 * registers the old value with the document's undo manager, and the action then names the undo
 * step. convertGraphic wraps the selected graphic in a new repeater, and
 * restoreOriginalFromRepeaterAtPath turns a repeater back into its graphic. Each registers the
 * other direction as its undo and finds objects by fully qualified path. As table data source the
 * class lists spacing values per axis.
 */
using NETSTEP;
using NextStep;
using System;
using TelnoNo.Unmanaged.NSKit.API;
using TelnoNo.Unmanaged.WebKit.API;
using NextStep.Definitions;
using PlugIns;


namespace TelnoNo.DataModel
{
	/// <summary>
	/// Inspector controller for repeaters. It reuses the dimensions table of its base class to show
	/// spacing attributes, one column per repeat axis.
	/// </summary>
	public class DesignerRepeatController : DesignerDimensionsController, INSTableDataSource
	{
		public NSButton orientOnCenterlineCheckbox;
		public NSButton extraSpaceAtStartCheckbox;
		public NSButton extraSpaceAtEndCheckbox;
		public NSButton restoreOriginalButton;
		public NSButton selectRepeaterButton;
		public NSButton hasPartialsCheckbox;
		public NSButton createColumnButton;
		public NSButton createStairsButton;
		public NSButton createTilesButton;
		public NSButton lockCountCheckbox;
		public NSButton selectModelButton;
		public NSButton createRowButton;
		public NSMatrix spacingTypeMatrix;
		public NSSlider countSlider;
		public NSStepper countStepper;
		public NSStepper skipsLastFewStepper;
		public NSStepper skipsFirstFewStepper;
		public NSStepper maximumRepetitionsStepper;
		/// <summary>
		/// Column whose header shows the name of the repeater's first axis, as chosen by
		/// axisOfRepeater for the required identifier.
		/// </summary>
		public NSTableColumn requiredTableColumn;
		/// <summary>
		/// Column for the second axis. updateSpacingsTable detaches it from the table when there is
		/// no second axis and attaches it again when one appears.
		/// </summary>
		public NSTableColumn optionalTableColumn;
		public NSTextField gapTextField;
		public NSTextField nameTextField;
		public NSTextField countTextField;
		public NSTextField skipsLastFewTextField;
		public NSTextField skipsFirstFewTextField;
		public NSTextField maximumRepetitionsTextField;
		public NSTextField selectedObjectNameTextField;

		/// <summary>
		/// Overridden with an empty body, so no lock column header is set up for this table.
		/// </summary>
		public override void setupLockColumnHeader()
		{
		}

		public override void awakeFromNib()
		{
			base.awakeFromNib();
			((NSObject) this.optionalTableColumn).retain();
		}

		/// <summary>
		/// Maps a table column identifier to an axis index of the repeater, or -1 if there is no
		/// repeater or the identifier is neither the required nor the optional one.
		/// </summary>
		public virtual int axisOfRepeater(DesignerRepeater repeater, NSString identifier)
		{
			int axis = -1;
			if ((bool)(NSObject) repeater)
			{
				
				int columnAxis = repeater.columnAxis();
				int rowAxis = repeater.rowAxis();
				// True when the repeater has no row axis. In that case the required column takes
				// the column axis and the optional column gets -1. Example: columnAxis 0, rowAxis
				// -1 gives required 0 and optional -1; columnAxis 0, rowAxis 1 gives required 1
				// and optional 0.
				bool rowAxisActive = rowAxis == -1;
				if (identifier.isEqualToString((NSObject) Constants_DI.RequiredIdentifier))
					axis = rowAxisActive ? columnAxis : rowAxis;
				else if (identifier.isEqualToString((NSObject) Constants_DI.OptionalIdentifier))
					axis = rowAxisActive ? rowAxis : columnAxis;
			}
			return axis;
		}

		/// <summary>
		/// Rebuilds the spacing table for the current repeater. It sets the data repository that
		/// the table callbacks below read, shows or hides the optional column, relabels both
		/// headers from the axis names, and reloads.
		/// </summary>
		public virtual void updateSpacingsTable()
		{
			DesignerRepeater repeater = this._inspector.repeater();
			Vector vector = ThreeDSize.names();
			int num1 = axisOfRepeater(repeater, Constants_DI.RequiredIdentifier);
			int num2 = axisOfRepeater(repeater, Constants_DI.OptionalIdentifier);
			bool flag1 = num1 != -1;
			bool flag2 = num2 != -1;
			// Checks whether the optional column is currently in the table, so it is never removed
			// twice or added twice.
			bool flag3 = this.dimensionsView.columnWithIdentifier((NSObject) Constants_DI.OptionalIdentifier) != -1;
			// Set before any reload so that numberOfRowsInTableView and the cell callbacks see the
			// current repeater, or null when none is selected.
			setDataRepository(repeater);
			// Without a repeater or without a second axis, the optional column is taken out and
			// the last column widened to fill the space.
			if (!(bool)(NSObject) repeater || !flag2)
			{
				if (flag3)
				{
					this.dimensionsView.removeTableColumn(this.optionalTableColumn);
					this.dimensionsView.sizeLastColumnToFit();
				}
			}
			else if (!flag3)
			{
				this.dimensionsView.addTableColumn(this.optionalTableColumn);
				this.dimensionsView.sizeToFit();
			}
			// Axis -1 yields an empty header instead of indexing the name vector with -1.
			this.requiredTableColumn.headerCell().setStringValue(!flag1 ? Constants_DI.EmptyString : (NSString) (object) vector.objectAtIndex(num1));
			this.optionalTableColumn.headerCell().setStringValue(!flag2 ? Constants_DI.EmptyString : (NSString) (object) vector.objectAtIndex(num2));
			this.dimensionsView.reloadData();
			this.dimensionsView.setNeedsDisplay(true);
		}

		/// <summary>
		/// Shows the repeater's count either as its expression text or as its integer value,
		/// following the inspector's showsExpressions setting. It reads the repeater without a null
		/// check, so callers must have one; updateView calls it only in its repeater branch.
		/// </summary>
		public virtual void updateCountTextField()
		{
			DesignerRepeater repeater = this._inspector.repeater();
			// The count field is editable only while the count is locked. This is the opposite of
			// the slider, which updateView enables only while the count is unlocked.
			this.countTextField.setEditable(repeater.countIsLocked());
			if (this._inspector.showsExpressions())
				this.countTextField.setStringValue((string) repeater.count().expression());
			else
				this.countTextField.setIntValue(repeater.countValue());
		}

		/// <summary>
		/// Enables the four create actions only when there is no repeater and exactly one graphic
		/// is selected, that graphic is not the document's root object, and the view is not showing
		/// a cutting diagram. The restore action needs a repeater; every other item stays enabled.
		/// </summary>
		public override bool validateMenuItem(NSMenuItem item)
		{
			Vector vector1 = this._inspector.selectedGraphics();
			DesignerGraphic designerGraphic = (DesignerGraphic) null;
			int num1 = 0;
			bool flag1 = false;
			if (vector1 != null)
			{
				// The first selected graphic is the one checked against the document object; num1
				// carries the selection size for the single-selection test.
				designerGraphic = (DesignerGraphic) vector1.objectAtIndex(0);
				int num2 = vector1.count();
				num1 = num2;
			}
			if (designerGraphic != null)
				flag1 = designerGraphic == ((DesignerDocument) this._inspector.document()).documentData().documentObject();
			bool flag2 = !((Object) this._inspector.repeater() == null);
			SEL action = item.action();
			SEL sel1 = new SEL(@"repeaterCreateMenuAction:");
			// Covers both the generic menu action and the four button actions, so menu items bound
			// to either are validated alike.
			if (action == sel1 || action == new SEL(@"createRowButtonAction:") || (action == new SEL(@"createTilesButtonAction:") || action == new SEL(@"createColumnButtonAction:")) || action == new SEL(@"createStairsButtonAction:"))
				return !flag2 && designerGraphic != null && (!flag1 && num1 == 1) && !this._inspector.viewingData().showsCuttingDiagram();

			SEL sel2 = new SEL(@"repeaterRestoreMenuAction:");
			if (action == sel2)
				return flag2;

			return true;
		}

		/// <summary>
		/// Central refresh called after every change. It computes enablement flags from the
		/// inspector's repeater and selection and either clears the pane or loads every control
		/// from the repeater. The spacing table is rebuilt last in both cases.
		/// </summary>
		public override void updateView()
		{
			DesignerRepeater repeater = this._inspector.repeater();
			Vector graphics = this._inspector.selectedGraphics();
			int num1 = graphics != null ? graphics.count() : 0;
			bool flag1 = num1 == 1;
			// With no selection vector this counts as selecting the document object, which keeps
			// the create buttons disabled. Otherwise it compares the first selected graphic with
			// the document's root object, or with null when there is no document.
			bool flag2 = graphics != null ? graphics.objectAtIndex(0) == (NSObject)((bool)(NSObject)this._inspector.document() ? ((DesignerDocument)(NSObject) this._inspector.document()).documentData().documentObject() : (DesignerGroup) null) : true;
			bool flag3 = !((Object) this._inspector.documentController() == null);
			bool flag4 = num1 != 0;
			// Editing controls need both a document controller and a repeater.
			bool flag5 = flag3 && (Object) repeater != null;
			// Create buttons need exactly one selected graphic, a document controller, no existing
			// repeater, a selection other than the root object, and a relevant view that is not a
			// cutting diagram. This matches the menu validation above.
			bool flag6 = flag1 && flag3 && (!flag5 && !flag2 && !this._inspector.relevantView().isCuttingDiagram());
			this.countTextField.setEnabled(flag5);
			this.lockCountCheckbox.setEnabled(flag5);
			this.skipsLastFewStepper.setEnabled(flag5);
			this.skipsFirstFewStepper.setEnabled(flag5);
			this.restoreOriginalButton.setEnabled(flag5);
			this.skipsLastFewTextField.setEnabled(flag5);
			this.skipsFirstFewTextField.setEnabled(flag5);
			// The orient-on-centerline checkbox is disabled in every state; only its checked state
			// is kept in sync.
			this.orientOnCenterlineCheckbox.setEnabled(false);
			this.createStairsButton.setEnabled(flag6);
			this.createColumnButton.setEnabled(flag6);
			this.createTilesButton.setEnabled(flag6);
			this.createRowButton.setEnabled(flag6);
			// The create buttons' on/off state follows the same flag as their enablement.
			this.createStairsButton.setState(flag6);
			this.createColumnButton.setState(flag6);
			this.createTilesButton.setState(flag6);
			this.createRowButton.setState(flag6);
			// No repeater to show: everything that depends on one is disabled and its text
			// emptied, so no values from a previous repeater remain visible.
			if (!flag5)
			{
				this.lockCountCheckbox.setState(eButtonStates.eButtonStateOff);
				this.orientOnCenterlineCheckbox.setState(eButtonStates.eButtonStateOff);
				this.countStepper.setEnabled(false);
				this.gapTextField.setEnabled(false);
				this.spacingTypeMatrix.setEnabled(false);
				this.selectModelButton.setEnabled(false);
				this.hasPartialsCheckbox.setEnabled(false);
				this.selectRepeaterButton.setEnabled(false);
				this.extraSpaceAtEndCheckbox.setEnabled(false);
				this.extraSpaceAtStartCheckbox.setEnabled(false);
				this.maximumRepetitionsStepper.setEnabled(false);
				this.maximumRepetitionsTextField.setEnabled(false);
				this.countTextField.setEnabled(false);
				this.gapTextField.setStringValue((string)Constants_DI.EmptyString);
				this.nameTextField.setStringValue((string)Constants_DI.EmptyString);
				this.countTextField.setStringValue((string)Constants_DI.EmptyString);
				this.skipsLastFewTextField.setStringValue((string)Constants_DI.EmptyString);
				this.skipsFirstFewTextField.setStringValue((string)Constants_DI.EmptyString);
				this.selectedObjectNameTextField.setStringValue((string)Constants_DI.EmptyString);
				this.maximumRepetitionsTextField.setStringValue((string)Constants_DI.EmptyString);
			}
			else
			{
				DesignerGroup parent = (DesignerGroup) repeater.parent();
				int num2 = repeater.highRepetitions();
				int num3 = repeater.lowRepetitions();
				int num4 = repeater.countValue();
				int num5 = repeater.skipsLastFew();
				int num6 = repeater.skipsFirstFew();
				int num7 = repeater.maximumRepetitions();
				char c = repeater.spacingType();
				// True when the parent group holds more than one repeater. This drives the sibling
				// behaviour of the select-repeater button.
				bool flag7 = (bool) (NSObject) parent ? parent.repeaters().count() > 1 : false;
				bool flag8 = repeater.firstRepeat().isGroup();
				// True when the repeater itself is the inspector's selected graphic.
				bool flag9 = flag4 && repeater.isEqualTo((NSObject) this._inspector.selectedGraphic());
				// Partials apply only when the spacing type is not 'r' and the first repeat is not
				// a group. When they do not apply, the checkbox is shown off even if the repeater
				// has partials set.
				bool flag10 = c != 'r' && !flag8;
				// indexOfObject returns int.MaxValue when the object is absent. flag11 is
				// therefore true when the model (the first repeat) is part of the selection.
				bool flag11 = graphics.indexOfObject((NSObject) repeater.firstRepeat()) != int.MaxValue;
				bool hasPartials = repeater.hasPartials();
				bool flag12 = repeater.countIsLocked();
				this.orientOnCenterlineCheckbox.setState(repeater.orientOnCenterline() ? eButtonStates.eButtonStateOn : eButtonStates.eButtonStateOff);
				this.lockCountCheckbox.setState(flag12 ? eButtonStates.eButtonStateOn : eButtonStates.eButtonStateOff);

				NSButton hasPartialsCheckbox = this.hasPartialsCheckbox;
                eButtonStates state0_2 = eButtonStates.eButtonStateOff;
                if (flag10 && hasPartials) state0_2 = eButtonStates.eButtonStateOn;
                hasPartialsCheckbox.setState(state0_2);

				this.hasPartialsCheckbox.setEnabled(flag10);
				this.extraSpaceAtStartCheckbox.setEnabled(false);
				this.extraSpaceAtEndCheckbox.setEnabled(false);
				// Locking the count freezes the spacing type, the slider and the maximum
				// repetitions, while the count stepper is enabled only when locked.
				this.spacingTypeMatrix.setEnabled(!flag12);
				this.spacingTypeMatrix.selectCellAtRow(repeater.rowForSpacingType(c), 0);
				// The gap field is editable only for spacing type 'g', but it always shows the gap
				// formatted in the inspector's units.
				this.gapTextField.setEnabled(c == 'g');
				this.gapTextField.setStringValue((string) repeater.gap().objectValueUsing(this._inspector.unitsManager()));
				// One tick per possible count between the low and high repetitions. Example: low 2
				// and high 6 give 6 - 2 + 1 = 5 ticks. The slider is disabled when low equals
				// high, leaving a single value.
				this.countSlider.setNumberOfTickMarks(num2 - num3 + 1);
				this.countSlider.setEnabled(num3 != num2 && !flag12);
				this.countSlider.setMinValue((double) num3);
				this.countSlider.setMaxValue((double) num2);
				this.countSlider.setIntValue(num4);
				this.countStepper.setEnabled(flag12);
				this.countStepper.setIntValue(num4);
				this.skipsLastFewStepper.setIntValue(num5);
				this.skipsFirstFewStepper.setIntValue(num6);
				this.skipsLastFewTextField.setIntValue(num5);
				this.skipsFirstFewTextField.setIntValue(num6);
				// Selecting the model is offered only when the model is not already selected.
				this.selectModelButton.setEnabled(!flag11);


				// Disabled only when the repeater itself is selected and has no siblings, because
				// the button would then select what is already selected.
				this.selectRepeaterButton.setEnabled(!flag9 || flag7);
				
				// The title matches selectRepeaterButtonAction: when siblings exist and the model
				// is not selected, that action jumps to the parent's next preferred repeater
				// instead of this one.
				this.selectRepeaterButton.setTitle((NSString) (!flag11 && flag7 ? @"Select Sibling" : @"Select Repeater"));
				
				this.selectedObjectNameTextField.setStringValue((string)(flag4 ? this._inspector.selectedGraphic().objectValue() : Constants_DI.EmptyString));
				this.maximumRepetitionsTextField.setEnabled(!flag12);
				this.maximumRepetitionsTextField.setIntValue(num7);
				this.maximumRepetitionsStepper.setEnabled(!flag12);
				this.maximumRepetitionsStepper.setIntValue(num7);
				this.nameTextField.setStringValue((string)repeater.objectValue());
				// Called last in this branch because it sets the count field's editability from
				// the lock state that was just shown.
				this.updateCountTextField();
			}
			// Runs in both branches so the table's data repository is reset to null when no
			// repeater is shown.
			this.updateSpacingsTable();
		}

		/// <summary>
		/// Wraps a graphic in a new repeater of the given type inside the graphic's parent group.
		/// It selects and names the repeater, resynchronizes the 2D view and cutting diagram,
		/// refreshes the pane and registers restoreOriginalFromRepeaterAtPath as the undo step.
		/// </summary>
		public virtual void convertGraphic(DesignerGraphic graphic, char repeaterType)
		{
			// A follower is replaced by the graphic it follows, so the repeater is always built
			// around the real graphic.
			if (graphic.isFollower())
				graphic = ((DesignerFollower) graphic).relevantGraphic();

			DesignerDocument document = graphic.document();
			DesignerDocumentData documentData = document.documentData();
			DesignerSelection designerSelection = documentData.selectedItems();
			DesignerDocumentWindowController documentWindowController = documentData.currentController();
			// Views are looked up only when a window controller exists; each later use is guarded
			// or tolerates null.
			Designer2DCuttingDiagram twoDcuttingDiagramView = (bool)(NSObject) documentWindowController ? documentWindowController.cuttingDiagramView() : (Designer2DCuttingDiagram) null;
			Designer2DView twoDview = (bool)(NSObject) documentWindowController ? documentWindowController.twoDView() : (Designer2DView) null;
			DesignerGroup rootObject = (bool)(NSObject) twoDview ? twoDview.rootObject() : (DesignerGroup) null;
			DesignerGroup parent = (DesignerGroup) graphic.parent();
			DesignerRepeater repeater = (bool)(NSObject) parent ? parent.addRepeaterFor(graphic, repeaterType, this._inspector.relevantView()) : (DesignerRepeater) null;
			DesignerFollower designerFollower = (bool)(NSObject) repeater ? (DesignerFollower) repeater.follower() : (DesignerFollower) null;
			// The follower's cutting-diagram rectangle is saved before it is zeroed below, so it
			// can be put back after the first synchronization. Without a follower an empty
			// rectangle is kept.
			DPRect dpRect;
			if (!(bool)(NSObject) designerFollower)
			{
				dpRect = new DPRect();
			}
			else
				dpRect = designerFollower.bounds2DInView(twoDcuttingDiagramView);
			DPRect rect = dpRect;
			designerSelection.deselectAll();
			designerSelection.select((DesignerGraphic) repeater);
			if ((bool)(NSObject) repeater)
				repeater.setObjectValue(documentData.nextObjectIdentifier());
			// The follower is synchronized twice: first with a zero rectangle, then again after
			// its saved rectangle is restored. The saved rect must be read before this zeroing, or
			// the restore would put back zero.
			if ((bool)(NSObject) designerFollower)
				designerFollower.set2DBounds_inView(Constants_DI.DPZeroRect, twoDcuttingDiagramView);
			documentData.synchronizeAllWith((DesignerGraphic) repeater, rootObject, false);
			if ((bool)(NSObject) designerFollower)
				designerFollower.set2DBounds_inView(rect, twoDcuttingDiagramView);
			documentData.synchronizeAllWith((DesignerGraphic) repeater, rootObject, false);
			// Followers also live in the cutting diagram, so that tree is synchronized separately
			// when it exists.
			if (twoDcuttingDiagramView != null)
				documentData.synchronizeAllWith(designerFollower, twoDcuttingDiagramView.rootObject(), false);
			if ((bool)(NSObject) repeater)
				repeater.updateForChanges();
			this.updateView();
			if ((bool)(NSObject) repeater)
				document.undoManager().prepareWithInvocationTarget_Manual(this, new SEL(@"restoreOriginalFromRepeaterAtPath:"), (object) repeater.fullyQualifiedName());
		}

		/// <summary>
		/// Entry point for the create buttons. It returns without effect when there is no document
		/// controller, converts the selected graphic, then names the undo step that convertGraphic
		/// registered.
		/// </summary>
		public virtual void addRepeaterOfType(char repeaterType)
		{
			if (!(bool) (NSObject) this._inspector.documentController())
				return;
			DesignerDocument document = (DesignerDocument) this._inspector.document();
			this.convertGraphic(this._inspector.selectedGraphic(), repeaterType);
			document.undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable(@"Repeat Selected Object", Constants_DI.UndoStrings));
		}

		public virtual IBAction createRowButtonAction(NSObject sender)
		{
			// Each create action differs only in the type character it passes: 'R', 'T', 'C' or
			// 'S'.
			this.addRepeaterOfType('R');
			return (IBAction) null;
		}

		public virtual IBAction createTilesButtonAction(NSObject sender)
		{
			this.addRepeaterOfType('T');
			return (IBAction) null;
		}

		public virtual IBAction createColumnButtonAction(NSObject sender)
		{
			this.addRepeaterOfType('C');
			return (IBAction) null;
		}

		public virtual IBAction createStairsButtonAction(NSObject sender)
		{
			this.addRepeaterOfType('S');
			return (IBAction) null;
		}

		/// <summary>
		/// Routes the shared menu action by the item's title text. A title matching none of the
		/// four strings does nothing.
		/// </summary>
		public virtual IBAction repeaterCreateMenuAction(NSObject sender)
		{
			NSString nsString = (NSString) sender.call(new SEL("title"));
			if (nsString.isEqualToString("Create Row"))
				this.createRowButtonAction(sender);
			else if (nsString.isEqualToString("Create Tiles"))
				this.createTilesButtonAction(sender);
			else if (nsString.isEqualToString("Create Column"))
				this.createColumnButtonAction(sender);
			else if (nsString.isEqualToString("Create Stairs"))
				this.createStairsButtonAction(sender);
			return (IBAction) null;
		}

		/// <summary>
		/// Undo counterpart of restoreOriginalFromRepeaterAtPath. It rebuilds the repeater from its
		/// flattened dictionary, puts it back at the recorded index in the group found by path,
		/// realigns and resynchronizes its follower, and registers a restore again so the two steps
		/// alternate on undo and redo.
		/// </summary>
		public virtual DesignerRepeater replaceOriginalGraphicInGroupAtPath(NSString path, int index, NSMutableDictionary dict)
		{
			DesignerDocument document = (DesignerDocument) this._inspector.document();
			DesignerDocumentData documentData = document.documentData();
			DesignerSelection designerSelection = documentData.selectedItems();
			DesignerDocumentWindowController documentWindowController = documentData.currentController();
			// Unlike convertGraphic, this method uses the window controller and both views without
			// null checks, so it expects a document window to be open.
			Designer2DCuttingDiagram twoDcuttingDiagramView = documentWindowController.cuttingDiagramView();
			Designer2DView twoDview = documentWindowController.twoDView();
			// The group is located by path because the object that existed when the undo was
			// registered may since have been replaced.
			DesignerGroup designerGroup1 = (DesignerGroup) documentData.documentObject().graphicForPath(path);
			// The flattened dictionary holds exactly one graphic, the repeater, so element 0 is
			// taken.
			DesignerRepeater repeater = (DesignerRepeater) DesignerGroup.unflattenGraphics(dict, document).objectAtIndex(0);
			DesignerFollower follower = (DesignerFollower) repeater.follower();
			DPRect bounds2Dview = repeater.bounds2DInView(twoDview);
			designerSelection.deselectAll();
			designerSelection.select((DesignerGraphic) repeater);
			if (designerGroup1 != null)
				designerGroup1.replaceGraphicAtIndex(index, (DesignerGraphic) repeater, (Designer2DView) twoDview, false);
			documentData.setParent((DesignerGroup) null, true);
			// The follower is moved to the origin of the repeater's rectangle in the 2D view
			// before both trees are synchronized.
			follower.moveTo2D(bounds2Dview.origin, twoDcuttingDiagramView);
			documentData.synchronizeAllWith((DesignerGraphic) repeater, twoDview.rootObject(), false);
			documentData.synchronizeAllWith((DesignerGraphic) follower, twoDcuttingDiagramView.rootObject(), false);
			repeater.updateForChanges();
			this.updateView();
			documentData.invalidateGraphic((DesignerGraphic) designerGroup1);
			document.undoManager().prepareWithInvocationTarget_Manual(this, new SEL(@"restoreOriginalFromRepeaterAtPath:"), (object) repeater.fullyQualifiedName());
			return repeater;
		}

		/// <summary>
		/// Turns the repeater at the given path back into its original graphic. It records the
		/// parent and index, flattens the repeater for undo, deletes it through the parent, and
		/// selects and resynchronizes the returned graphic the same way convertGraphic does.
		/// </summary>
		public virtual DesignerGraphic restoreOriginalFromRepeaterAtPath(NSString path)
		{
			DesignerDocument document = (DesignerDocument) this._inspector.document();
			DesignerDocumentData documentData = document.documentData();
			DesignerSelection designerSelection = documentData.selectedItems();
			DesignerDocumentWindowController documentWindowController = documentData.currentController();
			Designer2DCuttingDiagram twoDcuttingDiagramView = (bool)(NSObject) documentWindowController ? documentWindowController.cuttingDiagramView() : (Designer2DCuttingDiagram) null;
			Designer2DView twoDview = (bool)(NSObject) documentWindowController ? documentWindowController.twoDView() : (Designer2DView) null;
			DesignerGroup designerGroup = twoDview != null ? twoDview.rootObject() : (DesignerGroup) null;
			DesignerRepeater repeater = (DesignerRepeater) documentData.documentObject().graphicForPath(path);
			DesignerGroup parent = (bool)(NSObject) repeater ? (DesignerGroup) repeater.parent() : (DesignerGroup) null;
			// The repeater's position among its parent's graphics is stored for undo; 0 is used
			// without a parent, in which case no undo is registered.
			int index = (bool)(NSObject) parent ? parent.graphics().indexOfObjectIdenticalTo((NSObject) repeater) : 0;
			// The repeater is flattened before deleteRepeater runs, so the dictionary captures it
			// intact for replaceOriginalGraphicInGroupAtPath to rebuild.
			NSMutableDictionary dict = DesignerGroup.flattenGraphics(Vector.vectorWithObject((NSObject) repeater), twoDview);
			DesignerGraphic designerGraphic = (bool)(NSObject) parent ? parent.deleteRepeater(repeater) : (DesignerGraphic) null;
			DesignerFollower designerFollower = (bool)(NSObject) designerGraphic ? (DesignerFollower) designerGraphic.follower() : (DesignerFollower) null;
			DPRect dpRect;
			// As in convertGraphic, the follower's saved rectangle must be read before it is
			// zeroed for the first synchronization.
			if (!(bool)(NSObject) designerFollower)
			{
				dpRect = new DPRect();
			}
			else
				dpRect = designerFollower.bounds2DInView(twoDcuttingDiagramView);
			DPRect rect = dpRect;
			designerSelection.deselectAll();
			designerSelection.select(designerGraphic);
			if ((bool)(NSObject) designerFollower)
				designerFollower.set2DBounds_inView(Constants_DI.DPZeroRect, twoDcuttingDiagramView);
			documentData.synchronizeAllWith(designerGraphic, designerGroup, false);
			if ((bool)(NSObject) designerFollower)
				designerFollower.set2DBounds_inView(rect, twoDcuttingDiagramView);
			documentData.synchronizeAllWith(designerGraphic, designerGroup, false);
			documentData.synchronizeAllWith((DesignerGraphic) designerFollower, twoDcuttingDiagramView != null ? twoDcuttingDiagramView.rootObject() : (DesignerGroup) null, false);
			if ((bool)(NSObject) designerGraphic)
				designerGraphic.updateForChanges();
			this.updateView();
			if ((bool)(NSObject) parent)
				document.undoManager().prepareWithInvocationTarget_Manual(this, new SEL(@"replaceOriginalGraphicInGroupAtPath:atIndex:fromFlattenedRepeater:"), (object) parent.fullyQualifiedName(), (object) index, (object) dict);
			return designerGraphic;
		}

		/// <summary>
		/// Restores the inspector's current repeater by its path and names the undo step. It does
		/// nothing without a document controller or a repeater.
		/// </summary>
		public virtual IBAction repeaterRestoreMenuAction(NSObject sender)
		{
			if ((bool)(NSObject) this._inspector.documentController() && (Object) this._inspector.repeater() != null)
			{
				NSString fullyQualifiedName = this._inspector.repeater().fullyQualifiedName();
				this.restoreOriginalFromRepeaterAtPath(fullyQualifiedName);
				this._inspector.document().undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable(@"Restore Original Object", Constants_DI.UndoStrings));
			}
			return (IBAction) null;
		}

		/// <summary>
		/// When the model is not selected and the parent group has several repeaters, the parent's
		/// next preferred repeater is chosen; otherwise the current repeater is selected. If
		/// selection succeeds the object tab is shown. This mirrors the button title set in
		/// updateView.
		/// </summary>
		public virtual IBAction selectRepeaterButtonAction(NSObject sender)
		{
			if ((bool)(NSObject) this._inspector.documentController())
			{
				DesignerRepeater repeater = this._inspector.repeater();
				DesignerGroup designerGroup = repeater != null ? (DesignerGroup)repeater.parent() : (DesignerGroup) null;
				DesignerSelection designerSelection = repeater != null ? repeater.document().documentData().selectedItems() : (DesignerSelection) null;
				Vector vector = designerSelection != null ? designerSelection.selectedGraphics() : (Vector) null;
				bool flag1 = designerGroup != null ? designerGroup.repeaters().count() > 1 : false;
				// int.MaxValue marks that the first repeat is not in the current selection.
				bool flag2 = vector != null ? vector.indexOfObject((NSObject) repeater.firstRepeat()) != int.MaxValue : false;
				this._inspector.relevantView().viewManager().clearSelection();
				if (!flag2 && flag1)
					repeater = designerGroup.nextPreferredRepeater();
				if (this._inspector.selectGraphicWithUpdate((DesignerGraphic) repeater))
					this._inspector.selectTab(Constants_DI.DesignerObjectKey, true, false);
			}
			return (IBAction) null;
		}

		/// <summary>
		/// Selects the repeater's first repeat, the model, after clearing the view's selection and
		/// every selected DesignerGraphic. A null repeater passes a null graphic to
		/// selectGraphicWithUpdate.
		/// </summary>
		public virtual IBAction selectModelButtonAction(NSObject sender)
		{
			if ((bool)(NSObject) this._inspector.documentController())
			{
				DesignerRepeater repeater = this._inspector.repeater();
				
				DesignerGraphic designerGraphic = repeater != null ? repeater.firstRepeat() : (DesignerGraphic) null;
				
				this._inspector.relevantView().viewManager().clearSelection();
				
				if (repeater != null)
					repeater.document().documentData().selectedItems().deselectAllForClass(typeof (DesignerGraphic));

				if (this._inspector.selectGraphicWithUpdate(designerGraphic))
					this._inspector.selectTab(Constants_DI.DesignerObjectKey, true, false);
			}
			return (IBAction) null;
		}

		/// <summary>
		/// Renames the inspector's selected graphic, which need not be the repeater. The previous
		/// name is copied and retained before it is overwritten, so the undo manager receives the
		/// old text.
		/// </summary>
		public virtual void updateRepeaterForName(NSString name)
		{
			DesignerDocument document = (DesignerDocument) this._inspector.document();
			DesignerGraphic designerGraphic = this._inspector.selectedGraphic();
			NSString nsString = (NSString) ((NSObject) designerGraphic.objectValue()).copy().retain();
			designerGraphic.setObjectValue(name);
			designerGraphic.updateForChanges();
			this.updateView();
			document.undoManager().prepareWithInvocationTarget((NSObject) this, (object) nsString);
		}

		public virtual IBAction selectedObjectNameTextFieldAction(NSObject sender)
		{
			if ((bool)(NSObject) this._inspector.documentController())
			{
				this.updateRepeaterForName((NSString) sender.call(new SEL("stringValue")));
				this._inspector.document().undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable(@"Set Name", Constants_DI.UndoStrings));
			}
			return (IBAction) null;
		}

		/// <summary>
		/// Sets how many leading repetitions are skipped. Each step checks for a repeater, and the
		/// old value, read before the write, is what undo receives; it is 0 when there is no
		/// repeater.
		/// </summary>
		public virtual void updateRepeaterForSkipsFirstFew(int skipsFirstFew)
		{
			DesignerRepeater repeater = this._inspector.repeater();
			int skipsFirstFew1 = repeater != null ? repeater.skipsFirstFew() : 0;
			if (repeater != null)
				repeater.setSkipsFirstFew(skipsFirstFew);
			if (repeater != null)
				repeater.updateForChanges();
			this.updateView();
			if (repeater != null)
				repeater.document().undoManager().prepareWithInvocationTarget((NSObject) this, (object) skipsFirstFew1);
		}

		public virtual IBAction skipsFirstFewTextFieldAction(NSObject sender)
		{
			if ((bool)(NSObject) this._inspector.documentController())
			{
				this.updateRepeaterForSkipsFirstFew((int) sender.call(new SEL("intValue")));
				this._inspector.document().undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable(@"Set Stay Within A Range of Values", Constants_DI.UndoStrings));
			}
			return (IBAction) null;
		}

		public virtual IBAction skipsFirstFewStepperAction(NSObject sender)
		{
			if ((bool)(NSObject) this._inspector.documentController())
			{
				this.updateRepeaterForSkipsFirstFew((int) sender.call(new SEL("intValue")));
				this._inspector.document().undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable(@"Set Stay Within A Range of Values", Constants_DI.UndoStrings));
			}
			return (IBAction) null;
		}

		/// <summary>
		/// Same flow as the skips-first-few update, but it reads and writes the repeater without
		/// null checks, so a repeater must be present.
		/// </summary>
		public virtual void updateRepeaterForSkipsLastFew(int skipsLastFew)
		{
			DesignerRepeater repeater = this._inspector.repeater();
			int num = repeater.skipsLastFew();
			repeater.setSkipsLastFew(skipsLastFew);
			repeater.updateForChanges();
			this.updateView();
			repeater.document().undoManager().prepareWithInvocationTarget((NSObject) this, (object) num);
		}

		public virtual IBAction skipsLastFewTextFieldAction(NSObject sender)
		{
			if ((bool)(NSObject) this._inspector.documentController())
			{
				this.updateRepeaterForSkipsLastFew((int) sender.call(new SEL("intValue")));
				this._inspector.document().undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable(@"Set StayWithin A Range of Values", Constants_DI.UndoStrings));
			}
			return (IBAction) null;
		}

		public virtual IBAction skipsLastFewStepperAction(NSObject sender)
		{
			if ((bool)(NSObject) this._inspector.documentController())
			{
				this.updateRepeaterForSkipsLastFew((int) sender.call(new SEL("intValue")));
				this._inspector.document().undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable(@"Set Stay Within A Range of Values", Constants_DI.UndoStrings));
			}
			return (IBAction) null;
		}

		/// <summary>
		/// Toggles orient-on-centerline and records the previous state for undo. It requires a
		/// repeater.
		/// </summary>
		public virtual void updateRepeaterForOrientOnCenterline(bool orientOnCenterline)
		{
			DesignerRepeater repeater = this._inspector.repeater();
			bool flag = repeater.orientOnCenterline();
			repeater.setOrientOnCenterline(orientOnCenterline);
			repeater.updateForChanges();
			this.updateView();
			repeater.document().undoManager().prepareWithInvocationTarget((NSObject) this, (object) flag);
		}

		public virtual IBAction orientOnCenterlineCheckboxAction(NSObject sender)
		{
			if ((bool)(NSObject) this._inspector.documentController())
			{
				this.updateRepeaterForOrientOnCenterline((eButtonStates) sender.call(new SEL("state")) == eButtonStates.eButtonStateOn);
				this._inspector.document().undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable(@"Set Stay Within A Range of Values", Constants_DI.UndoStrings));
			}
			return (IBAction) null;
		}

		/// <summary>
		/// Toggles partial repetitions and records the previous state for undo. It requires a
		/// repeater.
		/// </summary>
		public virtual void updateRepeaterForHasPartials(bool hasPartials)
		{
			DesignerRepeater repeater = this._inspector.repeater();
			bool flag = repeater.hasPartials();
			repeater.setHasPartials(hasPartials);
			repeater.updateForChanges();
			this.updateView();
			repeater.document().undoManager().prepareWithInvocationTarget((NSObject) this, (object) flag);
		}

		public virtual IBAction hasPartialsCheckboxAction(NSObject sender)
		{
			if ((bool)(NSObject) this._inspector.documentController())
			{
				this.updateRepeaterForHasPartials((eButtonStates) sender.call(new SEL("state")) == eButtonStates.eButtonStateOn);
				this._inspector.document().undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable(@"Set Stay Within A Range of Values", Constants_DI.UndoStrings));
			}
			return (IBAction) null;
		}

		/// <summary>
		/// The old gap is saved as the unit-formatted string, so undo goes back through the same
		/// string parsing. The new text is parsed and stored by
		/// updateAttribute_withValueFromString_inView in the relevant view.
		/// </summary>
		public virtual void updateRepeaterForGap(NSString value)
		{
			DesignerRepeater repeater = this._inspector.repeater();
			DesignerDocument document = repeater.document();
			DesignerAttribute attribute = repeater.gap();
			NSString objectValue = attribute.objectValueUsing(this._inspector.unitsManager());
			document.documentData().updateAttribute_withValueFromString_inView(attribute, value, this._inspector.relevantView());
			repeater.updateForChanges();
			this.updateView();
			document.undoManager().prepareWithInvocationTarget((NSObject) this, (object) objectValue);
		}

		public virtual IBAction gapTextFieldAction(NSObject sender)
		{
			if ((bool)(NSObject) this._inspector.documentController())
			{
				this.updateRepeaterForGap((NSString) sender.call(new SEL("stringValue")));
				this._inspector.document().undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable(@"Set Gap", Constants_DI.UndoStrings));
			}
			return (IBAction) null;
		}

		/// <summary>
		/// Returns true only when setAndUpdateForSpacingType accepts the new type, and registers
		/// undo only then. The old type is ' ' when there is no repeater.
		/// </summary>
		public virtual bool updateRepeaterForSpacingType(char spacingType)
		{
			DesignerRepeater repeater = this._inspector.repeater();
			char ch1 = (bool)(NSObject) repeater ? repeater.spacingType() : ' ';
			bool flag = (bool)(NSObject) repeater && repeater.setAndUpdateForSpacingType(spacingType);
			if (flag)
			{
				repeater.document().undoManager().prepareWithInvocationTarget((NSObject) this, (object) ch1);
				repeater.updateForChanges();
				this.updateView();
				// Switching to or from spacing type 'r' also resizes the repeater for the relevant
				// view and resynchronizes it with that view's root.
				if (spacingType == 'r' || ch1 == 'r')
				{
					IDesignerRenderingProtocol relevantView = this._inspector.relevantView();
					DesignerGroup rootObject = relevantView.rootObject();
					repeater.adjustSizeForView(relevantView);
					repeater.documentData().synchronizeAllWith((DesignerGraphic) repeater, rootObject, false);
				}
			}
			return flag;
		}

		public virtual IBAction spacingTypeMatrixAction(NSObject sender)
		{
			try
			{
				// The matrix row is mapped to a spacing type with spacingTypeForRow, the inverse
				// of rowForSpacingType used in updateView. The undo step is named only when the
				// change was accepted.
				if (this._inspector.repeater() != null && (bool)(NSObject) this._inspector.documentController() && this.updateRepeaterForSpacingType(this._inspector.repeater().spacingTypeForRow((int) sender.call(new SEL("selectedRow")))))
					this._inspector.document().undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable(@"Set Spacing Type", Constants_DI.UndoStrings));
				return (IBAction) null;
			}
			catch (Exception)
			{
				throw;
			}
		}

		/// <summary>
		/// Returns without acting; updateView keeps this checkbox disabled in every state.
		/// </summary>
		public virtual IBAction extraSpaceAtStartCheckboxAction(NSObject sender)
		{
			return (IBAction) null;
		}

		/// <summary>
		/// Returns without acting; updateView keeps this checkbox disabled in every state.
		/// </summary>
		public virtual IBAction extraSpaceAtEndCheckboxAction(NSObject sender)
		{
			return (IBAction) null;
		}

		/// <summary>
		/// Sets the count lock from the checkbox state and refreshes, which flips which count
		/// controls are enabled. No undo step is registered here.
		/// </summary>
		public virtual IBAction lockCountCheckboxAction(NSObject sender)
		{
			if ((bool)(NSObject) this._inspector.documentController())
			{
				DesignerRepeater repeater = this._inspector.repeater();
				repeater.setCountIsLocked((eButtonStates) sender.call(new SEL("state")) == eButtonStates.eButtonStateOn);
				this.updateView();
			}
			return (IBAction) null;
		}

		/// <summary>
		/// Null-tolerant: without a repeater only the view is refreshed, and no undo is registered.
		/// </summary>
		public virtual void updateRepeaterForMaximumRepetitions(int maximumRepetitions)
		{
			int previousMaximumRepetitions = 0;
			DesignerRepeater repeater = this._inspector.repeater();
			if (repeater != null)
			{
				// The value passed to undo is the previous maximum itself.
				previousMaximumRepetitions = repeater.maximumRepetitions();
				repeater.setMaximumRepetitions(maximumRepetitions);
				repeater.updateForChanges();
			}
			this.updateView();
			if (repeater == null)
				return;
			repeater.document().undoManager().prepareWithInvocationTarget((NSObject) this, (object) previousMaximumRepetitions);
		}

		public virtual IBAction maximumRepetitionsTextFieldAction(NSObject sender)
		{
			if ((bool)(NSObject) this._inspector.documentController())
			{
				this.updateRepeaterForMaximumRepetitions((int) sender.call(new SEL("intValue")));
				this._inspector.document().undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable(@"Set Maximum Repetitions", Constants_DI.UndoStrings));
			}
			return (IBAction) null;
		}

		public virtual IBAction maximumRepetitionsStepperAction(NSObject sender)
		{
			if ((bool)(NSObject) this._inspector.documentController())
			{
				this.updateRepeaterForMaximumRepetitions((int) sender.call(new SEL("intValue")));
				this._inspector.document().undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable(@"Set Maximum Repetitions", Constants_DI.UndoStrings));
			}
			return (IBAction) null;
		}

		/// <summary>
		/// Applies an integer count through setAndUpdateForCount and registers the repeater with
		/// its previous count for undo. The stepper is set first so it matches even before the
		/// refresh.
		/// </summary>
		public virtual void updateRepeater(DesignerRepeater repeater, int count)
		{
			int num = repeater.countValue();
			this.countStepper.setIntValue(count);
			repeater.setAndUpdateForCount(count);
			this.updateView();
			repeater.document().undoManager().prepareWithInvocationTarget((NSObject) this, (object) repeater, (object) num);
		}

		/// <summary>
		/// Expression form of the count. It stores the new expression and registers the old one for
		/// undo, then evaluates the attribute and applies the result through the integer overload,
		/// which registers a second undo entry. The cast truncates: a value of 4.7 gives count 4.
		/// </summary>
		public virtual void updateRepeater(DesignerRepeater repeater, NSString expression)
		{
			DesignerAttribute designerAttribute = repeater.count();
			NSString expression1 = designerAttribute.expression();
			designerAttribute.setExpression(expression);
			repeater.document().undoManager().prepareWithInvocationTarget((NSObject) this, (object) repeater, (object) expression1);
			this.updateRepeater(repeater, (int) designerAttribute.doubleValue());
		}

		public virtual IBAction countSliderAction(NSObject sender)
		{
			DesignerRepeater repeater = this._inspector.repeater();
			if ((bool)(NSObject) repeater && (bool)(NSObject) this._inspector.documentController())
			{
				this.updateRepeater(repeater, (int) sender.call(new SEL("intValue")));
				this._inspector.document().undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable(@"Set Repetition Count", Constants_DI.UndoStrings));
			}
			return (IBAction) null;
		}
		
		public virtual IBAction countStepperAction(NSObject sender)
		{
			DesignerRepeater repeater = this._inspector.repeater();
			if ((bool)(NSObject) repeater && (bool)(NSObject) this._inspector.documentController())
			{
				this.updateRepeater(repeater, (int) sender.call(new SEL("intValue")));
				this._inspector.document().undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable(@"Set Repetition Count", Constants_DI.UndoStrings));
			}
			return (IBAction) null;
		}

		/// <summary>
		/// Unlike the slider and stepper actions, this one checks for a document rather than a
		/// document controller. It sends the text as an expression or as an integer, following
		/// showsExpressions.
		/// </summary>
		public virtual IBAction countTextFieldAction(NSObject sender)
		{
			DesignerRepeater repeater = this._inspector.repeater();
			if ((bool)(NSObject) repeater && (bool)(NSObject) this._inspector.document())
			{
				if (this._inspector.showsExpressions())
					this.updateRepeater(repeater, (NSString) sender.call(new SEL("stringValue")));
				else
					this.updateRepeater(repeater, (int) sender.call(new SEL("intValue")));
				this._inspector.document().undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable(@"Set Repetition Count", Constants_DI.UndoStrings));
			}
			return (IBAction) null;
		}

		/// <summary>
		/// Shows one row (in-use spacing) when there is no repeater, the count is locked, or the
		/// repeater has no range. Otherwise it shows three rows: spacing, minimum and maximum.
		/// </summary>
		public override int numberOfRowsInTableView(NSTableView tableView)
		{
			DesignerRepeater dataRepository = (DesignerRepeater) this._dataRepository;
			return (Object) dataRepository != null ? (dataRepository.countIsLocked() || !dataRepository.hasRange() ? 1 : 3) : 1;
		}

		/// <summary>
		/// Row 0 is the in-use spacing, 1 the minimum and 2 the maximum; any other row gives null.
		/// A data repository must be set.
		/// </summary>
		public virtual ThreeDSize vectorAtRow(int row)
		{
			DesignerRepeater dataRepository = (DesignerRepeater) this._dataRepository;
			ThreeDSize threeDsize = (ThreeDSize) null;
			switch (row)
			{
				case 0:
					threeDsize = dataRepository.inUseSpacing();
					break;
				case 1:
					threeDsize = dataRepository.minimumSpacing();
					break;
				case 2:
					threeDsize = dataRepository.maximumSpacing();
					break;
			}
			return threeDsize;
		}

		/// <summary>
		/// Picks the attribute for one axis from the row's size vector; axis must be a valid index,
		/// not -1.
		/// </summary>
		public virtual DesignerAttribute attributeAtRow(int row, int axis)
		{
			ThreeDSize threeDsize = this.vectorAtRow(row);
			return (DesignerAttribute) threeDsize.objectAtIndex(axis);
		}

		/// <summary>
		/// Supplies cell values. Without data or a document controller the cell is white and empty.
		/// The key column shows the row labels on the dimensional colour. Axis columns format the
		/// attribute for their axis, or a null attribute when the axis is -1.
		/// </summary>
		public override NSObject tableView_objectValueforTableColumn_row(NSTableView tableView, NSTableColumn tableColumn, int row)
		{
			NSTextFieldCell textFieldCell = (NSTextFieldCell) tableColumn.dataCell();
			textFieldCell.setDrawsBackground(true);
			if (!(bool) this._dataRepository || !(bool) (NSObject) this._inspector.documentController())
			{
				textFieldCell.setBackgroundColor(NSColor.whiteColor());
			}
			else
			{
				DesignerAttribute designerAttribute = (DesignerAttribute) null;
				NSString nsString = (NSString) tableColumn.identifier();
				NSColor dimensionalColor = this._preferences.dimensionalColor();
				bool flag = nsString.isEqualToString((NSObject) Constants_DI.KeyIdentifier);
				int axis = -1;
				if (flag)
				{
					textFieldCell.setBackgroundColor(dimensionalColor);
					switch (row)
					{
						case 0:
							return (NSObject) Constants_DI.SpacingIdentifier;
						case 1:
							return (NSObject) Constants_DI.MinimumIdentifier;
						case 2:
							return (NSObject) Constants_DI.MaximumIdentifier;
					}
				}
				else
				{
					axis = this.axisOfRepeater((DesignerRepeater) this._dataRepository, nsString);
					if (axis != -1)
						designerAttribute = this.attributeAtRow(row, axis);
                    // The axis column returns here for every row; only key-column rows other than
                    // 0 to 2 fall through to the empty string.
                    return this.objectValueForAttribute(designerAttribute, 86, tableColumn, dimensionalColor);
				}
			}
			return (NSObject) Constants_DI.EmptyString;
		}

		/// <summary>
		/// Writes an edited cell back to the attribute for its row and axis. It then resizes the
		/// repeater for the relevant view and resynchronizes it. Edits in the key column or in an
		/// axis column with no axis are ignored.
		/// </summary>
		public override void tableView_setObjectValue_forTableColumn_row(NSTableView tableView, NSObject value, NSTableColumn tableColumn, int row)
		{
			NSString nsString = (NSString) tableColumn.identifier();
			if (nsString.isEqualToString((NSObject) Constants_DI.KeyIdentifier))
				return;
			int num = this.axisOfRepeater((DesignerRepeater) this._dataRepository, nsString);
			if (num == -1)
				return;
			IDesignerRenderingProtocol relevantView = this._inspector.relevantView();
			DesignerAttribute designerAttribute = this.attributeAtRow(row, num);
			DesignerRepeater dataRepository = (DesignerRepeater) this._dataRepository;
			this.updateAttribute(designerAttribute, (NSString) value);
			dataRepository.adjustSizeForView(relevantView);
			dataRepository.documentData().synchronizeAllWith((DesignerGraphic) dataRepository, relevantView.rootObject(), false);
		}

		/// <summary>
		/// A cell is read-only when the count is locked, when it is in the key column, when the
		/// spacing type is 'g', or when it is row 0 under type 'r'. Example: with type 'r' and an
		/// unlocked count, only the minimum and maximum rows of the axis columns can be edited.
		/// </summary>
		public override bool tableView_shouldEditTableColumn_row(NSTableView tableView, NSTableColumn tableColumn, int row)
		{
			DesignerRepeater dataRepository = (DesignerRepeater) this._dataRepository;
			NSString nsString = (NSString) tableColumn.identifier();
			char ch1 = dataRepository != null ? dataRepository.spacingType() : ' ';
			bool flag1 = ch1 == 'g';
			bool flag2 = ch1 == 'r';
			bool flag3 = dataRepository != null ? dataRepository.countIsLocked() : false;
			bool flag4 = nsString.isEqualToString((NSObject) Constants_DI.KeyIdentifier);
			bool flag5 = row == 0;
			bool flag6 = flag3 || flag4 || flag1 || (flag5 && flag2);
			return !flag6;
		}
	}
}
