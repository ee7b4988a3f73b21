// Stand-in for the Unity namespaces that the scripts only import, and the few types they use from
// them. A namespace exists in C# only through a type, hence one internal marker class for each.
using System;

namespace Unity.Jobs { internal static class NamespaceMarker { } }
namespace UnityEngine.Jobs { internal static class NamespaceMarker { } }
namespace UnityEngine.Networking { internal static class NamespaceMarker { } }
namespace UnityEngine.Audio { internal static class NamespaceMarker { } }

namespace Unity.Collections
{
    /// <summary>Marks a job's container as read-only; it changes nothing here.</summary>
    [AttributeUsage(AttributeTargets.Field | AttributeTargets.Parameter)]
    public sealed class ReadOnlyAttribute : Attribute { }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off = 0, On = 1, TwoSided = 2, ShadowsOnly = 3 }
}
