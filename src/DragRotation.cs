/*
 * Lets a UI drag spin rotateObject around the vertical axis through rotateAround, pausing an
 * automatic SimpleRotation while dragging and for rotationPause seconds after release.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class DragRotation : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
    public Transform rotateObject;
    public Transform rotateAround;
    public SimpleRotation pauseRotationSR;
    public float rotationPause = 2f;
    public void OnBeginDrag(PointerEventData pointerEventData)
    {

    }
    public void OnDrag(PointerEventData pointerEventData)
    {
        // The angle in degrees is the full drag length, so vertical movement also turns the
        // object. Rightward drags give a negative angle; any other drag, including a purely
        // vertical one, gives a positive angle.
        if (pointerEventData.delta.x > 0)
            rotateObject.RotateAround(rotateAround.position, Vector3.up, -pointerEventData.delta.magnitude);
        else
            rotateObject.RotateAround(rotateAround.position, Vector3.up, pointerEventData.delta.magnitude);

        if (pauseRotationSR)
        {
            pauseRotationSR.rotationEnabled = false;
        }
    }
    public void OnEndDrag(PointerEventData pointerEventData)
    {
        if (pauseRotationSR)
        {
            pauseRotationSR.DisableRotationFor(rotationPause);
        }
    }

}
