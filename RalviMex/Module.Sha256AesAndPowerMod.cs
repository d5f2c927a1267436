using System;
using System.Numerics;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

internal partial class Module
{
  public static unsafe void InitSHA256(SHA256_CTX* ctx)
  {
    ctx->hasher = GCHandle.ToIntPtr(GCHandle.Alloc(SHA256.Create()));
  }

  public static unsafe void UpdateSHA256(SHA256_CTX* ctx, byte* p, uint n)
  {
    byte[] data = new byte[n];
    for (uint i = 0u; i < n; i++)
    {
      data[i] = p[i];
    }
    ((SHA256)GCHandle.FromIntPtr(ctx->hasher).Target).TransformBlock(data, 0, (int)n, null, 0);
  }

  /// <summary>
  /// Writes the 32-byte digest and frees the hasher, so the context needs InitSHA256 again.
  /// </summary>
  public static unsafe void FinalizeSHA256(SHA256_CTX* ctx, byte* digest)
  {
    GCHandle handle = GCHandle.FromIntPtr(ctx->hasher);
    using (SHA256 sha = (SHA256)handle.Target)
    {
      sha.TransformFinalBlock(new byte[0], 0, 0);
      Marshal.Copy(sha.Hash, 0, (IntPtr)digest, 32);
    }
    handle.Free();
    ctx->hasher = IntPtr.Zero;
  }

  /// <summary>
  /// Finalizes the context and stretches its digest to an nbits-long big-endian number in
  /// (nbits + 7) / 8 bytes of hash: MGF1 with SHA-256, i.e. SHA-256(digest || counter) for
  /// counters 0, 1, ... as 4-byte big-endian, with the bits above nbits cleared.
  /// </summary>
  public static unsafe void FullDomainHash(SHA256_CTX* ctx, byte* hash, uint nbits)
  {
    byte[] block = new byte[36];
    fixed (byte* digest = block)
    {
      FinalizeSHA256(ctx, digest);
    }
    uint length = nbits + 7u >> 3;
    using (SHA256 sha = SHA256.Create())
    {
      for (uint done = 0u, counter = 0u; done < length; done += 32u, counter++)
      {
        block[32] = (byte)(counter >> 24);
        block[33] = (byte)(counter >> 16);
        block[34] = (byte)(counter >> 8);
        block[35] = (byte)counter;
        byte[] part = sha.ComputeHash(block);
        for (uint i = 0u; i < 32u && done + i < length; i++)
        {
          hash[done + i] = part[i];
        }
      }
    }
    if (length > 0u)
    {
      hash[0] &= (byte)(255 >> (int)(8u * length - nbits));
    }
  }

  /// <summary>
  /// Returns -1, 0 or 1 as a is below, equal to or above b; missing high digits count as zero.
  /// </summary>
  public static unsafe int Compare(ushort* a, uint alen, ushort* b, uint blen)
  {
    for (uint i = Math.Max(alen, blen); i > 0u; i--)
    {
      ushort x = i <= alen ? a[i - 1u] : (ushort)0;
      ushort y = i <= blen ? b[i - 1u] : (ushort)0;
      if (x != y)
      {
        return x > y ? 1 : -1;
      }
    }
    return 0;
  }

  /// <summary>
  /// Computes r = x^e mod mod into rlen digits. A zero modulus reduces nothing to use, and the
  /// result is zero.
  /// </summary>
  public static unsafe void PowerMod(ushort* x, uint xlen, ushort* mod, uint modlen, uint e, ushort* r, uint rlen)
  {
    BigInteger modulus = ToBigInteger(mod, modlen);
    BigInteger result = modulus.IsZero ? BigInteger.Zero : BigInteger.ModPow(ToBigInteger(x, xlen), e, modulus);
    byte[] bytes = result.ToByteArray();
    for (uint i = 0u; i < rlen; i++)
    {
      uint low = 2u * i;
      r[i] = (ushort)((low < bytes.Length ? bytes[low] : 0) | (low + 1u < bytes.Length ? bytes[low + 1u] : 0) << 8);
    }
  }

  private static unsafe BigInteger ToBigInteger(ushort* digits, uint len)
  {
    // One more zero byte on top keeps the value positive.
    byte[] bytes = new byte[2u * len + 1u];
    for (uint i = 0u; i < len; i++)
    {
      bytes[2u * i] = (byte)digits[i];
      bytes[2u * i + 1u] = (byte)(digits[i] >> 8);
    }
    return new BigInteger(bytes);
  }

  /// <summary>
  /// Reads the big-endian number in bp[0..blen) into dlen little-endian 16-bit digits, zero above
  /// the number; digits that do not fit are dropped.
  /// </summary>
  public static unsafe void PackNumber(byte* bp, uint blen, ushort* dp, uint dlen)
  {
    for (uint i = 0u; i < dlen; i++)
    {
      long end = (long)blen - 2L * i;
      dp[i] = end >= 2L ? ReadWord(bp + end - 2) : end == 1L ? bp[0] : (ushort)0;
    }
  }

  /// <summary>
  /// Writes the dlen digits as a big-endian number right-aligned in bp[0..blen), zero-filled on
  /// the left. Returns the bytes the number needs; when that exceeds blen the top is cut off.
  /// </summary>
  public static unsafe uint UnpackNumber(ushort* dp, uint dlen, byte* bp, uint blen)
  {
    uint used = dlen;
    while (used > 0u && dp[used - 1u] == 0)
    {
      used--;
    }
    uint needed = used == 0u ? 0u : 2u * used - (dp[used - 1u] < 256 ? 1u : 0u);
    for (uint i = 0u; 2u * i < blen; i++)
    {
      ushort word = i < dlen ? dp[i] : (ushort)0;
      long end = (long)blen - 2L * i;
      if (end >= 2L)
      {
        WriteWord(word, bp + end - 2);
      }
      else
      {
        bp[0] = (byte)word;
      }
    }
    return needed;
  }

  /// <summary>
  /// Encrypts one 16-byte block with .NET's AES in ECB mode; in and out may be the same block.
  /// </summary>
  public static unsafe void AES_encrypt(byte* @in, byte* @out, AES_KEY* key)
  {
    byte[] block = new byte[16];
    byte[] keyBytes = new byte[key->keyBytes];
    Marshal.Copy((IntPtr)@in, block, 0, 16);
    Marshal.Copy((IntPtr)key->key, keyBytes, 0, keyBytes.Length);
    using (Aes aes = Aes.Create())
    {
      aes.Mode = CipherMode.ECB;
      aes.Padding = PaddingMode.None;
      aes.Key = keyBytes;
      using (ICryptoTransform encryptor = aes.CreateEncryptor())
      {
        encryptor.TransformBlock(block, 0, 16, block, 0);
      }
    }
    Array.Clear(keyBytes, 0, keyBytes.Length);
    Marshal.Copy(block, 0, (IntPtr)@out, 16);
  }

  /// <summary>
  /// Sets up CMAC under an AES key of keylen bytes (16, 24 or 32; other lengths return false):
  /// K1 = 2·AES(0), K2 = 2·K1, empty chaining buffer.
  /// </summary>
  public static unsafe bool InitCMAC(byte* key, uint keylen, CMAC_CTX* pctx)
  {
    if (keylen != 16u && keylen != 24u && keylen != 32u)
    {
      return false;
    }
    for (uint i = 0u; i < keylen; i++)
    {
      pctx->key.key[i] = key[i];
    }
    pctx->key.keyBytes = (int)keylen;
    for (int i = 0; i < 16; i++)
    {
      pctx->k1[i] = 0;
      pctx->buffer[i] = 0;
    }
    AES_encrypt(pctx->k1, pctx->k1, &pctx->key);
    DoubleCmacSubkey(pctx->k1);
    for (int i = 0; i < 16; i++)
    {
      pctx->k2[i] = pctx->k1[i];
    }
    DoubleCmacSubkey(pctx->k2);
    pctx->count = 0;
    return true;
  }

  /// <summary>
  /// Ends the message: a full last block is masked with K1, a short one is padded with 0x80 and
  /// masked with K2. The first maclen bytes (at most 16) of the encrypted block are the MAC.
  /// </summary>
  public static unsafe void FinalizeCMAC(byte* mac, uint maclen, CMAC_CTX* pctx)
  {
    byte* buffer = pctx->buffer;
    byte* subkey = pctx->k1;
    if (pctx->count != 16)
    {
      buffer[pctx->count] ^= 0x80;
      subkey = pctx->k2;
    }
    for (int i = 0; i < 16; i++)
    {
      buffer[i] ^= subkey[i];
    }
    AES_encrypt(buffer, buffer, &pctx->key);
    for (uint i = 0u; i < maclen && i < 16u; i++)
    {
      mac[i] = buffer[i];
    }
  }

  /// <summary>
  /// EAX (Bellare, Rogaway, Wagner): N = OMAC0(nonce), H = OMAC1(header), the message is
  /// encrypted in counter mode from N, and the tag is N ^ H ^ OMAC2(ciphertext), cut to taglen.
  /// </summary>
  public static unsafe void EncryptEAX(byte* src, byte* dst, uint len, byte* nonce, uint noncelen, byte* header, uint headerlen, byte* tag, uint taglen, CMAC_CTX* pctx)
  {
    byte* n = stackalloc byte[16];
    byte* h = stackalloc byte[16];
    byte* c = stackalloc byte[16];
    ComputeTweakedCMAC(nonce, noncelen, 0u, n, pctx);
    ComputeTweakedCMAC(header, headerlen, 1u, h, pctx);
    CounterModeEAX(src, dst, len, n, pctx);
    ComputeTweakedCMAC(dst, len, 2u, c, pctx);
    for (uint i = 0u; i < taglen && i < 16u; i++)
    {
      tag[i] = (byte)(n[i] ^ h[i] ^ c[i]);
    }
  }

  /// <summary>
  /// Checks the tag (1 to 16 bytes) over the ciphertext first and decrypts into dst only when it
  /// matches; returns whether it did.
  /// </summary>
  public static unsafe bool DecryptEAX(byte* src, byte* dst, uint len, byte* nonce, uint noncelen, byte* header, uint headerlen, byte* tag, uint taglen, CMAC_CTX* pctx)
  {
    if (taglen == 0u || taglen > 16u)
    {
      return false;
    }
    byte* n = stackalloc byte[16];
    byte* h = stackalloc byte[16];
    byte* c = stackalloc byte[16];
    ComputeTweakedCMAC(nonce, noncelen, 0u, n, pctx);
    ComputeTweakedCMAC(header, headerlen, 1u, h, pctx);
    ComputeTweakedCMAC(src, len, 2u, c, pctx);
    int difference = 0;
    for (uint i = 0u; i < taglen; i++)
    {
      difference |= tag[i] ^ n[i] ^ h[i] ^ c[i];
    }
    if (difference != 0)
    {
      return false;
    }
    CounterModeEAX(src, dst, len, n, pctx);
    return true;
  }

  /// <summary>
  /// XORs src with AES of the counter block, which starts at n and counts up as one 128-bit
  /// big-endian number.
  /// </summary>
  private static unsafe void CounterModeEAX(byte* src, byte* dst, uint len, byte* n, CMAC_CTX* pctx)
  {
    byte* counter = stackalloc byte[16];
    byte* pad = stackalloc byte[16];
    for (int i = 0; i < 16; i++)
    {
      counter[i] = n[i];
    }
    for (uint done = 0u; done < len; done += 16u)
    {
      AES_encrypt(counter, pad, &pctx->key);
      for (uint i = 0u; i < 16u && done + i < len; i++)
      {
        dst[done + i] = (byte)(src[done + i] ^ pad[i]);
      }
      for (int i = 15; i >= 0 && ++counter[i] == 0; i--)
      {
      }
    }
  }
}
