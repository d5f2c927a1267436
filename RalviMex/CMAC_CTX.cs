using System.Runtime.InteropServices;

/// <summary>
/// A CMAC (OMAC1) context with the offsets that Module.UpdateCMAC uses: the AES key at 0, the
/// subkeys K1 and K2 after it, the 16-byte chaining buffer at 276 and its byte count at 292.
/// </summary>
[StructLayout(LayoutKind.Explicit, Size = 296)]
public unsafe struct CMAC_CTX
{
  [FieldOffset(0)] public AES_KEY key;
  [FieldOffset(244)] public fixed byte k1[16];
  [FieldOffset(260)] public fixed byte k2[16];
  [FieldOffset(276)] public fixed byte buffer[16];
  [FieldOffset(292)] public int count;
}
