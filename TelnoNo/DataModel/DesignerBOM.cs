/*
 * Builds a bill of materials by grouping 3D graphics whose sorted bounding sizes and kind compare
 * as equal, and shows it in a two-level outline. DesignerBOM keeps DesignerBOMItem rows in
 * qualifier order. Its add finds the insertion point with indexForGraphic and either appends to a
 * matching row or inserts a new one, and addObjectsFromGroup walks nested groups into add.
 * DesignerBOMController serves that list as the outline's data source: a top-level row is a BOM
 * item shown through its first graphic, and the remaining graphics are its children. Selection is
 * mirrored both ways between the outline and the document, and the BOM's lock flag stops each
 * direction from echoing back into the other.
 */
using System;
using NextStep;
using NextStep.Definitions;

namespace TelnoNo.DataModel
{
	public class DesignerBOM : NSObject
	{
		/// <summary>
		/// Ordered smallest first, as DesignerBOMQualifier.compare ranks them; in a DesignerBOMItem
		/// this array holds that row's graphics instead, and the first one is the representative.
		/// </summary>
		protected NSMutableArray _items;
		/// <summary>
		/// Set while one side of the selection sync is writing into the other, so the callbacks
		/// that writing triggers return without echoing the change back.
		/// </summary>
		protected bool _lockedForSelectionChanges;
		
		public override NSObject init()
		{
			base.init();
			_items = NSMutableArray.arrayWithCapacity(1);
			_lockedForSelectionChanges = false;
			
			return this;
		}
		
		public override void dealloc()
		{
			_items.release();
			
			base.dealloc();
		}
		public virtual bool isBOMItem() { return true; }
		
		public bool lockedForSelectionChanges()
		{
			return _lockedForSelectionChanges;
		}
		
		/// <summary>
		/// Returns the previous flag so a caller can restore it afterwards; refreshData does this,
		/// so a reload nested inside an outer lock leaves it locked.
		/// </summary>
		public bool lockForSelectionChanges(bool flag)
		{
			var temp = _lockedForSelectionChanges;
			
			_lockedForSelectionChanges = flag;
			
			return temp;
		}
		
		public bool isGraphic()
		{
			return false;
		}
		
		public int count()
		{
			return _items.count();
		}
		
		public NSMutableArray items()
		{
			return _items;
		}
		
		public void clear()
		{
			_items.removeAllObjects();
		}
		
		public NSObject objectAtIndex(int index)
		{
			return _items.objectAtIndex(index);
		}
		
		public void remove(DesignerGraphic graphic)
		{
			// NOTE: not implemented
		}
		
		public void sort()
		{
			// NOTE: not implemented
		}
		
		/// <summary>
		/// Linear scan for the first item not ranked below the graphic, which is the insertion
		/// point that keeps _items sorted; returns count when every item ranks lower. Example with
		/// equal kinds: items 1x1x5 and 2x2x2, graphic 1x2x3. The first item compares ascending
		/// (1=1, then 1&lt;2), the second descending (2&gt;1), so the result is 1.
		/// </summary>
		public int indexForGraphic(DesignerGraphic graphic)
		{
			int index;
			int count = _items.count();
			
			for (index = 0; index < count; index++)
			{
				var item = (DesignerBOMItem)_items.objectAtIndex(index);
				
				if (item.compare(graphic) != NSComparisonResult.OrderedAscending)
					break;
			}
			
			return index;
		}
		
		/// <summary>
		/// The item at the insertion point is reused only when its qualifier compares OrderedSame;
		/// otherwise a new row is inserted there, so equal graphics share one row and the order is
		/// kept.
		/// </summary>
		public virtual void add(DesignerGraphic graphic)
		{
			int index = indexForGraphic(graphic);
			DesignerBOMItem item = null;
			
			if (_items.count() > index && (bool)(item = (DesignerBOMItem)_items.objectAtIndex(index)) && item.matches(graphic))
				item.add(graphic);
			else
			{
				item = (DesignerBOMItem)new DesignerBOMItem().init();
				
				item.add(graphic);
				_items.insertObject(item, index);
			}
		}
		
		/// <summary>
		/// Walks the group's graphics from last to first. Followers stand in for their relevant
		/// graphic, and groups not marked to show as one object are flattened recursively.
		/// Everything else is added when visible, except a group shown as one, which is added even
		/// when hidden. The parameter is reused as the loop variable.
		/// </summary>
		public void addObjectsFromGroup(DesignerGraphic group)
		{
			var graphics = ((DesignerGroup)group).graphics();
			int index = graphics.count();
			
			while (index-- > 0)
			{
				// A 2D graphic (an image) is no part: it reads as nil and is skipped.
				group = graphics.objectAtIndex(index) as Designer3DGraphic;
				
				if (group != null && group.isFollower())
					group = ((DesignerFollower)group).relevantGraphic();
				
				if (group != null)
				{
					bool isGroup = group.isGroup();
					bool showAsOne = isGroup && group.showAsOneObjectInBOM();
					
					if (isGroup && !showAsOne)
						addObjectsFromGroup(group);
					else
					{
						if (showAsOne || group.isVisible())
							add(group);
					}
				}
			}
		}
	}
	
	/// <summary>
	/// Outline data source and delegate for the BOM view; setDocument must run before the outline
	/// asks for rows, as several callbacks use _document without a null check.
	/// </summary>
	public class DesignerBOMController : NSObject, INSOutlineViewDataSource
	{
		protected DesignerViewingData _viewingData;
		protected DesignerDocument _document;
		/// <summary>
		/// Graphic whose name cell is being edited; the name column shows its plain name until the
		/// edit is committed.
		/// </summary>
		protected DesignerGraphic _graphicBeingEdited;
		
		public NSButton fullyQualifyNamesCheckbox; //xibOutlet
		public NSOutlineView billOfMaterialsView_; //xibOutlet
		
		/// <summary>
		/// Top-level rows are DesignerBOMItem objects and deeper rows are graphics; a BOM item maps
		/// to its chosen representative, so every row resolves to one graphic.
		/// </summary>
		public DesignerGraphic graphicForItem(NSObject item)
		{
			DesignerGraphic graphic = null;
			
			if (item is DesignerGraphic)
				graphic = (DesignerGraphic)item;
			
			if ((bool)item.call("isBOMItem"))
				graphic = ((DesignerBOMItem)item).chosenRepresentative();
			
			return graphic;
		}
		
		/// <summary>
		/// A null notification reloads unconditionally; otherwise only notifications from this
		/// controller's document do. The lock keeps selection callbacks fired by reloadData from
		/// writing the outline's selection back to the document, and restoring the saved flag
		/// rather than clearing it respects an enclosing lock.
		/// </summary>
		public void refreshData(NSNotification notification)
		{
			if (_document != null)
			{
				if (notification == null || notification.object_() == _document)
				{
					var bom = _document.documentData().billOfMaterials();
					bool flag = bom.lockForSelectionChanges(true);
					
					billOfMaterialsView_.reloadData();
					bom.lockForSelectionChanges(flag);
				}
			}
		}
		
		/// <summary>
		/// The root (null item) has one child per BOM row. A BOM row shows its first graphic
		/// itself, so it lists count minus one children: a row of 3 graphics has 2, served by
		/// outlineView_child_ofItem from positions 1 and 2. Graphic rows have none.
		/// </summary>
		public int outlineView_numberOfChildrenOfItem(NSOutlineView outlineView, NSObject item)
		{
			int numberOfChildren = 0;
			
			if ((bool)_document)
			{
				if (item == null)
					numberOfChildren = _document.documentData().billOfMaterials().count();
				
				if (item != null && (bool)item.call("isBOMItem"))
					numberOfChildren = ((DesignerBOMItem)item).count() - 1;
			}
			
			return numberOfChildren;
		}
		
		public bool outlineView_isItemExpandable(NSOutlineView outlineView, NSObject item)
		{
			// The root and BOM rows with more than one graphic expand; a single-graphic row has no
			// children to show.
			return (bool)item == false || ((bool)item.call("isBOMItem") && ((DesignerBOMItem)item).count() > 1);
		}
		
		/// <summary>
		/// Records the edited graphic so the name column switches to its plain name while editing;
		/// editing is always allowed.
		/// </summary>
		public bool outlineView_shouldEditTableColumn_item(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
		{
			_graphicBeingEdited = graphicForItem(item);
			
			return true;
		}
		
		public NSObject outlineView_child_ofItem(NSOutlineView outlineView, int child, NSObject item)
		{
			return (bool)item == false ? _document.documentData().billOfMaterials().objectAtIndex(child) : ((DesignerBOMItem)item).objectAtIndex(child + 1);
		}
		
		/// <summary>
		/// Builds each cell's text by column identifier: Name gives the name, Count the row's
		/// quantity, Kind the cylinder marker for kind 1, and any other identifier the dimensions.
		/// Graphic rows leave Count and Kind empty, and their background colour differs from BOM
		/// rows.
		/// </summary>
		public NSObject outlineView_objectValueForTableColumn_byItem(NSOutlineView outlineView, NSTableColumn tableColumn, NSObject item)
		{
			var preferences = DesignerPreferencesController.sharedPreferencesController();
			var cell = (NSTextFieldCell)tableColumn.dataCell();
			NSString columnIdentifier = (NSString)tableColumn.identifier();
			
			bool columnIsName = columnIdentifier.isEqualToString("Name");
			bool columnIsKind = columnIdentifier.isEqualToString("Kind");
			bool columnIsCount = columnIdentifier.isEqualToString("Count");
			
			bool itemIsGraphic = (bool)item.call("isGraphic");
			bool fullyQualifyNames = DesignerPreferences.sharedPreferences().fullyQualifyNames();
			
			DesignerGraphic representative = graphicForItem(item);
			DesignerBOMQualifier qualifier = representative.qualifier();
			NSString unicodeRep = NSString.stringWithCharacters(Constants_DI.UnicodeForCylinder, 1);
			
			NSString value = Constants_NS.EmptyString;
			
			cell.setDrawsBackground(true);
			cell.setBackgroundColor(itemIsGraphic ? preferences.otherColor() : preferences.graphicColor());
			
			// Fully qualified names are used when the preference is on, except for the graphic
			// being edited, which shows its plain name.
			if (columnIsName)
				value = fullyQualifyNames && (_graphicBeingEdited == null || !_graphicBeingEdited.isEqualTo(representative)) ? representative.fullyQualifiedName() : representative.name();
			else if (columnIsCount)
				value = itemIsGraphic ? Constants_NS.EmptyString : ((DesignerBOMItem)item).quantity();
			else if (columnIsKind)
				value = itemIsGraphic ? Constants_NS.EmptyString : qualifier.kind() == 1 ? Constants_DI.MarkerForCylinder : Constants_NS.EmptyString;
			else
			{
				// Recomputed on every request, so a change of units shows on the next redraw.
				qualifier.updateDimensionsUsing(_document.unitsManager());
				value = qualifier.dimensions();
				
				if (itemIsGraphic)
				{
					if (debug_id == "materialsView")
						Console.WriteLine("");
					
					// For a graphic row, walks upward to the nearest earlier row at a lower level,
					// which is its parent BOM row. The size is blanked when it equals the parent's
					// dimension text, so only children whose text differs show a size.
					int row = outlineView.rowForItem(item);
					int level = outlineView.levelForRow(row);
					
					while (row-- > 0)
					{
						if (level > outlineView.levelForRow(row))
						{
							item = outlineView.itemAtRow(row);
							
							if (value.isEqualToString(((DesignerBOMItem)item).chosenRepresentative().qualifier().dimensions()))
								value = Constants_NS.EmptyString;
							
							break;
						}
					}
				}
			}
			
			return value;
		}
		
		/// <summary>
		/// Mirrors the document's selection into the outline. Skipped while locked, since the
		/// change then came from the outline itself; locking during the update keeps deselectAll
		/// and selectRow from triggering the write-back in outlineViewSelectionDidChange.
		/// </summary>
		public void selectionChanged(NSNotification notification)
		{
			var bom = _document != null ? _document.documentData().billOfMaterials() : null;
			
			if (bom != null && !bom.lockedForSelectionChanges())
			{
				var graphics = _document.documentData().selectedItems().selectedGraphics();
				int index = graphics.count();
				
				bom.lockForSelectionChanges(true);
				billOfMaterialsView_.deselectAll(this);
				
				while (index-- > 0)
				{
					var graphic = (DesignerGraphic)graphics.objectAtIndex(index);
					
					if (!graphic.isEqualTo(_document.documentData().documentObject()) && graphic.isGraphic())
					{
						// A graphic has no row of its own when it is the representative shown by
						// its BOM row or its parent is collapsed; then the BOM row at its
						// insertion point is selected if that row compares OrderedSame.
						int row = billOfMaterialsView_.rowForItem(graphic);
						
						if (row == -1)
						{
							int graphicIndex = bom.indexForGraphic(graphic);
							var items = (Vector)bom.items();
							
							if (items.count() > graphicIndex)
							{
								var item = (DesignerBOMItem)items.objectAtIndex(graphicIndex);
								
								if ((bool)item && item.compare(graphic) == NSComparisonResult.OrderedSame)
									row = billOfMaterialsView_.rowForItem(item);
							}
						}
						
						// Extends the selection rather than replacing it, so each selected graphic
						// adds its row.
						if (row != -1)
							billOfMaterialsView_.selectRow(row, true);
					}
				}
				
				billOfMaterialsView_.setNeedsDisplay(true);
				bom.lockForSelectionChanges(false);
			}
		}
		
		/// <summary>
		/// Expanding or collapsing changes which rows exist, so the outline selection is rebuilt
		/// from the document.
		/// </summary>
		public void outlineViewItemDidCollapse(NSNotification notification)
		{
			selectionChanged(null);
		}
		
		public void outlineViewItemDidExpand(NSNotification notification)
		{
			selectionChanged(null);
		}
		
		/// <summary>
		/// The reverse direction: the outline's selected rows replace the document selection. The
		/// lock stays held until the notifications have been posted, so a selectionChanged they
		/// trigger leaves the outline alone. The inspector opens only when at least one row was
		/// selected.
		/// </summary>
		public void outlineViewSelectionDidChange(NSNotification notification)
		{
			var bom = _document.documentData().billOfMaterials();
			
			if (!bom.lockedForSelectionChanges())
			{
				var notificationCenter = NSNotificationCenter.defaultCenter();
				var selection = _document.documentData().selectedItems();
				NSEnumerator enumerator = billOfMaterialsView_.selectedRowEnumerator();
				NSObject item;
				DesignerGraphic graphic = null;
				
				bom.lockForSelectionChanges(true);
				selection.deselectAll();
				
				while ((bool)(item = enumerator.nextObject()))
				{
					// The enumerator yields row numbers as objects; each becomes its outline item,
					// then a graphic.
					int row = (int)item.call("intValue");
					item = billOfMaterialsView_.itemAtRow(row);
					graphic = graphicForItem(item);
					
					if (!selection.isSelected(graphic))
						selection.select(graphic);
				}
				
				notificationCenter.postNotificationName(Constants_DI.DesignerSelectionInViewsShouldChange, null);
				notificationCenter.postNotificationName(Constants_DI.DesignerObjectDidChange, this);
				notificationCenter.postNotificationName(Constants_DI.DesignerRefreshHierarchySelectionsNotification, null);
				
				bom.lockForSelectionChanges(false);
				
				if ((bool)graphic)
					DesignerInspectorController.sharedInspectorController().openObjectInspector(null);
			}
		}
		
		/// <summary>
		/// The previous value is copied before it is replaced, and that copy is what the undo
		/// manager is given.
		/// </summary>
		public void updateGraphic(DesignerGraphic graphic, NSString value)
		{
			var notificationCenter = NSNotificationCenter.defaultCenter();
			NSString previousValue = (NSString)graphic.objectValue().copy();
			
			graphic.willChange();
			graphic.setObjectValue(value);
			graphic.willChange();
			
			notificationCenter.postNotificationName(Constants_DI.DesignerObjectDidChange, this);
			notificationCenter.postNotificationName(Constants_DI.DesignerRefreshHierarchySelectionsNotification, null);
			
			_document.undoManager().prepareWithInvocationTarget(this, graphic, previousValue);
		}
		
		/// <summary>
		/// Commits an edit to the row's graphic whatever the column and names the undo action.
		/// Clearing _graphicBeingEdited returns the name column to the fully qualified form when
		/// that preference is on.
		/// </summary>
		public void outlineView(NSOutlineView outlineView, NSObject value, NSTableColumn tableColumn, NSObject item)
		{
			DesignerGraphic graphic = graphicForItem(item);
			
			updateGraphic(graphic, (NSString)value);
			_document.undoManager().setActionName(Methods_NS.NSLocalizedStringFromTable((NSString)"Set Name", Constants_DI.UndoStrings, null));
			
			_graphicBeingEdited = null;
		}
		
		public void controlTextDidEndEditing(NSNotification notification)
		{
		}
		
		public NSOutlineView billOfMaterialsView()
		{
			return billOfMaterialsView_;
		}
		
		/// <summary>
		/// Order matters: data is reloaded first so selectionChanged finds the new rows, and
		/// updateView then redraws and syncs the checkbox.
		/// </summary>
		public void refreshAndRedraw(NSNotification notification)
		{
			refreshData(null);
			selectionChanged(null);
			updateView(null);
		}
		
		/// <summary>
		/// Redraw is skipped only when the notification carries an object and either no document is
		/// set or that object is neither this document nor any document. A null notification, or
		/// one without an object, always redraws. The checkbox is synced in every case.
		/// </summary>
		public void updateView(NSNotification notification)
		{
			bool redraw = true;
			
			if ((bool)notification)
			{
				var obj = notification.object_();
				
				if ((bool)obj && ((bool)_document == false || (obj != _document && (bool)obj.call("isDocument") == false)))
					redraw = false;
			}
			
			if (redraw)
				billOfMaterialsView_.setNeedsDisplay(true);
			
			fullyQualifyNamesCheckbox.setState(DesignerPreferences.sharedPreferences().fullyQualifyNames());
		}
		
		/// <summary>
		/// Stores the preference and tells observers an attribute changed, then rebuilds the view
		/// so names switch form at once.
		/// </summary>
		public IBAction fullyQualifyNamesCheckboxAction(NSObject sender)
		{
			var state = ((NSButton)sender).state();
			bool value = state == eButtonStates.eButtonStateOn ? true : false;
			
			DesignerPreferences.sharedPreferences().setForFullyQualifyingNames(value);
			NSNotificationCenter.defaultCenter().postNotificationName(Constants_DI.DesignerAttributeDidChange, this);
			
			refreshAndRedraw(null);
			
			return null;
		}
		
		/// <summary>
		/// Observes the three notifications from any sender (null object); _graphicBeingEdited
		/// starts out null.
		/// </summary>
		public override NSObject init()
		{
			base.init();
			
			var notificationCenter = NSNotificationCenter.defaultCenter();
			
			notificationCenter.addObserver
				(
					this,
					new NotificationEvent(refreshAndRedraw),
					Constants_DI.DesignerRefreshBOMDataNotification,
					null
				);
			
			notificationCenter.addObserver
				(
					this,
                    new NotificationEvent(updateView),
                    Constants_DI.DesignerRefreshBOMViewNotification,
                    null
				);
			
			notificationCenter.addObserver
				(
					this,
					new NotificationEvent(selectionChanged),
					Constants_DI.DesignerSelectionDidChange,
					null
				);
			
			_graphicBeingEdited = null;
			
			return this;
		}
		
		/// <summary>
		/// Passes false for the cutting-diagram flag when no viewing data is given.
		/// </summary>
		public void setDocument(DesignerDocument document, DesignerViewingData viewingData)
		{
			_viewingData = viewingData;
			_document = document;
			
			_document.documentData().
				redrawBOMShowingCuttingDiagram
				(
				    (bool)_viewingData ? _viewingData.showsCuttingDiagram() : false
				);
		}
	}
}
