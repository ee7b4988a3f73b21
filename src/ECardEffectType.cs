/*
 * Nine card effect types; none is the zero default value.
 */
using UnityEngine;

public enum ECardEffectType
{
   none,
   damage,
   reloadspeed,
   criticalchance,
   criticalmultiplier,
   attackspeed,
   magazinecapacity,
   maximumammo,
   penetration,
}
