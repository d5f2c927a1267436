/*
 * Keeps the user's list of licenses and tracks which one is active. Whenever a code of the active
 * license changes, the whole list is written back to preferences. At class load a static
 * initializer seeds user defaults with a list holding one empty license and active index 0 when no
 * list is stored yet. init then loads the list, picks the active license by the stored index, and
 * creates the activation and registrant objects. Whether the active license counts as valid
 * depends on the activation's isVerified, not on the stored codes.
 */
using System;
using BradaVioLicensesUnmanaged;
using NextStep;
using NextStep.Definitions;

namespace TelnoNo.DataModel
{
    public class DesignerLicensesManager : DesignerPersistentPreferences
    {
        protected Vector _licenses;
        protected DesignerRegistrant _registrant;
        protected DesignerActivation _currentActivation;
        protected DesignerLicense _activeLicense;
        protected int _indexOfActiveLicense;

        // this flag indicates wether license manager class is already initialized one time.
        // generally this flag will false for the first usage.
        public static bool licensesManagerClassIsInitialized = false;

        #region initialize method.
        // we want to call it when this class
        // is loaded first time.
        //
        static private Object callInitialize = initialize();
        static DesignerLicensesManager() { } // an explicit class constructor runs initialize() at the class's first use

        private static object initialize()
        {
            // this method runs one time to make the initial works for the license
            // manager...

            if (licensesManagerClassIsInitialized == false)
            {
                NSUserDefaults defaults = NSUserDefaults.standardUserDefaults();

                // Seeding happens only when the licenses key is absent. An existing stored list,
                // even an empty one, is left alone.
                if (defaults.objectForKey(Constants_DI.LicensesKey) == null)
                {
                    DesignerLicense license = (DesignerLicense)new DesignerLicense().init();
                    Vector v = Vector.vectorWithCapacity(1);
                    v.addObject(license);

                    // The one-element vector is stored in its property-list form, which is the
                    // same form initializedLicenses decodes and the setters write.
                    NSDictionary dict = v.propertyListRepresentation();
                    defaults.setObject(dict, Constants_DI.LicensesKey);

                    defaults.setInteger(0, Constants_DI.ActiveLicenseKey);
                }

                defaults.synchronize();

                licensesManagerClassIsInitialized = true;
            }
            return null;
        }
        #endregion

        /**
         * returns an Vector object.
         * containing DesignerLicense objects.
         * if no license is stored, it contains one empty license.
         */
        public virtual Vector initializedLicenses()
        {

            Type elementClass = typeof(DesignerLicense);

            NSObject objectFromDefaults = objectForKey(Constants_DI.LicensesKey);

            // Each stored entry is rebuilt as a DesignerLicense through elementClass.
            Vector licenses = (Vector)Vector.vectorWithCapacity(1).initFromPropertyListRepresentation((NSDictionary)objectFromDefaults, elementClass);

            // An empty stored list gets one empty license, so index 0 always names a license.
            if (licenses.count() == 0)
                licenses.addObject(new DesignerLicense().init());

            return licenses;
        }

        public override NSObject init()
        {
            NSObject me = base.init();

            if (me != null)
            {
                // With freshly seeded defaults this is 0 and the list holds one empty license, so
                // the active license is that empty license.
                _indexOfActiveLicense = integerForKey(Constants_DI.ActiveLicenseKey);
                // reads from user defaults.
                _licenses = (Vector)initializedLicenses().retain();
                _activeLicense = (DesignerLicense)_licenses.objectAtIndex(_indexOfActiveLicense);

                _currentActivation = (DesignerActivation)new DesignerActivation().init().retain();
                _registrant = (DesignerRegistrant)new DesignerRegistrant().init().retain();
            }

            return this;

        }

        public virtual DesignerRegistrant registrant()
        {
            return _registrant;
        }

        public virtual DesignerActivation currentActivation()
        {
            return _currentActivation;
        }

        public virtual DesignerLicense activeLicense()
        {
            return _activeLicense;
        }

        public virtual void addLicenseFor(NSString registrationCode)
        {

        }

        public virtual NSString registrationCode()
        {
            return _activeLicense.registrationCode();
        }

        public virtual NSString distributionCode()
        {
            return _activeLicense.distributionCode();
        }

        public virtual void setRegistrationCode(NSString registrationCode)
        {
            _activeLicense.setRegistrationCode(registrationCode);
            // Only the active license changes in memory. The whole list is therefore re-encoded
            // and stored to keep the saved copy in step.
            setObject(_licenses.propertyListRepresentation(), Constants_DI.LicensesKey);
        }

        public virtual void setDistributionCode(NSString distributionCode)
        {
            _activeLicense.setDistributionCode(distributionCode);
            setObject(_licenses.propertyListRepresentation(), Constants_DI.LicensesKey);
        }

        public bool activeLicenseIsValid_()
        {
            return this.currentActivation().isVerified();
        }

        public static bool activeLicenseIsValid()
        {

            // The static form reaches the manager owned by the shared preferences controller, so
            // the answer reflects that instance's activation.
            DesignerLicensesManager manager = DesignerPreferencesController.sharedPreferencesController().licensesManager();
            return manager.activeLicenseIsValid_();
        }

    }
}
