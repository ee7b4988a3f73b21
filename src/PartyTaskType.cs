/*
 * Five party task types; killall is the zero default value.
 */
using UnityEngine;

public enum PartyTaskType
{
   killall,
   waves,
   survive,
   stealdata,
   killtargets,
}
