/*
 * Shows the card slots of one weapon and keeps them in step with that weapon's parameters.
 * LoadCards reads weaponParameters, opens or locks each slot by quality, binds each slot's card
 * data and fills the fight texts, then hands the weapon to the shared card collection. Dropping,
 * auto-placing or removing a card writes into weaponParameters.weaponCards, calls CheckCards, then
 * reloads this view and the collection in that order. Selection callbacks track one selected card
 * at a time and toggle the eject button, and every placement turns on the apply button.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace dalvinia
{
    public class UICardWeaponCollection : MonoBehaviour
	{
        /// <summary>
        /// LoadCards hands this shared list the weapon's card type as its filter and the current
        /// weapon parameters, and every change here ends by reloading it.
        /// </summary>
        public UICardCollection cardsCollectionUI;
        /// <summary>
        /// LoadCards walks cardsUI.Length and uses the same index into lockedCardsUI and
        /// weaponParameters.weaponCards, so those arrays must line up slot for slot.
        /// </summary>
        public UIInventoryCard[] cardsUI;
        /// <summary>
        /// An active overlay marks its slot as locked; TryToDropCard reads activeInHierarchy to
        /// skip such slots.
        /// </summary>
        public GameObject[] lockedCardsUI;
        public WeaponParameters weaponParameters;
        public UICardSelection selectionCard;
		public TextMeshProUGUI weaponLevelText;
		public TextMeshProUGUI weaponFightStatsText;
		public TextMeshProUGUI weaponFightLabelsText;
		public TextMeshProUGUI weaponFightPowerText;
		public GameObject buttonUIApplyObject;
        public GameObject buttonUIEjectObject;

        /// <summary>
        /// Set by CardSelected and cleared by CardDeSelected; null means no slot card is selected.
        /// </summary>
        public UIInventoryCard currentlySelectedCard;

        /// <summary>
        /// Both buttons start hidden each time the panel is shown; a placement turns apply on and a
        /// selection turns eject on.
        /// </summary>
        void OnEnable()
        {
            buttonUIApplyObject.SetActive(false);
            buttonUIEjectObject.SetActive(false);
		}

        /// <summary>
        /// Rebuilds every slot from weaponParameters, and is called again after each change so the
        /// view holds no slot state of its own. Without parameters or a card array it only logs and
        /// leaves the view as it was.
        /// </summary>
        public void LoadCards()
        {
            if(weaponParameters == null || weaponParameters.weaponCards == null)
            {
                Debug.Log("weaponParameters == null || weaponParameters.weaponCards == null");
                return; 
            }

			if(weaponParameters.weaponPrefab)
			{
				cardsCollectionUI.weaponFilter = weaponParameters.weaponPrefab.weaponCardType;
			}

            // Clears selection on every slot before they are rebound.
            foreach (var card in cardsUI)
                card.DeselectCard(null);

            for(int i = 0; i < cardsUI.Length; i++)
            {
                // && binds tighter than ||, so each line is one quality's set of open slots,
                // filled from the top: quality 1 opens 5, quality 3 opens 3 to 5, quality 5 opens
                // 1 to 5. Slot 0 is in none of the sets, and any other quality value leaves every
                // slot locked. E.g. quality 3 with i = 2 falls to the locked branch.
                if(weaponParameters.quality == 1 && i == 5 ||
                   weaponParameters.quality == 2 && (i == 5 || i == 4) ||
                   weaponParameters.quality == 3 && (i == 5 || i == 4 || i == 3) ||
                   weaponParameters.quality == 4 && (i == 5 || i == 4 || i == 3 || i == 2) ||
                   weaponParameters.quality == 5 && (i == 1 || i == 2 || i == 3 || i == 4 || i == 5))
				{
                    lockedCardsUI[i].gameObject.SetActive(false);

                    // An open slot shows its card only when the weapon holds a non-null card with
                    // a non-empty id at that index.
                    if(weaponParameters.weaponCards.Length > i && weaponParameters.weaponCards[i] != null && weaponParameters.weaponCards[i].cardID.Length > 0)
					{
						cardsUI[i].cardData = weaponParameters.weaponCards[i];
                        cardsUI[i].gameObject.SetActive(true);
                        cardsUI[i].UpdateData();
					}
					else
					{
                        // An empty open slot is still bound and refreshed before being hidden, so
                        // it no longer carries a previous card's data.
                        cardsUI[i].cardData = weaponParameters.weaponCards[i];
                        cardsUI[i].UpdateData();
                        cardsUI[i].gameObject.SetActive(false);
					}
				}
				else
				{
                    cardsUI[i].gameObject.SetActive(false);
                    lockedCardsUI[i].gameObject.SetActive(true);
				}
			}

			// Callers run CheckCards before LoadCards, so these texts are built after the weapon
			// has rechecked its cards.
			weaponFightStatsText.text = weaponParameters.GetFightStatsText(false);
			weaponFightLabelsText.text = weaponParameters.GetFightStatsLabelsText(false);
			weaponFightPowerText.text = weaponParameters.powerLevel.ToString();

            cardsCollectionUI.currentWeaponParameters = weaponParameters;
        }

        /// <summary>
        /// Rechecks the weapon's cards without reloading either view.
        /// </summary>
        public void UpdateStats()
        {
            weaponParameters.CheckCards();
        }

        /// <summary>
        /// Places the card held by selectionCard into the given slot: the source card's object is
        /// hidden, the data is copied into both the slot view and the weapon, and the weapon entry
        /// is flagged cardInsertedInSlot so RemoveCard and CardSelected treat it as placed.
        /// </summary>
        public void CardDropped(int slot)
        {
            Debug.Log("DROP " + slot);
            selectionCard.cardFrom.gameObject.SetActive(false);

            // Copies the card data to NEW card
            cardsUI[slot].cardData.CopyData(selectionCard.card.cardData);
            // The slot's copy starts with zero duplicates, so the slot shows none even if the
            // source card had some.
            cardsUI[slot].cardData.dublicatesCount = 0;
			selectionCard.ShowCard(false);

			cardsUI[slot].gameObject.SetActive(true);
			cardsUI[slot].Dublicates(cardsUI[slot].cardData.dublicatesCount);
			cardsUI[slot].UpdateData();

			// Set the weapon parameters
			weaponParameters.weaponCards[slot].CopyData(selectionCard.card.cardData);
			weaponParameters.weaponCards[slot].cardInsertedInSlot = true;

            // CheckCards runs before the two reloads so both views rebuild from the rechecked
            // weapon.
            weaponParameters.CheckCards();

			LoadCards();
            cardsCollectionUI.LoadCards();

            buttonUIApplyObject.SetActive(true);
        }

        /// <summary>
        /// Auto-places a card in the first free, unlocked slot for its type: Deimos tries 3, 4, 5;
        /// Phobos tries 1, 2; Mars only 0. Nothing happens if none is free.
        /// </summary>
        public bool TryToDropCard(UIInventoryCard card)
        {
			// A slot counts as free only with an empty id and an inactive lock overlay, as set by
			// LoadCards. The card parameter only picks the type branch; the data copied in each
			// branch comes from selectionCard.card, through the same steps as CardDropped.
			if(card.cardData.type == ECardType.Deimos)
			{
				if(cardsUI[3].cardData.cardID.Equals(string.Empty) && !lockedCardsUI[3].gameObject.activeInHierarchy)
				{
                    // Copies the card data to NEW card
					cardsUI[3].cardData.CopyData(selectionCard.card.cardData);
					cardsUI[3].cardData.dublicatesCount = 0;
					selectionCard.ShowCard(false);

					cardsUI[3].gameObject.SetActive(true);
					cardsUI[3].Dublicates(cardsUI[3].cardData.dublicatesCount);
					cardsUI[3].UpdateData();

					// Set the weapon parameters
					weaponParameters.weaponCards[3].CopyData(selectionCard.card.cardData);
					weaponParameters.weaponCards[3].cardInsertedInSlot = true;

					weaponParameters.CheckCards();

					LoadCards();
					cardsCollectionUI.LoadCards();

					buttonUIApplyObject.SetActive(true);
				}
				else if(cardsUI[4].cardData.cardID.Equals(string.Empty) && !lockedCardsUI[4].gameObject.activeInHierarchy)
				{
                    // Copies the card data to NEW card
					cardsUI[4].cardData.CopyData(selectionCard.card.cardData);
					cardsUI[4].cardData.dublicatesCount = 0;
					selectionCard.ShowCard(false);

					cardsUI[4].gameObject.SetActive(true);
					cardsUI[4].Dublicates(cardsUI[4].cardData.dublicatesCount);
					cardsUI[4].UpdateData();

					// Set the weapon parameters
					weaponParameters.weaponCards[4].CopyData(selectionCard.card.cardData);
					weaponParameters.weaponCards[4].cardInsertedInSlot = true;

					weaponParameters.CheckCards();

					LoadCards();
					cardsCollectionUI.LoadCards();

					buttonUIApplyObject.SetActive(true);
				}
				else if(cardsUI[5].cardData.cardID.Equals(string.Empty) && !lockedCardsUI[5].gameObject.activeInHierarchy)
				{
                    // Copies the card data to NEW card
					cardsUI[5].cardData.CopyData(selectionCard.card.cardData);
					cardsUI[5].cardData.dublicatesCount = 0;
					selectionCard.ShowCard(false);

					cardsUI[5].gameObject.SetActive(true);
					cardsUI[5].Dublicates(cardsUI[5].cardData.dublicatesCount);
					cardsUI[5].UpdateData();

					// Set the weapon parameters
					weaponParameters.weaponCards[5].CopyData(selectionCard.card.cardData);
					weaponParameters.weaponCards[5].cardInsertedInSlot = true;

					weaponParameters.CheckCards();

					LoadCards();
					cardsCollectionUI.LoadCards();

					buttonUIApplyObject.SetActive(true);
				}
			}
			else if(card.cardData.type == ECardType.Phobos)
			{
				if(cardsUI[1].cardData.cardID.Equals(string.Empty) && !lockedCardsUI[1].gameObject.activeInHierarchy)
				{
                    // Copies the card data to NEW card
					cardsUI[1].cardData.CopyData(selectionCard.card.cardData);
					cardsUI[1].cardData.dublicatesCount = 0;
					selectionCard.ShowCard(false);

					cardsUI[1].gameObject.SetActive(true);
					cardsUI[1].Dublicates(cardsUI[1].cardData.dublicatesCount);
					cardsUI[1].UpdateData();

					// Set the weapon parameters
					weaponParameters.weaponCards[1].CopyData(selectionCard.card.cardData);
					weaponParameters.weaponCards[1].cardInsertedInSlot = true;

					weaponParameters.CheckCards();

					LoadCards();
					cardsCollectionUI.LoadCards();

					buttonUIApplyObject.SetActive(true);
				}
				else if(cardsUI[2].cardData.cardID.Equals(string.Empty) && !lockedCardsUI[2].gameObject.activeInHierarchy)
				{
                    // Copies the card data to NEW card
					cardsUI[2].cardData.CopyData(selectionCard.card.cardData);
					cardsUI[2].cardData.dublicatesCount = 0;
					selectionCard.ShowCard(false);

					cardsUI[2].gameObject.SetActive(true);
					cardsUI[2].Dublicates(cardsUI[2].cardData.dublicatesCount);
					cardsUI[2].UpdateData();

					// Set the weapon parameters
					weaponParameters.weaponCards[2].CopyData(selectionCard.card.cardData);
					weaponParameters.weaponCards[2].cardInsertedInSlot = true;

					weaponParameters.CheckCards();

					LoadCards();
					cardsCollectionUI.LoadCards();

					buttonUIApplyObject.SetActive(true);
				}
			}
			else if(card.cardData.type == ECardType.Mars)
			{
				if(cardsUI[0].cardData.cardID.Equals(string.Empty) && !lockedCardsUI[0].gameObject.activeInHierarchy)
				{
                    // Copies the card data to NEW card
					cardsUI[0].cardData.CopyData(selectionCard.card.cardData);
					cardsUI[0].cardData.dublicatesCount = 0;
					selectionCard.ShowCard(false);

					cardsUI[0].gameObject.SetActive(true);
					cardsUI[0].Dublicates(cardsUI[0].cardData.dublicatesCount);
					cardsUI[0].UpdateData();

					// Set the weapon parameters
					weaponParameters.weaponCards[0].CopyData(selectionCard.card.cardData);
					weaponParameters.weaponCards[0].cardInsertedInSlot = true;

					weaponParameters.CheckCards();

					LoadCards();
					cardsCollectionUI.LoadCards();

					buttonUIApplyObject.SetActive(true);
				}
			}

            return false;
        }

        /// <summary>
        /// Finds the slot by reference; only a card flagged cardInsertedInSlot clears the weapon's
        /// entry at that index, and the loop stops at that match. CheckCards and both reloads run
        /// even when nothing matched, so the views are refreshed either way.
        /// </summary>
        public void RemoveCard(UIInventoryCard card)
        {
            for(int i = 0; i < cardsUI.Length; i++)
            {
                if(cardsUI[i] == card)
                {
                    if(cardsUI[i].cardData.cardInsertedInSlot == true)
                    {
                        weaponParameters.weaponCards[i].Clear();

                        cardsUI[i].gameObject.SetActive(false);
                        cardsUI[i].UpdateData();

                        break;
                    }
                }
            }

            weaponParameters.CheckCards();

            LoadCards();
            cardsCollectionUI.LoadCards();
        }

        /// <summary>
        /// A placed card cannot be selected: it is deselected at once and the eject button keeps
        /// its state. Otherwise the card becomes currentlySelectedCard and every other slot is told
        /// to deselect, with the new card passed along.
        /// </summary>
        public void CardSelected(UIInventoryCard card)
        {
            if(card.cardData.cardInsertedInSlot == true)
            {
                card.DeselectCard(null);
                return;
            }
            
            currentlySelectedCard = card;
			buttonUIEjectObject.SetActive(true);

            foreach (var c in cardsUI)
            {
                if(c != card)
				{
                    c.DeselectCard(card);
				}
            }
        }

        /// <summary>
        /// A deselect of any card other than the tracked one is ignored, so it cannot hide the
        /// eject button for the current selection.
        /// </summary>
        public void CardDeSelected(UIInventoryCard card)
        {
            if(currentlySelectedCard == card)
            {
                currentlySelectedCard = null;
				buttonUIEjectObject.SetActive(false);
			}
		}
    }
}
