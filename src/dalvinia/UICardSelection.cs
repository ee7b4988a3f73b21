/*
 * Floating card preview that follows the mouse every frame. UpdateCard binds the card data and
 * remembers which list cell it came from, and ShowCard toggles the preview.
 */
using UnityEngine;

namespace dalvinia
{
    public class UICardSelection : MonoBehaviour
    {
        RectTransform rect;
        public UIInventoryCard cardFrom;
        public UIInventoryCard card;
        float shiftX;
        float shiftY;
        public int shift = 32;

        void Awake()
        {
            rect = GetComponent<RectTransform>();
        }

        public void ShowCard(bool show = true)
        {
            if (card.gameObject)
            {
                card.gameObject.SetActive(show);
            }
        }

        public void UpdateCard(InventoryCard cardData, UIInventoryCard from)
        {
            cardFrom = from;
            card.cardData = cardData;
            card.UpdateData();
        }

        public void Update()
        {
            MoveToMouse();
        }

        public void MoveToMouse()
        {
            // Offsets the preview toward the screen's horizontal centre and keeps its y between
            // 125 and Screen.height − 125. With a height of 1080, mouse y 1000 gives shiftY −45
            // and a final y of 955; mouse y 50 gives shiftY 75 and a final y of 125.
            if (Input.mousePosition.x < Screen.width / 2f)
            {
                shiftX = shift;
            }
            else if (Input.mousePosition.x >= Screen.width / 2f)
            {
                shiftX = -shift;
            }
            if (Input.mousePosition.y < 125f)
            {
                shiftY = 125f - Input.mousePosition.y;
            }
            else if (Input.mousePosition.y >= Screen.height - 125f)
            {
                shiftY = -125f - (Input.mousePosition.y - Screen.height);
            }
            else
            {
                shiftY = 0f;
            }
            rect.transform.position = new Vector3(Input.mousePosition.x + shiftX, Input.mousePosition.y + shiftY, 0f);
        }
    }
}
