using System.Reflection;
using NextStep;

// The program's name and version, which the About panel reads as Cocoa's reads the bundle's name
// and version. The version is the document version.
[assembly: AssemblyTitle("Designer")]
[assembly: AssemblyProduct("Designer")]
[assembly: AssemblyVersion("1.5.0." + Build.Version)]
