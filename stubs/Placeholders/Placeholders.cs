// Stand-ins for packages src only names in a `using` (Photon Chat, GameAnalytics, GameBuilder, I2 Localization's
// MiniJSON, Lean Touch, MyBox, PlayFab, Sensor Toolkit, SimpleJSON, Stores; none is here): nothing from them is used,
// and a namespace exists only when it holds a type, so each gets one empty public type.
namespace ExitGames.Client.Photon.Chat { public static class NamespacePlaceholder { } }
namespace GameAnalyticsSDK { public static class NamespacePlaceholder { } }
namespace GameBuilder { public static class NamespacePlaceholder { } }
namespace I2.MiniJSON { public static class NamespacePlaceholder { } }
namespace Lean.Touch { public static class NamespacePlaceholder { } }
namespace MyBox { public static class NamespacePlaceholder { } }
namespace PlayFab { public static class NamespacePlaceholder { } }
namespace PlayFab.ClientModels { public static class NamespacePlaceholder { } }
namespace SensorToolkit { public static class NamespacePlaceholder { } }
namespace SimpleJSON { public static class NamespacePlaceholder { } }
namespace Stores { public static class NamespacePlaceholder { } }
