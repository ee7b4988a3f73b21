/*
 * Each frame, the owning client's character sends its current weapon's currentAmmoMagazine and
 * currentAmmo values to GameRoomManager.SetAmmo.
 */
using UnityEngine;

public class CharacterShowStats : MonoBehaviour
{
    PhotonView m_PhotonView;
    dalvinia.CharacterWeapons weapons;

    void Start()
    {
        m_PhotonView = GetComponent<PhotonView>();
        weapons = GetComponent<dalvinia.CharacterWeapons>();
    }

    void Update()
    {
        // Copies with no PhotonView or owned by another client skip the update, and a missing
        // current weapon sends nothing.
        if (m_PhotonView && m_PhotonView.isMine)
        {
            dalvinia.Weapon currentWeapon = weapons.GetCurrentWeapon();
            if (currentWeapon)
            {
                GameRoomManager.instance.SetAmmo(currentWeapon.currentAmmoMagazine, currentWeapon.currentAmmo);
            }
        }
    }
}
