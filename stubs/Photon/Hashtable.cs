// Stand-in for ExitGames.Client.Photon's Hashtable, DebugLevel and ConnectionProtocol, and for the
// Photon.Pun and Photon.Realtime namespaces that the scripts import without using.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    /// <summary>Photon's property table: a dictionary whose indexer answers null for a missing key.</summary>
    public class Hashtable : Dictionary<object, object>
    {
        public Hashtable() { }
        public Hashtable(int capacity) : base(capacity) { }

        public new object this[object key]
        {
            get
            {
                object value;
                return TryGetValue(key, out value) ? value : null;
            }
            set { base[key] = value; }
        }
    }

    public enum DebugLevel : byte { OFF = 0, ERROR = 1, WARNING = 2, INFO = 3, ALL = 5 }

    public enum ConnectionProtocol : byte { Udp = 0, Tcp = 1 }
}

namespace Photon.Pun
{
    internal static class NamespaceMarker { }
}

namespace Photon.Realtime
{
    internal static class NamespaceMarker { }
}
