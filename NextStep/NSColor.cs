/*
 * Stores a colour as four unclamped float components and derives everything else from them.
 * winColour clamps and rounds each component to a byte only when a System.Drawing colour is
 * needed. The hue, saturation and brightness accessors compute HSB from the RGB floats, and
 * colorWithCalibratedHue converts the other way. Pasteboard reading and writing both go through
 * DesignerColor's property list. set() hands the colour to the current graphics context, where the
 * process-wide ignoresAlpha flag can force it opaque.
 */
using System;
using System.Drawing;
using NextStep.Definitions;
using TelnoNo.DataModel;

namespace NextStep {
    /// <summary>
    /// An RGBA colour with components from 0 to 1, kept as floats so that hue, saturation and
    /// brightness survive a round trip. winColour is the System.Drawing equivalent.
    /// </summary>
    public class NSColor : NSObject {
        /// <summary>
        /// Static, so the setting applies to every colour's set() in the process until it is
        /// changed again.
        /// </summary>
        static bool _ignoresAlpha;
        /// <summary>
        /// Not clamped on construction; values outside 0..1 are kept as given and are limited only
        /// when Byte converts them.
        /// </summary>
        protected float _red, _green, _blue, _alpha;

        public NSColor(Color colour) : this(colour.R / 255f, colour.G / 255f, colour.B / 255f, colour.A / 255f) {
        }

        protected NSColor(float red, float green, float blue, float alpha) {
            _red = red;
            _green = green;
            _blue = blue;
            _alpha = alpha;
        }

        public Color winColour {
            get { return Color.FromArgb(Byte(_alpha), Byte(_red), Byte(_green), Byte(_blue)); }
        }

        /// <summary>
        /// Clamps to 0..1, then scales and rounds. For example, 0.5 gives 127.5, which Math.Round's
        /// default to-even rounding makes 128, and 1.2 clamps to 1 and gives 255.
        /// </summary>
        static int Byte(float component) {
            return (int)Math.Round(Math.Max(0, Math.Min(1, component)) * 255);
        }

        public static explicit operator Color(NSColor colour) {
            return colour.winColour;
        }

        public static explicit operator NSColor(Color colour) {
            return new NSColor(colour);
        }

        public static NSColor colorWithDeviceRed(float red, float green, float blue, float alpha) {
            return new NSColor(red, green, blue, alpha);
        }

        public static NSColor colorWithCalibratedRed_green_blue_alpha(float red, float green, float blue, float alpha) {
            return new NSCalibratedRGBColorSpace(red, green, blue, alpha);
        }

        /// <summary>Saturation and brightness are clamped to 0..1; a hue of 1 is the same as 0.</summary>
        public static NSColor colorWithCalibratedHue(float hue, float saturation, float brightness, float alpha) {
            // Only the fractional part of hue is used, scaled to 0..6. So 1.25 acts like 0.25, and
            // -0.25 acts like 0.75 (h = 4.5, sector 4). Alpha is passed through unclamped.
            float s = Math.Max(0, Math.Min(1, saturation)), v = Math.Max(0, Math.Min(1, brightness));
            float h = (hue - (float)Math.Floor(hue)) * 6;
            // If float rounding makes h exactly 6, as a tiny negative hue can, the % 6 folds it
            // back to sector 0.
            int sector = (int)h % 6;
            // f is the position within the sector, and p, q and t are the low, falling and rising
            // channel values. For example, hue 0.5, s 1, v 1 gives h 3, sector 3 and f 0, so p is
            // 0, q is 1 and t is 0, and case 3 returns (0, 1, 1), cyan.
            float f = h - (int)h, p = v * (1 - s), q = v * (1 - s * f), t = v * (1 - s * (1 - f));
            switch (sector) {
                case 0: return new NSCalibratedRGBColorSpace(v, t, p, alpha);
                case 1: return new NSCalibratedRGBColorSpace(q, v, p, alpha);
                case 2: return new NSCalibratedRGBColorSpace(p, v, t, alpha);
                case 3: return new NSCalibratedRGBColorSpace(p, q, v, alpha);
                case 4: return new NSCalibratedRGBColorSpace(t, p, v, alpha);
                default: return new NSCalibratedRGBColorSpace(v, p, q, alpha);
            }
        }

        public static NSColor whiteColor() { return new NSColor(1, 1, 1, 1); }
        public static NSColor blackColor() { return new NSColor(0, 0, 0, 1); }
        public static NSColor clearColor() { return new NSColor(0, 0, 0, 0); }
        public static NSColor grayColor() { return new NSColor(0.5f, 0.5f, 0.5f, 1); }
        public static NSColor lightGrayColor() { return new NSColor(2 / 3f, 2 / 3f, 2 / 3f, 1); }
        public static NSColor redColor() { return new NSColor(1, 0, 0, 1); }
        public static NSColor greenColor() { return new NSColor(0, 1, 0, 1); }
        public static NSColor blueColor() { return new NSColor(0, 0, 1, 1); }
        public static NSColor yellowColor() { return new NSColor(1, 1, 0, 1); }
        public static NSColor orangeColor() { return new NSColor(1, 0.5f, 0, 1); }
        public static NSColor magentaColor() { return new NSColor(1, 0, 1, 1); }
        public static NSColor purpleColor() { return new NSColor(0.5f, 0, 0.5f, 1); }
        public static NSColor cyanColor() { return new NSColor(0, 1, 1, 1); }
        public static NSColor knobColor() { return new NSColor(SystemColors.ControlDark); }
        public static NSColor controlDarkShadowColor() { return new NSColor(SystemColors.ControlDarkDark); }

        /// <summary>Reads the colour's property list (DesignerColor's form) from the colour pasteboard type.</summary>
        public static NSColor colorFromPasteboard(NSPasteboard pasteboard) {
            // Returns null when the pasteboard holds no dictionary for the colour type.
            var list = pasteboard.propertyListForType(Constants_NS.NSColorPboardType) as NSDictionary;
            return list == null ? null : DesignerColor.colorFromPropertyListRepresentation(list);
        }

        /// <summary>Writes the colour's property list (DesignerColor's form) as the colour pasteboard type's data.</summary>
        public void writeToPasteboard(NSPasteboard pasteboard) {
            // Stores the dictionary's description text as UTF-8 bytes under the colour type.
            pasteboard.setData(DesignerColor.propertyListRepresentation(this).description().dataUsingEncoding(NSStringEncoding.NSUTF8StringEncoding), Constants_NS.NSColorPboardType);
        }

        /// <summary>While set, NSColor.set() draws every colour opaque.</summary>
        public static bool ignoresAlpha() { return _ignoresAlpha; }
        public static void setIgnoresAlpha(bool flag) { _ignoresAlpha = flag; }

        /// <summary>Makes this the fill and stroke colour of the current graphics context.</summary>
        public void set() {
            Color c = winColour;
            // Color.FromArgb(255, c) keeps c's red, green and blue and replaces only its alpha.
            NSGraphicsContext.currentContext().colour = _ignoresAlpha ? Color.FromArgb(255, c) : c;
        }

        /// <summary>Every colour is RGB, so the conversion always succeeds; calibrated gives an NSCalibratedRGBColorSpace.</summary>
        public NSColor colorUsingColorSpaceName(NSString name) {
            // Any other name gives a plain NSColor with the same components.
            if (name.isEqualToString(Constants_NS.NSCalibratedRGBColorSpace)) return new NSCalibratedRGBColorSpace(_red, _green, _blue, _alpha);
            return new NSColor(_red, _green, _blue, _alpha);
        }

        public NSColor colorWithAlphaComponent(float alpha) {
            // MemberwiseClone keeps the runtime type, so a calibrated colour stays an
            // NSCalibratedRGBColorSpace; the new alpha is not clamped.
            var c = (NSColor)MemberwiseClone();
            c._alpha = alpha;
            return c;
        }

        public float redComponent() { return _red; }
        public float greenComponent() { return _green; }
        public float blueComponent() { return _blue; }
        public float alphaComponent() { return _alpha; }

        public void getRed(out float red, out float green, out float blue, out float alpha) {
            red = _red;
            green = _green;
            blue = _blue;
            alpha = _alpha;
        }

        public void getHue(ref float hue, ref float saturation, ref float brightness, ref float alpha) {
            hue = hueComponent();
            saturation = saturationComponent();
            brightness = brightnessComponent();
            alpha = _alpha;
        }

        public float hueComponent() {
            // Brightness is the largest component, and delta is its spread to the smallest; a grey
            // has delta 0 and gets hue 0.
            float max = brightnessComponent(), delta = max - Math.Min(_red, Math.Min(_green, _blue));
            if (delta <= 0) return 0;
            // Which channel is largest picks the sector offset 0, 2 or 4, with ties going to red,
            // then green. For example, magenta (1, 0, 1) has max equal to red, so h = (0 - 1) / 1
            // = -1, which wraps to 5 and gives 5/6.
            float h = max == _red ? (_green - _blue) / delta : max == _green ? 2 + (_blue - _red) / delta : 4 + (_red - _green) / delta;
            return (h < 0 ? h + 6 : h) / 6;
        }

        public float saturationComponent() {
            float max = brightnessComponent();
            // Black has max 0 and returns 0 rather than dividing by zero; (1, 0.5, 0.5) gives (1 -
            // 0.5) / 1 = 0.5.
            return max <= 0 ? 0 : (max - Math.Min(_red, Math.Min(_green, _blue))) / max;
        }

        public float brightnessComponent() {
            return Math.Max(_red, Math.Max(_green, _blue));
        }

        /// <summary>The hue/saturation/brightness/alpha dictionary that DesignerColor reads back.</summary>
        public override NSMutableDictionary propertyListRepresentation() {
            return DesignerColor.propertyListRepresentation(this);
        }
    }
}
