/*
 * Shows a weapon beside a preview of itself one quality level higher, with the upgrade price and
 * whether the player can afford it. It then asks the server for the upgrade and handles the string
 * result. Init must run before UpgradeItem, because UpgradeItem reads the item that Init stores.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using PlayFab.ClientModels;
using api;

namespace dalvinia
{
	public class UIUpgradeWeaponInterface : MonoBehaviour
	{
		public UIInventoryItem itemCardFrom;
		public UIInventoryItem itemCardTo;
		InventoryItem item;
		InventoryItem itemTo;

		public GameObject messageObjectError;
		public GameObject messageObjectNoResource;

		public GameObject buttonUpgradeObject;

		public TextMeshProUGUI priceText;

		void Start()
		{
			itemTo = new InventoryItem ();
		}

		public void Init(InventoryItem item, int has)
		{
			// The button starts hidden and is shown only when the price check below passes.
			buttonUpgradeObject.SetActive (false);
			itemCardTo.gameObject.SetActive (true);
			this.item = item;
			itemTo = new InventoryItem ();
			itemTo.CopyData (item);
			itemCardFrom.data = item;
			itemTo.item_quality += 1;
			itemCardTo.data = itemTo;
			itemCardFrom.UpdateData ();
			itemCardTo.UpdateData ();

			// Price is the next quality times 10. For example, quality 3 previews 4, costs 40, and
			// enables the button when has is at least 40. A next quality of 7 or more shows the
			// max message and hides the preview card.
			if (itemTo.item_quality < 7) {
				priceText.text = "price to upgrade is : " + (itemTo.item_quality * 10) + "(" + has + ")" + " Boggler";

				if (has >= (itemTo.item_quality * 10)) {
					buttonUpgradeObject.SetActive (true);
				}
			} else {
				priceText.text = "reached max quality";
				itemCardTo.gameObject.SetActive (false);
			}
		}

		public void UpgradeItem(){
			PlayFabTesting.instance.UpgradeUserWeaponQuality (item.itemInstanceID, UpgradeSuccess, UpgradeError);
		}

		/// <summary>
		/// "no item" and "no resource" are failures. Any other string counts as success: the
		/// inventory is reloaded, and the quality of the matching local weapon parameters is raised
		/// by one.
		/// </summary>
		public void UpgradeSuccess(string result){
			if (result == "no item") {
				messageObjectError.SetActive (true);
			} else if (result == "no resource") {
				messageObjectNoResource.SetActive (true);
			} else {
				PlayFabTesting.instance.ReloadInventory ();

				foreach (WeaponParameters p in PlayerInventoryRoom.instance.playerInventory.weaponParameters) {
					if (p.ItemInstanceId == item.itemInstanceID) {
						p.quality += 1;
					}
				}
			}
		}

		public void UpgradeError(string result){
			messageObjectError.SetActive(true);
			Debug.LogError (result);
		}
	}
}
