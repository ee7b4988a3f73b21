/*
 * Builds the character's armor look by choosing a skinned mesh for the head, body and legs,
 * applying each part's colors, then having characterSkinnedMeshItem spawn and combine the skin.
 * The local player's own character reads its equipped items from PlayerInventoryRoom. Other
 * players' characters read armor ids and color strings from the PlayerStats stored under their
 * owner's nickname. It runs from Start, after Awake has cached the PhotonView.
 */
using UnityEngine;

namespace dalvinia
{
    public class CharacterColors : MonoBehaviour
    {
        PhotonView m_PhotonView;
        public CharacterSkinnedMeshItem characterSkinnedMeshItem;
        private void Awake()
        {
            m_PhotonView = GetComponent<PhotonView>();
        }

        public void LoadColorsFromInventory()
        {
            // Both early checks return without combining, so nothing is built without a mesh item
            // and a PhotonView.
            if (!characterSkinnedMeshItem)
            {
                Debug.LogError("there is no characterSkinnedMeshItem at this moment :/ ");
                return;
            }
            if (!m_PhotonView)
            {
                return;
            }
            if (m_PhotonView.isMine)
            {
                if (PlayerInventoryRoom.instance)
                {
                    // Slots 0, 1 and 2 hold the head, body and legs; a part with no equipped item
                    // keeps whatever source and colors were already there.
                    if (PlayerInventoryRoom.instance.weaponParametersHead != null) characterSkinnedMeshItem.meshSources[0] = PlayerInventoryRoom.instance.weaponParametersHead.skinnedMeshRenderer;
                    if (PlayerInventoryRoom.instance.weaponParametersBody != null) characterSkinnedMeshItem.meshSources[1] = PlayerInventoryRoom.instance.weaponParametersBody.skinnedMeshRenderer;
                    if (PlayerInventoryRoom.instance.weaponParametersLegs != null) characterSkinnedMeshItem.meshSources[2] = PlayerInventoryRoom.instance.weaponParametersLegs.skinnedMeshRenderer;
                    // Colors are written in blocks of three for each part, at offsets 0, 3 and 6.
                    if (PlayerInventoryRoom.instance.weaponParametersHead != null) characterSkinnedMeshItem.SetColorsFrom(PlayerInventoryRoom.instance.weaponParametersHead.colorsString, 0, 3);
                    if (PlayerInventoryRoom.instance.weaponParametersBody != null) characterSkinnedMeshItem.SetColorsFrom(PlayerInventoryRoom.instance.weaponParametersBody.colorsString, 3, 3);
                    if (PlayerInventoryRoom.instance.weaponParametersLegs != null) characterSkinnedMeshItem.SetColorsFrom(PlayerInventoryRoom.instance.weaponParametersLegs.colorsString, 6, 3);
                }
            }
            else
            {
                if (PlayerInventoryRoom.instance)
                {
                    PlayerStats stats = PhotonGameManager.instance.GetPlayerStats(m_PhotonView.owner.NickName);
                    characterSkinnedMeshItem.meshSources[0] = PlayerInventoryRoom.instance.GetArmorData(stats.hArmorId).skinnedMeshRenderer;
                    characterSkinnedMeshItem.meshSources[1] = PlayerInventoryRoom.instance.GetArmorData(stats.bArmorId).skinnedMeshRenderer;
                    characterSkinnedMeshItem.meshSources[2] = PlayerInventoryRoom.instance.GetArmorData(stats.lArmorId).skinnedMeshRenderer;
                    characterSkinnedMeshItem.SetColorsFrom(stats.headColors, 0, 3);
                    characterSkinnedMeshItem.SetColorsFrom(stats.bodyColors, 3, 3);
                    characterSkinnedMeshItem.SetColorsFrom(stats.legsColors, 6, 3);

                }
                
            }
            // This runs whenever both early checks pass, even when PlayerInventoryRoom has no
            // instance and no part was set.
            characterSkinnedMeshItem.SkinSpawnAndCombine();
        }
        public void Start()
        {
            LoadColorsFromInventory();
        }
        public void ColorsLoaded(string _colorsString)
        {
            
        }
        public void ApplyColors()
        {
            
        }
    }
}
