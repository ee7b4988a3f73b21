using UnityEngine;

/// <summary>
/// The tags a projectile tells apart; Untagged is 0, so a collider with no known tag reads as
/// Untagged.
/// </summary>
public enum EGameObjectTags
{
   Untagged,
   Barrel,
   Beam,
   Player,
   NonSelectable,
   NPC,
   FlyBySoundTrigger,
}
