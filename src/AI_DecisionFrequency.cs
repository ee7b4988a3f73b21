/*
 * Four decision-frequency values, declared in order from fastest down to slow.
 */
using UnityEngine;

public enum AI_DecisionFrequency
{
   fastest,
   fast,
   medium,
   slow,
}
