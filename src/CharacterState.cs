/*
 * Five movement states with explicit underlying values 0 through 4.
 */
using UnityEngine;

public enum CharacterState
{
   Idle = 0,
   Walking = 1,
   Trotting = 2,
   Running = 3,
   Jumping = 4
}
