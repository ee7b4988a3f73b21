/*
 * Fills the weapon stat texts when exactly one item is selected, taking the first weapon-parameter
 * entry whose ItemId, quality and power level all match the selection. With no selection, several
 * selections or no match, the texts keep their previous values.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using api;

namespace dalvinia
{
	public class UIWeaponSelectionStats : MonoBehaviour
	{
		public UIItemCollection uIItemCollection;

		public TextMeshProUGUI weaponFightStatsText;
		public TextMeshProUGUI weaponFightLabelsText;
		public TextMeshProUGUI weaponFightPowerText;

		public PlayerInventory playerInventory;

		public void SelectionChanged(){
			if (uIItemCollection.selectedItems.Count == 1) {
				foreach (var item in playerInventory.weaponParameters) {
					if (item.ItemId == uIItemCollection.selectedItems [0].data.itemID &&
					   item.quality == uIItemCollection.selectedItems [0].data.item_quality &&
					   item.powerLevel == uIItemCollection.selectedItems [0].data.item_level) {
						weaponFightStatsText.text = item.GetFightStatsText (true);						
						weaponFightLabelsText.text = item.GetFightStatsLabelsText (true);						
						weaponFightPowerText.text = item.powerLevel.ToString ();						
						break;						
					}
				}
			}
		}
	}
}
