internal partial class Module
{
  /// <summary>
  /// Native C runtime functions; the MethodImpl flags mark each as unmanaged with its native
  /// signature kept, and SuppressUnmanagedCodeSecurity skips the security stack walk per call.
  /// memcmp returns the sign of the first differing byte among p2.
  /// </summary>
  [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig), System.Security.SuppressUnmanagedCodeSecurity]
  public static extern unsafe int memcmp(void* p0, void* p1, uint p2); 
  [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig), System.Security.SuppressUnmanagedCodeSecurity]
  public static extern unsafe void delete(void* p0);
  /// <summary>
  /// Allocates p0 bytes of native memory outside the garbage collector.
  /// </summary>
  [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig), System.Security.SuppressUnmanagedCodeSecurity]
  public static extern unsafe void* @new(uint p0); 
  [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig), System.Security.SuppressUnmanagedCodeSecurity]
  public static extern unsafe int fclose(_iobuf* p0);
  /// <summary>
  /// Reads up to p2 items of p1 bytes each into p0 and returns how many whole items were read.
  /// </summary>
  [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig), System.Security.SuppressUnmanagedCodeSecurity]
  public static extern unsafe uint fread(void* p0, uint p1, uint p2, _iobuf* p3); 
  /// <summary>
  /// Takes null-terminated path and mode strings and returns a stream for fread and fclose, or null
  /// on failure.
  /// </summary>
  [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Unmanaged | System.Runtime.CompilerServices.MethodImplOptions.PreserveSig), System.Security.SuppressUnmanagedCodeSecurity]
  public static extern unsafe _iobuf* fopen(sbyte* p0, sbyte* p1);
}
