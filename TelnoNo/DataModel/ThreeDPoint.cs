/*
 * An attribute vector whose three components, at indices 0, 1 and 2, carry the names Left, Front
 * and Bottom and the mathematical names X, Y and Z. The name tables are static and shared by all
 * instances. Every initializer passes them to initWithNames and then sets the coordinates.
 */
using NextStep;

namespace TelnoNo.DataModel
{
	public class ThreeDPoint : DesignerAttributeVector
	{
		public static Vector PointMathematicalNames = null, PointNames = null;
		/// <summary>
		/// Exists only so that static initialization calls initialize(); the stored value is always
		/// null.
		/// </summary>
		static object callInitialize = initialize();
		static ThreeDPoint() { } // an explicit class constructor runs initialize() at the class's first use
		/// <summary>
		/// The null checks mean a repeated call keeps the existing tables.
		/// </summary>
		static object initialize()
		{
			if (PointMathematicalNames == null)
			{
				PointMathematicalNames = Vector.vectorWithCapacity(3);
				PointMathematicalNames.setObject(NSObject.ns("X"), 0);
				PointMathematicalNames.setObject(NSObject.ns("Y"), 1);
				PointMathematicalNames.setObject(NSObject.ns("Z"), 2);
			}
			if (PointNames == null)
			{
				PointNames = Vector.vectorWithCapacity(3);
				PointNames.setObject(NSObject.ns("Left"), 0);
				PointNames.setObject(NSObject.ns("Front"), 1);
				PointNames.setObject(NSObject.ns("Bottom"), 2);
			}
			return null;
		}

		/// <summary>
		/// Names the attributes first and then writes x, y and z into indices 0, 1 and 2.
		/// </summary>
		public NSObject initWithX(double x, double y, double z, int identifier, char expressionForm)
		{
			initWithNames(PointNames, PointMathematicalNames, identifier, expressionForm);
			this.setValue(x, 0);
			this.setValue(y, 1);
			this.setValue(z, 2);
			return this;
		}

		/// <summary>
		/// Initialization by identifier alone places the point at zero on every axis.
		/// </summary>
		public override DesignerAttributeVector initWithIdentifier(int identifier, char expressionForm) { return (DesignerAttributeVector)initWithX(0d, 0d, 0d, identifier, expressionForm); }

		public void setX(double x) { ((DesignerAttribute)this.objectAtIndex(0)).setDoubleValue(x); }
		public void setY(double y) { ((DesignerAttribute)this.objectAtIndex(1)).setDoubleValue(y); }
		public void setZ(double z) { ((DesignerAttribute)this.objectAtIndex(2)).setDoubleValue(z); }

		public double x() { return ((DesignerAttribute)this.objectAtIndex(0)).doubleValue(); }
		public double y() { return ((DesignerAttribute)this.objectAtIndex(1)).doubleValue(); }
		public double z() { return ((DesignerAttribute)this.objectAtIndex(2)).doubleValue(); }
	}

}
