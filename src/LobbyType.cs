/// <summary>
/// Types of lobbies determine if and how a lobby keeps a list of available games (rooms).
/// </summary>
/// <remarks>
/// Default is the Lobby that every client always joins automatically.
/// 
/// SqlLobby is the same as Default but has room filtering enabled. This uses more resources but
/// allows to filter room lists.
/// 
/// AsyncRandomLobby is a lobby that is not joined automatically. Instead each room is created in
/// a random lobby or any lobby. This allows keep the lobby list server-side short and makes
/// client/server room list updates smaller.<br/>
/// While not receiving lobby updates, the clients can use lobby statistics and join rooms with
/// JoinRandomRoom(expectedCustomRoomProperties, expectedMaxPlayers, MatchingType.RandomMatching, TypedLobby.Default, null).
/// 
/// Filtering on server is also not possible with lobby type AsyncRandomLobby.<br/>
/// Client can filter each room as usual but without being updated on new rooms the list becomes
/// useless after a while.<br/>
/// Rooms should change their visibility dynamically then (by updating their custom roomProperties).
/// Example: IsVisible (shortname: 'v').
/// </remarks>
public enum LobbyType : byte
{
    /// <summary>This lobby type is used by default. In this lobby, an automatically received list of active rooms will be sorted by player count descending.</summary>
    Default = 0,

    /// <summary> This lobby type lists rooms like Default but is good for filtering with SQL-like "where" clauses.</summary>
    SqlLobby = 2,

    /// <summary> This lobby is used when rooms can advertise a self-defined lobby. These rooms are categorized in the specifically used lobby. This allows async join random room requests.</summary>
    AsyncRandomLobby = 3
}
