internal partial class Module
{
  /// <summary>
  /// Rebuilds each 4-byte group in place as a little-endian uint, so the words come out the same on
  /// any host byte order; the do-while runs at least once, so callers pass a nonzero longs.
  /// </summary>
  public static unsafe void byteReverse(byte* buf, uint longs)
  {
    do
    {
      *(uint*)buf = (uint)(((buf[3] << 8 | buf[2]) << 8 | buf[1]) << 8 | buf[0]);
      buf += 4;
      longs--;
    } while (longs != 0u);
  }
  
  /// <summary>
  /// Loads MD5's four standard starting words into the first four uints of the context and zeroes
  /// the next two.
  /// </summary>
  public static unsafe void MD5Init(MD5Context* ctx)
  {
    uint* state = (uint*)ctx;
    state[0] = 0x67452301u;
    state[1] = 0xefcdab89u;
    state[2] = 0x98badcfeu;
    state[3] = 0x10325476u;
    state[4] = 0u;
    state[5] = 0u;
  }
  
  /// <summary>
  /// Compresses one 64-byte block, given as sixteen little-endian words, into the four-word state
  /// buf: four rounds of sixteen steps, each round with its own mixing function, word order,
  /// per-step constants and rotations.
  /// </summary>
  public static unsafe void MD5Transform(uint* buf, uint* @in)
  {
    uint a = buf[0];
    uint b = buf[1];
    uint c = buf[2];
    uint d = buf[3];

    // Round one takes words 0 to 15 in order with rotations 7, 12, 17, 22; the roles of a, b, c
    // and d shift by one register each step.
    Md5Step(ref a, b, Md5F(b, c, d), @in[0], 0xd76aa478u, 7);
    Md5Step(ref d, a, Md5F(a, b, c), @in[1], 0xe8c7b756u, 12);
    Md5Step(ref c, d, Md5F(d, a, b), @in[2], 0x242070dbu, 17);
    Md5Step(ref b, c, Md5F(c, d, a), @in[3], 0xc1bdceeeu, 22);
    Md5Step(ref a, b, Md5F(b, c, d), @in[4], 0xf57c0fafu, 7);
    Md5Step(ref d, a, Md5F(a, b, c), @in[5], 0x4787c62au, 12);
    Md5Step(ref c, d, Md5F(d, a, b), @in[6], 0xa8304613u, 17);
    Md5Step(ref b, c, Md5F(c, d, a), @in[7], 0xfd469501u, 22);
    Md5Step(ref a, b, Md5F(b, c, d), @in[8], 0x698098d8u, 7);
    Md5Step(ref d, a, Md5F(a, b, c), @in[9], 0x8b44f7afu, 12);
    Md5Step(ref c, d, Md5F(d, a, b), @in[10], 0xffff5bb1u, 17);
    Md5Step(ref b, c, Md5F(c, d, a), @in[11], 0x895cd7beu, 22);
    Md5Step(ref a, b, Md5F(b, c, d), @in[12], 0x6b901122u, 7);
    Md5Step(ref d, a, Md5F(a, b, c), @in[13], 0xfd987193u, 12);
    Md5Step(ref c, d, Md5F(d, a, b), @in[14], 0xa679438eu, 17);
    Md5Step(ref b, c, Md5F(c, d, a), @in[15], 0x49b40821u, 22);

    // Round two takes word (1 + 5i) mod 16 at step i, rotating by 5, 9, 14, 20.
    Md5Step(ref a, b, Md5G(b, c, d), @in[1], 0xf61e2562u, 5);
    Md5Step(ref d, a, Md5G(a, b, c), @in[6], 0xc040b340u, 9);
    Md5Step(ref c, d, Md5G(d, a, b), @in[11], 0x265e5a51u, 14);
    Md5Step(ref b, c, Md5G(c, d, a), @in[0], 0xe9b6c7aau, 20);
    Md5Step(ref a, b, Md5G(b, c, d), @in[5], 0xd62f105du, 5);
    Md5Step(ref d, a, Md5G(a, b, c), @in[10], 0x02441453u, 9);
    Md5Step(ref c, d, Md5G(d, a, b), @in[15], 0xd8a1e681u, 14);
    Md5Step(ref b, c, Md5G(c, d, a), @in[4], 0xe7d3fbc8u, 20);
    Md5Step(ref a, b, Md5G(b, c, d), @in[9], 0x21e1cde6u, 5);
    Md5Step(ref d, a, Md5G(a, b, c), @in[14], 0xc33707d6u, 9);
    Md5Step(ref c, d, Md5G(d, a, b), @in[3], 0xf4d50d87u, 14);
    Md5Step(ref b, c, Md5G(c, d, a), @in[8], 0x455a14edu, 20);
    Md5Step(ref a, b, Md5G(b, c, d), @in[13], 0xa9e3e905u, 5);
    Md5Step(ref d, a, Md5G(a, b, c), @in[2], 0xfcefa3f8u, 9);
    Md5Step(ref c, d, Md5G(d, a, b), @in[7], 0x676f02d9u, 14);
    Md5Step(ref b, c, Md5G(c, d, a), @in[12], 0x8d2a4c8au, 20);

    // Round three takes word (5 + 3i) mod 16, rotating by 4, 11, 16, 23.
    Md5Step(ref a, b, Md5H(b, c, d), @in[5], 0xfffa3942u, 4);
    Md5Step(ref d, a, Md5H(a, b, c), @in[8], 0x8771f681u, 11);
    Md5Step(ref c, d, Md5H(d, a, b), @in[11], 0x6d9d6122u, 16);
    Md5Step(ref b, c, Md5H(c, d, a), @in[14], 0xfde5380cu, 23);
    Md5Step(ref a, b, Md5H(b, c, d), @in[1], 0xa4beea44u, 4);
    Md5Step(ref d, a, Md5H(a, b, c), @in[4], 0x4bdecfa9u, 11);
    Md5Step(ref c, d, Md5H(d, a, b), @in[7], 0xf6bb4b60u, 16);
    Md5Step(ref b, c, Md5H(c, d, a), @in[10], 0xbebfbc70u, 23);
    Md5Step(ref a, b, Md5H(b, c, d), @in[13], 0x289b7ec6u, 4);
    Md5Step(ref d, a, Md5H(a, b, c), @in[0], 0xeaa127fau, 11);
    Md5Step(ref c, d, Md5H(d, a, b), @in[3], 0xd4ef3085u, 16);
    Md5Step(ref b, c, Md5H(c, d, a), @in[6], 0x04881d05u, 23);
    Md5Step(ref a, b, Md5H(b, c, d), @in[9], 0xd9d4d039u, 4);
    Md5Step(ref d, a, Md5H(a, b, c), @in[12], 0xe6db99e5u, 11);
    Md5Step(ref c, d, Md5H(d, a, b), @in[15], 0x1fa27cf8u, 16);
    Md5Step(ref b, c, Md5H(c, d, a), @in[2], 0xc4ac5665u, 23);

    // Round four takes word 7i mod 16, rotating by 6, 10, 15, 21.
    Md5Step(ref a, b, Md5I(b, c, d), @in[0], 0xf4292244u, 6);
    Md5Step(ref d, a, Md5I(a, b, c), @in[7], 0x432aff97u, 10);
    Md5Step(ref c, d, Md5I(d, a, b), @in[14], 0xab9423a7u, 15);
    Md5Step(ref b, c, Md5I(c, d, a), @in[5], 0xfc93a039u, 21);
    Md5Step(ref a, b, Md5I(b, c, d), @in[12], 0x655b59c3u, 6);
    Md5Step(ref d, a, Md5I(a, b, c), @in[3], 0x8f0ccc92u, 10);
    Md5Step(ref c, d, Md5I(d, a, b), @in[10], 0xffeff47du, 15);
    Md5Step(ref b, c, Md5I(c, d, a), @in[1], 0x85845dd1u, 21);
    Md5Step(ref a, b, Md5I(b, c, d), @in[8], 0x6fa87e4fu, 6);
    Md5Step(ref d, a, Md5I(a, b, c), @in[15], 0xfe2ce6e0u, 10);
    Md5Step(ref c, d, Md5I(d, a, b), @in[6], 0xa3014314u, 15);
    Md5Step(ref b, c, Md5I(c, d, a), @in[13], 0x4e0811a1u, 21);
    Md5Step(ref a, b, Md5I(b, c, d), @in[4], 0xf7537e82u, 6);
    Md5Step(ref d, a, Md5I(a, b, c), @in[11], 0xbd3af235u, 10);
    Md5Step(ref c, d, Md5I(d, a, b), @in[2], 0x2ad7d2bbu, 15);
    Md5Step(ref b, c, Md5I(c, d, a), @in[9], 0xeb86d391u, 21);

    // Adds the result to the state the block started from, modulo 2^32, so successive blocks
    // chain.
    buf[0] += a;
    buf[1] += b;
    buf[2] += c;
    buf[3] += d;
  }

  /// <summary>
  /// Selects y where x has a 1 bit and z where it has a 0, the same as (x &amp; y) | (~x &amp; z)
  /// with one fewer operation.
  /// </summary>
  private static uint Md5F(uint x, uint y, uint z)
  {
    return z ^ (x & (y ^ z));
  }

  /// <summary>
  /// Selects x where z has a 1 bit and y elsewhere.
  /// </summary>
  private static uint Md5G(uint x, uint y, uint z)
  {
    return y ^ (z & (x ^ y));
  }

  /// <summary>
  /// Bitwise parity of the three inputs.
  /// </summary>
  private static uint Md5H(uint x, uint y, uint z)
  {
    return x ^ y ^ z;
  }

  private static uint Md5I(uint x, uint y, uint z)
  {
    return y ^ (x | ~z);
  }

  /// <summary>
  /// Sets target to next plus (target + mixed + word + constant) rotated left by shift, modulo
  /// 2^32; shifts lie between 4 and 23, so 32 - shift is a valid count.
  /// </summary>
  private static void Md5Step(ref uint target, uint next, uint mixed, uint word, uint constant, int shift)
  {
    target += mixed + word + constant;
    target = (target << shift | target >> (32 - shift)) + next;
  }
}
