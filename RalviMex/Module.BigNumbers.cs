internal partial class Module
{
  /// <summary>
  /// Returns 1 when every one of the len words is zero, including when len is 0, and 0 at the first
  /// nonzero word.
  /// </summary>
  public static unsafe int IsZero(ushort* s, uint len)
  {
    for (uint i = 0u; i < len; i++)
    {
      if (s[i] != 0)
      {
        return 0;
      }
    }
    return 1;
  }
  
  /// <summary>
  /// Subtracts s from r in place; both are arrays of 16-bit words with word 0 least significant,
  /// and the borrow ripples through r's upper words up to rlen, a borrow out of the top being
  /// dropped.
  /// </summary>
  public static unsafe void Subtract(ushort* s, uint slen, ushort* r, uint rlen)
  {
    ushort borrow = 0;
    for (uint i = 0u; i < slen; i++)
    {
      ushort current = r[i];
      ushort difference = (ushort)(current - borrow);
      if (difference > current)
      {
        difference = (ushort)(65535 - s[i]);
      }
      else
      {
        ushort subtrahend = s[i];
        difference = (ushort)(difference - subtrahend);
        // A wrapped result exceeds 65535 - subtrahend exactly when the minuend was smaller; e.g. r
        // = {0x0000, 0x0001} minus s = {0x0001} gives word 0 = 0xFFFF with borrow 1, then word 1
        // becomes 0.
        borrow = (ushort)(difference > 65535 - subtrahend ? 1 : 0);
      }
      r[i] = difference;
    }
    for (uint i = slen; borrow > 0 && i < rlen; i++)
    {
      ushort current = r[i];
      ushort difference = (ushort)(current - borrow);
      borrow = (ushort)(difference > current ? 1 : 0);
      r[i] = difference;
    }
  }
  
  /// <summary>
  /// Adds s into r in place with the same word order and carry rippling as Subtract; a carry out of
  /// the top word is dropped.
  /// </summary>
  public static unsafe void Add(ushort* s, uint slen, ushort* r, uint rlen)
  {
    ushort carry = 0;
    for (uint i = 0u; i < slen; i++)
    {
      ushort current = r[i];
      ushort sum = (ushort)(current + carry);
      if (sum < current)
      {
        sum = (ushort)(s[i] + sum);
        carry = 1;
      }
      else
      {
        ushort addend = s[i];
        sum = (ushort)(addend + sum);
        carry = (ushort)(sum < addend ? 1 : 0);
      }
      r[i] = sum;
    }
    for (uint i = slen; carry > 0 && i < rlen; i++)
    {
      ushort current = r[i];
      ushort sum = (ushort)(current + carry);
      carry = (ushort)(sum < current ? 1 : 0);
      r[i] = sum;
    }
  }
  
  /// <summary>
  /// The first pass overwrites r with a times b[0], so r need not be cleared; each later b[j] is
  /// added in shifted by j words, so r needs alen + blen words and blen must be at least 1.
  /// </summary>
  public static unsafe void Multiply(ushort* a, uint alen, ushort* b, uint blen, ushort* r, uint rlen)
  {
    ushort carry = 0;
    for (uint i = 0u; i < alen; i++)
    {
      // E.g. a = b = {0xFFFF}: 0xFFFF * 0xFFFF = 0xFFFE0001, so r = {0x0001, 0xFFFE}.
      uint product = (uint)a[i] * b[0] + carry;
      r[i] = (ushort)product;
      carry = (ushort)(product >> 16);
    }
    r[alen] = carry;
    for (uint j = 1u; j < blen; j++)
    {
      carry = 0;
      ushort* row = r + j;
      for (uint i = 0u; i < alen; i++)
      {
        // At most 65535 * 65535 + 2 * 65535 = 2^32 - 1, so the carry always fits in 16 bits.
        uint product = (uint)a[i] * b[j] + carry + row[i];
        row[i] = (ushort)product;
        carry = (ushort)(product >> 16);
      }
      row[alen] = carry;
    }
  }
}
