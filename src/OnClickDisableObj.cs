/*
 * Hides its own GameObject when it receives an OnClick message.
 */
using UnityEngine;

public class OnClickDisableObj : UnityEngine.MonoBehaviour
{
    public OnClickDisableObj()
    {
    }

    private void OnClick()
    {
        gameObject.SetActive(false);
    }
}
