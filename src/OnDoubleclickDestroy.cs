/*
 * Network-destroys its object when the owner clicks twice within 0.2 seconds.
 */
using UnityEngine;

public class OnDoubleclickDestroy : Photon.MonoBehaviour
{
    private float timeOfLastClick;
    private const float ClickDeltaForDoubleclick = 0.2f;

    public OnDoubleclickDestroy()
    {
    }

    private void OnClick()
    {
        if (!photonView.isMine)
        {
            return;
        }

        // Clicks at 5.00 s and 5.15 s are 0.15 apart, which is under 0.2, so the second click
        // destroys the object.
        if (Time.time - this.timeOfLastClick < ClickDeltaForDoubleclick)
        {
            PhotonNetwork.Destroy(this.gameObject);
        }
        else
        {
            this.timeOfLastClick = Time.time;
        }
    }
}
