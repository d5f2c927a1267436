/// <summary>
/// The native licence object; its constructor and destructor (Module.LicenseConstruct and
/// LicenseDestruct) touch no fields, so it has none.
/// </summary>
public struct License
{
}
