/// <summary>
/// The C runtime's FILE, only ever passed by pointer to the fopen, fread and fclose entry points.
/// </summary>
public struct _iobuf
{
}
