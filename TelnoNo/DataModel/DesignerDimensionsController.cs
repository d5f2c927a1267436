/*
 * Serves as data source and delegate for a table of the child attributes of whatever object is set
 * as the data repository, reaching those children through selector calls by name. Columns are told
 * apart by their header title, and objectValueForAttribute builds each cell's content and color.
 * Edits go through updateAttribute into the inspector's document data, and selection changes
 * rewrite the document selection and post refresh notifications. awakeFromNib must run first,
 * since it fetches the shared inspector and preferences controllers the other methods use.
 */
using NextStep;
using static NextStep.Methods_NS;
using static NextStep.Constants_DI;
using static NextStep.Constants_NS;
using NextStep.Definitions;

namespace TelnoNo.DataModel
{	
	public class DesignerDimensionsController : NSObject, INSTableDataSourceWritable
	{
		public NSTableView	dimensionsView;
		public DesignerPreferencesController	_preferences;
		public DesignerInspectorController	_inspector;
		/// <summary>
		/// Supplies the rows; while it is null the table has no rows, cell values are null and
		/// selection cannot change.
		/// </summary>
		protected NSObject					_dataRepository;
		
		public virtual void setupLockColumnHeader(  ) {
			DesignerLockButton lockButton = DesignerLockButton.lockedButton(  );
			NSTableColumn tableColumn = (NSTableColumn)dimensionsView.tableColumns().objectAtIndex( 1 );
			
			tableColumn.setHeaderCell( lockButton.cell(  ) );
		}
		
		public virtual void setupNotifications(  ) {
			NSNotificationCenter notificationCenter = NSNotificationCenter.defaultCenter(  );
			notificationCenter.addObserver(this, new NotificationEvent(this.abortEditing), DesignerAbortEditingInHierarchy, null);
		}		
		
		public override void awakeFromNib(  ) {			
			// Column index 2 holds the values; its data cell gets the inspector's auto-completion
			// formatter, which tableView_shouldEditTableColumn_row later points at the row being
			// edited.
			NSTableColumn nameColumn = (NSTableColumn)dimensionsView.tableColumns().objectAtIndex( 2 );
			NSCell valueCell = nameColumn.dataCell();
			
			_inspector = DesignerInspectorController.sharedInspectorController();
			_preferences = DesignerPreferencesController.sharedPreferencesController();
			
			valueCell.setFormatter( _inspector.autoCompletionFormatter(  ) );
			setupLockColumnHeader(  );
			setupNotifications(  );
		}
		
		public virtual void setDataRepository( NSObject dataRepository ) {
			// Drops the current selection before switching repositories, so row indexes selected
			// in the old repository are not applied to the new one's children.
			dimensionsView.deselectAll( null );
			_dataRepository = dataRepository;
		}
		
		public virtual DesignerGraphic graphic(  ) {		return ( _dataRepository as DesignerGraphic );	}
		
		public virtual void abortEditing( NSNotification notification ) {		dimensionsView.abortEditing(  );	}
		
		public virtual void updateView() {
			NSTableColumn valuesColumn = (NSTableColumn)dimensionsView.tableColumns().objectAtIndex( 2 );
			NSCell		 valueCell = valuesColumn.headerCell(  );
			bool		 	showsExpressions = _inspector.showsExpressions(  );
			
			// isValueTitle accepts both of these titles, so this column is still found as the
			// value column in either mode.
			valueCell.setStringValue( showsExpressions ? DesignerExpressionKey : DesignerValueKey );
			dimensionsView.setNeedsDisplay( true );
		}
		
		public virtual int numberOfRowsInTableView( NSTableView tableView ) {
			if ( _dataRepository == null ) return( 0 );
			else return( (int)_dataRepository.call(new SEL("numberOfChildrenInView:"), null) );
		}		
		
		public virtual NSObject objectValueForAttribute( DesignerAttribute attribute, int kind, NSTableColumn tableColumn, NSColor color ) {
			// Kinds are character codes: 'L' lock, 'K' key, 'V' value or expression; the table
			// callback chooses one from the column's header title.
			const int LockColumn = (int)'L';
			const int KeyColumn = (int)'K';			
			const int ExpressionColumn = (int)'V';
			
			if ( attribute != null ) {
				if ( kind == LockColumn ) {
					// For the lock kind a fresh lock button is set up from the attribute and the
					// row color, its cell becomes the column's data cell, and the button state is
					// returned as a number.
					DesignerLockButton lockButton = DesignerLockButton.lockButton(  );
					
					lockButton.updateStateForNode( attribute );
					lockButton.setBackgroundColor( color );
					
					tableColumn.setDataCell( lockButton.cell(  ) );
					 
					return( NSNumber.numberWithInt( (int)lockButton.state(  ) ) );
				} else {
					NSTextFieldCell cell = (NSTextFieldCell)tableColumn.dataCell(  );
					
					cell.setDrawsBackground( true );
					cell.setBackgroundColor( color );
					
					switch ( kind ) {
						case KeyColumn:
							return( attribute.key( ) );
						case ExpressionColumn: {
							DesignerUnitsManager	manager = _inspector.unitsManager(  );
							
							// In expression mode the attribute first re-forms its expression text
							// with the units manager and its stored object value is returned;
							// otherwise the value is produced through the units manager.
							if ( _inspector.showsExpressions(  ) ) {
								attribute.unparse( manager );
								return( attribute.objectValue(  ) );
							} else return( (NSObject)attribute.objectValueUsing( manager ) );
						}
					}
				}
			}
			
			return( Constants_DI.EmptyString );
		}
		
		public virtual bool isKeyTitle( NSString title ) {		return ( title.isEqualToString(DesignerElementKey) || title.isEqualToString(DesignerDimensionKey) );	}
		public virtual bool isValueTitle( NSString title ) {	return ( title.isEqualToString(DesignerValueKey) || title.isEqualToString(DesignerExpressionKey) );	}		
		
		public virtual NSObject tableView_objectValueforTableColumn_row( NSTableView tableView, NSTableColumn tableColumn, int row ) {
			if ( _dataRepository == null ) return( null );
			else {
				DesignerAttribute	attribute = (DesignerAttribute)_dataRepository.call(new SEL("childAtIndex:inView:"), row);				
				NSString			headerCellTitle = tableColumn.headerCell(  ).stringValue(  );
				NSColor				color;
				const int 			LockColumn = (int)'L';
				const int 			KeyColumn = (int)'K';			
				const int 			ExpressionColumn = (int)'V';
				int					kind;
				bool				isKeyColumn = isKeyTitle( headerCellTitle ),
									isValueColumn = isValueTitle( headerCellTitle ),
									isPositional = (bool)_dataRepository.call(new SEL("isPositionalAttribute:"), attribute);
				
				
				// Example: a header titled DesignerValueKey or DesignerExpressionKey gives 'V',
				// DesignerElementKey or DesignerDimensionKey gives 'K', and any other title gives
				// 'L'.
				kind = isKeyColumn ? KeyColumn : ( isValueColumn ? ExpressionColumn : LockColumn );
				// Positional attributes take the preferences' positional color and others the
				// dimensional color; white is used when the repository's boolean conversion yields
				// false.
				color = !(bool)_dataRepository ? NSColor.whiteColor() : ( isPositional ? _preferences.positionalColor() : _preferences.dimensionalColor() );

				return( objectValueForAttribute( attribute, kind, tableColumn, color ) );
			}
		}		
		
		/// <summary>
		/// The attribute is told it will change before the document data applies the new text,
		/// either as an expression or as a value parsed from the string, in the relevant view; the
		/// undo action name then matches the mode used. A null attribute skips willChange but is
		/// still passed on.
		/// </summary>
		public virtual void updateAttribute( DesignerAttribute attribute, NSString value ) {			
			IDesignerRenderingProtocol	   	viewOrDocument = _inspector.relevantView(  );
			DesignerDocumentData			documentData = _inspector.documentData(  );
			DesignerDocument				document = (DesignerDocument)_inspector.document( );
			NSString						actionNameKey = DesignerSetValueKey;
			
			if ( attribute != null ) {
				attribute.willChange();
			}

			if ( _inspector.showsExpressions(  ) ) {
				actionNameKey = DesignerSetExpressionKey;
				documentData.updateAttribute_withExpression_expressionForm_inView( attribute, (NSString)value.retain().ToString(), 'c', viewOrDocument );
			} else {
				documentData.updateAttribute_withValueFromString_inView( attribute, (NSString)value.retain().ToString(), viewOrDocument );
			}
			
			document.undoManager(  ).setActionName( NSLocalizedStringFromTable( actionNameKey, UndoStrings, null ) );
		}
		
		public virtual void tableView_setObjectValue_forTableColumn_row( NSTableView tableView, NSObject value, NSTableColumn tableColumn, int row ) {
			NSString cellValueTitle = tableColumn.headerCell(  ).stringValue(  );
			
			if ( cellValueTitle.isEqualToString( DesignerValueKey ) ||
				 cellValueTitle.isEqualToString( DesignerExpressionKey ) ) {
				DesignerNode	node = _dataRepository as DesignerNode;
				// The attribute is null when the repository is not a DesignerNode or the row's
				// child is not an attribute.
				DesignerAttribute attribute = node != null ? node.childAtIndex( row, null ) as DesignerAttribute : null;
				updateAttribute( attribute, (NSString)value.ToString() );
			}
		}
			
		public virtual bool selectionShouldChangeInTableView( NSTableView tableView ) {		return ( _dataRepository != null );	}

		public virtual bool tableView_shouldEditTableColumn_row( NSTableView tableView, NSTableColumn tableColumn, int row ) {
			DesignerAutoCompletionFormatter	formatter = _inspector.autoCompletionFormatter(  );
			DesignerAttribute				node = ( (bool)_dataRepository ? ( _dataRepository as DesignerNode ).childAtIndex( row, null ) : null ) as DesignerAttribute;
			NSString						cellValueTitle = tableColumn.headerCell(  ).stringValue(  );
			// Example: a key column row is never editable; a locked attribute is not; an unlocked
			// attribute is editable when parentIsParent is true; a row with no attribute is
			// editable only while the cutting diagram is not shown.
			bool							isAttribute = ( node != null ),
											isElementRow = isKeyTitle( cellValueTitle ),
											isLocked = isAttribute ? node.valueIsLocked(  ) : false,
											showsCuttingDiagram = ( _inspector.viewingData() != null ) ? _inspector.viewingData().showsCuttingDiagram(  ) : false,
											shouldEdit = ( !isElementRow && !isLocked && ( isAttribute ? node.parentIsParent(  ) : !showsCuttingDiagram ) );
			
			// The formatter is pointed at this row only when editing is allowed, but its enabled
			// state is set for every row so it does not stay enabled from an earlier row.
			if ( shouldEdit ) {
				formatter.setAttribute( node );
				if ( node != null ) formatter.setUnitsManager( node.parentGraphic( ).documentData( ).unitsManager( ) );
				formatter.setShouldLookupForAttribute( _inspector.showsExpressions( ) );
			}
			
			formatter.setEnable( shouldEdit );			
			
			return( shouldEdit );
		}
		
		public virtual void tableViewSelectionDidChange( NSNotification notification ) {
			DesignerSelection		selectionList = null;
			NSNotificationCenter	notificationCenter = NSNotificationCenter.defaultCenter(  );
			DesignerDocumentData    documentData = _inspector.documentData(  );
			
			if ( documentData != null ) selectionList = documentData.selectedItems(  );
			NSEnumerator			selectedRowEnumerator = dimensionsView.selectedRowEnumerator(  );
			NSNumber 				rowIndex;
			bool 					dataChanged = false;
			
			if ( selectionList != null ) {
				// Faces, dimensions and attributes are removed from the document selection before
				// the selected rows are re-added, so that selection mirrors the table.
				selectionList.deselectAllForClass( typeof(DesignerFace) );
				selectionList.deselectAllForClass( typeof(DesignerDimension) );
				selectionList.deselectAllForClass( typeof(DesignerAttribute) );
			}
			
			do {
				int rowValue;
				
				if ( ( rowIndex = ((NSNumber)(selectedRowEnumerator.nextObject()))) == null ) break;
				
				rowValue = ((NSNumber)rowIndex).intValue(  );

				if ( _dataRepository != null ) {
					DesignerNode attributeNode;
					
					attributeNode = (DesignerNode)_dataRepository.call(new SEL("childAtIndex:inView:"), rowValue, null);
					dataChanged = true;
					
					notificationCenter.postNotificationName(
							DesignerRefreshHierarchySelectionsNotification,
							attributeNode
						);

					if ( selectionList != null ) {
						selectionList.selectSubstructuresForAttribute( attributeNode );
						selectionList.select( attributeNode );
					}
				}
			} while ( true );
				
			// The broadcasts and redraw happen only when at least one row was processed; with no
			// rows selected the selection list is still cleared, but nothing is posted.
			if ( dataChanged ) {
				notificationCenter.postNotificationName( DesignerAttributeDidChange, this );
				notificationCenter.postNotificationName( DesignerSelectionInViewsShouldChange, null );
				notificationCenter.postNotificationName( DesignerRefreshHierarchySelectionsNotification, null );
				notificationCenter.postNotificationName( DesignerRefreshHierarchyViewNotification, null );
				
				if ( documentData != null ) {
					documentData.setAllowsRedraw( true );
					documentData.setNeedsDisplay( true );
				}
			}
		}
	}
}
