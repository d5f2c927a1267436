// Namespaces of the native licensing libraries that files name in using lines but take no type
// from. Declaring them lets those using lines resolve.
namespace TelnoNoUnmanagedLicenses3 { }
namespace BradaVioLicensesUnmanaged { }
namespace TelnoNo.LicensingDistribution { }
namespace TelnoNo.Unmanaged.NSKit.API { }
namespace TelnoNo.Unmanaged.WebKit.API { }
namespace Microsoft.VisualC { }
