/*
 * A dropped pickup that flies to the collecting player and then applies its effect. PickUp marks
 * it as taken straight away so no second collector can claim it. A coroutine then moves it toward
 * the player over half a second and plays the collection sound. It gives ammo, health or PlayFab
 * inventory depending on itemType, can show floating text, and after 0.2 s is disabled or
 * destroyed.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace dalvinia
{
	public class LootDropItem : MonoBehaviour
	{
		public ELootDropItemType itemType;
		public string itemId = String.Empty;
		public int count = 0;
		/// <summary>
		/// When both are set, the health percent takes precedence over count.
		/// </summary>
		public float percent = 0f;
		
		public bool isInPool;
		public bool pickedUp;
		public Transform playerTransform;
		public CharacterStats playerStats;
		[FMODUnity.EventRef]
		public string FMODEvent_LootCollection;
		private FMOD.Studio.EventInstance eventLootCollection;
		public bool showCollectMessage;
		public string collectMessage = String.Empty;

		private void Start()
		{
			// A sound instance is created only for paths longer than one character, and OnDestroy
			// releases it.
			if (FMODEvent_LootCollection.Length > 1)
			{
				eventLootCollection = FMODUnity.RuntimeManager.CreateInstance(FMODEvent_LootCollection);
			}
		}

		private void OnDestroy()
		{
			if (eventLootCollection.isValid())
			{
				eventLootCollection.release();
			}
		}

		public void PickUp(CharacterStats player)
		{
			pickedUp = true;
			playerStats = player;
			playerTransform = player.transform;
			StartCoroutine(PickingUp(0.5f));
		}

		IEnumerator PickingUp(float time)
		{
			float elapsedTime = 0;
			Vector3 startingPos = transform.position;
			while (elapsedTime < time)
			{
				// The target position is read again every frame, so the item follows a moving
				// player.
				transform.position = Vector3.Lerp(startingPos, playerTransform.position, (elapsedTime / time));
				elapsedTime += Time.deltaTime;

				yield return null;
			}

			if (eventLootCollection.isValid())
			{
				eventLootCollection.start();
			}
			if (itemType == ELootDropItemType.ammoPistol)
			{
				playerStats.characterWeapons.AddOffHandAmmo(count);
			}
			else if (itemType == ELootDropItemType.ammoRifle)
			{
				playerStats.characterWeapons.AddMainHandAmmo(count);
			}
			else if (itemType == ELootDropItemType.health)
			{
				if (percent > 0)
				{
					playerStats.livingForm.AddHealthPercentFloat(percent);
				}
				else if(count > 0)
				{
					playerStats.livingForm.AddHealth(count);
				}
				
			}
			else if (itemType == ELootDropItemType.resource || itemType == ELootDropItemType.card)
			{
				AddItemWithPlayfab();
				if (GameRoomManager.instance)
				{
					GameRoomManager.instance.CollectedLootItem(itemId, count);
				}
			}
			if (showCollectMessage)
			{
				FloatingTextController.CreateFloatingText(collectMessage, 
					transform,
					new Vector3(UnityEngine.Random.Range(-1f,1f),UnityEngine.Random.Range(-1f,1f),UnityEngine.Random.Range(-1f,1f)), EDamageType.slash, false);


			}
			yield return new WaitForSeconds(0.2f);
			if (isInPool)
			{
				// Pooled items are only disabled so they can be used again.
				gameObject.SetActive(false);
			}
			else
			{
				Destroy(gameObject);
			}
			
		}
		
		public void AddItemWithPlayfab()
		{
			if (!PlayFabTesting.instance)
				return;

			if (itemType == ELootDropItemType.resource)
			{
				if (PlayFabTesting.instance)
				{
					PlayFabTesting.instance.AddResourceToInventory(count, itemId, true);
				}
				
			}
			else if (itemType == ELootDropItemType.card)
			{
				if (PlayFabTesting.instance)
				{
					// Cards are added by id alone; unlike resources, count is not passed.
					PlayFabTesting.instance.AddCardToInventory(itemId, true);
				}

			}
			
		}

		
	}
}
