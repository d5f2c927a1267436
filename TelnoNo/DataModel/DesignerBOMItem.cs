/*
 * Groups graphics whose qualifiers compare OrderedSame into one BOM row. The first graphic added
 * is the representative whose qualifier, name and size stand for the row, and each add appends a
 * graphic and refreshes the quantity text.
 */
using NextStep;
using NextStep.Definitions;

namespace TelnoNo.DataModel
{
	public class DesignerBOMItem : DesignerBOM
	{
		protected string _quantity;
		
		public override NSObject init()
		{
			base.init();
			
			_quantity = (string)Constants_DI.EmptyString;
			
			return this;
		}
		
		/// <summary>
		/// Index 0 is the first graphic added; DesignerBOM.add adds one right after creating a row,
		/// so rows it creates are never empty.
		/// </summary>
		public DesignerGraphic chosenRepresentative()
		{
			return (DesignerGraphic)_items.objectAtIndex(0);
		}
		
		public DesignerBOMQualifier qualifier()
		{
			return chosenRepresentative().qualifier();
		}
		
		public NSComparisonResult compare(DesignerGraphic graphic)
		{
			return qualifier().compare(graphic.qualifier());
		}
		
		public bool matches(DesignerGraphic graphic)
		{
			return compare(graphic) == NSComparisonResult.OrderedSame;
		}
		
		public NSString name()
		{
			return chosenRepresentative().name();
		}
		
		public NSString dimensions()
		{
			return qualifier().dimensions();
		}
		
		public override NSString description()
		{
			return NSString.stringWithFormat("{0} {1:f3}", _quantity, qualifier());
		}
		
		public NSString quantity()
		{
			return (NSString)_quantity;
		}
		
		/// <summary>
		/// Stores the count as text, so 3 graphics give "3"; an emptied item shows "-", while one
		/// never added to keeps the empty string set by init.
		/// </summary>
		public void updateQuantity()
		{
			int count = this.count();
			NSString temp;
			
			if (count >= 1)
				temp = NSString.stringWithFormat("{0}", count);
			else
				temp = (NSString)"-";
			
			_quantity = (string)temp;
		}
		
		public override void add(DesignerGraphic graphic)
		{
			_items.addObject(graphic);
			updateQuantity();
		}
		
		public bool contains(DesignerGraphic graphic)
		{
			return true;
		}
		public bool homogenous()
		{
			return true;
		}
	}
}
