using UnityEngine;

/// <summary>
/// Defines who can take over a PhotonView (and under which circumstances).
/// </summary>
public enum OwnershipOption
{
   /// <summary>Ownership is fixed. A PhotonView starts that way (on Instantiate) and that never changes.</summary>
   Fixed,

   /// <summary>Ownership can be taken away from the current owner who can't object.</summary>
   Takeover,

   /// <summary>
   /// Ownership can be requested with PhotonView.RequestOwnership but the current owner has to agree to give up ownership.
   /// The current owner has to implement IPunCallbacks.OnOwnershipRequest to react to the ownership request.
   /// </summary>
   Request
}
