using UnityEngine;
using TMPro;

namespace dalvinia
{
    /// <summary>
    /// One card cell: shows cardData's name and description, and how many copies the player has.
    /// A press starts the drag preview in selectionCard when dropping is allowed and follows the
    /// selection of its UICardClickEvents (one copy on select); SelectCard sets how many copies
    /// are taken, DeselectCard drops the selection. A double tap raises cardDoubleTapEvent when
    /// doubleTapEvent is on, and with ejectOnDoubleTap takes the card out of its weapon slot.
    /// </summary>
    public class UIInventoryCard : MonoBehaviour
    {
        public InventoryCard cardData;
        public TextMeshProUGUI nameText;
        public TextMeshProUGUI descriptionText;
        public TextMeshProUGUI dublicatesText;
        public GameObject selectionImage;

        public UICardSelection selectionCard;
        public UICardFusionCollection cardFusionCollection;

        public bool dropAllowed;
        public bool doubleTapEvent;
        public bool ejectOnDoubleTap = true;
        public MyCardEvent cardDoubleTapEvent;

        private bool selected;
        public int selectedCount;

        void Start()
        {
            if (!selected && selectionImage)
            {
                selectionImage.SetActive(false);
            }
        }

        /// <summary>
        /// Shows cardData. Call it after cardData is assigned or changed.
        /// </summary>
        public void UpdateData()
        {
            if (cardData == null)
            {
                return;
            }
            if (cardData.jsonData != null)
            {
                cardData.LoadTranslation();
            }
            if (nameText)
            {
                nameText.text = cardData.cardName;
            }
            if (descriptionText)
            {
                descriptionText.text = cardData.cardDescription;
            }
        }

        /// <summary>
        /// count is the number of extra copies; the text shows the total, e.g. 2 gives "x3", and
        /// is hidden when there are none.
        /// </summary>
        public void Dublicates(int count)
        {
            if (!dublicatesText)
            {
                return;
            }
            dublicatesText.gameObject.SetActive(count > 0);
            dublicatesText.text = "x" + (count + 1);
        }

        /// <summary>
        /// Runs before UICardClickEvents toggles its own selection, so the new state is the
        /// opposite of its isSelected.
        /// </summary>
        public void PointerDown()
        {
            if (dropAllowed && selectionCard)
            {
                selectionCard.UpdateCard(cardData, this);
                selectionCard.ShowCard(true);
            }

            UICardClickEvents clickEvents = GetComponent<UICardClickEvents>();
            if (clickEvents && clickEvents.couldBeSelected)
            {
                if (!clickEvents.isSelected)
                {
                    SelectCard(this, 1);
                }
                else
                {
                    ClearSelection();
                }
            }
        }

        public void PointerUp()
        {
            if (dropAllowed && selectionCard && selectionCard.cardFrom == this)
            {
                selectionCard.ShowCard(false);
            }
        }

        public void DoubleTap()
        {
            if (doubleTapEvent)
            {
                cardDoubleTapEvent.Invoke(this);
            }

            if (ejectOnDoubleTap)
            {
                for (Transform t = transform; t; t = t.parent)
                {
                    UICardWeaponCollection weaponCollection = t.GetComponent<UICardWeaponCollection>();
                    if (weaponCollection)
                    {
                        weaponCollection.RemoveCard(this);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Marks this card selected with count copies taken.
        /// </summary>
        public void SelectCard(UIInventoryCard card, int count)
        {
            if (card != this)
            {
                return;
            }
            selected = true;
            selectedCount = count;
            if (selectionImage)
            {
                selectionImage.SetActive(true);
            }
        }

        /// <summary>
        /// Clears the selection; by is the card that took it over (null when none did). Nothing is
        /// reported, and the click events start again from unselected.
        /// </summary>
        public void DeselectCard(UIInventoryCard by)
        {
            if (by == this)
            {
                return;
            }
            ClearSelection();
            UICardClickEvents clickEvents = GetComponent<UICardClickEvents>();
            if (clickEvents)
            {
                clickEvents.isSelected = false;
            }
        }

        void ClearSelection()
        {
            selected = false;
            selectedCount = 0;
            if (selectionImage)
            {
                selectionImage.SetActive(false);
            }
        }
    }
}
