/*
 * Drives the outline view that shows a document's object hierarchy, acting as its data source and
 * delegate: nodes supply child counts, children and cell values, and edits become document updates
 * with localized undo action names. Selections are mirrored both ways, from the view manager's
 * selected graphics, faces, attributes and dimensions into outline rows, and from outline rows
 * back into the document selection and inspector tabs. setupObjectHierarchyView wires the view and
 * registers the notifications that trigger refreshes, selection sync and view updates. The flag
 * _recursiveHierarchyCallsAreOkay is cleared around programmatic reloads and selections so the
 * outline's callbacks do not re-enter the sync.
 */
using NextStep;
using NextStep.Definitions;

namespace TelnoNo.DataModel
{
    public class DesignerHierarchyController : NSObject, INSOutlineViewDataSource
    {
        /// <summary>
        /// Text cell of the expressions column, with the inspector's autocompletion formatter
        /// attached in awakeFromNib; objectValue installs it as the data cell for name, value and
        /// expression columns.
        /// </summary>
        protected NSTextFieldCell _defaultTextFieldCell;
        /// <summary>
        /// When the first flag is false, updateSelectionsInHierarchyView, outlineViewItemDidExpand
        /// and outlineViewSelectionDidChange do nothing; it starts true in init. The second flag is
        /// set after each edit and consumed once by updateObjectHierarchyView.
        /// </summary>
        protected bool _recursiveHierarchyCallsAreOkay, _objectHierarchyViewNeedsFullRefresh;
        protected uint _pad;
        /// <summary>
        /// Undo action names for the four move matrix columns, looked up in the UndoStrings
        /// localization table before being shown.
        /// </summary>
        public static NSString moveFirst_ = "Move First", moveBefore_ = "Move Before", moveAfter_ = "Move After", moveLast_ = "Move Last";
        public DesignerOutlineView objectHierarchyView_;
        public NSButton showAsElementsInHierarchyCheckbox, showsExpressionsCheckbox, showsExpressionFormsCheckbox;
        public NSTextField countOfAllObjectsTextField, countOfObjectsTextField;
        public NSMatrix moveMatrix;

        static NSImage UnlockedImage, LockedImage, ClearImage;
        static DesignerLockButton LockButton, LockedButton;

        /// <summary>
        /// Column 2 holds expressions, so its data cell receives the shared autocompletion
        /// formatter and is kept as the default text cell used later by objectValue.
        /// </summary>
        public override void awakeFromNib()
        {
            DesignerLockButton lockedButton = DesignerLockButton.lockedButton();
            NSTableColumn valuesColumn = (NSTableColumn)objectHierarchyView_.tableColumns().objectAtIndex(1);
            NSTableColumn expressionsColumn = (NSTableColumn)objectHierarchyView_.tableColumns().objectAtIndex(2);
            NSTextFieldCell controlCell = (NSTextFieldCell)expressionsColumn.dataCell();
            controlCell.setFormatter(DesignerInspectorController.sharedInspectorController().autoCompletionFormatter());
            _defaultTextFieldCell = controlCell;
        }

        public override NSObject init()
        {
            base.init();

            // Selection syncing is enabled from the start, which the first
            // updateSelectionsInHierarchyView call in setupObjectHierarchyView needs in order to
            // do any work.
            _recursiveHierarchyCallsAreOkay = true;

            return this;
        }

        public override void dealloc()
        {
            // Drops every registration made in setupNotifications so the center stops calling back
            // into this controller.
            NSNotificationCenter.defaultCenter().removeObserver(this);
            base.dealloc();
        }


        /// <summary>
        /// These accessors all reach document state through the outline view's window controller,
        /// so objectHierarchyView_ must be connected before any of them is called.
        /// </summary>
        public virtual DesignerOutlineView objectHierarchyView()
        {
            return objectHierarchyView_;
        }

        public virtual DesignerDocumentData documentData()
        {
            return objectHierarchyView_.documentWindowController_.documentData();
        }

        public virtual DesignerViewingData viewingData()
        {
            return objectHierarchyView_.documentWindowController().viewingData();
        }

        public virtual Designer2DCuttingDiagram cuttingDiagramView()
        {
            return objectHierarchyView_.documentWindowController().cuttingDiagramView();
        }

        public virtual DesignerViewManager relevantViewManager()
        {
            return objectHierarchyView_.documentWindowController().relevantViewManager();
        }

        public virtual DesignerGroup rootObject()
        {
            return objectHierarchyView_.documentWindowController().relevantRootObject();
        }

        public virtual IDesignerRenderingProtocol relevantView()
        {
            return objectHierarchyView_.documentWindowController().relevantView();
        }

        // options as in moveMatrix
        public virtual bool moveBefore(bool moveBefore, bool toExtreme)
        {
            // Works only with exactly one selected graphic that is not the root; anything else
            // returns false with no change. toExtreme picks index 0 or the sibling count;
            // otherwise the target is relative to the current index, so with five siblings and the
            // graphic at index 2, moving before targets 1 and moving after targets 4. On success
            // the whole document hierarchy is refreshed.
            DesignerGroup rootObject = this.rootObject();
            Vector selecteds = relevantViewManager().selectedGraphics();
            int count = selecteds.count();

            if (count == 1)
            {
                NSObject anObject = selecteds.objectAtIndex(0);

                if (anObject != rootObject)
                {
                    DesignerGraphic graphic = (DesignerGraphic)anObject;
                    DesignerGroup group = (DesignerGroup)graphic.parent();
                    Vector siblings = group.graphics();
                    int toIndex = moveBefore ? 0 : siblings.count();

                    if (!toExtreme)
                    {
                        int index = siblings.indexOfObject(graphic);
                        toIndex = moveBefore ? index - 1 : index + 2;
                    }

                    group.moveGraphic(graphic, toIndex);
                    refreshHierarchyDataForItem(documentData());

                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Tells whether the single selected non-root graphic can still move in the given
        /// direction: false when it is already first (going up) or last (going down). With three
        /// siblings and the graphic at index 0, going up gives false and going down gives true,
        /// since the last index is 2.
        /// </summary>
        public virtual bool middleSingletonGoingUp(bool goingUp)
        {
            Vector selecteds = relevantViewManager().selectedGraphics();
            int count = selecteds.count();

            if (count == 1)
            {
                NSObject anObject = selecteds.objectAtIndex(0);
                DesignerGraphic graphic = (DesignerGraphic)anObject;

                if (anObject != rootObject() && graphic.parent() != null)
                {
                    DesignerGroup parent = (DesignerGroup)graphic.parent();
                    Vector siblings = parent.graphics();
                    int lastIndex = goingUp ? 0 : siblings.count() - 1;
                    int index = siblings.indexOfObject(graphic);

                    if (index != lastIndex)
                        return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Walks columns 3 down to 0; columns 0 and 1 (first, before) are enabled when the
        /// selection can move up, columns 2 and 3 (after, last) when it can move down.
        /// </summary>
        public virtual void updateMoveMatrix()
        {
            for (int c = 4; c-- > 0; )
            {
                NSCell dCell = moveMatrix.cellAtRow(0, c);
                bool canGoUp = c < 2;
                bool enabled = middleSingletonGoingUp(canGoUp);

                dCell.setEnabled(enabled);
            }
        }

        /// <summary>
        /// Maps the selected matrix column to a move and names the undo action only when moveBefore
        /// reports that a move happened; a refused move leaves the undo name untouched.
        /// </summary>
        public virtual IBAction moveMatrixAction(NSObject sender)
        {
            NSString name = null;

            switch (moveMatrix.selectedColumn())
            {
                case 0:

                    if (moveBefore(true, true))
                        name = moveFirst_;

                    break;

                case 1:

                    if (moveBefore(true, false))
                        name = moveBefore_;

                    break;

                case 2:

                    if (moveBefore(false, false))
                        name = moveAfter_;

                    break;

                case 3:

                    if (moveBefore(false, true))
                        name = moveLast_;

                    break;
            }

            if (name)
                documentData().document().undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable(name, Constants_DI.UndoStrings, null));

            return null;
        }

        /// <summary>
        /// Expands the item's ancestors before the item itself, climbing parents until one is
        /// already expanded or the recursion reaches a null item.
        /// </summary>
        public virtual void recursivelyExpand(DesignerNode item)
        {
            if (item)
            {
                NSObject parent = item.parent();

                if (!objectHierarchyView_.isItemExpanded(parent))
                    recursivelyExpand((DesignerNode)parent);

                objectHierarchyView_.expandItem(item);
            }
        }

        /// <summary>
        /// A node whose actual parent is the document is replaced by the document node before its
        /// row is looked up. Otherwise, with expandRecursively, the ancestors are expanded and,
        /// when attributes are shown as elements, the parent's first child in the relevant view is
        /// expanded too, so the row exists before rowForItem runs.
        /// </summary>
        public virtual void selectObjectInHierarchy(DesignerNode item, bool expandRecursively, bool scrollToReveal)
        {
            DesignerNode parent = (DesignerNode)item.actualParent();
            int row = objectHierarchyView_.rowForItem(item);

            if ((parent != null) && parent.isDocument())
                item = parent;

            else if (expandRecursively)
            {
                recursivelyExpand(parent);

                if (item.isAttribute() && DesignerPreferences.sharedPreferences().showsElementsInHierarchy())
                {
                    parent = (DesignerNode)parent.childAtIndex(0, relevantView());

                    objectHierarchyView_.expandItem(parent);
                }
            }

            // Looked up again because expanding ancestors creates or shifts rows; -1 means the
            // item still has no row in the outline.
            row = objectHierarchyView_.rowForItem(item);

            if (row != -1)
            {
                // The flag is cleared while selecting so outlineViewSelectionDidChange does not
                // rebuild the document selection from this programmatic change; passing true
                // extends the current selection, so repeated calls accumulate rows.
                bool wasOkay = _recursiveHierarchyCallsAreOkay;
                _recursiveHierarchyCallsAreOkay = false;
                objectHierarchyView_.selectRow(row, true);
                _recursiveHierarchyCallsAreOkay = wasOkay;

                if (scrollToReveal && !objectHierarchyView_.rowIsVisible(row))
                    objectHierarchyView_.scrollRowToVisible(row);
            }

            // Graphics are invalidated so their views redraw; other node kinds are left as they
            // are.
            if (item.isGraphic())
                documentData().invalidateGraphic((DesignerGraphic)item);
        }


        /// <summary>
        /// Handler for DesignerSelectionDidChange: a null object clears the outline selection,
        /// graphics and attributes are selected with expansion and scrolling, and any other object
        /// is ignored. The two checks are dynamic selector calls because the notification object is
        /// only an NSObject.
        /// </summary>
        public void select(NSNotification notification)
        {
            NSObject anObject = notification.object_();

            if (anObject == null)
                objectHierarchyView_.deselectAll(this);

            else if ((bool)anObject.call(new SEL("isGraphic")) || (bool)anObject.call(new SEL("isAttribute")))
                selectObjectInHierarchy((DesignerNode)anObject, true, true);
        }

        public virtual void deselectObjectInHierarchy(DesignerNode item)
        {
            int row = objectHierarchyView_.rowForItem(item);

            objectHierarchyView_.deselectRow(row);
        }

        /// <summary>
        /// Walks from the last object to the first, each call adding to the current outline
        /// selection.
        /// </summary>
        public virtual void selectObjectsInHierarchy(Vector objects, bool expandRecursively, bool scrollToReveal)
        {
            int index = objects.count();

            while (index-- > 0)
            {
                NSObject item = objects.objectAtIndex(index);

                selectObjectInHierarchy((DesignerNode)item, expandRecursively, scrollToReveal);
            }
        }

        public virtual void deselectAllObjectsInHierarchy()
        {
            objectHierarchyView_.deselectAll(this);
        }

        /// <summary>
        /// Re-reads preferences and inspector state: the header of column 2 reads Expressions or
        /// Values, the two fields show the document's graphics count and deep graphics count, and
        /// the three checkboxes mirror their settings but are enabled only when authoring is
        /// enabled.
        /// </summary>
        public virtual void updateView(NSNotification notification)
        {
            DesignerInspectorController inspector = DesignerInspectorController.sharedInspectorController();
            DesignerPreferences preferences = DesignerPreferences.sharedPreferences();
            DesignerDocumentData document = documentData();
            NSCell valuesCell = (NSCell)objectHierarchyView_.tableColumns().objectAtIndex(2).call(new SEL("headerCell"));
            bool enabledForAuthoring = preferences.enabledForAuthoring();
            bool showsElements = preferences.showsElementsInHierarchy();
            bool showsExpressionForms = inspector.showsExpressionForms();
            bool showsExpressions = inspector.showsExpressions();
            int deepGraphics = (int)document.deepGraphicsCount();
            int graphics = (int)document.graphics().count();

            valuesCell.setStringValue(showsExpressions ? "Expressions" : "Values");
            objectHierarchyView_.setNeedsDisplay(true);

            countOfObjectsTextField.setIntValue(graphics);
            countOfAllObjectsTextField.setIntValue(deepGraphics);
            showAsElementsInHierarchyCheckbox.setState(showsElements ? eButtonStates.NSOnState : eButtonStates.NSOffState);
            showAsElementsInHierarchyCheckbox.setEnabled(enabledForAuthoring);

            showsExpressionFormsCheckbox.setState(showsExpressionForms ? eButtonStates.NSOnState : eButtonStates.NSOffState);
            showsExpressionFormsCheckbox.setEnabled(enabledForAuthoring);

            showsExpressionsCheckbox.setState(showsExpressions ? eButtonStates.NSOnState : eButtonStates.NSOffState);
            showsExpressionsCheckbox.setEnabled(enabledForAuthoring);
        }

        /// <summary>
        /// Runs only when syncing is allowed and the view type is 'D'. A null notification both
        /// expands and scrolls; an item-did-expand notification skips expanding; scrolling happens
        /// only for a null or refresh-selections notification. The outline is cleared and refilled
        /// from the view manager's graphics, faces, attributes and dimensions, in that order.
        /// </summary>
        public virtual void updateSelectionsInHierarchyView(NSNotification notification)
        {
            if (_recursiveHierarchyCallsAreOkay && (viewingData().viewType() == 'D'))
            {
                DesignerViewManager viewManager = relevantViewManager();
                NSString theName = notification ? notification.name() : "";
                bool nilNotification = notification == null;
                bool expandTo = nilNotification || !theName.isEqualToString(Constants_NS.NSOutlineViewItemDidExpandNotication);
                bool scroll = nilNotification || theName.isEqualToString(Constants_DI.DesignerRefreshHierarchySelectionsNotification);

                // Cleared so the selection changes below do not trigger
                // outlineViewSelectionDidChange; afterwards the flag is set to true rather than
                // restored to its earlier value.
                _recursiveHierarchyCallsAreOkay = false;

                deselectAllObjectsInHierarchy();
                selectObjectsInHierarchy(viewManager.selectedGraphics(), expandTo, scroll);
                selectObjectsInHierarchy(viewManager.selectedFaces(), expandTo, scroll);
                selectObjectsInHierarchy(viewManager.selectedAttributes(), expandTo, scroll);
                selectObjectsInHierarchy(viewManager.selectedDimensions(), expandTo, scroll);

                _recursiveHierarchyCallsAreOkay = true;
            }
        }

        /// <summary>
        /// Each handler is registered for any sender: refresh-selections, refresh-data,
        /// refresh-view, abort-editing and selection-did-change. dealloc removes them all.
        /// </summary>
        public virtual void setupNotifications()
        {
            NSNotificationCenter center = NSNotificationCenter.defaultCenter();

            center.addObserver(this, updateSelectionsInHierarchyView, Constants_DI.DesignerRefreshHierarchySelectionsNotification, null);
            center.addObserver(this, refreshHierarchyData, Constants_DI.DesignerRefreshHierarchyDataNotification, null);
            center.addObserver(this, updateView, Constants_DI.DesignerRefreshHierarchyViewNotification, null);
            center.addObserver(this, abortEditing, Constants_DI.DesignerAbortEditingInHierarchy, null);
            center.addObserver(this, select, Constants_DI.DesignerSelectionDidChange, null);
        }

        /// <summary>
        /// Order matters: the data source is set before reloading, the document row is expanded
        /// before the first selection sync so its rows exist, and notifications are registered only
        /// after the view is filled. Column 2 is then left-aligned and made resizable.
        /// </summary>
        public virtual void setupObjectHierarchyView()
        {
            objectHierarchyView_.setDataSource(this);
            objectHierarchyView_.setDelegate(this);
            objectHierarchyView_.reloadData();
            objectHierarchyView_.expandItem(documentData());
            updateSelectionsInHierarchyView(null);
            setupNotifications();
            objectHierarchyView_.sizeToFit();
            objectHierarchyView_.sizeLastColumnToFit();

            NSTableColumn expressionsColumn = (NSTableColumn)objectHierarchyView_.tableColumns().objectAtIndex(2);

            expressionsColumn.headerCell().setAlignment(NSTextAlignment.NSLeftTextAlignment);
            expressionsColumn.setResizable(true);
        }

        /// <summary>
        /// Logs the number of selected dimensions in the document selection, prefixed with the
        /// given comment.
        /// </summary>
        public virtual void debugSelectionLogic(NSString comment)
        {
            DesignerSelection itemSelection_ = documentData().selectedItems();
            int d = itemSelection_.selectedDimensions().count();

            Methods_NS.NSLog("{0} selected dimensions {1}", comment, d);
        }

        /// <summary>
        /// A null item or the root object triggers a full reload with the document row re-expanded;
        /// any other node reloads with its children, followed by a selection resync and a move
        /// matrix update. The flag is saved, cleared and restored around the reload. With the
        /// cutting diagram shown, the root updates its follower orientation first.
        /// </summary>
        public virtual void refreshHierarchyDataForItem(DesignerNode item)
        {
            DesignerGraphic rootObject = this.rootObject();
            bool wasOkay = _recursiveHierarchyCallsAreOkay;

            _recursiveHierarchyCallsAreOkay = false;

            if (viewingData().showsCuttingDiagram())
                rootObject.updateFollowerOrientationNow(true);

            if (!item || item.isEqualTo(rootObject))
            {
                objectHierarchyView_.reloadData();
                objectHierarchyView_.expandItem(documentData());
            }
            else
            {
                objectHierarchyView_.reloadItem(item, true);
                updateSelectionsInHierarchyView(null);
                updateMoveMatrix();
            }

            _recursiveHierarchyCallsAreOkay = wasOkay;
        }

        /// <summary>
        /// Refreshes the notification's object when it is a DesignerNode or a subclass; any other
        /// object, or none, forces a full reload.
        /// </summary>
        public virtual void refreshHierarchyData(NSNotification notification)
        {
            NSObject item = notification.object_();

            if ((item != null) && item.isKindOfClass(typeof(DesignerNode)))
                refreshHierarchyDataForItem((DesignerNode)item);
            else
                refreshHierarchyDataForItem(null);
        }

        public virtual void deleteSelectedItems()
        {
            relevantViewManager().deleteSelectedGraphic();
        }

        /// <summary>
        /// Consumes the dirty flag set by outlineView_setObjectValue, so repeated calls after one
        /// edit refresh the document hierarchy once.
        /// </summary>
        public virtual void updateObjectHierarchyView()
        {
            if (_objectHierarchyViewNeedsFullRefresh)
            {
                _objectHierarchyViewNeedsFullRefresh = false;
                refreshHierarchyDataForItem(documentData());
            }
        }

        public virtual IBAction showAsElementsInHierarchyCheckboxAction(NSObject sender)
        {
            // State 1 is the on state; the hierarchy is then refreshed so the outline reflects the
            // new preference.
            DesignerPreferences.sharedPreferences().setShowsElementsInHierarchy(((int)sender.call(new SEL("state")) == 1));
            refreshHierarchyDataForItem(documentData());

            return null;
        }

        /// <summary>
        /// Cancels any open cell edit, then updateView(null) re-reads headers, counts and checkbox
        /// states.
        /// </summary>
        public virtual void abortEditing(NSNotification notification)
        {
            objectHierarchyView_.abortEditing();
            updateView(null);
        }

        public virtual IBAction showsExpressionsCheckboxAction(NSObject sender)
        {
            // Both checkbox actions are forwarded unchanged to the shared inspector controller.
            DesignerInspectorController.sharedInspectorController().showsExpressionsCheckboxAction(sender);

            return null;
        }

        public virtual IBAction showsExpressionFormsCheckboxAction(NSObject sender)
        {
            DesignerInspectorController.sharedInspectorController().showsExpressionFormsCheckboxAction(sender);

            return null;
        }

        /// <summary>
        /// A null item is the outline's invisible top level, which has one child: the document node
        /// returned by outlineView_child_ofItem.
        /// </summary>
        public virtual int outlineView_numberOfChildrenOfItem(NSOutlineView outlineView, NSObject item)
        {
            return item ? ((DesignerNode)item).numberOfChildrenInView(relevantView()) : 1;
        }

        /// <summary>
        /// A child count of -1 marks a leaf; the top level is always expandable.
        /// </summary>
        public virtual bool outlineView_isItemExpandable(NSOutlineView outlineView, NSObject item)
        {
            return item ? ((DesignerNode)item).numberOfChildrenInView(relevantView()) != -1 : true;
        }

        /// <summary>
        /// The document node's children come from the root object, so the document row shows the
        /// root group's contents; a null item yields the document itself at any index.
        /// </summary>
        public virtual NSObject outlineView_child_ofItem(NSOutlineView outlineView, int index, NSObject item)
        {
            if ((item != null) && ((DesignerNode)item).isDocument())
                item = rootObject();

            return (item ? ((DesignerNode)item).childAtIndex(index, relevantView()) : documentData());
        }

        /// <summary>
        /// Columns are told apart by header text: the name key marks the key column, the values or
        /// expressions keys mark the value column, and any other header is the lock column.
        /// </summary>
        public virtual bool isKeyTitle(NSString title)
        {
            return title.isEqualToString(Constants_DI.DesignerNameKey);
        }

        public virtual bool isValueTitle(NSString title)
        {
            return title.isEqualToString(Constants_DI.DesignerValuesKey) || title.isEqualToString(Constants_DI.DesignerExpressionsKey);
        }

        /// <summary>
        /// Supplies each cell's content and also installs the data cell and background color the
        /// column draws with. A null item shows the empty string.
        /// </summary>
        public virtual NSObject outlineView_objectValueForTableColumn_byItem(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
        {
            if (item)
            {
                DesignerPreferencesController preferencesController = DesignerPreferencesController.sharedPreferencesController();
                DesignerInspectorController inspectorController = DesignerInspectorController.sharedInspectorController();
                DesignerNode designerNode = (DesignerNode)item;
                NSString title = tableColumn.headerCell().stringValue();
                bool isKey = isKeyTitle(title);
                bool isValue = isValueTitle(title);
                bool isTheObject = !isKey && !isValue;
                // Kinds are tested in order, graphic or document first, then attribute, then face;
                // usesMathFormat is fixed before a face is swapped for its corresponding
                // attribute, which then provides the color and value.
                bool isGraphic = ((DesignerNode)item).isGraphic() || ((DesignerNode)item).isDocument();
                bool isAttribute = !isGraphic && ((DesignerNode)item).isAttribute();
                bool isFace = !isAttribute && ((DesignerNode)item).isFace();
                bool usesMathFormat = (isAttribute || isFace) && inspectorController.showsExpressions();

                if (isFace)
                {
                    item = ((DesignerFace)item).correspondingAttribute();
                    designerNode = (DesignerNode)item;
                    isGraphic = false;
                    isAttribute = true;
                }

                NSColor backgroundColor;

                // Color precedence: graphic, then any non-attribute, then positional attribute,
                // then authored attribute that is not pseudo-constant, otherwise dimensional.
                if (isGraphic)
                    backgroundColor = preferencesController.graphicColor();

                else if (!isAttribute)
                    backgroundColor = preferencesController.otherColor();

                else if (isAttribute && ((DesignerAttribute)designerNode).isPositional())
                    backgroundColor = preferencesController.positionalColor();

                else if (isAttribute && designerNode.isAuthored() && !((DesignerAttribute)designerNode).isPseudoConstant())
                    backgroundColor = preferencesController.authoredAttributeColor();

                else
                    backgroundColor = preferencesController.dimensionalColor();

                // ------------------------------
                // determine value or image object
                // ------------------------------

                if (isTheObject)
                {
                    // A column whose data cell is already a lock button reports that cell's state;
                    // otherwise a new lock button is set up for this node and its cell becomes the
                    // column's data cell. The state is returned boxed as an NSNumber.
                    NSCell dataCell = tableColumn.dataCell();
                    int result;

                    if (dataCell.isKindOfClass(typeof(DesignerLockButton)))
                        result = dataCell.state();

                    else
                    {
                        DesignerLockButton button = DesignerLockButton.lockButton();

                        button.updateStateForNode(designerNode);
                        button.setBackgroundColor(backgroundColor);
                        tableColumn.setDataCell(button.cell());
                        result = (int)button.state();
                    }

                    return NSNumber.numberWithInt(result);
                }
                else // theName, expression or value
                {
                    // The shared text cell is made this column's data cell and given the row's
                    // background color on each call, since one cell draws every row.
                    tableColumn.setDataCell(_defaultTextFieldCell);
                    _defaultTextFieldCell.setDrawsBackground(true);
                    _defaultTextFieldCell.setBackgroundColor(backgroundColor);

                    if (isTheObject) return Constants_DI.EmptyString;
                    if (isKey) return designerNode.key();
                    // Values are formatted through the inspector's units manager; in expression
                    // mode for attributes or faces the node is unparsed first and its object value
                    // is then returned.
                    if (!usesMathFormat) return designerNode.objectValueUsing(inspectorController.unitsManager());

                    designerNode.unparse(inspectorController.unitsManager());
                    return designerNode.objectValue();
                }
            }
            else
                return Constants_DI.EmptyString;
        }

        /// <summary>
        /// Renames a node with undo: the old name is copied and registered with the undo manager,
        /// the new name is set, and the retain taken in outlineView_setObjectValue is released.
        /// Observers are told the object changed, the node's rows are refreshed, and the document
        /// node is mapped to the root object before invalidation.
        /// </summary>
        public virtual void updateGraphic(DesignerNode graphic, NSString name)
        {
            DesignerDocumentData document = documentData();
            NSString oldname = (NSString)graphic.objectValue().copy();
            NSUndoManager undo = document.document().undoManager();

            undo.prepareWithInvocationTarget(this, graphic, oldname);
            graphic.setObjectValue(name);
            name.release();
            NSNotificationCenter.defaultCenter().postNotificationName(Constants_DI.DesignerObjectDidChange, this);
            refreshHierarchyDataForItem(graphic);

            if (graphic.isDocument())
                graphic = rootObject();

            document.invalidateGraphic(graphic);
        }

        /// <summary>
        /// Routes an edit by column and node kind: the lock column clicks its button cell,
        /// non-attributes are renamed through updateGraphic, attribute keys are renamed, and
        /// attribute values are parsed as plain values or, in expression mode, as expressions with
        /// form 'c'. Syncing stays off during the update and the full refresh is deferred to
        /// updateObjectHierarchyView.
        /// </summary>
        public virtual void outlineView_setObjectValue_forTableColumn_byItem(NSOutlineView outlineView, NSObject value, NSTableColumn tableColumn, NSObject item)
        {
            NSString actionName = "Set Name";
            DesignerInspectorController inspector = DesignerInspectorController.sharedInspectorController();
            DesignerDocumentData documentData_ = documentData();
            NSObject view = (NSObject)relevantView();
            NSString title = tableColumn.headerCell().stringValue();
            bool isKey = isKeyTitle(title);
            bool isValue = isValueTitle(title);
            bool isTheObject = !isKey && !isValue;
            bool recursiveCallsAreOkay = _recursiveHierarchyCallsAreOkay;

            _recursiveHierarchyCallsAreOkay = false;
            ((DesignerNode)item).willChange();
            value.retain();

            if (isTheObject)
                tableColumn.dataCell().performClick(this);

            else if (!((DesignerNode)item).isAttribute())
                updateGraphic((DesignerNode)item, (NSString)value);

            else if (isKey)
                documentData_.updateAttribute4_withKey_inView((DesignerAttribute)item, (NSString)value, (IDesignerRenderingProtocol)view);

            else if (!inspector.showsExpressions())
            {
                actionName = "Set Value";

                if (documentData_ != null)
                    documentData_.updateAttribute_withValueFromString_inView((DesignerAttribute)item, (NSString)value, (IDesignerRenderingProtocol)view);
            }
            else // isExpression
            {
                actionName = "Set Expression";

                documentData_.updateAttribute_withExpression_expressionForm_inView((DesignerAttribute)item, (NSString)value, 'c', (IDesignerRenderingProtocol)view);
            }

            _recursiveHierarchyCallsAreOkay = recursiveCallsAreOkay;
            _objectHierarchyViewNeedsFullRefresh = true;

            // The lock column sets no undo name; renames keep the default Set Name.
            if (!isTheObject && (documentData_ != null))
                documentData_.document().undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable(actionName, Constants_DI.UndoStrings, null));
        }

        /// <summary>
        /// Turns syncing off while collapsing and back on afterwards.
        /// </summary>
        public virtual void collapsing(bool collapsing)
        {
            _recursiveHierarchyCallsAreOkay = !collapsing;
        }

        /// <summary>
        /// Passes the expand notification through, so updateSelectionsInHierarchyView neither
        /// expands nor scrolls for it.
        /// </summary>
        public virtual void outlineViewItemDidExpand(NSNotification notification)
        {
            if (_recursiveHierarchyCallsAreOkay)
                updateSelectionsInHierarchyView(notification);
        }

        /// <summary>
        /// Refuses rows whose item is exactly a DesignerNode instance; items of any subclass can be
        /// selected.
        /// </summary>
        public virtual bool outlineView_shouldSelectItem(NSOutlineView outlineView, NSObject item)
        {
            return !item.isMemberOfClass(typeof(DesignerNode));
        }

        /// <summary>
        /// The lock column is never editable; the key column is editable only for authored
        /// attributes; other columns need a mutable object value and, for attributes while the
        /// coarse grid shows, parentIsParent true. The autocompletion formatter is enabled only for
        /// editable non-key cells of non-attributes, set up with the document's units manager and
        /// the expression lookup mode.
        /// </summary>
        public virtual bool outlineView_shouldEditTableColumn_item(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
        {
            DesignerInspectorController inspector = DesignerInspectorController.sharedInspectorController();
            DesignerAutoCompletionFormatter formatter = inspector.autoCompletionFormatter();
            DesignerAttribute attribute = (item is DesignerAttribute) ? (DesignerAttribute)item : null;
            NSString title = tableColumn.headerCell().stringValue();
            bool isKey = isKeyTitle(title);
            bool isValue = isValueTitle(title);
            bool isTheObject = !isKey && !isValue;
            bool isAttribute = ((DesignerNode)item).isAttribute();
            bool isAuthored = isAttribute && attribute.isAuthored();
            bool isEditable = ((DesignerNode)item).objectValueIsMutable() && (!(isAttribute && viewingData().showsCoarseGrid()) || attribute.parentIsParent());
            bool result = !isTheObject && (isKey ? isAuthored : isEditable);

            if (isKey || !result || isAttribute || (attribute ? attribute.valueIsLocked() : false))
            {
                formatter.setEnable(false);
            }
            else
            {
                bool showsExpressions = inspector.showsExpressions();

                formatter.setUnitsManager(documentData().unitsManager());
                formatter.setAttribute(attribute);
                formatter.setShouldLookupForAttribute(showsExpressions);
                formatter.setEnable(true);
            }

            return result;
        }

        /// <summary>
        /// Rebuilds the document selection from the selected outline rows, then notifies views and
        /// switches the inspector tab. Syncing is off for the whole pass so the resulting outline
        /// updates do not re-enter this handler.
        /// </summary>
        public virtual void outlineViewSelectionDidChange(NSNotification notification)
        {
            if (_recursiveHierarchyCallsAreOkay)
            {
                NSNotificationCenter center = NSNotificationCenter.defaultCenter();
                DesignerInspectorController inspector = DesignerInspectorController.sharedInspectorController();
                DesignerSelection itemSelection_ = documentData().selectedItems();
                NSEnumerator selectedRows = objectHierarchyView_.selectedRowEnumerator();
                int selectedIndex;
                int selectedN = objectHierarchyView_.numberOfSelectedRows();
                bool wasSelected;
                bool switchToAttributes = false;
                bool switchToGraphics = false;
                bool switchToRepeaters = false;
                // An empty outline selection counts as dirty so the views and inspector are still
                // told about the change.
                bool hierarchySelectionsDirty = (selectedN == 0);

                _recursiveHierarchyCallsAreOkay = false;
                itemSelection_.deselectAll();

                NSObject rowNumber;

                // The enumerator returns null after the last selected row, which ends the loop.
                while (rowNumber = selectedRows.nextObject())
                {
                    selectedIndex = (int)rowNumber.call(new SEL("intValue"));
                    NSObject item = objectHierarchyView_.itemAtRow(selectedIndex);

                    wasSelected = itemSelection_.isSelected((DesignerNode)item);

                    // The document row stands for the root object in the document selection.
                    if (((DesignerNode)item).isDocument())
                        item = rootObject();

                    // Nodes for which select returns true are handled by kind: a face also selects
                    // its corresponding attribute, an attribute selects its substructures, a
                    // repeater flags the repeat tab, and anything else is announced as a graphic
                    // at once.
                    if (itemSelection_.select((DesignerNode)item))
                    {
                        if (((DesignerNode)item).isFace())
                        {
                            item = ((DesignerFace)item).correspondingAttribute();

                            if (itemSelection_.select((DesignerNode)item))
                                hierarchySelectionsDirty = true;
                        }
                        else if (((DesignerNode)item).isAttribute())
                        {
                            if (itemSelection_.selectSubstructuresForAttribute((DesignerAttribute)item))
                            {
                                center.postNotificationName(Constants_DI.DesignerSelectionDidChange, item);
                                hierarchySelectionsDirty = true;
                            }

                            switchToAttributes = true;
                        }
                        else if (((BaseNSObject)item).isRepeater())
                        {
                            switchToRepeaters = true;
                            hierarchySelectionsDirty = true;
                        }
                        else
                        {
                            center.postNotificationName(Constants_DI.DesignerSelectionDidChange, item);
                            switchToGraphics = true;
                            hierarchySelectionsDirty = true;
                        }
                    }
                }

                // A dirty pass resyncs the outline, asks the views to follow and re-enables
                // redraw; when no kind was flagged, a SelectionDidChange with a null object is
                // posted, which the select handler treats as clearing the outline.
                if (hierarchySelectionsDirty)
                {
                    updateSelectionsInHierarchyView(null);
                    center.postNotificationName(Constants_DI.DesignerSelectionInViewsShouldChange, null);
                    documentData().setAllowsRedraw(true);

                    if (!switchToAttributes && !switchToGraphics & !switchToRepeaters)
                        center.postNotificationName(Constants_DI.DesignerSelectionDidChange, null);
                }

                // Each flagged kind posts its change notifications and selects its inspector tab;
                // several can run in one pass, attributes first, then graphics, then repeaters.
                if (switchToAttributes)
                {
                    center.postNotificationName(Constants_DI.DesignerSelectionInViewsShouldChange, null);
                    center.postNotificationName(Constants_DI.DesignerAttributeDidChange, this);
                    inspector.selectTab(Constants_DI.DesignerAttributeKey, true, false);
                }

                if (switchToGraphics)
                {
                    center.postNotificationName(Constants_DI.DesignerSelectionInViewsShouldChange, null);
                    center.postNotificationName(Constants_DI.DesignerObjectDidChange, this);
                    inspector.selectTab(Constants_DI.DesignerObjectKey, true, false);
                }

                if (switchToRepeaters)
                {
                    center.postNotificationName(Constants_DI.DesignerObjectDidChange, this);
                    center.postNotificationName(Constants_DI.DesignerRepeaterDidChange, this);
                    inspector.selectTab(Constants_DI.DesignerRepeatKey, true, false);
                }

                // The move matrix is refreshed for the new selection before syncing is re-enabled.
                updateMoveMatrix();
                _recursiveHierarchyCallsAreOkay = true;
            }
        }

        /// <summary>
        /// Returns true for every control and field editor.
        /// </summary>
        public virtual bool control(NSControl control, NSText fieldEditor)
        {
            return true;
        }
    }
}
