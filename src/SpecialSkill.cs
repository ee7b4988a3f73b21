/*
 * Base component for the enemy skills. It holds the shared animator, LivingForm, AI controller and
 * target references, tuning values for when a skill may be chosen, and three state flags that each
 * subclass's coroutine sets as it runs.
 */
using dalvinia;
using UnityEngine;

public class SpecialSkill : MonoBehaviour
{
    public bool useOnEnable;

    public bool skillStarted;

    public bool skillCompleted;

    public bool skillOnCooldown;
    public Animator animator;
    public LivingForm livingForm;
    public AI_StateController statesController;

    [Header(" ")] public Transform tagetTransform;

    [Header("Skill decision options")] public float distanceMax = 4;

    public float distanceMin;

    public float redislocateRangeMin = 10;
    public float redislocateRangeMax = 15;

    public bool isSwordAllowed;

    public bool useOn1hp;

    public int randomRange_Random = 10;

    public bool canUseWhileReloading = true;


    private void OnEnable()
    {
        skillStarted = false;
        skillCompleted = true;
        skillOnCooldown = false;
        if (useOnEnable)
        {
            UseEffect();
        }
    }

    // virtual function for derrived classes to override!
    public virtual void UseEffect()
    {
        // The default run finishes immediately, marking the skill both started and completed.
        skillStarted = true;
        skillCompleted = true;
    }
}
