/*
 * Same five states, with the same values 0 through 4, as CharacterState.
 */
using UnityEngine;

public enum PickupCharacterState
{
   Idle = 0,
   Walking = 1,
   Trotting = 2,
   Running = 3,
   Jumping = 4
}
