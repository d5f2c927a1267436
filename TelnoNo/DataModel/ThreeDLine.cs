/*
 * Stores a line as two ThreeDPoint ends and passes zeroing, selector dispatch and property-list
 * saving and loading on to both of them. The setters keep the first point they are given. Later
 * calls copy expressions and values into that point, so points built while loading become the
 * stored ends.
 */
using NextStep;

namespace TelnoNo.DataModel
{
	/// <summary>
	/// Line from an origin point to a terminus point.
	/// </summary>
	public class ThreeDLine : NSObject
	{
		protected ThreeDPoint _origin;
		protected ThreeDPoint _terminus;

		public void setOrigin(ThreeDPoint origin)
		{
			if (!this._origin) this._origin = origin;
			else this._origin.setExpressionsAndValuesFrom(origin);
		}

		public void setTerminus(ThreeDPoint terminus)
		{
			if (!this._terminus) this._terminus = terminus;
			else this._terminus.setExpressionsAndValuesFrom(terminus);
		}

		/// <summary>
		/// Always returns null, so a line cannot be copied through this method.
		/// </summary>
		public NSObject copyWithZone(NSZone zone) { return null; }

		/// <summary>
		/// Both ends must already be set, because neither field is checked before use here.
		/// </summary>
		public void setToZero()
		{
			_origin.setToZero();
			_terminus.setToZero();
		}

		public override bool attributesPerformSelector(SEL sel, NSObject obj, NextStep.Definitions.PropagatingFlags propagateTo)
		{
			bool changed = false;
			// Selectors with an object argument reach the points only when authoredAttributes is
			// set; otherwise the result is always false.
			if (propagateTo.authoredAttributes)
			{
				changed = _origin.attributesPerformSelector(sel, obj, propagateTo);
				changed |= _terminus.attributesPerformSelector(sel, obj, propagateTo);
			}
			return changed;
		}

		/// <summary>
		/// Unlike the object form, integer selectors reach both points whatever the propagation
		/// flags say.
		/// </summary>
		public override void attributesPerformSelector(SEL sel, int value, NextStep.Definitions.PropagatingFlags propagateTo)
		{
			_origin.attributesPerformSelector(sel, value, propagateTo);
			_terminus.attributesPerformSelector(sel, value, propagateTo);
		}

		/// <summary>
		/// Only the two ends are written, under the same keys that
		/// initFromPropertyListRepresentation reads back.
		/// </summary>
		public override NSMutableDictionary propertyListRepresentation()
		{
			NSMutableDictionary representation = NSMutableDictionary.dictionary();

			representation.setObject(_origin.propertyListRepresentation(), Constants_DI.Designer3DLineOriginKey);

			representation.setObject(_terminus.propertyListRepresentation(), Constants_DI.Designer3DLineTerminusKey);

			return representation;
		}

		public override NSObject initFromPropertyListRepresentation(NSDictionary dict)
		{
			base.init();
			NSObject obj;
			// Each key is optional. A missing key leaves that end as it was, and a present one is
			// parsed into a new point before it goes through the setter.
			if ((obj = dict.objectForKey(Constants_DI.Designer3DLineOriginKey)))
				setOrigin((ThreeDPoint)new ThreeDPoint().initFromPropertyListRepresentation(obj as NSMutableDictionary));
			if ((obj = dict.objectForKey(Constants_DI.Designer3DLineTerminusKey)))
				setTerminus((ThreeDPoint)new ThreeDPoint().initFromPropertyListRepresentation(obj as NSMutableDictionary));
			return this;
		}
	}
}
