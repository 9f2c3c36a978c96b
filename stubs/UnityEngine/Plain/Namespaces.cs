// Stands in for Unity's UnityEngine.UI, UnityEngine.EventSystems and UnityEngine.Networking: some game files import them without using any of their types, so each holds only an internal marker that makes the namespace exist.
namespace UnityEngine.UI
{
    internal static class NamespaceMarker { }
}

namespace UnityEngine.EventSystems
{
    internal static class NamespaceMarker { }
}

namespace UnityEngine.Networking
{
    internal static class NamespaceMarker { }
}
