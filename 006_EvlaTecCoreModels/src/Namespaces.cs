// Namespaces that callers import but use no type from; each holds a marker so the using resolves.
namespace EvlaTec.Core.Models.AccessProviderViewModels { internal static class NamespaceMarker { } }
namespace EvlaTec.Core.Models.Entities.Enums { internal static class NamespaceMarker { } }
namespace EvlaTec.Core.Models.Entities.ExecutionInfo { internal static class NamespaceMarker { } }
namespace EvlaTec.Core.Models.Entities.XDockPosts { internal static class NamespaceMarker { } }
namespace EvlaTec.Core.Models.Entities.FuelTransaction { internal static class NamespaceMarker { } }
namespace EvlaTec.Core.Models.Entities.SmsCode { internal static class NamespaceMarker { } }
namespace EvlaTec.Core.Models.Entities.Misc { internal static class NamespaceMarker { } }
