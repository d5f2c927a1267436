/*
 * Holds a registrant's details, and most of them are backed by preferences. init loads names,
 * address, contact data, country, secret question, permission settings and registrant ID from
 * preference keys. Each matching setter passes its field by reference, with that key, to an
 * inherited helper. Password, old password, old email and both secret answers live only in memory;
 * they start as the empty string and are reset by clearSecurityInformation. Permissions are a bit
 * mask, read with hasPermission and changed with togglePermission.
 */
using NextStep;
using static NextStep.Methods_NS;
using System.Windows.Forms;
using TelnoNo.ControlLibrary;
using TelnoNo;

namespace TelnoNo.DataModel
{
	public class DesignerRegistrant : DesignerPersistentPreferences
	{
		public static bool isUpdatingState = false;
		/// <summary>
		/// Guards initialize so the defaults of 1 for the secret-question and country keys are
		/// registered only once.
		/// </summary>
		public static bool registrantClassIsInitialized = false;

		protected NSString _oldSecretAnswer;
		protected NSString _secretAnswer;
		protected NSString _oldPassword;
		protected NSString _registrant;
		protected NSString _addressOne;
		protected NSString _addressTwo;
		protected NSString _firstName;
		protected NSString _lastName;
		protected NSString _password;
		protected NSString _oldEmail;
		protected NSString _email;
		protected NSString _phone;
		protected NSString _state;
		protected NSString _city;
		protected NSString _zip;
		protected NSData _registrantID;
		protected int _permissionsCount;
		protected int _permissionBits;
		protected int _secretQuestion;
		protected int _country;

		private static object callInitialize = initialize();
		static DesignerRegistrant() { } // an explicit class constructor runs initialize() at the class's first use
		/// <summary>
		/// Returns null only so it can serve as callInitialize's initializer.
		/// </summary>
		private static object initialize()
		{
			if (!registrantClassIsInitialized)
			{
				DesignerPersistentPreferences.initializeKey_withInteger(Constants_DI.SecretQuestionKey, 1);
				DesignerPersistentPreferences.initializeKey_withInteger(Constants_DI.CountryKey, 1);
				registrantClassIsInitialized = true;
			}
			return null;
		}
		
		public override NSObject init()
		{
			// Fields are filled only when the base init succeeds, but this is returned either way.
			if (base.init() != null)
			{
				// These in-memory values are never loaded from preferences, so they start as the
				// empty string.
				_password = Constants_DI.EmptyString;
				_oldPassword = Constants_DI.EmptyString;
				_secretAnswer = Constants_DI.EmptyString;
				_oldSecretAnswer = Constants_DI.EmptyString;
				_oldEmail = Constants_DI.EmptyString;
				
				//The following are stored in the preferences dictionary.
				_permissionsCount = (int)integerForKey(Constants_DI.PermissionsCountKey);
				_secretQuestion = (int)integerForKey(Constants_DI.SecretQuestionKey);
				_permissionBits = (int)integerForKey(Constants_DI.PermissionsKey);
				_country = (int)integerForKey(Constants_DI.CountryKey);
				_addressOne = stringForKey(Constants_DI.AddressOneKey).retain() as NSString;
				_addressTwo = stringForKey(Constants_DI.AddressTwoKey).retain() as NSString;
				_firstName = stringForKey(Constants_DI.FirstNameKey).retain() as NSString;
				_lastName = stringForKey(Constants_DI.LastNameKey).retain() as NSString;
				_email = stringForKey(Constants_DI.EmailKey).retain() as NSString;
				_phone = stringForKey(Constants_DI.PhoneKey).retain() as NSString;
				_state = stringForKey(Constants_DI.StateKey).retain() as NSString;
				_city = stringForKey(Constants_DI.CityKey).retain() as NSString;
				_zip = stringForKey(Constants_DI.ZipKey).retain()  as NSString;
				_registrantID = dataForKey(Constants_DI.RegistrantIDKey).retain() as NSData;
			}
			return this;
		}

		public NSString oldSecretAnswer()
		{
			return _oldSecretAnswer;
		}

		public NSString secretAnswer()
		{
			return _secretAnswer;
		}

		public NSString oldPassword()
		{
			return _oldPassword;
		}

		public NSString addressOne()
		{
			return _addressOne;
		}

		public NSString addressTwo()
		{
			return _addressTwo;
		}

		public NSString firstName()
		{
			return _firstName;
		}

		public NSString lastName()
		{
			return _lastName;
		}

		public NSString oldEmail()
		{
			return _oldEmail;
		}

		public NSString password()
		{
			return _password;
		}

		public NSString email()
		{
			return _email;
		}

		public NSString phone()
		{
			return _phone;
		}

		public NSString state()
		{
			return _state;
		}

		public NSString city()
		{
			return _city;
		}

		public NSString zip()
		{
			return _zip;
		}

		public NSData registrantID()
		{
			return _registrantID;
		}

		public int secretQuestion()
		{
			return _secretQuestion;
		}

		public int permissionBits()
		{
			return _permissionBits;
		}

		public int country()
		{
			return _country;
		}

		public virtual bool needsEmail()
		{
			// True when the email is missing or has zero length. needsRegistration applies the
			// same test to the registrant ID.
			return (!_email || _email.length() == 0);
		}

		public virtual bool needsRegistration()
		{
			return (!_registrantID || _registrantID.length() == 0);
		}

		public bool setRegistrantID(NSData registrantID)
		{
			// Passes the field by reference, the new value and its preference key to the inherited
			// helper, and returns that helper's result. Every preference-backed setter below
			// follows this pattern.
			return setPointer_withData_forKey(ref _registrantID, registrantID, Constants_DI.RegistrantIDKey);
		}

		public bool setCountry(int country)
		{
			return setPointer_withInteger_forKey(ref _country, country, Constants_DI.CountryKey);
		}

		public bool setSecretQuestion(int secretQuestion)
		{
			return setPointer_withInteger_forKey(ref _secretQuestion, secretQuestion, Constants_DI.SecretQuestionKey);
		}

		public bool setPermissionBits(int permissionBits)
		{
			return setPointer_withInteger_forKey(ref _permissionBits, permissionBits, Constants_DI.PermissionsKey);
		}

		public bool setPermissionsCount(int permissionsCount)
		{
			return setPointer_withInteger_forKey(ref _permissionsCount, permissionsCount, Constants_DI.PermissionsCountKey);
		}

		public bool setAddressOne(NSString addressOne)
		{
			return setPointer_withString_forKey(ref _addressOne, addressOne, Constants_DI.AddressOneKey);
		}

		public bool setAddressTwo(NSString addressTwo)
		{
			return setPointer_withString_forKey(ref _addressTwo, addressTwo, Constants_DI.AddressTwoKey);
		}

		public bool setFirstName(NSString firstName)
		{
			return setPointer_withString_forKey(ref _firstName, firstName, Constants_DI.FirstNameKey);
		}

		public bool setLastName(NSString lastName)
		{
			return setPointer_withString_forKey(ref _lastName, lastName, Constants_DI.LastNameKey);
		}

		public bool setEmail(NSString email)
		{
			return setPointer_withString_forKey(ref _email, email, Constants_DI.EmailKey);
		}
		
		public bool setPhone(NSString phone)
		{
			return setPointer_withString_forKey(ref _phone, phone, Constants_DI.PhoneKey);
		}
		
		public bool setState(NSString state)
		{
			return setPointer_withString_forKey(ref _state, state, Constants_DI.StateKey);
		}
		
		public bool setCity(NSString city)
		{
			return setPointer_withString_forKey(ref _city, city, Constants_DI.CityKey);
		}
		
		public bool setZip(NSString zip)
		{
			return setPointer_withString_forKey(ref _zip, zip, Constants_DI.ZipKey);
		}
		
		public bool setOldEmail(NSString oldEmail)
		{
			// In memory only: this assigns the value and returns true unless it is null. No
			// preference key is written, and the same holds for the next four setters.
			return ((_oldEmail = oldEmail) != null);
		}

		public bool setPassword(NSString password)
		{
			return ((_password = password) != null);
		}

		public bool setOldPassword(NSString oldPassword)
		{
			return ((_oldPassword = oldPassword) != null);
		}

		public bool setSecretAnswer(NSString secretAnswer)
		{
			return ((_secretAnswer = secretAnswer) != null);
		}

		public bool setOldSecretAnswer(NSString oldSecretAnswer)
		{
			return ((_oldSecretAnswer = oldSecretAnswer) != null);
		}

		public void clearSecurityInformation()
		{
			// Resets only the five in-memory security fields. Preference-backed fields are left
			// unchanged.
			setOldEmail(Constants_DI.EmptyString);
			setPassword(Constants_DI.EmptyString);
			setOldPassword(Constants_DI.EmptyString);
			setSecretAnswer(Constants_DI.EmptyString);
			setOldSecretAnswer(Constants_DI.EmptyString);
		}		

		public bool hasPermission(int index)
		{
			// Index 3 tests bit value 8, so a mask of 0b1010 gives true.
			int bit = 1 << index;
			return !((_permissionBits & bit) == 0);
		}

		public virtual bool togglePermission(int index)
		{
			// Index 0 clears every bit in memory and returns false without storing the mask.
			// Indexes 1 to _permissionsCount - 1 flip their bit, store the new mask and return
			// true. Any other index changes nothing and returns false.
			if (index == 0)
				_permissionBits = 0;
			else if (index > 0 && index < _permissionsCount)
			{
				int bit = 1 << index;
				if ((_permissionBits & bit) != 0)
				{
					// Clearing uses the complement. For a mask of 0b1100 and index 2, the bit is
					// 0b0100, its complement ends in 1011, and the result is 0b1000.
					bit = ~bit;
					_permissionBits &= bit;
				}
				else
					_permissionBits |= bit;
				// Only a flipped bit reaches the preferences here. It is stored directly rather
				// than through setPermissionBits.
				setInteger(_permissionBits, Constants_DI.PermissionsKey);
				return true;
			}
			return false;
		}
	}
}
