/*
 * Holds a fixed set of card slots: RestartMarking clears the marked flag on each filled slot, and
 * IsInSlot reports whether any filled slot holds a card with the same cardID.
 */
using UnityEngine;

public class CardWeaponCollection : MonoBehaviour
{
    public InventoryCard[] cardSlot_Real;
    public CardCollection cardCollection;

    void Start()
    {
        
    }

    public void UpdateSavedToReal()
    {
    }

    public void RestartMarking()
    {
        for(int i=0;i<cardSlot_Real.Length;i++)
        {
            if(cardSlot_Real[i] != null)
                cardSlot_Real[i].isMarked = false;
        }
    }

    public bool IsInSlot(InventoryCard card, bool mark = false)
    {
        for(int i=0;i<cardSlot_Real.Length;i++)
        {
            // Null slots and a null card never match.
            if(cardSlot_Real[i] != null && card != null && card.cardID.Equals(cardSlot_Real[i].cardID))
            {
                return true;                
            }
        }

        return false;
    }
}
