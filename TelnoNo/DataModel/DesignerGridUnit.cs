/*
 * Holds one grid measurement unit: an int type, a numeric value and optional display names. The
 * factory methods build it through init, which also derives lowercase and singular forms of the
 * name. compare and reverseCompare order units by value.
 */
using System.Timers;
using System.Xml.Serialization;
using Microsoft.VisualC;
using Microsoft.Win32;
using System.Management;
using System.Windows.Forms;
using NextStep;

namespace TelnoNo.DataModel
{
	public class DesignerGridUnit : NSObject
	{
		protected double _value;
		protected string _name;
		protected string _singular;
		protected string _lowercase;
		protected string _abbreviation;
		protected int _type;

		/// <summary>
		/// Leaves the name, abbreviation, lowercase and singular forms all null.
		/// </summary>
		public static DesignerGridUnit unit(int type, double value)
		{
			return (DesignerGridUnit) new DesignerGridUnit().init(type, value, null, null);
		}

		public static DesignerGridUnit unit(int type, double value, NSString abbreviation, NSString name)
		{
			return (DesignerGridUnit) new DesignerGridUnit().init(type, value, abbreviation, name);
		}

		public NSString singularFormOfName(NSString name)
		{
			// Drops the last character, then handles two irregular plurals. 'inches' (length 6)
			// becomes 'inche', and substringToIndex(4) then gives 'inch'. 'feet' becomes 'fee' and
			// is replaced by 'Foot'. Expects a name of at least one character.
			int length = name.length();
			name = name.substringToIndex(length - 1);
			if (name.isEqualToString((NSObject) "inche"))
				name = name.substringToIndex(length - 2);
			else if (name.isEqualToString((NSObject) "fee"))
				name = (NSString) "Foot";
			return name;
		}

		public new NSObject init(int type, double value, NSString abbreviation, NSString name)
		{
			base.init();
			_abbreviation = (string) abbreviation;
			// _lowercase and _singular stay null when no name is given.
			if (name != null) {
				_lowercase = (string) name.lowercaseString();
				_singular = (string) singularFormOfName((NSString) _lowercase);
			}
			_name = (string) name;
			_type = type;
			_value = value;
			return this;
		}

		public NextStep.Definitions.NSComparisonResult compare(DesignerGridUnit other)
		{
			// Ascending means the other unit's value is larger than this one's.
			double d = other.doubleValue();
			if (d > _value)
				return NextStep.Definitions.NSComparisonResult.NSOrderedAscending;
			else if (d < _value)
				return NextStep.Definitions.NSComparisonResult.NSOrderedDescending;
			else
				return NextStep.Definitions.NSComparisonResult.NSOrderedSame;
		}

		public NextStep.Definitions.NSComparisonResult reverseCompare(DesignerGridUnit other)
		{
			// Negates the integer value of compare's result to flip the ordering.
			int result = -(int) compare(other);
			NextStep.Definitions.NSComparisonResult reverseResult = (NextStep.Definitions.NSComparisonResult) result;
			return reverseResult;
		}

		public double doubleValue()
		{
			return _value;
		}

		public int type()
		{
			return _type;
		}

		public NSString name()
		{
			return (NSString) _name;
		}

		public NSString singular()
		{
			return (NSString) _singular;
		}

		public NSString lowercase()
		{
			return (NSString) _lowercase;
		}

		public NSString abbreviation()
		{
			return (NSString) _abbreviation;
		}

	}
}
