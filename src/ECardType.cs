using UnityEngine;

/// <summary>
/// Mars is 0, so an unset field reads as Mars; None (last) marks a card of no type.
/// </summary>
public enum ECardType
{
   Mars,
   Phobos,
   Deimos,
   None,
}
