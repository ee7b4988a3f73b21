/*
 * Three spawn-point use types; HideFromPlayer is the zero default value.
 */
using UnityEngine;

public enum AI_SpawnPoint_UseType
{
   HideFromPlayer,
   CanBeNearPlayer,
   ShouldBeNearPlayer,
}
