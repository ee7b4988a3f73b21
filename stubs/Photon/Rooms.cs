// Stand-in for Photon PUN classic's players and rooms: PhotonPlayer, RoomInfo, Room, RoomOptions,
// TypedLobby and AuthenticationValues. The rooms themselves live in PhotonNetwork, in this process.
using System.Collections.Generic;
using System.Linq;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class PhotonPlayer
{
    internal PhotonPlayer(int id) { ID = id; }

    /// <summary>The actor number in the room; -1 while outside a room.</summary>
    public int ID { get; internal set; }
    public string NickName { get; set; } = "";
    public string UserId { get; internal set; }

    public override string ToString() { return "#" + ID.ToString("00") + " '" + NickName + "'"; }
}

/// <summary>A room as the lobby lists it: only the properties the room shows to the lobby.</summary>
public class RoomInfo
{
    public string Name { get; protected set; }
    int playerCount;
    public virtual int PlayerCount { get { return playerCount; } }
    public int MaxPlayers { get; protected set; }
    public bool IsOpen { get; set; }
    public bool IsVisible { get; set; }
    public Hashtable CustomProperties { get; protected set; } = new Hashtable();

    internal RoomInfo() { }

    internal RoomInfo(Room room)
    {
        Name = room.Name; playerCount = room.PlayerCount; MaxPlayers = room.MaxPlayers; IsOpen = room.IsOpen; IsVisible = room.IsVisible;
        CustomProperties = room.LobbyProperties();
    }
}

public class Room : RoomInfo
{
    internal readonly List<PhotonPlayer> players = new List<PhotonPlayer>();
    internal readonly string[] propertiesListedInLobby;
    internal int lastActor;

    internal Room(string name, RoomOptions options)
    {
        Name = name;
        MaxPlayers = options.MaxPlayers;
        IsOpen = options.IsOpen;
        IsVisible = options.IsVisible;
        propertiesListedInLobby = options.CustomRoomPropertiesForLobby ?? new string[0];
    }

    public override int PlayerCount { get { return players.Count; } }

    /// <summary>Merges the given properties into the room's; a null value removes its key.</summary>
    public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
    {
        if (propertiesToSet == null) return;
        if (expectedValues != null && expectedValues.Any(e => !Equals(CustomProperties[e.Key], e.Value))) return;
        foreach (var pair in propertiesToSet)
        {
            if (pair.Value == null) CustomProperties.Remove(pair.Key);
            else CustomProperties[pair.Key] = pair.Value;
        }
    }

    internal Hashtable LobbyProperties()
    {
        var shown = new Hashtable();
        foreach (string key in propertiesListedInLobby)
            if (CustomProperties.ContainsKey(key)) shown[key] = CustomProperties[key];
        return shown;
    }
}

public class RoomOptions
{
    public bool IsVisible { get; set; } = true;
    public bool IsOpen { get; set; } = true;
    public byte MaxPlayers;
    public bool CleanupCacheOnLeave { get; set; } = true;
    public string[] CustomRoomPropertiesForLobby { get; set; } = new string[0];
}

public class TypedLobby
{
    public static readonly TypedLobby Default = new TypedLobby("");
    public string Name;
    public TypedLobby(string name) { Name = name; }
}

public class AuthenticationValues
{
    public string UserId { get; set; }
    public AuthenticationValues() { }
    public AuthenticationValues(string userId) { UserId = userId; }
}
