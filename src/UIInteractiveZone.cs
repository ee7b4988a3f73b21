/*
 * Shows an icon while a collider tagged "Player" is inside this object's trigger, and hides it on
 * exit or whenever the component is enabled; Use raises the configured event and then opens the
 * optional UI object.
 */
using UnityEngine;
using TMPro;
using UnityEngine.Events;
using UnityEngine.UI;

public class UIInteractiveZone : MonoBehaviour
{
    public GameObject iconObject;
    public GameObject uiObject;
    public UnityEvent onClickEvent;

    void OnEnable()
    {
        iconObject.SetActive(false);
    }

    void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            iconObject.SetActive(true);
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            iconObject.SetActive(false);
        }
    }

    public void Use()
    {
        onClickEvent.Invoke();
        if (uiObject)
            uiObject.SetActive(true);
    }
}
