/*
 * Gives managed callers a public static entry point to the internal Module routines for SHA-256
 * hashing, big-number arithmetic and packing, CMAC setup and EAX encryption, plus a managed
 * random-number generator. Every wrapper except the random one passes its arguments straight to
 * the matching Module function and returns its result, so the caller owns each buffer and context
 * and must keep them valid for the call. The random wrapper instead fills a managed array from the
 * system cryptographic generator and trims it to a bit length.
 */
namespace RalviMex
{
    public class LicenseWrapper
    {
      private LicenseWrapper()
      {
      }

      public static unsafe void wrap_InitSHA256(SHA256_CTX* ctx)
      {
        Module.InitSHA256(ctx);
      }
      
      public static unsafe void wrap_UpdateSHA256(SHA256_CTX* ctx, byte* p, uint n)
      {
        Module.UpdateSHA256(ctx, p, n);
      }
      
      public static unsafe void wrap_FullDomainHash(SHA256_CTX* ctx, byte* hash, uint nbits)
      {
        Module.FullDomainHash(ctx, hash, nbits);
      }

      public static unsafe void wrap_FinalizeSHA256(SHA256_CTX* ctx, byte* digest)
      {
        Module.FinalizeSHA256(ctx, digest);
      }
      
      public static unsafe int wrap_Compare(ushort* a, uint alen, ushort* b, uint blen)
      {
        return Module.Compare(a, alen, b, blen);
      }
      
      public static unsafe void wrap_PowerMod(ushort* x, uint xlen, ushort* mod, uint modlen, uint e, ushort* r, uint rlen)
      {
        Module.PowerMod(x, xlen, mod, modlen, e, r, rlen);
      }

      public static unsafe void wrap_PackNumber_replaced(byte* bp, uint blen, ushort* dp, uint dlen)
      {
        Module.PackNumber(bp, blen, dp, dlen);
      }

      public static unsafe uint wrap_UnpackNumber_replaced(ushort* dp, uint dlen, byte* bp, uint blen)
      {
        return Module.UnpackNumber(dp, dlen, bp, blen);
      }

      /// <summary>
      /// Writes a big-endian random number of at most nbits bits, right-aligned in the first blen
      /// bytes of bp, and returns 0; returns -1 without touching bp when nbits needs more than blen
      /// bytes.
      /// </summary>
      public static int wrap_RandomNumber__replaced(uint nbits, byte[] bp, uint blen)
      {
        uint byteCount = nbits + 7u >> 3;
        // Keeps only the low nbits mod 8 bits of the leading byte, or all eight when nbits is a
        // multiple of 8; for nbits 12 the shift is 4 and the mask 0x0F.
        byte topMask = (byte)(255 >> (-((int)nbits & 7) & 7));
        if (byteCount > blen)
        {
          return -1;
        }
        using (System.Security.Cryptography.RNGCryptoServiceProvider generator = new System.Security.Cryptography.RNGCryptoServiceProvider())
        {
          generator.GetBytes(bp);
        }
        int index = 0;
        // With nbits 12 and blen 4, bytes 0 and 1 are zeroed, byte 2 is masked to 0x0F and byte 3
        // stays fully random.
        for (uint remaining = blen - byteCount; remaining > 0u; remaining--)
        {
          bp[index] = 0;
          index++;
        }
        bp[index] = (byte)(bp[index] & topMask);
        return 0;
      }

      /// <summary>
      /// The bool result is marshalled as one byte, and keylen is passed on as uint, so a negative
      /// value becomes a large one.
      /// </summary>
      [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
      public static unsafe bool wrap_InitCMAC(byte* key, int keylen, CMAC_CTX* pctx)
      {
        return Module.InitCMAC(key, (uint)keylen, pctx);
      }
      
      public static unsafe void wrap_EncryptEAX(byte* src, byte* dst, uint len, byte* nonce, uint noncelen, byte* header, uint headerlen, byte* tag, uint taglen, CMAC_CTX* pctx)
      {
        Module.EncryptEAX(src, dst, len, nonce, noncelen, header, headerlen, tag, taglen, pctx);
      }

      [return: System.Runtime.InteropServices.MarshalAs(System.Runtime.InteropServices.UnmanagedType.U1)]
      public static unsafe bool wrap_DecryptEAX(byte* src, byte* dst, uint len, byte* nonce, uint noncelen, byte* header, uint headerlen, byte* tag, uint taglen, CMAC_CTX* pctx)
      {
        return Module.DecryptEAX(src, dst, len, nonce, noncelen, header, headerlen, tag, taglen, pctx);
      }
    }
}
