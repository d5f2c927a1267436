using NextStep;
using RalviMex;

namespace TelnoNo.DataModel
{
    public partial class DesignerActivation
    {
        /// <summary>
        /// The activation signature is the server's RSA full-domain-hash signature of the
        /// registrant, activation code, computer name and this machine's hardware ID, one per line,
        /// as a big-endian number the size of Constants_DI.pubkey. It verifies only when it is below
        /// the key's modulus and its power by the public exponent modulo the key equals that hash.
        /// With the shipped all-zero key no number is below the modulus, so nothing verifies.
        /// </summary>
        public virtual unsafe void verifyActivationSignature()
        {
            _isVerified = false;
            if (!_hasSignature)
            {
                _status = Constants_DI.noLicense;
                return;
            }
            NSData hardwareID = DesignerEthernetAddress.GetBase64EncodedDigestedFormatterEthernetMACAddress();
            _hardwareID = hardwareID == null ? Constants_DI.EmptyString : new NSString().initWithData(hardwareID, NSStringEncoding.NSUTF8StringEncoding);
            byte[] message = System.Text.Encoding.UTF8.GetBytes(string.Join("\n", new object[] { _registrant, _activationCode, _computerName, _hardwareID }));
            byte[] modulus = Constants_DI.pubkey, signature = _activationSignature.bytes();
            uint size = (uint)modulus.Length, digits = (size + 1u) / 2u;
            byte[] hash = new byte[size];
            ushort[] n = new ushort[digits], s = new ushort[digits], h = new ushort[digits], r = new ushort[digits];
            bool verified = false;
            fixed (byte* mp = message, np = modulus, sp = signature, hp = hash)
            fixed (ushort* nd = n, sd = s, hd = h, rd = r)
            {
                SHA256_CTX ctx;
                LicenseWrapper.wrap_InitSHA256(&ctx);
                LicenseWrapper.wrap_UpdateSHA256(&ctx, mp, (uint)message.Length);
                LicenseWrapper.wrap_FullDomainHash(&ctx, hp, size * 8u - 1u);
                LicenseWrapper.wrap_PackNumber_replaced(hp, size, hd, digits);
                LicenseWrapper.wrap_PackNumber_replaced(np, size, nd, digits);
                LicenseWrapper.wrap_PackNumber_replaced(sp, (uint)signature.Length, sd, digits);
                if (signature.Length == modulus.Length && LicenseWrapper.wrap_Compare(sd, digits, nd, digits) < 0)
                {
                    LicenseWrapper.wrap_PowerMod(sd, digits, nd, digits, SecureTransaction.PublicExponent, rd, digits);
                    verified = LicenseWrapper.wrap_Compare(rd, digits, hd, digits) == 0;
                }
            }
            if (verified)
            {
                _isVerified = true;
                _status = Constants_DI.EmptyString;
            }
            else
            {
                setErrorStatus(Constants_DI.invalidSignature);
            }
        }
    }
}
