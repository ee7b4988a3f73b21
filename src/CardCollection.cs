/*
 * Keeps the player's card collection as a list of InventoryCard entries, rebuilt from a loaded
 * user inventory matched against the card catalog. Cards that share a cardID collapse into one
 * entry whose dublicatesCount grows. Listeners on stateChanged run once the rebuild is done. Both
 * lookups scan the list linearly by cardID.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using PlayFab.ClientModels;
using UnityEngine.Events;

public class CardCollection : MonoBehaviour
{
	public List<InventoryCard> cards;
	public InventoryCardScriptable cardSharedDefault;
	public UnityEvent stateChanged;

	void Start () 
	{
		// Cards assigned in the inspector without shared data get cardSharedDefault, so later code
		// can read cardShared on the preset cards.
		foreach (InventoryCard card in cards)
		{
			if(card.cardShared == null)
			{
				card.cardShared = cardSharedDefault;
			}
		}
	}
	
	public InventoryCard SearchForDublicate(InventoryCard newCard)
	{
		foreach (InventoryCard card in cards)
		{
			if(newCard.cardID == card.cardID)
			{
				return card;
			}
		}
		return null;
	}

	public void UserInventoryLoaded(GetUserInventoryResult playerInventory, GetCatalogItemsResult catalogCards, GetCatalogItemsResult catalogWeapons, GetCatalogItemsResult catalogResources)
	{
		if(playerInventory == null)
		{
			return;
		}
		
		// A null inventory returned above, which keeps the old list and skips stateChanged.
		// Otherwise the list is rebuilt from scratch.
		cards = new List<InventoryCard>();
		
		foreach (ItemInstance item in playerInventory.Inventory)
		{
			foreach (CatalogItem cCard in catalogCards.Catalog)
			{
				if(cCard.ItemId.Equals(item.ItemId))
				{
					InventoryCard ic = new InventoryCard();
					ic.cardID = cCard.ItemId;
					ic.cardInstanceID = item.ItemInstanceId;
					ic.itemData = cCard.CustomData;
					ic.cardName = cCard.DisplayName;
					if(cCard.ItemClass.Equals("item_card_0"))
					{
						ic.type = ECardType.Deimos;
					}
					else
					if(cCard.ItemClass.Equals("item_card_1"))
					{
						ic.type = ECardType.Phobos;
					}
					else
					if(cCard.ItemClass.Equals("item_card_2"))
					{
						ic.type = ECardType.Mars;
					}
				
					ic.cardShared = cardSharedDefault;
					
					// The first instance of a cardID is kept, and later ones only raise its count.
					// For example, three instances of one card leave one entry with
					// dublicatesCount raised by two.
					InventoryCard freeCard = SearchForDublicate(ic);
						
					if(freeCard!=null)
					{
						freeCard.dublicatesCount++;
					}
					else
					{
						cards.Add(ic);
					}
					ic.UpdateData();	
					// Stops at the first catalog match, so inventory items that are not in the
					// card catalog add nothing.
					break;
				}
			}
		}
		
		stateChanged.Invoke();
	}
	
	public InventoryCard FindInCollection(InventoryCard card)
	{
		foreach (InventoryCard vCard in cards)
		{
			if(card.cardID.Equals(vCard.cardID))
			{
				return vCard;
			}
		}
		return null;
	}
}
