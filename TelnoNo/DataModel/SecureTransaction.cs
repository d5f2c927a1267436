using System;
using System.Text;
using NextStep;
using RalviMex;

namespace TelnoNo.DataModel
{
    /// <summary>
    /// Seals requests to the licence server and opens its replies. A request gets a fresh session
    /// key: a random number z one bit shorter than the public key is raised to PublicExponent
    /// modulo the key (RSA-KEM) and the key is SHA-256(z). The request is AES-EAX encrypted under
    /// nonce "REQUEST" with the wrapped z as header, and sent as RequestHeader, base64 of
    /// wrapped z + ciphertext + 16-byte tag, RequestFooter. The reply must be ResponseHeader,
    /// base64 of ciphertext + tag under nonce "REPLY", ResponseFooter; anything else fails with
    /// DecryptedReplyBad.
    /// </summary>
    public partial class SecureTransaction
    {
        public const uint PublicExponent = 65537u;

        public virtual unsafe bool startQueryWithRequest(NSData request, DelayedTransaction client)
        {
            byte[] modulus = publicKey.bytes(), plain = request.bytes();
            uint size = (uint)modulus.Length, digits = (size + 1u) / 2u, tagLength = (uint)Constants_DI.kAuthenticationTagLength;
            byte[] z = new byte[size], sealedRequest = new byte[size + plain.Length + tagLength];
            ushort[] zd = new ushort[digits], nd = new ushort[digits], wd = new ushort[digits];
            LicenseWrapper.wrap_RandomNumber__replaced(size * 8u - 1u, z, size);
            fixed (byte* zp = z, np = modulus, pp = plain, kp = sessionKey, sp = sealedRequest, nonce = Constants_DI.kRequestNonce)
            fixed (ushort* zdp = zd, ndp = nd, wdp = wd)
            {
                SHA256_CTX sha;
                CMAC_CTX cmac;
                LicenseWrapper.wrap_InitSHA256(&sha);
                LicenseWrapper.wrap_UpdateSHA256(&sha, zp, size);
                LicenseWrapper.wrap_FinalizeSHA256(&sha, kp);
                LicenseWrapper.wrap_PackNumber_replaced(zp, size, zdp, digits);
                LicenseWrapper.wrap_PackNumber_replaced(np, size, ndp, digits);
                LicenseWrapper.wrap_PowerMod(zdp, digits, ndp, digits, PublicExponent, wdp, digits);
                LicenseWrapper.wrap_UnpackNumber_replaced(wdp, digits, sp, size);
                LicenseWrapper.wrap_InitCMAC(kp, sessionKey.Length, &cmac);
                LicenseWrapper.wrap_EncryptEAX(pp, sp + size, (uint)plain.Length, nonce, (uint)Constants_DI.kRequestNonceLength, sp, size, sp + size + plain.Length, tagLength, &cmac);
            }
            Array.Clear(z, 0, z.Length);
            Array.Clear(zd, 0, zd.Length);
            string body = Constants_DI.RequestHeader.winString + Convert.ToBase64String(sealedRequest) + Constants_DI.RequestFooter.winString;
            delegateDelayed = (DelayedTransaction)client.retain();
            if (ptrans.startQueryWithRequest(new NSData(Encoding.ASCII.GetBytes(body)), this))
                return true;
            delegateDelayed = null;
            return false;
        }

        /// <summary>
        /// The client is detached before it is told, so it may start its next query from the
        /// callback.
        /// </summary>
        public virtual void queryCompletedWithBody(NSData body)
        {
            byte[] reply = openReply(body.bytes());
            if (reply == null)
            {
                queryFailedWithReason(Constants_DI.DecryptedReplyBad);
                return;
            }
            DelayedTransaction client = delegateDelayed;
            delegateDelayed = null;
            client.queryCompletedWithBody(new NSData(reply));
            client.autorelease();
        }

        private unsafe byte[] openReply(byte[] body)
        {
            string text = Encoding.ASCII.GetString(body), header = Constants_DI.ResponseHeader.winString;
            int start = text.IndexOf(header), end = text.LastIndexOf(Constants_DI.ResponseFooter.winString);
            if (start < 0 || end < start + header.Length)
                return null;
            byte[] sealedReply;
            try {
                sealedReply = Convert.FromBase64String(text.Substring(start + header.Length, end - start - header.Length));
            } catch (FormatException) {
                return null;
            }
            int length = sealedReply.Length - Constants_DI.kAuthenticationTagLength;
            if (length < 0)
                return null;
            byte[] reply = new byte[length];
            fixed (byte* sp = sealedReply, rp = reply, kp = sessionKey, nonce = Constants_DI.kReplyNonce)
            {
                CMAC_CTX cmac;
                LicenseWrapper.wrap_InitCMAC(kp, sessionKey.Length, &cmac);
                return LicenseWrapper.wrap_DecryptEAX(sp, rp, (uint)length, nonce, (uint)Constants_DI.kReplyNonceLength, null, 0u, sp + length, (uint)Constants_DI.kAuthenticationTagLength, &cmac) ? reply : null;
            }
        }
    }
}
