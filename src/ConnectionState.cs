/// <summary>Describes the state of the connection to a server.</summary>
public enum ConnectionState
{
    /// <summary>Default value.</summary>
    Disconnected,

    /// <summary>Client is trying to reach a game server at the moment.</summary>
    Connecting,

    /// <summary>Client established connection with game server and is ready to send requests.</summary>
    Connected,

    /// <summary>Client is disconnecting from game server.</summary>
    Disconnecting,

    /// <summary>Client is connecting to some server, should get back to Disconnected/Connected later.</summary>
    InitializingApplication,
}
