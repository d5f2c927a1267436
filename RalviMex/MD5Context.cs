/// <summary>
/// The MD5 context of Colin Plumb's md5.c: four chaining words, the 64-bit bit count as two words,
/// then the 64-byte input block. MD5Init writes words 0 to 5.
/// </summary>
public unsafe struct MD5Context
{
  public fixed uint buf[4];
  public fixed uint bits[2];
  public fixed byte @in[64];
}
