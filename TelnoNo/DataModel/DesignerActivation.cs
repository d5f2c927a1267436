/*
 * Tracks a product activation record kept in the shared user defaults. init loads the registrant,
 * computer name, activation code and signature. Every change made through the inherited setters
 * calls back into dataDidChange, which recomputes the signature and translation flags and then
 * runs verifyActivationSignature. Class setup seeds the computer-name default with the machine
 * name the first time the class is used.
 */
using System;
using System.Management;
using System.Security.Cryptography;

using NextStep;

namespace TelnoNo.DataModel
{
    public partial class DesignerActivation : DesignerPersistentPreferences
    {
        protected NSCalendarDate _expirationDate;
        protected NSString _unsignedHardwareID;
        protected NSString _activationCode;
        protected NSString _computerName;
        protected NSString _hardwareID;
        protected NSString _registrant;
        protected NSString _licenseDescription;
        protected NSString _status;
        protected int _licenseID;
        protected float _expirationVersion;

        protected bool _needsTranslation;
        protected bool _isVerified;
        protected bool _isOldStyle;
        protected bool _hasSignature;

        private static bool _activationClassIsInitialized = false;
        private static string _macAddress = null;

        public override void dataDidChange()
        {
            // Any non-empty signature counts; the empty NSData that dataForKey returns for a
            // missing key leaves this false.
            _hasSignature = _activationSignature && _activationSignature.length() != 0 ? true : false;
            // Translation is needed when no signature exists yet but both registrant and
            // activation code are non-empty; once a signature is present the flag is cleared, so
            // it only changes on those transitions.
            if (!_needsTranslation && !_hasSignature && !_registrant.isEqualToString(Constants_DI.EmptyString) && !_activationCode.isEqualToString(Constants_DI.EmptyString))
                _needsTranslation = true;
            else if (_needsTranslation && _hasSignature)
                _needsTranslation = false;
            // Runs last, after both flags have been updated for the current field values.
            verifyActivationSignature();
        }

        public static byte[] sigkey = new byte[] { 0x00 };

        private static object initialize()
        {
            _activationClassIsInitialized = false;
            if (!_activationClassIsInitialized)
            {
                // Stores the machine name only if no computer name is saved yet, so a value
                // written by setComputerName persists across restarts.
                DesignerPersistentPreferences.initializeKey_withString(Constants_DI.ComputerNameKey, NSObject.ns(System.Environment.MachineName));
                _activationClassIsInitialized = true;
            }
            return true;
        }

        /// <summary>
        /// Evaluating this static field initializer is what calls initialize, during type
        /// initialization.
        /// </summary>
        private static object callInitialize = initialize();
        static DesignerActivation() { } // an explicit class constructor runs initialize() at the class's first use

        protected NSData _activationSignature = null;

        public override NSObject init()
        {
            // Fields are reset and reloaded only when base initialization succeeds; missing keys
            // come back as an empty string or empty NSData rather than null.
            if (base.init())
            {
                _isVerified = false;
                _hasSignature = false;
                _needsTranslation = false;
                _licenseID = -1;
                _expirationVersion = -1f;
                _licenseDescription = Constants_DI.EmptyString;
                _expirationDate = new NSCalendarDate();
                _status = Constants_DI.EmptyString;
                _activationSignature = dataForKey(Constants_DI.ActivationSignatureKey);
                _registrant = stringForKey(Constants_DI.RegistrantKey);
                _computerName = stringForKey(Constants_DI.ComputerNameKey);
                _activationCode = stringForKey(Constants_DI.ActivationCodeKey);
            }

            // The assignments above bypass the setters and their dataDidChange calls, so the flags
            // and verification are derived here once from the loaded values.
            dataDidChange();
            return this;
        }

        public virtual void setErrorStatus(NSString status)
        {
            // Verification is cleared together with storing the message, so a record with an error
            // status never still reports verified.
            _status = status;
            _isVerified = false;
        }

        public virtual bool needsTranslation()
        {
            return _needsTranslation;
        }

        public virtual bool hasSignature()
        {
            return _hasSignature;
        }

        public virtual bool isVerified()
        {
            return _isVerified;
        }

        public virtual NSString status()
        {
            return _status;
        }

        public virtual NSString registrant()
        {
            return _registrant;
        }

        public virtual NSString computerName()
        {
            return _computerName;
        }

        public virtual NSString activationCode()
        {
            return _activationCode;
        }

        public virtual NSData activationSignature()
        {
            return _activationSignature;
        }

        public virtual bool setComputerName(NSString computerName)
        {
            // Returns true only when the name differs from the current one; in that case it
            // persists the new value and triggers dataDidChange.
            return setPointer_withString_forKey(ref _computerName, computerName, Constants_DI.ComputerNameKey);
        }

        public virtual bool setActivationSignature(NSData activationSignature)
        {
            // Same change-detection contract as setComputerName; a new signature re-runs
            // dataDidChange, which can set hasSignature and clear needsTranslation.
            return setPointer_withData_forKey(ref _activationSignature, activationSignature, Constants_DI.ActivationSignatureKey);
        }
    }
}
