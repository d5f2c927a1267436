/*
 * A cache that expires values not used for a set number of steps. Buckets form a ring of that many
 * arrays, and _cacheCycle marks the current one; every new or touched record moves into the
 * current bucket, and step clears the next bucket in the ring and makes it current. With 3 steps,
 * a record added to bucket 0 at cycle 0 survives two steps and is dropped by the third, which
 * clears bucket 0 again. Each record stores its bucket and position so it can be moved out
 * cheaply, and _keyRecordMap finds records by key.
 */
using NextStep;

namespace TelnoNo.DataModel
{
	public class DesignerCacheRecord : NSObject
	{
		protected int _cacheIndex;
		protected int _arrayIndex;
		protected NSObject _value;
		protected NSObject _key;
		
		public virtual NSObject initWithValue(NSObject value, NSObject key)
		{
			base.init();
			
			value.retain();
			key.retain();
			_value = value;
			_key = key;
			
			return this;
		}
		
		public override void dealloc()
		{
			_key.release();
			_value.release();
			
			base.dealloc();
		}
		
		public virtual int cacheIndex()
		{
			return _cacheIndex;
		}
		
		public virtual int arrayIndex()
		{
			return _arrayIndex;
		}
		
		public virtual NSObject value()
		{
			return _value;
		}
		
		public virtual NSObject key()
		{
			return _key;
		}
		
		/// <summary>
		/// Called whenever the record is placed or shifted, so its stored bucket and position match
		/// its slot for updateRecord.
		/// </summary>
		public virtual void movedToCache(int cache, int index)
		{
			_cacheIndex = cache;
			_arrayIndex = index;
		}
		
		/// <summary>
		/// Retains the new value before releasing the old one, so setting the same object again
		/// keeps it alive.
		/// </summary>
		public virtual void setValue(NSObject value)
		{
			value.retain();
			_value.release();
			
			_value = value;
		}
	}
	
	public class DesignerCache : NSObject
	{
		protected int _cacheCycle;
		protected int _stepsToCacheOut;
		protected NSArray _cacheOut;
		protected NSMutableDictionary _keyRecordMap;
		protected object __delegate;
		
		/// <summary>
		/// steps must be positive: cacheIndex takes the remainder by it, and an integer remainder
		/// by zero throws.
		/// </summary>
		public NSObject initWithStepsToCacheOut(int steps)
		{
			this.init();
			
			NSMutableArray[] temp = new NSMutableArray[steps];
			
			for (int index = 0; index < steps; index++)
				temp[index] = NSMutableArray.array();
			
			_cacheOut = new NSArray().initWithObjects_count(temp, steps);
			_keyRecordMap = (NSMutableDictionary)new NSMutableDictionary().init();
			_stepsToCacheOut = steps;
			
			return this;
		}
		
		public override void dealloc()
		{
			_cacheOut.release();
			_keyRecordMap.release();
			
			base.dealloc();
		}
		
		public void setDelegate(object delegate_)
		{
			__delegate = delegate_;
		}
		
		/// <summary>
		/// Maps an offset from the current bucket to a ring position: with 3 steps and cycle 2,
		/// offset 0 is bucket 2 and offset 1 is bucket 0.
		/// </summary>
		public int cacheIndex(int index)
		{
			index %= _stepsToCacheOut;
			
			return (index + _cacheCycle) % _stepsToCacheOut;
		}
		
		public NSMutableArray cacheAtIndex(int index)
		{
			return (NSMutableArray)_cacheOut.objectAtIndex(index);
		}
		
		/// <summary>
		/// Each record's value is offered to the delegate, when it implements
		/// DesignerCacheDelegate, before its key is dropped from the map.
		/// </summary>
		public void clearCache(int cacheIndex)
		{
			var cache = cacheAtIndex(cacheIndex);
			bool temp = (__delegate != null && __delegate is DesignerCacheDelegate);
			DesignerCacheDelegate cacheDelegate = null;
		
		    if (temp)
		        cacheDelegate = (DesignerCacheDelegate) this.__delegate;
			
			for (int index = 0; index < cache.count(); index++)
			{
				var data = (DesignerCacheRecord)cache.objectAtIndex(index);
				
				if (temp)
					cacheDelegate.designerCache_willExpireObjectValue(this, data.value());
				
				_keyRecordMap.removeObjectForKey((NSString)data.key());
			}
			
			cache.removeAllObjects();
		}
		
		public void clearCache()
		{
			int index = _cacheOut.count();
			
			while (index-- > 0)
				clearCache(index);
		}
		
		public void step()
		{
			clearCache(cacheIndex(1));
			_cacheCycle = cacheIndex(1);
		}
		
		public void addRecord(DesignerCacheRecord record)
		{
			int cacheIndex = this.cacheIndex(0);
			var cache = cacheAtIndex(cacheIndex);
			
			record.movedToCache(cacheIndex, cache.count());
			cache.addObject(record);
		}
		
		/// <summary>
		/// Removes the record by swapping it with the bucket's last entry and dropping the end,
		/// then fixes the stored position of the entry that moved; a record already last swaps with
		/// itself. The retain keeps it alive between removal and addRecord placing it in the
		/// current bucket.
		/// </summary>
		public void updateRecord(DesignerCacheRecord record)
		{
			int cacheIndex = record.cacheIndex();
			int recordIndex = record.arrayIndex();
			var cache = cacheAtIndex(cacheIndex);
			
			cache.exchangeObjectAtIndex(recordIndex, cache.count() - 1);
			
			var temp = (DesignerCacheRecord)cache.objectAtIndex(recordIndex);
			
			temp.movedToCache(cacheIndex, recordIndex);
			
			record.retain();
			cache.removeObjectAtIndex(cache.count() - 1);
			
			addRecord(record);
			record.release();
		}
		
		/// <summary>
		/// A hit counts as use, so the record moves to the current bucket before its value is
		/// returned; a miss returns null.
		/// </summary>
		public NSObject useValueForKey(NSObject key)
		{
			DesignerCacheRecord record = (DesignerCacheRecord)_keyRecordMap.objectForKey(key);
			
			if (record != null)
				updateRecord(record);
			
			if ((bool)record)
				return record.value();
			else
				return null;
		}
		
		public void setValue(NSObject value, NSObject key)
		{
			DesignerCacheRecord record = (DesignerCacheRecord)_keyRecordMap.objectForKey((NSString)key);
			
			if (record != null)
			{
				record.setValue(value);
				updateRecord(record);
			}
			else
			{
				// The new record is autoreleased; the bucket and the key map hold it from here.
				record = (DesignerCacheRecord)new DesignerCacheRecord().initWithValue(value, key).autorelease();
				
				addRecord(record);
				_keyRecordMap.setObject(record, (NSString)key);
			}
		}
	}
}
