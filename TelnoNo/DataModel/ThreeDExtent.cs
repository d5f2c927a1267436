/*
 * An attribute vector whose three components, at indices 0, 1 and 2, carry the names Right, Back
 * and Top and the mathematical names MaxX, MaxY and MaxZ. The name tables are static and shared by
 * all instances. Every initializer passes them to initWithNames and then sets the axis values.
 */
using NextStep;

namespace TelnoNo.DataModel
{
	public class ThreeDExtent : DesignerAttributeVector
	{
		public static Vector ExtentMathmaticalNames = null, ExtentNames = null;
		/// <summary>
		/// Exists only so that static initialization calls initialize(); the stored value is always
		/// null.
		/// </summary>
		static object callInitialize = initialize();
		static ThreeDExtent() { } // an explicit class constructor runs initialize() at the class's first use
		public ThreeDExtent() { }
		public static void test()
		{
		}

		/// <summary>
		/// The null checks mean a repeated call keeps the existing tables.
		/// </summary>
		static object initialize()
		{
			if (ExtentMathmaticalNames == null)
			{
				ExtentMathmaticalNames = new Vector().initWithCapacity(3);
				ExtentMathmaticalNames.setObject(NSObject.ns("MaxX"), 0);
				ExtentMathmaticalNames.setObject(NSObject.ns("MaxY"), 1);
				ExtentMathmaticalNames.setObject(NSObject.ns("MaxZ"), 2);
			}
			if (ExtentNames == null)
			{
				ExtentNames = new Vector().initWithCapacity(3);
				ExtentNames.setObject(NSObject.ns("Right"), 0);
				ExtentNames.setObject(NSObject.ns("Back"), 1);
				ExtentNames.setObject(NSObject.ns("Top"), 2);
			}
			return null;
		}

		/// <summary>
		/// Names the attributes first and then writes maxX, maxY and maxZ into indices 0, 1 and 2.
		/// </summary>
		public NSObject initWithMaxX(double maxX, double maxY, double maxZ, int identifier, char expressionForm)
		{
			initWithNames(ExtentNames, ExtentMathmaticalNames, identifier, expressionForm);
			this.setValue(maxX, 0);
			this.setValue(maxY, 1);
			this.setValue(maxZ, 2);
			return this;
		}

		/// <summary>
		/// Initialization by identifier alone starts every axis at zero.
		/// </summary>
		public override DesignerAttributeVector initWithIdentifier(int identifier, char expressionForm) { return (DesignerAttributeVector)initWithMaxX(0d, 0d, 0d, identifier, expressionForm); }

		public void setMaxX(double maxX) { ((DesignerAttribute)this.objectAtIndex(0)).setDoubleValue(maxX); }
		public void setMaxY(double maxY) { ((DesignerAttribute)this.objectAtIndex(1)).setDoubleValue(maxY); }
		public void setMaxZ(double maxZ) { ((DesignerAttribute)this.objectAtIndex(2)).setDoubleValue(maxZ); }

		public double maxX() { return ((DesignerAttribute)this.objectAtIndex(0)).doubleValue(); }
		public double maxY() { return ((DesignerAttribute)this.objectAtIndex(1)).doubleValue(); }
		public double maxZ() { return ((DesignerAttribute)this.objectAtIndex(2)).doubleValue(); }
	}

}
