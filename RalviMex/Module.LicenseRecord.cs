internal partial class Module
{
  /// <summary>
  /// Returns the pointer unchanged; nothing is initialized.
  /// </summary>
  [System.Runtime.CompilerServices.SpecialName]
  public static unsafe License* LicenseConstruct(License* license)
  {
    return license;
  }
  
  public static unsafe void LicenseDestruct(License* license)
  {
  }
  
  /// <summary>
  /// Reads two bytes big-endian, so {0x12, 0x34} gives 0x1234; WriteWord is its inverse.
  /// </summary>
  public static unsafe ushort ReadWord(byte* cp)
  {
    return (ushort)(cp[0] * 256 + cp[1]);
  }
  
  public static unsafe void WriteWord(ushort w, byte* cp)
  {
    cp[0] = (byte)(w >> 8);
    cp[1] = (byte)w;
  }
}
