// A stand-in for namespaces of Unity and its packages that the scripts only name in using directives.
namespace UnityEngine.Android { internal static class Placeholder { } }
namespace UnityEngine.SocialPlatforms.Impl { internal static class Placeholder { } }
namespace UnityEngine.UIElements { internal static class Placeholder { } }
namespace Unity.VisualScripting { internal static class Placeholder { } }
namespace UnityEngine.InputSystem.XR { internal static class Placeholder { } }
namespace UnityEngine.InputSystem.LowLevel { internal static class Placeholder { } }
namespace UnityEngine.InputSystem.Utilities { internal static class Placeholder { } }
