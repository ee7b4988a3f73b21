using UnityEngine;
using UnityEngine.EventSystems;

namespace dalvinia
{
    /// <summary>
    /// A drop target for one weapon card slot; slotId identifies the slot to the owning collection.
    /// </summary>
    public class UICardSlot : MonoBehaviour, IDropHandler, IDragHandler
    {

        public UICardWeaponCollection cardWeaponCollection;
        public int slotId;

        public ECardType type;

        public void OnDrag(PointerEventData eventData)
        {
            Debug.Log("drag");
        }

        public void OnDrop(PointerEventData eventData)
        {
            Debug.Log("Drop");
            // Only a card of the slot's type goes in, and only while the slot is unlocked.
            if (cardWeaponCollection.selectionCard.card.cardData.type == type && !cardWeaponCollection.lockedCardsUI[slotId].activeInHierarchy)
                cardWeaponCollection.CardDropped(slotId);
        }
    }
}
