/*
 * A window subclass with a nib-based constructor and a parameterless one, which reports that it
 * can become the key window.
 */
#region

using NextStep;
using NextStep.Definitions;
using NextStep.MarshalObjects;
using TelnoNo.ViewModel;
using NSObjectsPlugIn.Definitions;
using NSObjectsPlugIn.Interfaces;

#endregion


namespace TelnoNo.DataModel
{
    public class DesignerTextOverlayWindow : NSWindow
    {
        public DesignerTextOverlayWindow(INibCode window, NSWindowController controller)
            : base((INibCodeSheet) window, controller)
        {
        }

        public DesignerTextOverlayWindow()
        {
        }

        /// <summary>
        /// Declared with new rather than override, so callers holding an NSWindow reference do not
        /// reach this method.
        /// </summary>
        public new bool canBecomeKeyWindow()
        {
            return true;
        }
    }
}
