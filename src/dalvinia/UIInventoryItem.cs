/*
 * One cell of an inventory grid: UpdateData copies an InventoryItem's name, icon, level, quality
 * and count into the cell's UI elements and tints the background by quality, while PointerDown,
 * Select and Deselect toggle its highlight. With report set, selection changes are passed to the
 * owning UIItemCollection, which keeps the list of selected cells and may deselect this cell when
 * another is chosen. The selected field records the cell's current state between taps.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace dalvinia
{
    public class UIInventoryItem : MonoBehaviour
    {
        public GameObject selectionImage;
        public Image backgroundImage;
        public Image iconImage;
        public TextMeshProUGUI nameText;
        public TextMeshProUGUI levelText; // item_level
        public TextMeshProUGUI qualityText; // item_quality
        public TextMeshProUGUI countText;

        public InventoryItem data;
        public UIItemCollection uiItemCollection;
        public bool selected;

        public Color quality0Color;
        public Color quality1Color;
        public Color quality2Color;
        public Color quality3Color;

        // Start is called before the first frame update
        void Start()
        {
            // Starts unhighlighted without reporting, so creating a cell never alters the
            // collection's selection list.
            Deselect();

        }

        public void UpdateData()
        {
            data.LoadTranslation();
            this.nameText.text = data.itemName;
            if (data.sprite != null)
            {
                iconImage.sprite = data.sprite;
            }
            else
            {
                iconImage.gameObject.SetActive(false);
            }

            if (levelText)
            {
                levelText.text = data.item_level.ToString();
                // Level is hidden for resource, card and lootbox items; count is shown only for
                // resources.
                if (data.itemType == EInventoryItemType.resource || data.itemType == EInventoryItemType.card || data.itemType == EInventoryItemType.lootbox)
                {
                    levelText.gameObject.SetActive(false);
                } else
                {
                    levelText.gameObject.SetActive(true);
                }
                
            }
            // Only resources show a count, prefixed with x, e.g. an itemCount of 5 becomes x5.
            if(countText && data.itemType == EInventoryItemType.resource)
            {
                countText.gameObject.SetActive(true);
                countText.text = "x"+data.itemCount.ToString();
            } else if(countText)
            {
                countText.gameObject.SetActive(false);
            }
            if (qualityText)
            {
                qualityText.text = data.item_quality.ToString();
                // Quality stays visible for cards even though their level is hidden.
                if (data.itemType == EInventoryItemType.resource || data.itemType == EInventoryItemType.lootbox)
                {
                    qualityText.gameObject.SetActive(false);
                } else
                {
                    qualityText.gameObject.SetActive(true);
                }
                
            }
            if (backgroundImage)
            {
                // Quality bands 0, 1 to 3, 4 to 5 and 6 map to the four colours; any other value,
                // such as 7 or -1, leaves the colour as it was.
                if (data.item_quality == 0)
                {
                    backgroundImage.color = quality0Color;
                } else if(data.item_quality > 0 && data.item_quality < 4)
                {
                    backgroundImage.color = quality1Color;
                } else if(data.item_quality > 3 && data.item_quality < 6)
                {
                    backgroundImage.color = quality2Color;
                } else if(data.item_quality == 6)
                {
                    backgroundImage.color = quality3Color;
                }
            }
        }

        public void PointerDown()
        {
            // Select does not set selected itself, so it is set here; Deselect clears it on its
            // own, which lets the collection reset a cell it deselects in single-selection mode.
            if (!selected)
            {
                selected = true;
                Select(true);
            }
            else
            {
                selected = false;
                Deselect(true);
            }
        }

        public void PointerUp()
        {
        }

        public void DoubleTap()
        {
        }

        public void Select(bool report = false)
        {
            if (selectionImage)
            {
                selectionImage.SetActive(true);
            }

            // Reporting is opt-in so that programmatic calls, such as the collection deselecting
            // the previous cell, do not call back into the collection.
            if (uiItemCollection && report)
            {
                uiItemCollection.SelectedItem(this);
            }

        }

        public void Deselect(bool report = false)
        {
            selected = false;
            if (selectionImage)
            {
                selectionImage.SetActive(false);
            }

            if (uiItemCollection && report)
            {
                uiItemCollection.DeselectedItem(this);
            }

        }
    }
}
