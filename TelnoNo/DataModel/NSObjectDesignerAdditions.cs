using NextStep;
using NextStep.Definitions;

namespace TelnoNo.DataModel
{
	/// <summary>
	/// The program's category on NSObject: helpers that unrelated model and controller classes call
	/// on themselves (this.propertyListRepresentationOfDPRect(...) and so on).
	/// </summary>
	public static class NSObjectDesignerAdditions
	{
		/// <summary>
		/// A rectangle as a dictionary { X; Y; Width; Height; } of strings with eight decimals, like
		/// every other number in a document.
		/// </summary>
		public static NSMutableDictionary propertyListRepresentationOfDPRect(this NSObject self, DPRect rect)
		{
			NSMutableDictionary dict = NSMutableDictionary.dictionary();
			dict.setObject(NSString.stringWithFormat("{0:f8}", rect.origin.x), Constants_DI.DesignerRectXKey);
			dict.setObject(NSString.stringWithFormat("{0:f8}", rect.origin.y), Constants_DI.DesignerRectYKey);
			dict.setObject(NSString.stringWithFormat("{0:f8}", rect.size.width), Constants_DI.DesignerRectWidthKey);
			dict.setObject(NSString.stringWithFormat("{0:f8}", rect.size.height), Constants_DI.DesignerRectHeightKey);
			return dict;
		}

		/// <summary>
		/// Reads what propertyListRepresentationOfDPRect wrote; a missing entry counts as 0.
		/// </summary>
		public static DPRect DPRectFromPropertyListRepresentation(this NSObject self, NSDictionary dict)
		{
			return Methods_di.DPMakeRect(doubleValueForKey(dict, Constants_DI.DesignerRectXKey), doubleValueForKey(dict, Constants_DI.DesignerRectYKey),
				doubleValueForKey(dict, Constants_DI.DesignerRectWidthKey), doubleValueForKey(dict, Constants_DI.DesignerRectHeightKey));
		}

		private static double doubleValueForKey(NSDictionary dict, NSString key)
		{
			NSString value = (NSString)dict.objectForKey(key);
			return value != null ? value.doubleValue() : 0;
		}

		/// <summary>
		/// The text without its carriage returns and line feeds, as typed into a one-line field.
		/// </summary>
		public static NSString removeLineEndingsFromString(this NSObject self, NSString string_)
		{
			return new NSString(string_.winString.Replace("\r", "").Replace("\n", ""));
		}

		/// <summary>
		/// The text without leading and trailing white space, e.g. "  3 ft " gives "3 ft".
		/// </summary>
		public static NSString removePrefixAndSuffixWhitespaceFromString(this NSObject self, NSString string_)
		{
			return new NSString(string_.winString.Trim());
		}

		/// <summary>
		/// The keyboard switch of the attribute debugging log: true (log off) unless the current
		/// event was made with Shift and Control held down.
		/// </summary>
		public static bool keyboardSwitch(this DesignerAttribute attribute)
		{
			const int keys = (int)(Constants_NS.NSShiftKeyMask | Constants_NS.NSControlKeyMask);
			NSEvent currentEvent = NSApplication.NSApp != null ? NSApplication.NSApp.currentEvent() : null;
			return currentEvent == null || (currentEvent.modifierFlags() & keys) != keys;
		}

		/// <summary>
		/// Sends toggleHidden to a node (only dimensions answer it) and returns the new hidden state.
		/// </summary>
		public static bool toggleHidden(this DesignerNode node)
		{
			return (bool)node.call(new SEL("toggleHidden"));
		}
	}
}
