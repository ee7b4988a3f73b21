/*
 * Gathers the PlayFab inventory instance IDs for the current selection into one comma-separated
 * string and sends it to be sold. Selected items take precedence: they are matched to inventory
 * entries by instance ID. Cards are used only when no item is selected, and they are matched by
 * catalog ItemId. A single ID goes to the single-item sale call, and any other count goes to the
 * multi-item call.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using PlayFab.ClientModels;
using api;

namespace dalvinia
{
	public class UISellInventoryItemInfo : MonoBehaviour
	{
		public UIItemCollection itemCollection;
		public UICardFusionCollection cardCollection;

		public void SellSelectedItems()
		{
			if (itemCollection && itemCollection.selectedItems != null && itemCollection.selectedItems.Count > 0) 
			{
				if (PlayFabTesting.instance) 
				{
					int ct = 0;
					string str = string.Empty;
					foreach (UIInventoryItem item in itemCollection.selectedItems)
					{
						foreach (var inv_item in PlayFabTesting.instance.playerInventory.Inventory)
     					{
						 if (inv_item.ItemInstanceId == item.data.itemInstanceID) {
								ct++;
								// The first ID gets no leading comma, so three matches give
								// "a,b,c".
								if(ct == 1)
								{
									str+=inv_item.ItemInstanceId;
								}else{
									str+="," + inv_item.ItemInstanceId;	
								}
								// With exactly one selected item, the scan stops at its first
								// match. With more selections, the whole inventory is scanned for
								// each item.
								if(itemCollection.selectedItems.Count == 1)
								{
									break;
								}
						}
     					}
					}
					if(ct == 1)
					{
						PlayFabTesting.instance.SellInventoryItem(str);
					}else{
						PlayFabTesting.instance.SellInventoryItems(str);
					}
				}
			}
			else if(cardCollection && cardCollection.selectedCards != null && cardCollection.selectedCards.Count > 0)
			{
				if (PlayFabTesting.instance) 
				{
					int ct = 0;
					string str = string.Empty;
					foreach (UIInventoryCard  card in cardCollection.selectedCards)
					{
						int taken = 0;
						foreach (var inv_item in PlayFabTesting.instance.playerInventory.Inventory)
     					{
						 if (inv_item.ItemId == card.cardData.cardID) {
							// The post-increment compares before counting, so at most
							// selectedCount instances are taken. For a selectedCount of 2, matches
							// with taken at 0 and 1 are added, and the third match (taken 2)
							// breaks.
							if(taken++ >= card.selectedCount)
							{
								break;
							}
							ct++;
							if(ct == 1)
							{
								str+=inv_item.ItemInstanceId;
							}else{
								str+="," + inv_item.ItemInstanceId;	
							}
						}
     					}
					}
					if(ct == 1)
					{
						PlayFabTesting.instance.SellInventoryItem(str);
					}else{
						PlayFabTesting.instance.SellInventoryItems(str);
					}
				}
			}
		}
	}
}
