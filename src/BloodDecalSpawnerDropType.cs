/*
 * Three blood decal drop types; random is the zero default.
 */
using UnityEngine;

public enum BloodDecalSpawnerDropType
{
   random,
   wave,
   drop,
}
