// Namespaces that `using` lines of the program name and that hold nothing the program uses. A
// namespace exists only when some type is declared in it, hence one empty internal marker each.
namespace TelnoNo.ControlLibrary { internal static class NamespaceMarker { } }
namespace TelnoNo.ViewModel { internal static class NamespaceMarker { } }
namespace TelnoNo.Protocols { internal static class NamespaceMarker { } }
namespace TelnoNo.Constructors { internal static class NamespaceMarker { } }
namespace NSObjectsPlugIn.Definitions { internal static class NamespaceMarker { } }
namespace NSObjectsPlugIn.Interfaces { internal static class NamespaceMarker { } }
namespace NSObjectsPlugIn.NetworkRequests { internal static class NamespaceMarker { } }
namespace NextStepAid { internal static class NamespaceMarker { } }
namespace DI { internal static class NamespaceMarker { } }
namespace NETSTEP { internal static class NamespaceMarker { } }
namespace PlugIns { internal static class NamespaceMarker { } }
