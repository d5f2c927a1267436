/*
 * Converts colours to and from a property-list dictionary of hue, saturation, brightness and
 * alpha, each written as text with eight decimals. Reading accepts the current keys or older ones,
 * and falls back to a default for any component missing under both.
 */
using NextStep;
using System.Drawing;

namespace TelnoNo.DataModel
{
	public class DesignerColor : NSColor
	{
		
		public DesignerColor(Color colour) :
			base(colour)
		{
		}
		
		public static NSMutableDictionary propertyListRepresentation(NSColor color)
		{
			NSMutableDictionary dict = NSMutableDictionary.dictionary();
			
			// A colour not of that class is converted to the calibrated RGB colour space before
			// its components are read.
			if (!color.isKindOfClass(typeof(NSCalibratedRGBColorSpace)))
				color = color.colorUsingColorSpaceName(Constants_NS.NSCalibratedRGBColorSpace);
			
			dict.setObject
				(
					NSString.stringWithFormat("{0:f8}", color.hueComponent()), Constants_DI.HueKey
				);
			
			dict.setObject
				(
					NSString.stringWithFormat("{0:f8}", color.saturationComponent()), Constants_DI.SaturationKey
				);
			
			dict.setObject
				(
					NSString.stringWithFormat("{0:f8}", color.brightnessComponent()), Constants_DI.BrightnessKey
				);
			
			dict.setObject
				(
					NSString.stringWithFormat("{0:f8}", color.alphaComponent()), Constants_DI.AlphaKey
				);
			
			return dict;
		}
		
		/// <summary>
		/// Each component tries the current key, then the older one; with neither present, the
		/// defaults are hue 0.5, saturation 1, brightness 0.5 and alpha 1. Example: a dictionary
		/// holding only the older hue key with "0.25" yields hue 0.25 and the other defaults.
		/// </summary>
		public static NSColor colorFromPropertyListRepresentation(NSDictionary dict)
		{
			double hue = 0.5f;
			double saturation = 1;
			double brightness = 0.5f;
			double alpha = 1;
			NSObject tempValue;
			
			if ((bool)(tempValue = dict.objectForKey(Constants_DI.HueKey)) ||
		    	(bool)(tempValue = dict.objectForKey(Constants_DI.HueKeyPre0200)))
				hue = (double)tempValue.call("doubleValue");
			
			if ((bool) (tempValue = dict.objectForKey(Constants_DI.SaturationKey)) ||
		    	(bool) (tempValue = dict.objectForKey(Constants_DI.SaturationKeyPre0200)))
				saturation = (double)tempValue.call("doubleValue");
			
			if ((bool)(tempValue = dict.objectForKey(Constants_DI.BrightnessKey))||
		    	(bool)(tempValue = dict.objectForKey(Constants_DI.BrightnessKeyPre0200)))
				brightness = (double)tempValue.call("doubleValue");
			
			if ((bool)(tempValue = dict.objectForKey(Constants_DI.AlphaKey))||
		    	(bool)(tempValue = dict.objectForKey(Constants_DI.AlphaKeyPre0200)))
				alpha = (double)tempValue.call("doubleValue");
			
			// Values are narrowed to float for the calibrated HSB colour.
			return NSColor.colorWithCalibratedHue((float)hue, (float)saturation, (float)brightness, (float)alpha);
		}
	}
}
