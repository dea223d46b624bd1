// Stand-in for the namespaces that src only names in `using` directives (no member of them is used).
namespace cherrydev { internal static class NamespaceMarker { } }
namespace UI { internal static class NamespaceMarker { } }
namespace Core { internal static class NamespaceMarker { } }
namespace IgnoranceIsBliss.Text { internal static class NamespaceMarker { } }
namespace Utils { internal static class NamespaceMarker { } }
