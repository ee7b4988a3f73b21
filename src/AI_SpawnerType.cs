/*
 * Four spawner types, with normal as the zero default value.
 */
using UnityEngine;

public enum AI_SpawnerType
{
   normal,
   waves,
   survival,
   datasteal,
}
