/*
 * Provides the lock toggle shown beside designer nodes. It is a button backed by a Windows Forms
 * LockButton, and its DesignerLockButtonCell holds the node it controls. A click toggles that
 * node's lock level for expressions or for values, posts change notifications and names the undo
 * action. updateStateForNode works the other way, reading the node's lock into the cell's state
 * and title. Shared images and two shared buttons are built once at class load.
 */
using System;
using NextStep;
using NextStep.Controls;
using NextStep.Definitions;
using NextStep.Extensions;

namespace TelnoNo.DataModel
{
    public class DesignerLockButton : NSButton
    {
        public new static NSImage UnlockedImage;
        public new static NSImage LockedImage;
        public new static NSImage ClearImage;
        public new static DesignerLockButton LockButton;
        public new static DesignerLockButton LockedButton;
        protected DesignerInspectorController _inspector;

        /// <summary>
        /// Holds a character code: 'I' defers to the inspector, 'E' forces expressions and 'V'
        /// forces values. See showsExpressions.
        /// </summary>
        protected int _showsExpressions;

        public DesignerLockButton(NextStep.Controls.LockButton lockbutton, NSWindow parentWindow)
            : base(lockbutton, parentWindow)
        {
        }

        public DesignerLockButton():
            base( CreateLockButton(), null)
        {
        }

        protected static NextStep.Controls.LockButton CreateLockButton()
        {
            NextStep.Controls.LockButton lockButton = new LockButton();
            return lockButton;
        }

        private static object initialize()
        {
            // The cell class is registered before the shared buttons below are created.
            // initWithFrame reads ClearImage and LockedImage, so both images are loaded before
            // those buttons as well.
            setupCellClass();

            UnlockedImage = (NSImage)NSImage.imageNamed("Unlocked").retain();
            LockedImage = (NSImage)NSImage.imageNamed("Locked").retain();
            ClearImage = (NSImage)NSImage.imageNamed("Clear").retain();
            LockButton = (DesignerLockButton)((NSView)new DesignerLockButton()).initWithFrame(Methods_NS.NSMakeRect(0, 0, 12, 12)).retain();
            LockedButton = (DesignerLockButton)((NSView)new DesignerLockButton()).initWithFrame(Methods_NS.NSMakeRect(0, 0, 12, 12)).retain();

            // Only LockedButton gets the locked image as its normal image. LockButton keeps the
            // clear image set by initWithFrame.
            LockedButton.setImage(LockedImage);

            return null;
        }
	
        public override void setState(eButtonStates value)
        {

            // State is passed on as the Windows Forms control's lockStatus: the on state means
            // locked and anything else means unlocked. The base setState is not called.
            if (value == eButtonStates.NSOnState)
                ((LockButton)winControl).lockStatus = true;
            else
                ((LockButton)winControl).lockStatus = false;

        }

        public static DesignerLockButton lockButton()
        {
            return LockButton;
        }

        public static DesignerLockButton lockedButton()
        {
            return LockedButton;
        }

        //static 
        public static void setupCellClass()
        {
            NSControl.setCellClass(typeof(DesignerLockButtonCell));
        }

        public override NSView initWithFrame(NSRect frame)
        {
            NSView me = base.initWithFrame(frame);

            if (me != null)
            {
                // A button from initWithFrame shows the clear image when unlocked and the locked
                // image as its alternate. Its clicks go to setLockLevelAction on itself.
                base.setImage((NSImage)(ClearImage.copy()));
                base.setAlternateImage((NSImage)(LockedImage.copy()));
                setTarget(this);
                setAction(new IBActionEvent(setLockLevelAction));
                base.setIgnoresMultiClick(true);
                _inspector = DesignerInspectorController.sharedInspectorController();
                _showsExpressions = 'I';
            }

            return this;
        }

        public NSObject copyWithZone(NSZone zone)
        {
            // The copy is a new 12 by 12 button that takes this button's node and state. The node
            // reference is shared, not copied.
            DesignerLockButton copy = (DesignerLockButton)((NSView)(new DesignerLockButton())).initWithFrame(Methods_NS.NSMakeRect(0, 0, 12, 12));
            ((DesignerLockButtonCell)copy.cell()).setNode(((DesignerLockButtonCell)this.cell()).node());
            copy.setState(base.state());
            return copy;
        }

        public void setupAsStandaloneButton()
        {
            // The standalone cell is linked back to this button so that its state changes and
            // clicks reach the button.
            DesignerLockButtonCell cell = (DesignerLockButtonCell)new DesignerLockButtonCell().init();
            cell.setupAsStandalone(true);
            cell.setButton(this);
            this.setCell(cell);
            base.setImage((NSImage)(UnlockedImage.copy()));
            base.setAlternateImage((NSImage)(LockedImage.copy()));
            setTarget(this);
            setAction(new IBActionEvent(setLockLevelAction));
            base.setIgnoresMultiClick(true);
        }



        public void setBackgroundColor(NSColor color)
        {
            if (this.cell().isKindOfClass(typeof(DesignerLockButtonCell)))
                ((DesignerLockButtonCell)this.cell()).setBackgroundColor(color);
        }

        public void setStateAuthority(int showsExpressions)
        {
            _showsExpressions = showsExpressions;
        }

        public bool showsExpressions()
        {
            switch (_showsExpressions)
            {
                case 'I':
                    return _inspector.showsExpressions();
                case 'E':
                    return true;
                case 'V':
                    return false;
            }
            // Any code other than the three letters counts as values, the same as 'V'.
            return false;
        }

        public void updateStateForNode(DesignerNode node)
        {
            bool locked = false;
            NSCell cell = this.cell();
            bool showsExpressions = this.showsExpressions();

            if (node != null)
                locked = node.isLockedRegardingExpressions(showsExpressions);

            eButtonStates value = locked ? eButtonStates.NSOnState : eButtonStates.NSOffState;
			
            if (cell.isKindOfClass(typeof(DesignerLockButtonCell)))
            {
                DesignerLockButtonCell designlockbuttoncell = (DesignerLockButtonCell)cell;
                // The expression-form abbreviation is shown only when the cell is not standalone,
                // the inspector shows expression forms and the node is an attribute. Otherwise the
                // title is the empty-string constant.
                NSString titleString = ((!(designlockbuttoncell.isStandalone() || ! _inspector.showsExpressionForms())) && node != null && (node.isAttribute())) ? ((DesignerAttribute)node).expressionFormAbbreviation() : Constants_DI.EmptyString;
                designlockbuttoncell.setNode(node);
                designlockbuttoncell.setTitle(titleString);
                designlockbuttoncell.setAlternateTitle(titleString);
            }

            // For a DesignerLockButtonCell linked to a button, this also reaches the button's
            // setState and so the control's lockStatus.
            cell.setState(value);
        }

        public void updateNode(DesignerNode node, bool showsExpressions)
        {
            NSNotificationCenter center = NSNotificationCenter.defaultCenter();
            // The undo manager is fetched from the node's document before the toggle. With a null
            // node there is no toggle and no undo registration, but the four notifications are
            // still posted.
            NSUndoManager undoManager = node != null ? node.document().undoManager() : null;

            if (node != null)
                node.toggleLockLevelRegardingExpressions(showsExpressions);

            center.postNotificationName(Constants_DI.DesignerObjectDidChange, this);
            center.postNotificationName(Constants_DI.DesignerAttributeDidChange, this);
            center.postNotificationName(Constants_DI.DesignerRefreshHierarchyDataNotification, null);
            center.postNotificationName(Constants_DI.DesignerRefreshHierarchyViewNotification, null);

            if (undoManager != null)
                undoManager.prepareWithInvocationTarget(this, new Object[] { node, showsExpressions });
        }

        public IBAction setLockLevelAction(NSObject sender)
        {
            DesignerLockButtonCell cell = (DesignerLockButtonCell)this.cell();
            DesignerNode node = (DesignerNode)cell.node();
            bool showsCuttingDiagram = false;
            // Every step from the cell to the inspector controller is checked. A button outside
            // the inspector window, or one with no viewing data, counts as not showing the cutting
            // diagram.
            if ((cell != null) && (cell.controlView() != null) &&
                (cell.controlView().window() != null) && (cell.controlView().window().windowController() is DesignerInspectorController) &&
                ((DesignerInspectorController)cell.controlView().window().windowController()).viewingData() != null)
                showsCuttingDiagram = ((DesignerInspectorController)cell.controlView().window().windowController()).viewingData().showsCuttingDiagram();
            // Clicks are ignored only while the cutting diagram is shown and the node is an
            // attribute whose parentIsParent returns false. Every other case toggles the lock.
            if (!(showsCuttingDiagram && node != null && node.isAttribute() && !((DesignerAttribute)node).parentIsParent()))
            {
                NSUndoManager undoManager = node != null ? node.document().undoManager() : null;
                bool showsExpressions = this.showsExpressions();
                NSString undoActionNameKey;

                if (showsExpressions)
                    undoActionNameKey = Constants_DI.DesignerLockExpressionKey;
                else
                    undoActionNameKey = Constants_DI.DesignerLockValueKey;

                this.updateNode(node, showsExpressions);

                if (undoManager != null)
                    undoManager.setActionName(Methods_NS.NSLocalizedStringFromTable(undoActionNameKey, Constants_DI.UndoStrings, null));
            }
            return null;
        }

        private static object callInitialize = initialize();
        static DesignerLockButton() { } // an explicit class constructor runs initialize() at the class's first use
    }
}
