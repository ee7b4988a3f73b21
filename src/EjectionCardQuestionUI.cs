/*
 * When shown, finds the catalog entry whose ID matches the selected card, shows a Cuberium cost
 * chosen by its item class with the player's "CB" balance in brackets, and shows the OK button
 * only if that balance covers the cost.
 */
using UnityEngine;
using TMPro;
using dalvinia;

public class EjectionCardQuestionUI : MonoBehaviour
{
    public PlayerInventory playerInventory;
    public TextMeshProUGUI cuberiumCostText;
    public GameObject okButtonObject;

    private void OnEnable() {
        foreach(PlayFab.ClientModels.CatalogItem i in PlayFabTesting.instance.catalogCards.Catalog) {
            if(i.ItemId.Equals(playerInventory.uiCardWeaponCollection.currentlySelectedCard.cardData.cardID)) {
                // A class outside the four listed keeps cost at 0, so the OK button is shown.
                int cost = 0;
                if(i.ItemClass == "item_card_0") {
                    cuberiumCostText.text = "10";
                    cost = 10;
                }
                else if(i.ItemClass == "item_card_1") {
                    cuberiumCostText.text = "20";
                    cost = 20;
                }
                else if(i.ItemClass == "item_card_2") {
                    cuberiumCostText.text = "30";
                    cost = 30;
                }
                else if(i.ItemClass == "item_card_3") {
                    cuberiumCostText.text = "40";
                    cost = 40;
                }
                // For example, class item_card_1 with a balance of 15 reads "20(15)", and the
                // button below is hidden.
                cuberiumCostText.text += "(" + PlayFabTesting.instance.playerInventory.VirtualCurrency["CB"] +")";
                if(cost > PlayFabTesting.instance.playerInventory.VirtualCurrency["CB"]) {
                    okButtonObject.SetActive(false);
                }
                else {
                    okButtonObject.SetActive(true);
                }
                
                break;
            }
        }
    }
}
