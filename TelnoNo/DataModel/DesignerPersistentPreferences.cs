/*
 * Wraps the standard NSUserDefaults store for model classes that persist their settings. The
 * static initializeKey_ methods write a default only when the key has no value yet, so calling
 * them at every start leaves existing values untouched. The instance setters write, synchronize
 * and then call the dataDidChange hook, which subclasses override to recompute derived state. Each
 * setPointer_ method updates a caller's backing field by ref, persists only when the value
 * actually changes, and returns whether it did. init must run before any instance method, because
 * it fills _defaults.
 */
using System;
using System.Drawing.Imaging;

using NextStep;

namespace TelnoNo.DataModel
{
	public class DesignerPersistentPreferences : NSObject
	{
		protected NSUserDefaults _defaults;

		public static void initializeKey_withObject(NSString key, NSObject obj)
		{
			NSUserDefaults userDefaults = NSUserDefaults.standardUserDefaults();
			if (!userDefaults.objectForKey(key)) userDefaults.setObject(obj, key);
			userDefaults.synchronize();
		}
		
		public static void initializeKey_withBoolean(NSString key, bool value)
		{
			NSUserDefaults userDefaults = NSUserDefaults.standardUserDefaults();
			// Booleans are stored as the integers 1 or 0, matching how booleanForKey reads them
			// back.
			if (userDefaults.objectForKey(key) == null)
                userDefaults.setInteger(value ? 1 : 0, key);
			userDefaults.synchronize();
		}

		public static void initializeKey_withInteger(NSString key, int value)
		{
			NSUserDefaults userDefaults = NSUserDefaults.standardUserDefaults();
			if (!userDefaults.objectForKey(key)) userDefaults.setInteger(value, key);
			userDefaults.synchronize();
		}
		
		public static void initializeKey_withFloat(NSString key, float value)
		{
			NSUserDefaults userDefaults = NSUserDefaults.standardUserDefaults();
			if (!userDefaults.objectForKey(key)) userDefaults.setFloat(value, key);
			userDefaults.synchronize();
		}
		
		public static void initializeKey_withColor(NSString key, NSColor color)
		{
			NSUserDefaults userDefaults = NSUserDefaults.standardUserDefaults();
			if (!userDefaults.objectForKey(key)) userDefaults.setObject(DesignerColor.propertyListRepresentation(color), key);
			userDefaults.synchronize();
		}

		public static void initializeKey_withString(NSString key, NSString string_)
		{
			NSUserDefaults userDefaults = NSUserDefaults.standardUserDefaults();
			if (!userDefaults.objectForKey(key)) userDefaults.setObject(string_, key);
			userDefaults.synchronize();
		}

		/// <summary>
		/// Empty hook; every instance setter calls it after writing, and subclasses override it to
		/// react to changed values.
		/// </summary>
		public virtual void dataDidChange()
		{
		}
		
		public override NSObject init()
		{
			base.init();
			_defaults = NSUserDefaults.standardUserDefaults();
			return this;
		}

		public void setObject(NSObject obj, NSString key)
		{
			_defaults.setObject(obj, key);
			_defaults.synchronize();
			dataDidChange();
		}
		
		public void setInteger(int value, NSString key)
		{
			_defaults.setInteger(value, key);
			_defaults.synchronize();
			dataDidChange();
		}
		
		public bool setPointer_withDate_forKey(ref NSCalendarDate pointer, NSCalendarDate date, NSString key)
		{
			// date must not be null because isEqualTo is called on it; a null current field is
			// only ever passed as the argument.
			bool result = !date.isEqualTo(pointer);
			if(result)
			{
				pointer = date;
				_defaults.setObject(date, key);
				_defaults.synchronize();
				dataDidChange();
			}
			return result;
		}

		public bool setPointer_withInteger_forKey(ref int pointer, int value, NSString key)
		{
			bool result = !(pointer == value);
			if(result)
			{
				pointer = value;
				_defaults.setInteger(value, key);
				_defaults.synchronize();
				dataDidChange();
			}
			return result;
		}

		public bool setPointer_withBoolean_forKey(ref bool pointer, bool value, NSString key)
		{
			bool result = pointer != value;
			if(result)
			{
				pointer = value;
				_defaults.setInteger(value ? 1 : 0, key);
				_defaults.synchronize();
				dataDidChange();
			}
			return result;
		}

		public bool setPointer_withFloat_forKey(ref double pointer, double value, NSString key)
		{
			bool result = !(pointer == value);
			if(result)
			{
				pointer = value;
				// The field keeps double precision but the stored value is narrowed to float, so
				// after setting 0.1 the field holds 0.1 while a later floatForKey reads about
				// 0.100000001.
				_defaults.setFloat(Convert.ToSingle(value), key);
				_defaults.synchronize();
				dataDidChange();
			}
			return result;
		}

		public bool setPointer_withString_forKey(ref NSString pointer, NSString string_, NSString key)
		{
			NSString p = pointer;
			// A null current value counts as changed only when the new string is non-null; for
			// example, null to null returns false and nothing is written.
			bool result = p ? !p.isEqualToString(string_) : string_ != null;
			if(result)
			{
				pointer = string_;
				// Removing the key first means a null string leaves the key absent, so
				// stringForKey will then return the empty string.
				_defaults.removeObjectForKey(key);
				if(string_)
				{
					string_.retain();
					// setObject synchronizes and calls dataDidChange itself, so with a non-null
					// string the hook runs twice for one change.
					setObject(string_, key);
				}
				_defaults.synchronize();
				dataDidChange();
			}
			return result;
		}

		public bool setPointer_withColor_forKey(ref NSColor pointer, NSColor color, NSString key)
		{
			NSObject p = pointer;
			bool result = p ? !p.isEqualTo(color) : color != null;
			if(result)
			{
				pointer = color;
				_defaults.removeObjectForKey(key);
				// Colors are stored in their property-list form, which colorForKey converts back.
				if(color) setObject(DesignerColor.propertyListRepresentation(color), key);
				_defaults.synchronize();
				dataDidChange();
			}
			return result;
		}

		public bool setPointer_withData_forKey(ref NSData pointer, NSData data, NSString key)
		{
			NSObject p = pointer;
			bool result = p ? !p.isEqualTo(data) : data != null;
			if(result)
			{
				pointer = data;
				_defaults.removeObjectForKey(key);
				if(data)
				{
					data.retain();
					setObject(data, key);
				}
				_defaults.synchronize();
				dataDidChange();
			}
			return result;
		}

		public bool setPointer_withObject_forKey(ref NSArray pointer, NSArray obj, NSString key)
		{
			NSArray p = pointer;
			// Unlike the other setters, a change is detected with the == operator instead of
			// isEqualTo.
			bool result = !(obj == (p ? p : null));
			if(result)
			{
				pointer = obj;
				_defaults.removeObjectForKey(key);
				if(obj)
				{
					obj.retain();
					setObject(obj, key);
				}
				_defaults.synchronize();
				dataDidChange();
			}
			return result;
		}

		public int integerForKey(NSString key)
		{
			int result = 0;
			// A missing key yields 0 without reading the stored integer.
			if(_defaults.objectForKey(key)) result = _defaults.integerForKey(key);
			return result;
		}

		public NSString stringForKey(NSString key)
		{
			NSString result = _defaults.stringForKey(key);
			if(result == null) result = Constants_NS.EmptyString;
			return result;
		}

		public bool booleanForKey(NSString key)
		{
			bool result = false;
			// A missing key yields false; any stored non-zero integer reads as true.
			if(_defaults.objectForKey(key)) result = _defaults.integerForKey(key) != 0 ? true : false;
			return result;
		}

		public NSData dataForKey(NSString key)
		{
			NSData result = _defaults.dataForKey(key);
			// A missing key yields a fresh empty NSData, so callers get a non-null value with
			// length 0.
			if(!result) result = (NSData)(new NSData()).init();
			return result;
		}

        public NSColor colorForKey(NSString key)
        {
            // Expects the key to hold the dictionary written by setPointer_withColor_forKey or
            // initializeKey_withColor.
            return (DesignerColor.colorFromPropertyListRepresentation((NSDictionary)_defaults.objectForKey(key)));
        }

		public double floatForKey(NSString key)
		{
            return _defaults.floatForKey(key);
		}
		
		public NSCalendarDate dateForKey(NSString key)
		{
            // Expects the stored object to be a string that NSCalendarDate can parse.
            return new NSCalendarDate((string)(NSString)_defaults.objectForKey(key));
		}
		
		public NSObject objectForKey(string key)
		{
			return _defaults.objectForKey((NSString)key);
		}
	}
}
