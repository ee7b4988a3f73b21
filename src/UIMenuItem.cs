/*
 * Menu button handlers that forward each click to the matching UIMenuSingleton method, skipping
 * the call when no singleton instance exists, and that fire animator triggers for an attention or
 * default state.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using TMPro;

public class UIMenuItem : MonoBehaviour
{
    Animator animator;
    // Start is called before the first frame update
    void Start()
    {
        animator = GetComponent<Animator>();
    }

    public void Show_Map()
    {
        if (UIMenuSingleton.instance)
            UIMenuSingleton.instance.Show_Map();
    }

    public void Show_FakeMenuButtonu()
    {
        if (UIMenuSingleton.instance)
            UIMenuSingleton.instance.Show_FakeMenuButtonu();
    } 

    public void Show_MainMenu()
    {
        // Unlike the other handlers, this one has no guard and reaches the main menu object
        // through PhotonGameManager directly.
        dalvinia.PhotonGameManager.instance.mainMenu.SetActive( true );
    }

    public void Show_CharacterCustomisation()
    {
        if (UIMenuSingleton.instance)
            UIMenuSingleton.instance.Show_CharacterCustomisation();
    }

    public void Show_Friends()
    {
        if (UIMenuSingleton.instance)
            UIMenuSingleton.instance.Show_Friends();
    }

    public void Show_Modification()
    {
        if (UIMenuSingleton.instance)
            UIMenuSingleton.instance.Show_Modification();
    }

    public void Show_Inventory()
    {
        if (UIMenuSingleton.instance)
            UIMenuSingleton.instance.Show_Inventory();
    }

    public void Show_Cards()
    {
        if (UIMenuSingleton.instance)
            UIMenuSingleton.instance.Show_Cards();
    }

    public void AnimateAttention()
    {
        // GetComponent in Start returns null when the object has no Animator, so both trigger
        // methods do nothing in that case.
        if (animator)
        {
            animator.SetTrigger("attention");
        }
    }

    public void AnimateDefault()
    {
        if (animator)
        {
            animator.SetTrigger("default");
        }
    }
}
