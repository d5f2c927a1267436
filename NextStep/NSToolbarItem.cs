using System.Windows.Forms;

namespace NextStep {
    /// <summary>
    /// A toolbar button with a label, tooltip, image and target/action. Without a target the
    /// action goes along the responder chain.
    /// </summary>
    public class NSToolbarItem : NSObject {
        internal readonly ToolBarButton winButton = new ToolBarButton();
        internal NSToolbar toolbar;
        private NSString _identifier, _label;
        private NSImage _image;
        private NSObject _target;
        private SEL _action;

        public NSToolbarItem initWithItemIdentifier(NSString itemIdentifier) {
            _identifier = itemIdentifier;
            winButton.Tag = this;
            return this;
        }

        public NSString itemIdentifier() { return _identifier; }
        /// <summary>The palette label names the item in a customization sheet, which this toolbar does not have.</summary>
        public void setPaletteLabel(NSString label) { }
        public void setToolTip(NSString toolTip) { winButton.ToolTipText = (string)toolTip; }
        public NSImage image() { return _image; }
        public void setTarget(NSObject target) { _target = target; }
        public SEL action() { return _action; }
        public void setAction(SEL action) { _action = action; }

        public void setLabel(NSString label) {
            _label = label;
            showLabelOrImage();
        }

        public void setImage(NSImage image) {
            _image = image;
            if (toolbar != null) toolbar.updateImage(this);
            showLabelOrImage();
        }

        /// <summary>Icon-only toolbars still show the label of an item that has no real image.</summary>
        internal void showLabelOrImage() {
            bool iconOnly = toolbar != null && toolbar.displayMode() == Definitions.NSToolbarDisplayMode.NSToolbarDisplayModeIconOnly;
            bool hasImage = _image != null && !_image.isPlaceholder;
            winButton.Text = iconOnly && hasImage ? "" : (string)(_label ?? _identifier);
        }

        internal NSObject receiver() {
            return _target ?? (_action == null ? null : NSApplication.NSApp.targetForAction(_action));
        }

        /// <summary>Enables the item when its action has a receiver and that receiver's validateToolbarItem agrees.</summary>
        public void validate() {
            if (_action == null) return;
            NSObject r = receiver();
            winButton.Enabled = r != null && r.validateToolbarItem(this);
        }

        public void performClick() {
            NSObject r = receiver();
            if (r != null) r.call(_action, this);
        }
    }
}
