using UnityEngine;

/// <summary>
/// Which of the player's three weapons a piece belongs to; mainHand is 0.
/// </summary>
public enum EWeaponSlot
{
   mainHand,
   offHand,
   melee,
}
