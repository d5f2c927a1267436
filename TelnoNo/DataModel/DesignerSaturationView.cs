/*
 * Draws a legend strip of five equal-width vertical bands, each filled with one colour from the
 * shared preferences controller, with a fixed caption centred over them. The font, its attribute
 * dictionary and the caption's measured width and height are built in static state when the class
 * is first used, so drawRect only has to place them. initWithFrame must have run before drawing,
 * because that is where the preferences controller is fetched.
 */
using System.Windows.Forms;
using NextStep;
using NextStep.Definitions;

namespace TelnoNo.DataModel
{
    public class DesignerSaturationView : NSView
    {
        /// <summary>
        /// Shared by every instance and filled in by initialize.
        /// </summary>
        protected static NSFont SaturationViewFont = null;
        protected static NSColor SaturationViewColor = null;
        protected static NSMutableDictionary SaturationViewFontAttributes = null;
        protected static bool SaturationViewInitialized = false;

        /// <summary>
        /// Caption size is measured once and used to centre the text in drawRect.
        /// </summary>
        protected static float SaturationViewStringWidth;
        protected static float SaturationViewStringHeight;

        DesignerPreferencesController _preferences;
        /// <summary>
        /// This static field initializer exists only to run initialize; the stored value is null.
        /// </summary>
        private static object callInitialize = initialize();
        static DesignerSaturationView() { } // an explicit class constructor runs initialize() at the class's first use
        
        public DesignerSaturationView(Panel control, NSWindow parentWindow)
            : base(control, parentWindow)
        {
        }
        private static object initialize()
        {
            if (!SaturationViewInitialized)
            {
                // Retained because these static fields keep the objects for as long as the class
                // is in use.
                SaturationViewFont = (NSFont)NSFont.systemFontOfSize(11).retain();
                SaturationViewFontAttributes = (NSMutableDictionary)NSMutableDictionary.dictionary().retain();
                SaturationViewFontAttributes.setObject(SaturationViewFont, Constants_NS.NSFontAttributeName);
                SaturationViewFontAttributes.setObject(SaturationViewFont, Constants_NS.NSFontAttributeName);

                SaturationViewStringWidth = SaturationViewFont.widthOfString(Constants_DI.SaturationViewString);
                // Caption height is the font's default line height, not a measurement of the
                // string itself.
                SaturationViewStringHeight = SaturationViewFont.defaultLineHeightForFont();

                SaturationViewColor = NSColor.blackColor();
                SaturationViewFontAttributes.setObject(SaturationViewColor, Constants_NS.NSForegroundColorAttributeName);
            }
            return null;
        }
        public override NSView initWithFrame(NextStep.Definitions.NSRect frame)
        {
            // If base init fails, _preferences stays null but this is still returned.
            if (base.initWithFrame(frame) != null)
                _preferences = DesignerPreferencesController.sharedPreferencesController();
            return this;
        }
        public override void drawRect(NextStep.Definitions.NSRect rect)
        {
            var nsRect = visibleRect();
            // Text origin centres the caption in the visible rect; for example, a 200 by 30
            // visible rect with an 80 by 14 caption gives (60, 8).
            var point = Methods_NS.NSMakePoint(((Methods_NS.NSWidth(nsRect) - SaturationViewStringWidth) / 2), ((Methods_NS.NSHeight(nsRect) - SaturationViewStringHeight) / 2));
            // Each band is one fifth of the visible width, so for width 200 the bands start at x =
            // 0, 40, 80, 120 and 160 and span the full height.
            var colorWidth = (float)Methods_NS.NSWidth(nsRect) / 5;
            var colorHeight = (float)Methods_NS.NSHeight(nsRect);

            _preferences.otherColor().set();
            Methods_NS.NSRectFill(Methods_NS.NSMakeRect((colorWidth * 0), 0, colorWidth, colorHeight));
            _preferences.dimensionalColor().set();
            Methods_NS.NSRectFill(Methods_NS.NSMakeRect((colorWidth * 1), 0, colorWidth, colorHeight));
            _preferences.positionalColor().set();
            Methods_NS.NSRectFill(Methods_NS.NSMakeRect((colorWidth * 2), 0, colorWidth, colorHeight));
            _preferences.authoredAttributeColor().set();
            Methods_NS.NSRectFill(Methods_NS.NSMakeRect((colorWidth * 3), 0, colorWidth, colorHeight));
            _preferences.graphicColor().set();
            Methods_NS.NSRectFill(Methods_NS.NSMakeRect((colorWidth * 4), 0, colorWidth, colorHeight));
            // The caption is drawn last so it sits on top of the bands.
            Constants_DI.SaturationViewString.drawAtPoint(point, SaturationViewFontAttributes);
        }
        /// <summary>
        /// Only forwards to the base implementation.
        /// </summary>
        public override void setNeedsDisplay(bool flag)
        {
            base.setNeedsDisplay(flag);
        }
    }
}
