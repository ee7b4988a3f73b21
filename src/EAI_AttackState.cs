/*
 * Four attack states, with none as the zero default.
 */
using UnityEngine;

public enum EAI_AttackState
{
   none,
   attack,
   cover,
   search,
}
