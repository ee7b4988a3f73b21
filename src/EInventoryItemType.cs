/*
 * Eleven inventory item types; resource is the zero default value.
 */
using UnityEngine;

public enum EInventoryItemType
{
   resource,
   weapon_primary,
   weapon_secondary,
   weapon_melee,
   craft,
   weapon_any,
   card,
   lootbox,
   armor_head,
   armor_body,
   armor_legs,
}
