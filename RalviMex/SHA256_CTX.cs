/// <summary>
/// A SHA-256 context. The hashing is done by .NET's SHA256, which the context holds through a
/// GCHandle from InitSHA256 until FinalizeSHA256 or FullDomainHash frees it.
/// </summary>
public struct SHA256_CTX
{
  public System.IntPtr hasher;
}
