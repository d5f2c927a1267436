internal partial class Module
{
  /// <summary>
  /// Offsets inside CMAC_CTX, whose start serves as the AES key: a 16-byte running block, then an
  /// int count of bytes XORed into it since its last encryption.
  /// </summary>
  private const int CmacBufferOffset = 276;
  private const int CmacCountOffset = 292;

  /// <summary>
  /// Shifts the 16-byte big-endian value left one bit and XORs 0x87 into the last byte when a bit
  /// falls off the top, as CMAC subkey doubling does.
  /// </summary>
  public static unsafe void DoubleCmacSubkey(byte* subkey)
  {
    uint index = 16u;
    byte carry = 0;
    do
    {
      index--;
      byte value = subkey[index];
      subkey[index] = (byte)(value << 1 | carry);
      carry = (byte)(value >> 7);
    } while (index > 0u);
    if (carry != 0)
    {
      subkey[15] ^= 0x87;
    }
  }
  
  /// <summary>
  /// A block is encrypted only when more data follows it; len &gt; 16 rather than &gt;= keeps the
  /// last full block pending for FinalizeCMAC.
  /// </summary>
  public static unsafe void UpdateCMAC(byte* data, uint len, CMAC_CTX* pctx)
  {
    int* countField = (int*)((byte*)pctx + CmacCountOffset);
    byte* buffer = (byte*)pctx + CmacBufferOffset;
    uint count = (uint)*countField;
    if (count + len > 16u)
    {
      if (count < 16u)
      {
        uint taken = 0u;
        while (count < 16u)
        {
          buffer[count] ^= data[taken];
          taken++;
          count++;
        }
        data += taken;
        len -= taken;
      }
      AES_encrypt(buffer, buffer, (AES_KEY*)pctx);
      count = 0u;
      while (len > 16u)
      {
        for (int i = 0; i < 16; i++)
        {
          buffer[i] ^= data[i];
        }
        data += 16;
        len -= 16u;
        AES_encrypt(buffer, buffer, (AES_KEY*)pctx);
      }
    }
    for (uint i = 0u; i < len; i++)
    {
      buffer[count] ^= data[i];
      count++;
    }
    *countField = (int)count;
  }
  
  /// <summary>
  /// Puts tweak big-endian in the low bytes, e.g. tweak 2 gives fifteen zeros then 0x02, and marks
  /// the block full so the next update encrypts it first.
  /// </summary>
  public static unsafe void ResetTweakedCMAC(uint tweak, CMAC_CTX* pctx)
  {
    byte* buffer = (byte*)pctx + CmacBufferOffset;
    uint index = 16u;
    while (tweak > 0u)
    {
      index--;
      buffer[index] = (byte)tweak;
      tweak >>= 8;
    }
    while (index > 0u)
    {
      index--;
      buffer[index] = 0;
    }
    *(int*)((byte*)pctx + CmacCountOffset) = 16;
  }

  /// <summary>
  /// Resetting first makes each MAC start from its own tweak block rather than earlier state.
  /// </summary>
  public static unsafe void ComputeTweakedCMAC(byte* v, uint len, uint tweak, byte* mac, CMAC_CTX* pctx)
  {
    ResetTweakedCMAC(tweak, pctx);
    UpdateCMAC(v, len, pctx);
    FinalizeCMAC(mac, 16u, pctx);
  }
}
