// Namespaces that callers import but use no type from; each holds a marker so the using resolves.
namespace EvlaTec.Core.Common.Constants { internal static class NamespaceMarker { } }
namespace EvlaTec.Core.Common.Extensions { internal static class NamespaceMarker { } }
namespace EvlaTec.Core.Common.Resources { internal static class NamespaceMarker { } }
namespace EvlaTec.Core.Common.Utils { internal static class NamespaceMarker { } }
namespace EvlaTec.Core.Common.Tools { internal static class NamespaceMarker { } }
namespace EvlaTec.Core.Common.Models.Pages { internal static class NamespaceMarker { } }
namespace EvlaTec.Core.Interfaces { internal static class NamespaceMarker { } }
namespace EvlaTec.Core.Interfaces.Core { internal static class NamespaceMarker { } }
namespace EvlaTec.Core.Interfaces.DataAccess { internal static class NamespaceMarker { } }
namespace EvlaTec.Core.Enums { internal static class NamespaceMarker { } }
namespace EvlaTec.Core.InversionOfControl { internal static class NamespaceMarker { } }
namespace EvlaTec.Core.Localization { internal static class NamespaceMarker { } }
