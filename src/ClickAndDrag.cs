/*
 * Pans the locally owned object across the X–Z plane while the main camera's InputToEvent reports
 * a drag, remembering where the drag began and easing toward that start point offset by the drag
 * vector.
 */
using UnityEngine;

public class ClickAndDrag : Photon.MonoBehaviour
{
    private Vector3 camOnPress;
    private bool following = false;
    private float factor = -0.1f;

    public ClickAndDrag()
    {
    }

    private void Update()
    {
        if (!photonView.isMine)
        {
            return;
        }

        InputToEvent raycastScript = Camera.main.GetComponent<InputToEvent>();
        if (raycastScript == null)
        {
            return;
        }

        if (!this.following)
        {
            if (raycastScript.Dragging)
            {
                this.camOnPress = transform.position;
                this.following = true;
            }
            else
            {
                return;
            }
        }
        else if (raycastScript.Dragging)
        {
            // With factor -0.1, a DragVector of (10, 20) gives a target of the start position plus
            // (1, 0, 2).
            Vector3 newPos = this.camOnPress - new Vector3(raycastScript.DragVector.x, 0, raycastScript.DragVector.y)*this.factor;
            transform.position = Vector3.Lerp(transform.position, newPos, Time.deltaTime*0.5f);
        }
        else
        {
            this.camOnPress = Vector3.zero;
            this.following = false;
        }
    }
}
