/*
 * Builds the scrolling list of inventory cards for a card library screen. Every load clears the
 * viewport, then walks cardsCollection and creates one UIInventoryCard for each card that passes
 * the type, weapon and text filters. The card must also not be marked in the current weapon's
 * slots, must not be used by more other weapons than it has duplicates, and must have item data.
 * Each new cell is wired to the shared selection preview, to the fusion panel and to the
 * double-tap handler, which offers the card to cardWeaponCollection. The filter buttons and the
 * text field change the settings and reload.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using PlayFab;
using PlayFab.Json;
using PlayFab.ClientModels;
using System.Linq;

namespace dalvinia
{
    using Catalog = PlayFab.ClientModels.CatalogItem;
    using StoreItem = PlayFab.ClientModels.StoreItem;

    public class UICardCollection : MonoBehaviour
    {
        public CardWeaponCollection weaponCards;
        public bool useWeaponFilter = false;
        public ECardWeaponType weaponFilter;
        public bool useTypeFilter;
        public ECardType typeFilter;
        public InputField inputTextFilter;
        public string textFilter = "";
        public UIInventoryCard cardUIPrefab;
        public CardCollection cardsCollection;
        public Dropdown sortingDropdown;
        public Transform viewportContent;

        UIInventoryCard[] cardsUI;

        public UICardSelection selectionCard;
        public char[] sortingByChar;

        public bool cardsCouldBeSelected;
        public UICardFusionCollection fusionCollection;

        public bool cardsCouldBeDropSwapped = true;

        public UICardWeaponCollection cardWeaponCollection;

        public WeaponParameters currentWeaponParameters;

        void Start()
        {
            // Resets the scroll content to its origin once, when the component starts; later
            // reloads keep the current position.
            viewportContent.GetComponent<RectTransform>().localPosition = new Vector3(0, 0, 0);
        }
        void OnEnable()
        {
            LoadCards();
        }

        public void LoadCards()
        {
            if (viewportContent.transform.childCount > 0)
            {
                // Each child is detached before Destroy because Destroy only takes effect at the
                // end of the frame. Without SetParent(null), childCount would not fall and this
                // loop would never end.
                while (viewportContent.transform.childCount > 0)
                {
                    Transform transformChild = viewportContent.transform.GetChild(0);
                    transformChild.SetParent(null);
                    Destroy(transformChild.gameObject);
                }
            }

            if (cardsCollection != null && cardUIPrefab != null && viewportContent != null)
            {
                // The array is sized to the full collection so that cardsUI[i] lines up with
                // cards[i]; entries for filtered-out cards stay null.
                cardsUI = new UIInventoryCard[cardsCollection.cards.Count];
                CreateCells();
            }
            else
            {
                Debug.LogError("UICardCollection has null properties : " + name);
            }
        }

        /// <summary>
        /// Counts how many of the other equipped weapons hold this card: primary, secondary and
        /// melee, skipping currentWeaponParameters and unset slots, for a result from 0 to 3. mark
        /// is passed on to each CheckIfCardIsInSlot. With no PlayerInventoryRoom it returns 0.
        /// </summary>
        int CheckIfCardInOtherActiveWeapon(InventoryCard card, bool mark = false)
        {
            int val = 0;
            if (!PlayerInventoryRoom.instance)
            {
                return val;
            }
            if (PlayerInventoryRoom.instance.weaponParametersPrimary != null &&
                PlayerInventoryRoom.instance.weaponParametersPrimary != currentWeaponParameters && PlayerInventoryRoom.instance.weaponParametersPrimary.CheckIfCardIsInSlot(card, mark))
            {
                Debug.Log("SAME in primary: " + card.cardID);
                val++;
            }
            if (PlayerInventoryRoom.instance.weaponParametersSecondary != null &&
                PlayerInventoryRoom.instance.weaponParametersSecondary != currentWeaponParameters && PlayerInventoryRoom.instance.weaponParametersSecondary.CheckIfCardIsInSlot(card, mark))
            {
                Debug.Log("SAME in secondary: " + card.cardID);
                val++;
            }
            if (PlayerInventoryRoom.instance.weaponParametersMelee != null &&
                PlayerInventoryRoom.instance.weaponParametersMelee != currentWeaponParameters && PlayerInventoryRoom.instance.weaponParametersMelee.CheckIfCardIsInSlot(card, mark))
            {
                Debug.Log("SAME in melee: " + card.cardID);
                val++;
            }
            return val;
        }

        void CreateCells()
        {
            // The current weapon's card slots are handed to weaponCards and its marks are reset
            // before the loop, so the IsInSlot marking below starts fresh for this load;
            // currentWeaponParameters must be set whenever weaponCards is.
            if (weaponCards)
            {
                weaponCards.cardSlot_Real = currentWeaponParameters.weaponCards;
            }
            if (weaponCards)
            {
                weaponCards.RestartMarking();
            }
            if (cardsCollection != null && cardUIPrefab != null && viewportContent != null)
            {
                int cardsCount = cardsCollection.cards.Count;

                for (int i = 0; i < cardsCount; i++)
                {
                    // Each filter passes everything when switched off. The text filter also passes
                    // when no input field is linked or its text is empty. Otherwise it matches a
                    // case-insensitive substring of the name or description, e.g. "fire" matches
                    // "Firestorm".
                    if (!useTypeFilter || (useTypeFilter && cardsCollection.cards[i].type == typeFilter))
                    {
                        if (!useWeaponFilter || (useWeaponFilter && cardsCollection.cards[i].weaponType == weaponFilter))
                        {
                            if (!inputTextFilter ||
                                (inputTextFilter
                                && (inputTextFilter.text.Length == 0
                                || cardsCollection.cards[i].cardName.ToLower().Contains(inputTextFilter.text.ToLower())
                                || cardsCollection.cards[i].cardDescription.ToLower().Contains(inputTextFilter.text.ToLower()))))
                            {
                                // Because && binds tighter than ||, a missing weaponCards lets the
                                // card through without the other-weapon count. Otherwise the card
                                // must not be marked in this weapon's slots, and its count in
                                // other weapons must not exceed dublicatesCount. A card with one
                                // duplicate used by one other weapon shows (1 ≤ 1); used by two,
                                // it does not (2 > 1). It also needs non-empty item data.
                                if (!weaponCards || (weaponCards && !weaponCards.IsInSlot(cardsCollection.cards[i], true))
                                    && (CheckIfCardInOtherActiveWeapon(cardsCollection.cards[i], true) <= cardsCollection.cards[i].dublicatesCount))
                                    if (cardsCollection.cards[i].itemData != null && cardsCollection.cards[i].itemData.Length > 0)
                                    {
                                        cardsUI[i] = Instantiate<UIInventoryCard>(cardUIPrefab, viewportContent);
                                        cardsUI[i].cardData = cardsCollection.cards[i];
                                        cardsUI[i].nameText.text = cardsCollection.cards[i].cardName;
                                        cardsUI[i].descriptionText.text = cardsCollection.cards[i].cardDescription;
                                        cardsUI[i].UpdateData();
                                        cardsUI[i].selectionCard = selectionCard;
                                        cardsUI[i].cardFusionCollection = fusionCollection;
                                        cardsUI[i].Dublicates(cardsUI[i].cardData.dublicatesCount);
                                        cardsUI[i].dropAllowed = cardsCouldBeDropSwapped;
                                        UICardClickEvents cce = cardsUI[i].GetComponent<UICardClickEvents>();
                                        if (cce)
                                        {
                                            cce.couldBeSelected = cardsCouldBeSelected;
                                            // Library cells get double-tap detection both on the
                                            // click component and on the card, with
                                            // ejectOnDoubleTap off, and the card's double-tap
                                            // event is routed to DoubleTapOnCardInLibrary.
                                            cce.doubleTapEvent = true;
                                            cardsUI[i].doubleTapEvent = true;
                                            cardsUI[i].ejectOnDoubleTap = false;
                                            cardsUI[i].cardDoubleTapEvent.AddListener(DoubleTapOnCardInLibrary);
                                            // Fusion listeners attach only when a fusion panel is
                                            // linked, so that toggling selection adds cards to it
                                            // or removes them.
                                            if (fusionCollection)
                                                cce.cardSelectEvent.AddListener(fusionCollection.CardSelected);
                                            if (fusionCollection)
                                                cce.cardDeselectEvent.AddListener(fusionCollection.CardDeselected);
                                        }
                                    }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Acts only when a weapon collection is linked: the selection preview is filled with this
        /// card and shown, then the card is offered to the weapon's slots through TryToDropCard.
        /// </summary>
        public void DoubleTapOnCardInLibrary(UIInventoryCard card)
        {
            if (cardWeaponCollection)
            {
                if (card.selectionCard) card.selectionCard.UpdateCard(card.cardData, card);
                if (card.selectionCard) card.selectionCard.ShowCard();
                if (cardWeaponCollection.TryToDropCard(card))
                {
                    Debug.Log("succeed");
                }
            }
        }

        /// <summary>
        /// Clears only the type filter; the weapon and text filters stay as they are.
        /// </summary>
        public void NoFilter()
        {
            useTypeFilter = false;
            LoadCards();
        }
        public void SetFilterDeimos()
        {
            typeFilter = ECardType.Deimos;
            useTypeFilter = true;
            LoadCards();
        }

        public void SetFilterPhobos()
        {
            typeFilter = ECardType.Phobos;
            useTypeFilter = true;
            LoadCards();
        }

        public void SetFilterMars()
        {
            typeFilter = ECardType.Mars;
            useTypeFilter = true;
            LoadCards();
        }

        public void TextFilterValueChanged()
        {
            LoadCards();
        }

        public void SortModeChanged()
        {
        }
    }
}
