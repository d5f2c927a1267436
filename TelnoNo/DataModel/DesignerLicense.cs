/*
 * Holds one license as a pair of codes, a registration code and a distribution code, and converts
 * it to and from a property-list dictionary so that a list of licenses can be kept in user
 * defaults. A license made by init starts with the shared empty-string constant in both codes. The
 * setters replace a code as given.
 */
using NextStep;
using NextStep.Definitions;

namespace TelnoNo.DataModel
{
    public class DesignerLicense : NSObject
    {

        protected NSString _registrationCode;
        protected NSString _distributionCode;

        public override NSObject init()
        {
            NSObject me = base.init();

            if (me != null)
            {
                _registrationCode = Constants_NS.EmptyString;
                _distributionCode = Constants_NS.EmptyString;
            }

            return this;

        }

        public override NSMutableDictionary propertyListRepresentation()
        {
            NSMutableDictionary dictionary = NSMutableDictionary.dictionary();

            dictionary.setObject(_registrationCode, Constants_DI.RegistrationCodeKey);
            dictionary.setObject(_distributionCode, Constants_DI.DistributionCodeKey);

            return dictionary;
        }

        public override NSObject initFromPropertyListRepresentation(NSDictionary dict)
        {
            NSObject obj2;
            // Each key is read on its own. A key missing from dict leaves that field as it was, so
            // a dictionary holding only a registration code keeps the earlier distribution code.
            if ((obj2 = dict.objectForKey(Constants_DI.RegistrationCodeKey)) != null)
            {
                _registrationCode = (NSString)obj2.retain();
            }
            if ((obj2 = dict.objectForKey(Constants_DI.DistributionCodeKey)) != null)
            {
                _distributionCode = (NSString)obj2.retain();
            }
            return this;
        }

        public virtual NSString registrationCode()
        {
            return _registrationCode;
        }

        public virtual NSString distributionCode()
        {
            return _distributionCode;
        }

        public virtual void setRegistrationCode(NSString registrationCode)
        {
            _registrationCode = registrationCode;
        }

        public virtual void setDistributionCode(NSString distributionCode)
        {
            _distributionCode = distributionCode;
        }

    }
}
