/*
 * Turns pointer presses on an inventory cell into item actions: each press registers a touch-end
 * callback with TouchHelper, toggles the cell's own selection and fires the configured
 * UnityEvents. When couldBeSelected is set, presses alternate between the select and deselect
 * events using isSelected, which is tracked separately from the cell's selected flag.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;

namespace dalvinia
{
    [System.Serializable]
    public class MyItemEvent : UnityEvent<UIInventoryItem>
    {
    }

    public class UIItemClickEvents : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IPointerExitHandler
    {
        public float doubleTapSpeed = 0.2f;
        public bool endDragEvent;
        public bool doubleTapEvent;

        public MyItemEvent itemClickEvent;
        public MyItemEvent itemSelectEvent;
        public MyItemEvent itemDeselectEvent;

        private UIInventoryItem item;
        private bool exit = true;
        private bool started = false;
        private float lastTapTime = 0f;

        public bool couldBeSelected = false;
        public bool isSelected;

        void Start()
        {
            item = GetComponent<UIInventoryItem>();
        }


        public void OnPointerDown(PointerEventData eventData)
        {
            // Registers TouchEnded to run when this pointer's touch ends, which is where the
            // cell's PointerUp is called.
            TouchHelper.instance.callback_forWhenTouchEnded(TouchEnded, eventData.pointerId);
            exit = false;
            started = true;
            item.PointerDown();

            itemClickEvent.Invoke(item);
            if(couldBeSelected)
            {
                if (isSelected == false)
                {
                    itemSelectEvent.Invoke(item);
                    isSelected = true;
                }
                else
                {
                    itemDeselectEvent.Invoke(item);
                    isSelected = false;
                }
            }

            if(doubleTapEvent)
            {
               // Two presses count as a double tap when the second comes within doubleTapSpeed
               // seconds, e.g. presses at 1.00 and 1.15 are 0.15 apart, within the default 0.2.
               if(Time.time - lastTapTime <= doubleTapSpeed)
                {
                    item.DoubleTap();
                }
               lastTapTime = Time.time;
            }
        }

        void TouchEnded(TouchInfo touchInfo)
        {
            started = false;
            item.PointerUp();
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
