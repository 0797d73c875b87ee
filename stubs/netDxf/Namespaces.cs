// Stand-in for netDxf: the CAD library imports these namespaces but calls nothing in them, so each holds only an internal marker.
namespace netDxf { internal static class NamespaceMarker { } }
namespace netDxf.Header { internal static class NamespaceMarker { } }
namespace netDxf.Tables { internal static class NamespaceMarker { } }
namespace netDxf.Blocks { internal static class NamespaceMarker { } }
namespace netDxf.Entities { internal static class NamespaceMarker { } }
namespace netDxf.Tools { internal static class NamespaceMarker { } }
