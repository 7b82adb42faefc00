// Namespaces the app imports that hold none of the engine's types: one marker type each keeps the
// imports valid.
namespace solsaFen.Results.Calculations { public static class NamespaceMarker { } }
namespace solsaFen.Test { public static class NamespaceMarker { } }
namespace solsaFen.Params { public static class NamespaceMarker { } }
namespace solsaFen.Material { public static class NamespaceMarker { } }
namespace solsaFen.ePlan { public static class NamespaceMarker { } }
namespace solsaFen.calsavikResults { public static class NamespaceMarker { } }
namespace solsaFen.calsavikEnums { public static class NamespaceMarker { } }
namespace solsaFen.calsavikPanels.calsavikBeams { public static class NamespaceMarker { } }
namespace solsaFen.Working { public static class NamespaceMarker { } }
namespace solsaFen.ViewModels { public static class NamespaceMarker { } }
namespace solsaFen.Sections { public static class NamespaceMarker { } }
namespace solsaFen.Screens { public static class NamespaceMarker { } }
namespace solsaFen.Diagams { public static class NamespaceMarker { } }
namespace solsaFen.Databases { public static class NamespaceMarker { } }
namespace solsaFen.Output { public static class NamespaceMarker { } }
namespace solsaFen.Intermediates { public static class NamespaceMarker { } }
namespace solsaFen.Interfaces { public static class NamespaceMarker { } }
namespace solsaFen.Explorer.Data { public static class NamespaceMarker { } }
namespace solsaFen.Exceptions { public static class NamespaceMarker { } }
namespace solsaFen.BoundaryLoad { public static class NamespaceMarker { } }
