/*
 * Turns pointer presses on an inventory card into card events. Each press raises the click event,
 * toggles selection when that is allowed, and detects double taps from the time between presses.
 * The release does not come from OnPointerUp: the press registers TouchEnded for its pointer id,
 * and TouchHelper calls it once when it drops that id, which tells the card the pointer is up.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using System;
using TMPro;
using UnityEngine.UI;

namespace dalvinia
{
    [Serializable]
    public class MyCardEvent : UnityEvent<UIInventoryCard>
    { }

    public class UICardClickEvents : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
    {
        public bool endDragEvent;
        public bool doubleTapEvent;
        public float doubleTapSpeed = 0.2f;
        private UIInventoryCard card;
        private bool exit = true;
        private bool started = false;
        private float lastTapTime = 0;

        public MyCardEvent cardClickEvent;
        public MyCardEvent cardSelectEvent;
        public MyCardEvent cardDeselectEvent;

        public bool couldBeSelected = false;
        public bool isSelected = false;


        void Start()
        {
            card = GetComponent<UIInventoryCard>();
        }

        public void OnPointerDown(PointerEventData eventData)
        {
            // TouchHelper skips a delegate that is already registered for this id, so repeated
            // presses do not stack calls; TouchHelper.instance must exist by now.
            TouchHelper.instance.callback_forWhenTouchEnded(TouchEnded, eventData.pointerId);

            exit = false;
            started = true;
            if (card)
            {
                card.PointerDown();
            }
            cardClickEvent.Invoke(card);
            // Each press flips isSelected and fires the select or deselect event to match.
            if (couldBeSelected)
            {
                if (!isSelected)
                {
                    cardSelectEvent.Invoke(card);
                    isSelected = true;
                }
                else
                {
                    cardDeselectEvent.Invoke(card);
                    isSelected = false;
                }
            }
            if (doubleTapEvent)
            {
                // Example: presses at 4.00 s and 4.15 s with doubleTapSpeed 0.2 give 0.15 ≤ 0.2,
                // which counts as a double tap; the time is then stored for the next press.
                if (Time.time - lastTapTime <= doubleTapSpeed)
                {
                    if (card)
                        card.DoubleTap();
                }
                lastTapTime = Time.time;
            }
        }

        void TouchEnded(TouchInfo touchInfo)
        {
            started = false;

            if (card)
            {
                card.PointerUp();
            }
        }
        public void OnPointerUp(PointerEventData eventData)
        {
        }

        public void OnPointerExit(PointerEventData eventData)
        {
            exit = true;
        }
    }
}
