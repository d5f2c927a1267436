// Namespaces that `using` lines name and that hold nothing the program uses. A namespace exists
// only when some type is declared in it, hence one empty internal marker each.
namespace NextStep.eMethods { internal static class NamespaceMarker { } }
namespace NextStep.eNSGraphics { internal static class NamespaceMarker { } }
namespace NextStep.eNSHighLevel { internal static class NamespaceMarker { } }
namespace NextStep.eNSLowLevel { internal static class NamespaceMarker { } }
namespace NextStep.eNSScriptsData { internal static class NamespaceMarker { } }
namespace NextStep.eOthers { internal static class NamespaceMarker { } }
namespace NextStep.MarshalObjects { internal static class NamespaceMarker { } }
namespace NextStep.Extensions { internal static class NamespaceMarker { } }
namespace NextStep.Delegates { internal static class NamespaceMarker { } }
namespace NextStep.AppKit { internal static class NamespaceMarker { } }
namespace NextStep.Enums { internal static class NamespaceMarker { } }
