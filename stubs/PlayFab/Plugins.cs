// Stand-in for PlayFab's plug-in interfaces (what src/PlayFab/IPlayFabTransportPlugin.cs builds on)
// and its PlayFab.Json namespace, which the game only imports.
namespace PlayFab
{
    public interface IPlayFabPlugin
    {
    }

    public interface ITransportPlugin
    {
    }
}

namespace PlayFab.Json
{
    // Keeps the imported namespace in existence; nothing in the game calls into it.
    internal static class NamespaceMarker
    {
    }
}
