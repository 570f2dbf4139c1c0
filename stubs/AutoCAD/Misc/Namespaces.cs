// Part of the AutoCAD stand-in (stubs/AutoCAD): stands in for AutoCAD's .NET API, written from the project's callers.
// Namespaces that the project imports without using any of their types.
namespace Autodesk.AutoCAD.DatabaseServices.Filters { internal static class NamespaceMarker { } }
namespace Autodesk.AutoCAD.GraphicsInterface { internal static class NamespaceMarker { } }
namespace Autodesk.AutoCAD.LayerManager { internal static class NamespaceMarker { } }
namespace Autodesk.Private.Windows { internal static class NamespaceMarker { } }
