/*
 * Two loot types, with resource as the zero default value.
 */
using UnityEngine;

public enum EPlayFabLootType
{
   resource,
   card,
}
