/// <summary>
/// Server types a client can be connected to.
/// </summary>
public enum ServerConnection
{
    /// <summary>Typically with public cloud, the MasterServer handles client-connection and very few operations.</summary>
    MasterServer,
    /// <summary>Non-lobby games are hosted on GameServer and after joining don't need MasterServer interaction.</summary>
    GameServer,
    /// <summary>Relevant for PUN clients only. Developers can ignore this. The name server address is used to connect to any region. Forwards to right region/MasterServer in cloud.</summary>
    /// <remarks>We use the encryption establishment on this server, since it's a cert in both clouds and on Onpremise Server (usually).</remarks>
    NameServer
}
