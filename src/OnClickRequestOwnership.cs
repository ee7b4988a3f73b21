/*
 * On click with Shift held, sends a random colour to all clients; without Shift, it asks for
 * ownership of this photon view unless this client already owns it.
 */
using UnityEngine;

[RequireComponent(typeof(PhotonView))]
public class OnClickRequestOwnership : Photon.MonoBehaviour
{
    public OnClickRequestOwnership()
    {
    }

    public void OnClick()
    {
        if (Input.GetKey(KeyCode.LeftShift) || Input.GetKey(KeyCode.RightShift))
        {
            Vector3 col = new Vector3(Random.Range(0.0f, 1.0f), Random.Range(0.0f, 1.0f), Random.Range(0.0f, 1.0f));

            // AllBufferedViaServer makes later joiners receive the colour too and routes this
            // client's own call through the server.
            this.photonView.RPC("ColorRpc", PhotonTargets.AllBufferedViaServer, col);
        }
        else
        {
            if (photonView.ownerId == PhotonNetwork.player.ID)
            {
                Debug.Log("Not requesting ownership. Already mine.");
                return;
            }

            this.photonView.RequestOwnership();
        }
    }

    [PunRPC]
    public void ColorRpc(Vector3 col)
    {
        Color c = new Color(col.x, col.y, col.z);

        gameObject.GetComponent<Renderer>().material.color = c;
    }
}
