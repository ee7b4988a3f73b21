/*
 * Adds settable AuthKey and EntityToken strings to both inherited plugin interfaces.
 */
namespace PlayFab
{
    public interface IPlayFabTransportPlugin : ITransportPlugin, IPlayFabPlugin
    {
        string AuthKey { get; set; }

        string EntityToken { get; set; }
    }
}
