/*
 * Hands loading, saving, printing and window bookkeeping to a DesignerDocumentData object that
 * init creates, and keeps window titles in step after saves, renames and reverts. Sheet-based
 * actions (save, revert, print, page layout) first call prepareForPantherSheetBug, which within a
 * range of system versions brings the main window front when another design window is current and
 * remembers that window. cleanupAfterPantherSheetBug, observing the end of any sheet, brings the
 * remembered window back, and writes and reverts forget it. Reverting rebuilds the document data
 * and matches existing window controllers to the count the file describes.
 */
using NextStep;
using static NextStep.Methods_NS;
using NextStep.Definitions;
using static NextStep.Constants_NS;
using static NextStep.Constants_DI;

namespace TelnoNo.DataModel
{	
	public class DesignerDocument : NSDocument 
	{
		protected DesignerDocumentData	_documentData;
		protected DesignerBannersController _banners;
		/// <summary>
		/// Design window set aside while a sheet runs; when set, printShowingPrintPanel prints
		/// through its controller instead of the current one.
		/// </summary>
		protected NSWindow _pantherSheetBugWindow;
		
		public void prepareForPantherSheetBug(  ) {
			if ( ( !DesignerApplicationController.olderThanSystemVersion( 0x1030 ) ) &&
				   DesignerApplicationController.olderThanSystemVersion( 0x1040 ) ) {
			// fix for Sheets bug
				NSWindow currentWindow = _documentData.currentController(  ).window(  ), 
						 mainWindow = ((DesignerDocumentWindowController)base.windowControllers().objectAtIndex(0)).window(  );
				
				 // The current window is remembered only when it differs from the first window
				 // controller's window; design windows then lose child status and the main window
				 // comes to the front.
				 _pantherSheetBugWindow = ( currentWindow != mainWindow )  ? currentWindow : null;
				if ( _pantherSheetBugWindow != null ) {
					_banners.updateDesignWindowsForChildStatus( false );
					mainWindow.makeKeyAndOrderFront( this );
				}
			}
		}
		
		public void cleanupAfterPantherSheetBug( NSNotification notification ) {
			if ( _pantherSheetBugWindow != null ) {
				// Child status is restored according to the auto-tiling preference; the field is
				// not cleared here, so it stays set until the next write, revert or prepare call.
				bool shouldCascadeWindows = DesignerPreferences.sharedPreferences(  ).toggleAutoTilingOfWindows(  );
				
				_banners.updateDesignWindowsForChildStatus( shouldCascadeWindows );
				_pantherSheetBugWindow.makeKeyAndOrderFront( this );
			}
		}
		
		public override NSObject init(  )	{		
			if ( base.init( ) != null ) {
				NSNotificationCenter	notificationCenter = NSNotificationCenter.defaultCenter(  );
				
				// The document data must exist before setFileName below, whose override updates
				// the data's title; revertToSavedFromFile calls init again, which replaces this
				// object.
				_documentData = (DesignerDocumentData)new DesignerDocumentData().initWithinDocument(this);
				_banners = DesignerBannersController.sharedBannersController(  );
				
				_pantherSheetBugWindow = null;
				
				notificationCenter.addObserver( this, new NotificationEvent(this.cleanupAfterPantherSheetBug), NSWindowDidEndSheetNotification, null );
				
				setFileName( DesignerUntitledKey );	
			}
			
			return( this );
		}
		
		public override void close(  ) {			
			// Controller state is stored into the document data before the base class closes the
			// document.
			_documentData.saveControllers(  );
			base.close(  );
		}
		
		public IBAction closeButtonAction( NSObject sender ) {
			NSApplication.NSApp.stopModal(_documentData.currentController());
			return( null );
		}
		
		public bool isGraphic(  ) {	return ( false );	}
		public DesignerUnitsManager unitsManager() {	return ( _documentData.unitsManager(  ) );		}
		public DesignerDocumentData documentData() { return ( _documentData );	}

		
		public bool setIsInCuttingDiagramMode( bool isInCuttingDiagramMode ) {
			return ( _documentData.setIsInCuttingDiagramMode( isInCuttingDiagramMode ) );
		}
		
		public bool isInCuttingDiagramMode( ) {
			return ( _documentData.isInCuttingDiagramMode( ) );
		}
		
		public override IBAction saveDocument( NSObject sender ) {
			prepareForPantherSheetBug( );
			base.saveDocument(sender);
			
			if ( _documentData != null ) {
				NSArray controllers = _documentData.document().windowControllers();
				int 	count = controllers.count(  );

				// After a save each window controller refreshes its title, or the data's current
				// controller does when none is attached, followed by the data's own title;
				// saveDocumentAs repeats this, saveDocumentTo refreshes only the current
				// controller.
				if ( count == 0 ) _documentData.currentController(  ).updateTitle();
				else {
					for ( int i = 0; i < count; i++ ) 
						((DesignerDocumentWindowController)controllers.objectAtIndex(i)).updateTitle(  );
				}
				
				_documentData.updateTitle(  );			
			}
			
			return( null );
		}
		
		public override IBAction saveDocumentAs( NSObject sender ) {
			prepareForPantherSheetBug( );
			base.saveDocumentAs(sender);
			
			if ( _documentData != null ) {
				NSArray controllers = _documentData.document().windowControllers();
				int 	count = controllers.count(  );
				
				if ( count == 0 ) _documentData.currentController(  ).updateTitle();
				else {
					for ( int i = 0; i < count; i++ ) 
						((DesignerDocumentWindowController)controllers.objectAtIndex(i)).updateTitle(  );
				}
				
				_documentData.updateTitle(  );			
			}
			
			return( null );
		}
		
		public override IBAction saveDocumentTo( NSObject sender ) {
			prepareForPantherSheetBug( );
			base.saveDocumentTo(sender);
			
			_documentData.currentController(  ).updateTitle();
			
			_documentData.updateTitle(  );
 
			return( null );
		}
		
		public override bool writeWithBackupToFile( NSString fullDocumentPath, NSString docType, NSSaveOperationType saveOperationType ) {
			bool returnValue = false;
			
			// Nothing is written without a valid active license, and false is returned. After a
			// successful write the path becomes the last saved file and the current window's frame
			// is saved under the file's last path component.
			if ( DesignerLicensesManager.activeLicenseIsValid(  ) ) {
				returnValue = base.writeWithBackupToFile( fullDocumentPath, docType, saveOperationType );
				
				if ( returnValue ) {
					DesignerPreferences.sharedPreferences(  ).setLastSavedFile( (string)fullDocumentPath );
					{
						DesignerDocumentWindowController currentController = _documentData.currentController(  );
						
						if ( currentController != null ) currentController.window(  ).saveFrameUsingName(fullDocumentPath.lastPathComponent(  ));
					}
				}
			}
			
			// Cleared whether or not the write happened, ending the sheet workaround for this
			// save.
			_pantherSheetBugWindow = null;
			
			return( returnValue );
		}
		
		public override NSData dataRepresentationOfType( NSString type ) {
			return( _documentData.dataRepresentationOfType( type ) );
		}
		
		public override bool loadDataRepresentation( NSData data, NSString type ) {
			return( _documentData.loadDataRepresentation( data, type ) );
		}
		
		public override IBAction revertDocumentToSaved( NSObject sender ) {				
			prepareForPantherSheetBug( );
			base.revertDocumentToSaved( sender );
			
			return( null );
		}
		
		public override bool revertToSavedFromFile( NSString fileName, NSString type ) {
			NSNotificationCenter notificationCenter = NSNotificationCenter.defaultCenter(  );
			NSArray 			 previousWindowControllers = base.windowControllers(  );
			DesignerDocumentWindowController currentController = _documentData.currentController(  );
			int 				 numberOfPreviousControllers = previousWindowControllers.count(  ),
								 numberOfNewControllers = 0,
								 i;				
			
			// Number of controllers the saved file describes; as in makeWindowControllers, at least
			// one window is kept when the file has no controllers entry.
			if ( ( _documentData.documentDictionary(  ) != null ) && ( ((NSDictionary)_documentData.documentDictionary(  )).objectForKey(DesignerControllersKey) != null ) ) numberOfNewControllers = ((NSArray)((NSDictionary)_documentData.documentDictionary(  )).objectForKey(
				DesignerControllersKey) ).count(  );
			numberOfNewControllers = numberOfNewControllers > 0 ? numberOfNewControllers : 1;
				
			// init replaces the document data, so the file's controller count, the previous
			// controllers and the current controller are all read beforehand; the previous
			// controllers are then renumbered so each takes its own index as identifier, with the
			// next identifier following the last.
			init(  );
			_documentData.selectedItems(  ).deselectAll(  );
			_documentData.setNextWindowIdentifier( numberOfPreviousControllers );
			
			{
				int j = numberOfPreviousControllers;
				
				while ( j-- > 0 ) {
					((DesignerDocumentWindowController)previousWindowControllers.objectAtIndex(j)).setIdentifier(j);
				}
			}

			// The base revert reads the file into the new document data through
			// loadDataRepresentation.
			bool returnValue = base.revertToSavedFromFile(fileName, type);
			// The new document data works through the window that was current before.
			_documentData.setCurrentController( currentController );
			
			// Adds controllers only when the file describes more windows than exist.
			makeWindowControllers(  );
			numberOfPreviousControllers = previousWindowControllers.count(  );
				
			i = numberOfPreviousControllers;
			while ( i-- > 0 ) {
				DesignerDocumentWindowController controller;
				NSWindow controllerWindow;
				
				controller = (DesignerDocumentWindowController)previousWindowControllers.objectAtIndex(i);
				controllerWindow = controller.window(  );
				
				// Example: with three previous controllers and a file describing one, indexes 2
				// and 1 are closed permanently and index 0 is kept; a kept hidden window is shown,
				// while a kept visible one is reinitialised from cached values and given its saved
				// frame, rendering mode and cutting diagram state.
				if ( i >= numberOfNewControllers ) {
					controllerWindow.closePermanently( true );
				} else if ( !controllerWindow.isVisible(  ) ) controller.showWindow( this );
				else {
					DesignerApplicationController	applicationController = (DesignerApplicationController)NSDocumentController.sharedDocumentController(  );
					DesignerViewingData			viewingData = controller.viewingData(  );
				
					controller.initFromCachedValues(  );
					applicationController.nonreactiveSetFrame( viewingData.windowFrame(), controllerWindow );
					controller.selectTabAndRenderingMode( viewingData.renderingMode(  ) );
					_banners.showsCuttingDiagramStateChangedTo( viewingData.showsCuttingDiagram(  ) );
				}
			}
				
			// Inspectors and the hierarchy are refreshed only after the loop has reconciled the
			// windows.
			notificationCenter.postNotificationName( DesignerUpdateAllInspectors, this );
			notificationCenter.postNotificationName( DesignerRefreshHierarchyDataNotification, null );
			notificationCenter.postNotificationName( DesignerRefreshHierarchyViewNotification, null );

			_pantherSheetBugWindow = null;
			return( returnValue );
		}
		
		public override IBAction printDocument( NSObject sender ) {
			prepareForPantherSheetBug(  );
			base.printDocument( sender );
			return( null );
		}
		
		public override IBAction runPageLayout( NSObject sender ) {
			prepareForPantherSheetBug(  );
			base.runPageLayout( sender );
			return( null );
		}
		
		public NSSize documentSize(  ) {
			NSPrintInfo	printInfo = base.printInfo(  );
			NSSize		size = printInfo.imageablePageBounds().size;
			
			return( size );
		}
		
		public void printShowingPrintPanel( bool showPrintPanel ) {
			DesignerDocumentWindowController controllerToPrint = _pantherSheetBugWindow ? (DesignerDocumentWindowController)_pantherSheetBugWindow.windowController(  ) : _documentData.currentController(  );
			
			_documentData.printWithController( controllerToPrint, showPrintPanel );
		}
		
		public override void setPrintInfo( NSPrintInfo printInfo ) {
			// The old print info is read before the base call replaces it, and redraw is allowed
			// again after the change.
			NSUndoManager undoManager = this.undoManager(  );
			NSPrintInfo oldPrintInfo = base.printInfo(  );

			base.setPrintInfo( printInfo );
			_documentData.setAllowsRedraw( true );
			undoManager.setActionName( NSLocalizedStringFromTable((NSString)"Change Print Info", UndoStrings, null) );
			// Registers the old print info, taken before the base call changed it, with the undo manager.
			undoManager.prepareWithInvocationTarget( this, oldPrintInfo );
		}
		
		public bool shouldChangePrintInfo( NSPrintInfo newPrintInfo ) {
			return ( true );
		}
		
		// disables the window related menu items(the only time they 
		// are disabled)
		public override bool validateMenuItem( NSMenuItem item ) {			
			bool viewEnable, documentEnable;
			SEL itemAction;
			
			// Example: with a current controller, an edited document and a valid license every
			// handled item is enabled; with the document unedited, revert and save are disabled;
			// with no valid license print, save as, save to, page layout and save are disabled but
			// revert still follows the edited state alone. Without a current controller all
			// handled items are disabled.
			viewEnable = _banners.currentController(  ) != null;
			documentEnable = isDocumentEdited(  ) && viewEnable;
			viewEnable = DesignerLicensesManager.activeLicenseIsValid(  ) && viewEnable;
			
			itemAction = item.action(  );
			
			if ( itemAction == new SEL("printDocument:") ) return ( viewEnable );
			if ( itemAction == new SEL("revertDocumentToSaved:") ) return ( documentEnable );			
			if ( itemAction == new SEL("saveDocumentAs:") ||
				 itemAction == new SEL("saveDocumentTo:") ||
				 itemAction == new SEL("runPageLayout:")
				) return ( viewEnable );
			if ( itemAction == new SEL("saveDocument:") ) return( documentEnable && viewEnable );	
			
			return( base.validateMenuItem(item) );
		}
		
		public override bool validateToolbarItem( NSToolbarItem toolbarItem ) {
			return( _banners.validateToolbarItem( toolbarItem ) );
		}
		
		public override void addWindowController( NSWindowController newController ) {
			// Null controllers are ignored; each added controller gets its identifier from the
			// document data before the base class registers it.
			if ( newController ) {
				_documentData.updateIdentifierForWindowController( (DesignerDocumentWindowController)newController );
				base.addWindowController( newController );
			}
		}		
		
		public override void makeWindowControllers(  ) {
			DesignerDocumentWindowController newController;
			int 	newControllersToMake = 0;
			
			if ( ( _documentData.documentDictionary(  ) ) && ( ((NSDictionary)_documentData.documentDictionary(  )).objectForKey(DesignerControllersKey ) != null ) )
				newControllersToMake = ((NSArray)((NSDictionary)_documentData.documentDictionary(  )).objectForKey(DesignerControllersKey)).count(  );
			
			int currentNumberOfControllers = base.windowControllers(  ).count(  );
			
			newControllersToMake = newControllersToMake > 0 ? newControllersToMake : 1; 
			
			// Example: a file describing three controllers with one already present compares 3 > 1
			// and 2 > 1, adding two, then stops at 1 > 1; a file with no controllers entry asks
			// for one.
			while ( newControllersToMake-- > currentNumberOfControllers ) {
					newController = (DesignerDocumentWindowController)new DesignerDocumentWindowController(  ).init(  );
					this.addWindowController( newController );
			}
			
			base.makeWindowControllers(  );
		}
		
		public override void setFileName( NSString fileName ) {
			base.setFileName( fileName );
			
			// A new name refreshes the open files list, each window controller's title through
			// updateTitle, and the document data's title.
			DesignerOpenFilesList.updateKeysForDocument_(this);
			base.windowControllers(  ).makeObjectsPerformSelector( new SEL( "updateTitle" ) );
			_documentData.updateTitle(  );
		}
	}

}
