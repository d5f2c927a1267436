using System;
using System.Text;
using RalviMex;
using Xunit;

namespace Designer.Tests
{
    /// <summary>
    /// The crypto of the licensing library, through LicenseWrapper.
    /// </summary>
    public unsafe class LicensingTests
    {
        [Fact]
        public void Sha256OfAbcIsTheStandardDigest()
        {
            byte[] message = Encoding.ASCII.GetBytes("abc"), digest = new byte[32];
            SHA256_CTX ctx;
            fixed (byte* m = message, d = digest)
            {
                LicenseWrapper.wrap_InitSHA256(&ctx);
                LicenseWrapper.wrap_UpdateSHA256(&ctx, m, (uint)message.Length);
                LicenseWrapper.wrap_FinalizeSHA256(&ctx, d);
            }
            Assert.Equal("BA7816BF8F01CFEA414140DE5DAE2223B00361A396177A9CB410FF61F20015AD", BitConverter.ToString(digest).Replace("-", ""));
        }

        [Fact]
        public void PowerModGivesFourToTheThirteenthModulo497()
        {
            ushort[] x = { 4 }, modulus = { 497 }, result = new ushort[1];
            fixed (ushort* xp = x, mp = modulus, rp = result)
            {
                LicenseWrapper.wrap_PowerMod(xp, 1, mp, 1, 13, rp, 1);
            }
            Assert.Equal(445, result[0]);
        }

        [Fact]
        public void EaxDecryptsWhatItEncryptsAndRefusesAChangedByte()
        {
            byte[] key = new byte[32], nonce = Encoding.ASCII.GetBytes("REQUEST"), header = Encoding.ASCII.GetBytes("header");
            byte[] message = Encoding.ASCII.GetBytes("a licensing request of some length"), cipher = new byte[message.Length], tag = new byte[16], opened = new byte[message.Length];
            for (int i = 0; i < key.Length; i++)
                key[i] = (byte)i;
            CMAC_CTX ctx;
            fixed (byte* k = key, n = nonce, h = header, m = message, c = cipher, t = tag, o = opened)
            {
                Assert.True(LicenseWrapper.wrap_InitCMAC(k, key.Length, &ctx));
                LicenseWrapper.wrap_EncryptEAX(m, c, (uint)message.Length, n, (uint)nonce.Length, h, (uint)header.Length, t, 16, &ctx);
                Assert.NotEqual(message, cipher);
                Assert.True(LicenseWrapper.wrap_DecryptEAX(c, o, (uint)message.Length, n, (uint)nonce.Length, h, (uint)header.Length, t, 16, &ctx));
                Assert.Equal(message, opened);
                c[5] ^= 1;
                Assert.False(LicenseWrapper.wrap_DecryptEAX(c, o, (uint)message.Length, n, (uint)nonce.Length, h, (uint)header.Length, t, 16, &ctx));
            }
        }
    }
}
