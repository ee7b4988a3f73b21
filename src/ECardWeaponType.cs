/*
 * Four card weapon types, with any declared as the last value.
 */
using UnityEngine;

public enum ECardWeaponType
{
   primary,
   secondary,
   melee,
   any,
}
