/*
 * Runs a loot box that can be opened a limited number of times, switching between an active object
 * and a spent object while it plays. OpenBox notifies the delegate and UsageTrigger does not; both
 * start the same opening coroutine, guarded by the used and playing flags. After the wait the box
 * may destroy itself by chance instead of raising its opened event. A damage report at zero health
 * also locks it as spent.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Audio;
using dalvinia;
public class LootBoxObject : MonoBehaviour {

    public delegate void MyDestructionDelegate(LootBoxObject in_Destructable);
    public MyDestructionDelegate usageDelegate;
    public UnityEvent eventOnOpening;
    public UnityEvent eventOnOpened;
    public GameObject ObjectToEnable;
    public GameObject ObjectToDisable;
    public float activeStateTime = 2;
    public int tries = 1;
    bool used;
    public Animator boxAnimator;
    bool playing = false;
    public float selfDamageChance;
    public LivingForm livingForm;
    public void UsageTrigger()
    {
        if (used || playing || !gameObject.activeInHierarchy)
        {
            return;
        }
        StartCoroutine(OpeningEnumerator());
    }
    public void OpenBox()
    {
        if (used || playing || !gameObject.activeInHierarchy)
        {
            return;
        }
        if (usageDelegate != null)
        {
            usageDelegate(this);
        }
        StartCoroutine(OpeningEnumerator());

    }

    public void TakenDamage(float dmg, LivingForm in_livingForm)
    {
        if (livingForm && livingForm.health <= 0f)
        {
            ObjectToEnable.SetActive(false);
            ObjectToDisable.SetActive(true);
            livingForm.health = 0;
            livingForm.shields = 0;
            tries = 0;
            used = true;
        }
    }
    IEnumerator OpeningEnumerator()
    {
        playing = true;
        // Each opening uses one try: with tries = 2 the first leaves 1 and keeps the box usable,
        // and the second reaches 0 and marks it used.
        tries--;
        if (tries <= 0)
        {
            used = true;
        }
        eventOnOpening.Invoke();
        ObjectToEnable.SetActive(true);
        ObjectToDisable.SetActive(false);
        if (boxAnimator)
        {
            boxAnimator.SetTrigger("Processing");
        }
        yield return new WaitForSeconds(activeStateTime);
        // Random.Range with ints returns 0 to 99, so selfDamageChance is a percentage: 25 lets 25
        // of the 100 values through.
        if (livingForm && selfDamageChance > 0 && Random.Range(0, 100) < selfDamageChance)
        {
            ObjectToEnable.SetActive(false);
            ObjectToDisable.SetActive(true);
            livingForm.health = 0;
            livingForm.shields = 0;
            livingForm.TakeDamage(100, livingForm, 0, 0);
        }
        else
        {
            eventOnOpened.Invoke();
            if (used)
            {
                ObjectToEnable.SetActive(false);
                ObjectToDisable.SetActive(true);
            }
            else
            {
                ObjectToEnable.SetActive(false);
                ObjectToEnable.SetActive(true);
            }
        }
        playing = false;
    }
}
