/*
 * A trigger that calls PickUp for the assigned player on any loot item that enters and has not
 * been picked up; every item type gets the same call, and a missing or not-real player skips it.
 */
using UnityEngine;

namespace dalvinia
{
	public class LootCollector : MonoBehaviour
	{
		public CharacterStats player;
		
		private void OnTriggerEnter(Collider other)
		{
			if(!player || player.itIsNotRealPlayer)
				return;
			
			LootDropItem script = other.GetComponent<LootDropItem>();
			if (script && !script.pickedUp)
			{
				if (script.itemType == ELootDropItemType.ammoRifle)
				{
					script.PickUp(player);
				}
				else if (script.itemType == ELootDropItemType.ammoPistol)
				{
					
					script.PickUp(player);
				}
				else
				{
					
					script.PickUp(player);
				}
			}
		}
	}
}
