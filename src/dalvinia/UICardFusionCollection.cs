/*
 * Runs the sell and fusion panel for cards chosen in the library. CardSelected and CardDeselected
 * keep selectedCards in step with card selection and recompute the sale totals shown. A card with
 * duplicates first opens a count dialogue whose value is capped at the number of duplicates plus
 * one, and AcceptSelectedCount applies the chosen count to the card. OpenFusion copies the single
 * selected card into a working fusion card for preview, and the currency labels are read from
 * PlayFabTesting's inventory.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using TMPro;
using PlayFab;
using PlayFab.Json;
using System;
using System.Collections.Generic;

namespace dalvinia
{
    public class UICardFusionCollection : MonoBehaviour
    {
        public GameObject countSelectionDialogue;
        public List<UIInventoryCard> selectedCards;
        public InputField inputSelectionCount;
        public TextMeshProUGUI cardsSelectionMaxCount;
        public MyIntEvent selectedEvent;
        UIInventoryCard cardSelection;
        public TextMeshProUGUI sellingCreditsPriceText;
        public TextMeshProUGUI sellingCyberiumPriceText;
        public TextMeshProUGUI descriptionText;
        public TextMeshProUGUI textCreditsCount;
        public TextMeshProUGUI textCuberiumCount;

        [Header("Fusion dialogue")]
        public GameObject fusionDialogue;
        public TextMeshProUGUI creditsCostText;
        public TextMeshProUGUI cyberiumCostText;
        public UIInventoryCard fusionCardUI;
        InventoryCard fusionCard;
        public InventoryCardScriptable cardSharedDefault;

        /// <summary>
        /// Upper bound for the count dialogue; ShowSelectionCountDialogue sets it.
        /// </summary>
        private int maxSelectionCount = 1;

        void Start()
        {
            // The working fusion card starts with the default shared data and is bound to
            // fusionCardUI here, so OpenFusion only has to copy data into it.
            fusionCard = new InventoryCard();

            fusionCard.cardShared = cardSharedDefault;
            fusionCardUI.cardData = fusionCard;
        }

        void OnEnable()
        {
            UpdateCurrency();
        }

        public void UpdateCurrency()
        {
            // TryGetValue leaves 0 when a currency code is absent, so a missing "CR" or "CB" entry
            // shows as 0; without PlayFabTesting.instance, nothing is updated.
            if (PlayFabTesting.instance)
            {
                int currencyVal = 0;
                PlayFabTesting.instance.playerInventory.VirtualCurrency.TryGetValue("CR", out currencyVal);
                textCreditsCount.text = currencyVal.ToString();
                PlayFabTesting.instance.playerInventory.VirtualCurrency.TryGetValue("CB", out currencyVal);
                textCuberiumCount.text = currencyVal.ToString();
            }
        }

        public void OpenFusion()
        {
            // Fusion works on exactly one selected card; with none or with several, the dialogue
            // stays closed.
            if(selectedCards.Count != 1)
                return;
            
            fusionCard.CopyData(selectedCards[0].cardData);
            fusionCardUI.UpdateData();
            creditsCostText.text = "0";
            cyberiumCostText.text = "0";
            fusionDialogue.SetActive(true);
        }

        public void FusionMore()
        {
            fusionCardUI.UpdateData();
        }

        public void FusionLess()
        {
            fusionCardUI.UpdateData();
        }

        public void CardSelected(UIInventoryCard card)
        {
            // Walks backwards so that RemoveAt does not shift entries not yet visited. Destroyed
            // card objects compare equal to null in Unity and are dropped here, e.g. after the
            // library reloads its cells.
            for(var i = selectedCards.Count - 1; i > -1; i--)
            {
                if (selectedCards[i] == null)
                {
                    selectedCards.RemoveAt(i);
                }
            }
            selectedCards.Add(card);
            // For cards with duplicates, prices wait until AcceptSelectedCount, because the count
            // is not known yet.
            if (card.cardData.dublicatesCount > 0)
            {
                ShowSelectionCountDialogue(card);
            }
            else
            {
                CountSellingPrices();
            }
        }

        public void CountSellingPrices()
        {
            int creditsSellingPrice = 0;
            int cyberiumSellingPrice = 0;
            foreach(UIInventoryCard card in selectedCards)
            {
                // Each card adds its chosen count times its unit price, e.g. 2 copies at 50 CR
                // plus 1 copy at 30 CR total 130 credits.
                creditsSellingPrice += (card.selectedCount * card.cardData.CountPriceInCR());
                cyberiumSellingPrice += (card.selectedCount * card.cardData.CountPriceInCB());
            }
            sellingCreditsPriceText.text = creditsSellingPrice.ToString();
            sellingCyberiumPriceText.text = cyberiumSellingPrice.ToString();
            descriptionText.text = string.Empty;
            if (selectedCards.Count > 0)
            {
                descriptionText.text += "Selected cards count: " + selectedCards.Count + "\n";
                descriptionText.text += "Total price in credits: " + creditsSellingPrice + "\n";
                descriptionText.text += "Total price in cyberium: " + cyberiumSellingPrice + "\n";
            }
        }

        public void CardDeselected(UIInventoryCard card)
        {
            for (var i = selectedCards.Count - 1; i > -1; i--)
            {
                if (selectedCards[i] == null)
                {
                    selectedCards.RemoveAt(i);
                }
            }
            // Remove does nothing when the card was not in the list.
            selectedCards.Remove(card);
            CountSellingPrices();
        }

        public void ShowSelectionCountDialogue(UIInventoryCard card)
        {
            inputSelectionCount.text = "1";
            // The card plus its duplicates: a dublicatesCount of 2 allows up to 3.
            maxSelectionCount = card.cardData.dublicatesCount+1;
            cardsSelectionMaxCount.text = maxSelectionCount.ToString();
            cardSelection = card;
            countSelectionDialogue.SetActive(true);
        }

        public void SelectMore()
        {
            int cur = 1;
            // A failed parse sets cur to 0, so More then gives 1.
            int.TryParse(inputSelectionCount.text, out cur);
            cur++;
            if (cur > maxSelectionCount)
            {
                cur = maxSelectionCount;
            }
            inputSelectionCount.text = cur.ToString();
        }

        public void SelectLess()
        {
            int cur = 2;
            // TryParse overwrites the initial 2: "3" gives 2, while "1" gives 0, which is raised
            // to 1.
            int.TryParse(inputSelectionCount.text, out cur);
            cur--;
            if (cur > maxSelectionCount)
            {
                cur = maxSelectionCount;
            }
            if(cur < 1)
            {
                cur = 1;
            }
            inputSelectionCount.text = cur.ToString();
        }

        public void SelectionCountFieldChanged()
        {
            int cur = 1;
            int.TryParse(inputSelectionCount.text, out cur);
            // Only the upper bound is applied while typing; AcceptSelectedCount also raises
            // negative values to 0.
            if (cur > maxSelectionCount)
            {
                cur = maxSelectionCount;
            }
            inputSelectionCount.text = cur.ToString();
        }

        public void AcceptSelectedCount()
        {
            int cur = 1;
            // Unparsable text gives a count of 0; a negative count is raised to 0.
            int.TryParse(inputSelectionCount.text, out cur);
            if (cur > maxSelectionCount)
            {
                cur = maxSelectionCount;
            }
            if (cur < 0)
            {
                cur = 0;
            }
            // The dialogue's card applies the count to itself; the dialogue then closes and the
            // totals are recomputed.
            cardSelection.SelectCard(cardSelection, cur);
            countSelectionDialogue.SetActive(false);
            CountSellingPrices();
        }

        public void BeginFusion()
        {

        }
    }

    [Serializable]
    public class MyIntEvent : UnityEvent<int>
    { }
}
