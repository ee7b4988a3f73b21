using UnityEngine;

[RequireComponent(typeof(PhotonView))]
public class MaterialPerOwner : Photon.MonoBehaviour
{
    private int assignedColorForUserId = 0;
    private Renderer m_Renderer;

    public MaterialPerOwner()
    {
    }

    void Start()
    {
        m_Renderer = GetComponent<Renderer>();
    }

    void Update()
    {
        // Starts compared against 0, so the color is set on the first Update with a real owner and
        // again after each ownership change.
        if (this.photonView.ownerId != this.assignedColorForUserId)
        {
            // all material changes should happen on every client.
            int playerIndex = System.Array.IndexOf(ExitGames.UtilityScripts.PlayerRoomIndexing.instance.PlayerIds, this.photonView.ownerId);
            // The owner must be listed in PlayerIds. For anyone else, IndexOf gives -1.
            if (playerIndex < 0) return;
            m_Renderer.material.color = FindObjectOfType<ColorPerPlayer>().Colors[playerIndex];
            this.assignedColorForUserId = this.photonView.ownerId;  // this makes sure we only do this once (for changes)
        }
    }
}
