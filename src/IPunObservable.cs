/*
 * Implementers receive a PhotonStream and message info through one serialization callback.
 */
using ExitGames.Client.Photon;

public interface IPunObservable
{
   void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}
