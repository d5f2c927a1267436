/*
 * Extends the base designer data cache with a cached witness 2D bounds rectangle and a flag
 * marking it stale. Initialization and setNeedsUpdating set the flag, and setWitness2DBounds
 * stores a rectangle and clears it.
 */
using NextStep;
using static NextStep.Methods_NS;
using NextStep.Definitions;
using static NextStep.Constants_NS;
using TelnoNo.DataModel;

namespace TelnoNo.DataModel
{	
	public class DesignerDimensionDataCache : DesignerDataCache
	{
		private NextStep.Definitions.__dimensionCacheFlags	_dimensionCacheFlags;
		protected DPRect	_witness2DBounds;
		
		public override NextStep.NSObject initWithId( int identifier ) {
			if ( base.initWithId(identifier) != null )
				_dimensionCacheFlags.witness2DBoundsNeedUpdating = true;
			return this;
		}
		
		public override bool setNeedsUpdating( bool needsUpdating ) {
			// True when the base reports true or when the bounds flag was still clear, so the flag
			// has to be read before it is overwritten below.
			bool result = ( base.setNeedsUpdating( needsUpdating ) || !_dimensionCacheFlags.witness2DBoundsNeedUpdating );
			_dimensionCacheFlags.witness2DBoundsNeedUpdating = needsUpdating;
			return ( result );
		}
		
		public bool witness2DBoundsNeedUpdating(  ) {		return ( true );	}
		public DPRect witness2DBounds(  ) {		return ( _witness2DBounds );	}
		public void setWitness2DBounds( DPRect witness2DBounds ) {			_witness2DBounds = witness2DBounds;			_dimensionCacheFlags.witness2DBoundsNeedUpdating = false;		}
	}
}
