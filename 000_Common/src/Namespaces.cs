// Namespaces that the plug-in imports but takes no type from. A namespace with no type in it is not
// written into the assembly, so each holds one internal marker class; that is all they contain.
namespace Common.Classes { internal static class NamespaceMarker { } }
namespace Common.Config { internal static class NamespaceMarker { } }
namespace Common.Controllers.Models { internal static class NamespaceMarker { } }
namespace Common.Events { internal static class NamespaceMarker { } }
namespace Common.Extension { internal static class NamespaceMarker { } }
namespace Common.Extensions { internal static class NamespaceMarker { } }
namespace Common.Service { internal static class NamespaceMarker { } }
namespace Common.UI { internal static class NamespaceMarker { } }
namespace Common.UIs.Windows { internal static class NamespaceMarker { } }
namespace Common.Utils.Helpers { internal static class NamespaceMarker { } }
namespace Common.Utils.OtherHelpers { internal static class NamespaceMarker { } }
namespace Common.Utils.SimpleHelper { internal static class NamespaceMarker { } }
namespace Common.Utils.WinDlg { internal static class NamespaceMarker { } }
namespace Common.View { internal static class NamespaceMarker { } }
namespace Common.ViewModels { internal static class NamespaceMarker { } }
namespace Common.Windows { internal static class NamespaceMarker { } }
