using UnityEngine;

/// <summary>
/// Mars is 0, so an unset field reads as Mars.
/// </summary>
public enum ECardType
{
   Mars,
   Phobos,
   Deimos,
}
