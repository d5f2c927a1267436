/// <summary>
/// An AES key. It keeps the space of the native key schedule (244 bytes), so that CMAC_CTX keeps
/// its native offsets, but holds only the raw key: .NET's Aes expands it in AES_encrypt.
/// </summary>
[System.Runtime.InteropServices.StructLayout(System.Runtime.InteropServices.LayoutKind.Sequential, Size = 244)]
public unsafe struct AES_KEY
{
  public fixed byte key[32];
  public int keyBytes;
}
