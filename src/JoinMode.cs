/// <summary>
/// Aside from default joins and rejoins after disconnects, even web-forwards can be done with a JoinMode. This reduced needed API calls.
/// </summary>
public enum JoinMode : byte 
{
    /// <summary>This mode means the server will just add the User to the Room (if possible).</summary>
    Default,

    /// <summary>The server will add the user if needed, creating the Room when it does not exist. Rejoins a user if this userID was playing before.</summary>
    CreateIfNotExists,

    /// <summary>The user joins and the server always checks if it was playing and updates playerProperties and sends events to others on rejoin.</summary>
    JoinOrRejoin,

    /// <summary>Only joins the room if the user was playing and just needs a current state.</summary>
    RejoinOnly,
}
