/*
 * Provides an empty DesignerStrings class and StringTextureIdentifier, a value key made of a
 * copied attributed string plus box and border colors packed into 32-bit codes. Equality and
 * hashing use all three parts, so two textures with the same text and colors share one key.
 */
using System;

using NextStep;

namespace TelnoNo.DataModel
{
	public class DesignerStrings : NSObject
	{
	
	}
	public class StringTextureIdentifier : NSObject
	{
		protected uint _boxColor;
		protected uint _borderColor;
		protected NSAttributedString _string;
	
		/// <summary>
		/// Converts to device RGB and rounds each component to 0–255. The packed value is
		/// A&lt;&lt;24 | B&lt;&lt;16 | G&lt;&lt;8 | R, so opaque red (1,0,0,1) gives 0xFF0000FF and
		/// transparent white gives 0x00FFFFFF.
		/// </summary>
		public static uint colorCodeOfColor(NSColor color) {
			color = color.colorUsingColorSpaceName(Constants_NS.NSDeviceRGBColorSpace);	
			float r = color.redComponent();
			float g = color.greenComponent();
			float b = color.blueComponent();
			float a = color.alphaComponent();
			
			byte R = (byte) Math.Floor(r*255+0.5);
			byte G = (byte) Math.Floor(g*255+0.5);
			byte B = (byte) Math.Floor(b*255+0.5);
			byte A = (byte) Math.Floor(a*255+0.5);
			
			uint value  = (uint)A;
			value <<= 8;
			value |= (uint) B;
			value <<= 8;
			value |= (uint) G;
			value <<= 8;
			value |= (uint) R;
			
			return value;
		}


		public virtual NSObject initWithAttributedString(NSAttributedString string_, NSColor boxColor, NSColor borderColor) {
			if (init() != null) {
				// The string is copied so later changes to the caller's string cannot alter the
				// key; dealloc releases the copy.
				_string = (NSAttributedString)string_.copy();
				_boxColor = colorCodeOfColor(boxColor);
				_borderColor = colorCodeOfColor(borderColor);
			}
			return this;
		}

		public virtual NSObject initWithAttributedString(NSAttributedString string_, uint boxColor, uint borderColor) {
			if (init() != null) {
				_string = (NSAttributedString) string_.copy();
				_boxColor = boxColor;
				_borderColor = borderColor;
			}
			return this;
		}

		public override void dealloc() {
			_string.release(); base.dealloc();
		}
		
		public virtual uint hash() {
			// Addition binds tighter than XOR, so this is (string hash + box code) XOR (border
			// code + a fixed constant).
			return (uint)(_string.hash() + _boxColor ^ (_borderColor+0xdeadbeef));
		}

		public virtual uint boxColor() {
			return _boxColor;
		}
	
		public virtual uint borderColor() {
			return _borderColor;
		}
	
		public virtual NSAttributedString string_() {
			return _string;
		}
		
		public override bool isEqual(NSObject obj) {
			// The cast yields null for a non-identifier argument, which then returns false.
			StringTextureIdentifier identifier = obj as StringTextureIdentifier;
			return ((identifier != null) && _boxColor == identifier.boxColor() && _borderColor == identifier.borderColor()
			&& _string.isEqual(identifier.string_()));
		}

		/// <summary>
		/// The copy reuses the packed color codes through the uint overload, so no color conversion
		/// is repeated.
		/// </summary>
		public virtual NSObject copyWithZone(NSZone zone) {
			return new StringTextureIdentifier().initWithAttributedString(_string, _boxColor, _borderColor);
		}

		/// <summary>
		/// Builds an autoreleased key from a texture's current string and colors.
		/// </summary>
		public static NSObject identify(DesignerStringTexture texture) { 
			return new StringTextureIdentifier().initWithAttributedString(texture.string_(), texture.boxColor(), texture.borderColor()).autorelease();
		}
	}
}
