using UnityEngine;

/// <summary>
/// What a dropped loot item gives when collected; ammoRifle is 0 and the default.
/// </summary>
public enum ELootDropItemType
{
   ammoRifle,
   ammoPistol,
   health,
   resource,
   card,
   box,
}
