using UnityEngine;

/// <summary>
/// rifle is 0; the weapon panel shows rifle, pistol and melee as stances 0, 1 and 2.
/// </summary>
public enum EBaseWeaponStatsWeaponType
{
   rifle,
   pistol,
   melee,
}
