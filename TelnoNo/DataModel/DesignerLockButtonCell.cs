/*
 * Implements the cell behind each lock button. It remembers the designer node it controls and,
 * optionally, the button that owns it, forwarding state changes and clicks to that button. When
 * drawn, a non-standalone cell with a node fills a slightly inset rectangle with its background
 * color, unless the node is in a selected row. isSelectedItem decides selection differently for
 * hierarchy and dimensions data sources.
 */
using System.Windows.Forms;
using NextStep;
using NextStep.Definitions;

namespace TelnoNo.DataModel
{
    public class DesignerLockButtonCell : NSButtonCell
    {
        protected DesignerNode _node = null;
        protected DesignerLockButton _button = null;
        protected NSColor _backgroundColor;
        protected bool _standalone = false;

        public DesignerLockButtonCell( Button lockButtonCell, NSWindow parentWindow):base(lockButtonCell,parentWindow )
        {

        }

        public DesignerLockButtonCell():base( new Button(), null)
        {
        }


        public override void setState(eButtonStates value)
        {

            base.setState(value);

            // Forwarding keeps the button's Windows Forms control in step with the cell. Until
            // setButton is called, only the cell's own state changes.
            if (_button != null) _button.setState(value);
        }

        public override NSObject init()
        {
            NSObject me = base.init();

            if (me != null)
            {
                // A new cell starts in the on state. _button is still unset here, so nothing is
                // forwarded.
                this.setState(eButtonStates.NSOnState);
                this.setTitle(Constants_DI.EmptyString);
                setButtonType(NSButtonType.NSToggleButton);
                setBezelStyle(NSBezelStyle.NSShadowlessSquareBezelStyle);
                setImagePosition(NSCellImagePosition.NSImageOverlaps);
                setBackgroundColor(NSColor.clearColor());
                this.setAllowsMixedState(false);
                setupAsStandalone(false);
                this.setBordered( false);
            }

            return this;
        }

        public  DesignerNode node()
        {
            return _node;
        }

        public bool isStandalone()
        {
            return _standalone;
        }

        public void setNode(DesignerNode node)
        {
            _node = node;
        }

        public void setupAsStandalone(bool standalone)
        {
            _standalone = standalone;
        }

        public override void setBackgroundColor(NSColor color)
        {
            _backgroundColor = color;
        }

        public void setButton(DesignerLockButton button)
        {
            _button = button;
        }


        public override void performClick(NSObject sender)
        {
            // A click is handed to the owning button's action instead of the default click
            // handling. This needs setButton to have been called, as setupAsStandaloneButton does.
            _button.setLockLevelAction(this);
        }

        public bool isSelectedItem(DesignerNode item, NSTableView tableView)
        {
            NSObject obj2;

            // Only tables that have a lock column are examined. Any other view counts as not
            // selected.
            if (tableView.isKindOfClass(typeof(NSTableView)) && tableView.tableColumnWithIdentifier(Constants_DI.DesignerLockKey) != null)
            {

                NSObject dataSource = (NSObject)tableView.dataSource();

                NSEnumerator selectedRowNumbers = tableView.selectedRowEnumerator();
                while ((obj2 = selectedRowNumbers.nextObject()) != null)
                {
                    int r = ((NSNumber)obj2).intValue();

                    if (dataSource.isKindOfClass(typeof(DesignerHierarchyController)))
                    {
                        // For a hierarchy data source, the outline item at each selected row is
                        // compared with item by isEqualTo.
                        NSObject selectedItem = ((NSOutlineView)tableView).itemAtRow(r);
                        if (selectedItem != null && selectedItem.isEqualTo(item))
                        {
                            return true;
                        }
                    }
                    else
                    {
                        if (dataSource.isKindOfClass(typeof(DesignerDimensionsController)) && item.isKindOfClass(typeof(DesignerAttribute)))
                        {
                            DesignerAttribute attribute = (DesignerAttribute)item;
                            // For a dimensions data source, the row number is the attribute's
                            // index among its actual parent's child attributes. For example, an
                            // attribute at index 2, with rows 0 and 2 selected, counts as
                            // selected.
                            if (attribute.actualParent().indexOfChildAttribute(attribute) == r) return true;
                        }
                    }
                }
            }

            return false;
        }

        /**
         * Called by the control's cell to draw it. Unless the cell is standalone, the cell
         * is filled with its background color. However, if the cell is currently selected
         * in the hierarchy, the background color is not drawn.
         */
        public override void drawWithFrame(NSRect cellFrame, NSView controlView)
        {
            if (_node != null && (!_standalone) && (!isSelectedItem(_node, (NSTableView)controlView)))
            {
                /*=======================
				 MOVED THE RECT
				 ========================*/
                cellFrame.origin.x = cellFrame.origin.x + 1;
                // For example, a frame at 0,0 sized 20 by 16 becomes 1,2 sized 19 by 14.
                // base.drawWithFrame then draws in this shifted frame too.
                cellFrame.origin.y = cellFrame.origin.y + 2;

                /*==========================
				UPDATED THE SIZE
				========================*/
                cellFrame.size.width = cellFrame.size.width - 1;
                cellFrame.size.height = cellFrame.size.height - 2;

                // Focus is locked on the control view so that the fill lands there, and it is
                // unlocked straight after.
                controlView.lockFocus();

                _backgroundColor.set();
                Methods_NS.NSRectFill(cellFrame);

                controlView.unlockFocus();
            }

            base.drawWithFrame(cellFrame, controlView);
        }
    }
}
