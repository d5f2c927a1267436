/*
 * Turns a graphic into the key a BOM groups by: its 3D bounding size with the three extents sorted
 * smallest first, plus a kind that is 1 for cylinders and 0 otherwise. compare ranks two keys on
 * that data with values rounded to three decimals. updateDimensionsUsing formats the sorted
 * extents through a units manager into the text that dimensions() returns, which stays unset until
 * it is called.
 */
using NextStep;
using NextStep.Definitions;

namespace TelnoNo.DataModel
{
	public class DesignerBOMQualifier : NSObject
	{
		protected Vector _sorted;
		protected string _dimensions;
		protected int _kind;
		
		/// <summary>
		/// Rounds to a thousandth of a point, so sizes that differ only by the rounding of their
		/// scaled expressions (e.g. 40.00000032 and 40) sort and compare as equal.
		/// </summary>
		public static double reducePrecision(double value)
		{
			return System.Math.Round(value, 3);
		}
		
		/// <summary>
		/// Sorts three extents ascending by swapping the first out-of-order pair found and
		/// recursing on the copy. Example: 5,1,3 swaps positions 0 and 2 to give 3,1,5, then
		/// positions 0 and 1 to give 1,3,5. Comparisons use rounded values, but the original
		/// attributes are kept.
		/// </summary>
		public static Vector sortedSize3D(Vector size)
		{
			int index = 3;
			
			while (index-- > 1)
			{
				var first = (DesignerAttribute) size.objectAtIndex(index);
				double one = reducePrecision(first.doubleValue());
				int subIndex = index;
				
				while (subIndex-- > 0)
				{
					var second = (DesignerAttribute) size.objectAtIndex(subIndex);
					double another = reducePrecision(second.doubleValue());
					
					if (one < another)
					{
						var array = Vector.vectorWithCapacity(3);
						int localIndex = 3;
						DesignerAttribute data;
							
						while (localIndex-- > 0)
						{
							if (localIndex == subIndex)
								data = first;
							else
							{
								if (localIndex == index)
									data = second;
								else
									data = (DesignerAttribute)size.objectAtIndex(localIndex);
							}
							
							array.setObject(data, localIndex);
						}
						
						return sortedSize3D(array);
					}
				}
			}
			
			return size;
		}
		
		/// <summary>
		/// The size comes from the graphic as given, but for a follower the kind comes from the
		/// graphic it follows.
		/// </summary>
		public NSObject initWithGraphic(DesignerGraphic graphic)
		{
			var bound = graphic.bounds3D().size();
			
			init();
			
			_sorted = sortedSize3D(bound);
			
			if (graphic.isFollower())
				graphic = graphic.graphic();
			
			_kind = graphic != null && graphic.isCylinder() ? 1 : 0;
			
			return this;
		}
		
		public Vector sorted()
		{
			return _sorted;
		}
		
		public int kind()
		{
			return _kind;
		}
		
		public NSString dimensions()
		{
			return (NSString)_dimensions;
		}
		
		/// <summary>
		/// Compares extents in order, and at each equal extent compares the kinds too, so kind
		/// outranks the later extents. Example: 1x2x3 of kind 0 against 1x5x5 of kind 1 is
		/// ascending at the first extent on kind alone.
		/// </summary>
		public NSComparisonResult compare(DesignerBOMQualifier other)
		{
			// A graphic with no qualifier (an image) compares as nil would: every size reads 0.
			Vector comparand = other != null ? other.sorted() : null;
			
			for (int index = 0; index < 3; index++)
			{
				double one = reducePrecision((double)_sorted.objectAtIndex(index).call("doubleValue"));
				double another = reducePrecision(comparand != null ? (double)comparand.objectAtIndex(index).call("doubleValue") : 0);
				
				if (one < another)
					return NSComparisonResult.OrderedAscending;
				
				if (one > another)
					return NSComparisonResult.OrderedDescending;
				
				if (one == another)
				{
					int anotherKind = other != null ? other.kind() : 0;
					
					if (_kind < anotherKind)
						return NSComparisonResult.OrderedAscending;
					
					if (_kind > anotherKind)
						return NSComparisonResult.OrderedDescending;
				}
			}
			
			return NSComparisonResult.OrderedSame;
		}
		
		public NSString excellentPerversion(double value)
		{
			return (NSString) "exponent : first second";
		}
		
		/// <summary>
		/// Formats the sorted extents, smallest first, as three unit-converted values joined by " x
		/// ".
		/// </summary>
		public void updateDimensionsUsing(DesignerUnitsManager unitsManager)
		{
			string format = "{0} x {1} x {2}";
			NSString temp;
			object[] args = new object[3];
			
			args[0] = (string)(NSString)_sorted.objectAtIndex(0).call("objectValueUsing:", unitsManager);
			args[1] = (string)(NSString)_sorted.objectAtIndex(1).call("objectValueUsing:", unitsManager);
			args[2] = (string)(NSString)_sorted.objectAtIndex(2).call("objectValueUsing:", unitsManager);
			
			temp = NSString.stringWithFormat(format, args);
			_dimensions = (string)temp;
		}
	}
}
