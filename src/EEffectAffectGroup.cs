/*
 * Three affect groups; player is the zero default value.
 */
using UnityEngine;

public enum EEffectAffectGroup
{
   player,
   npc,
   all,
}
