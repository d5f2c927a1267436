/*
 * Manages the smart-objects resource set through the file-manager base, keyed by the smart-objects
 * resource key. A static flag ensures the resources for that key are installed once, when the
 * class is first used. updateView mirrors the factory-reset permission into one checkbox and two
 * buttons.
 */
using NextStep;
using NextStep.Definitions;

namespace TelnoNo.DataModel
{
    public class DesignerSmartObjectsManager : DesignerFileManager
    {
        public NSButton enableSmartObjectsFactoryResetCheckbox;
        public NSButton smartObjectsFactoryResetButton;
        public NSButton smartObjectsFactoryClearButton;
        /// <summary>
        /// Initializes through the base with its checkbox argument set to false.
        /// </summary>
        public override NSObject init() { return base.initWithCheckbox(false); }
        public override NSString resourceKey() { return Constants_DI.SmartObjectsResourceKey; }
        public static bool SmartObjectsManagerInitialized = false;

        private static object callInitialize = initialize();
        static DesignerSmartObjectsManager() { } // an explicit class constructor runs initialize() at the class's first use

        public static void uninstall() { uninstallResourcesForKey(Constants_DI.SmartObjectsResourceKey); }
        public static void install() { installResourcesForKey(Constants_DI.SmartObjectsResourceKey); }
        /// <summary>
        /// The flag is set before installing, so a repeated call does not install again.
        /// </summary>
        private static object initialize()
        {
            if (!SmartObjectsManagerInitialized)
            {
                SmartObjectsManagerInitialized = true;
                install();
            }
            return null;
        }
        public override void updateView()
        {
            base.updateView();
            // The reset and clear buttons are usable only while factory reset is allowed.
            enableSmartObjectsFactoryResetCheckbox.setState(_allowFactoryReset ? eButtonStates.On : eButtonStates.Off);
            smartObjectsFactoryResetButton.setEnabled(_allowFactoryReset);
            smartObjectsFactoryClearButton.setEnabled(_allowFactoryReset);
        }
    }
}
