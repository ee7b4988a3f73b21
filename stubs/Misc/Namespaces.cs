// Stand-in for namespaces that the scripts import and use nothing from: a marker type makes each exist.
namespace api
{
    internal static class NamespaceMarker { }
}
