/*
 * Keeps one global instance; a later duplicate removes only this component, not its GameObject.
 */
using UnityEngine;




public class TranslationsManager : MonoBehaviour
{
    public static TranslationsManager instance;

    public TranslationsCards cards;
    public TranslationsCards items;

    void Awake()
    {
        if (instance)
        {
            Destroy(this);
            return;
        }
        instance = this;
    }
}
