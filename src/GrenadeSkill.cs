/*
 * Lets an AI character throw a grenade at its chase target. UseEffect detaches this skill object
 * and moves it onto the target, so the warning marker and the blast centre sit there, and it
 * parents the grenade model to the hand. EffectSequesnce plays the throw and flies the grenade in
 * an arc to the marker through MoveGrenade. It then plays the explosion sound and deals damage in
 * pulses, and after a randomised cooldown it returns the skill to its saved parent. OnEnable
 * rescales damage and starts a random initial cooldown, while OnDisable hides the visuals and puts
 * the grenade back under this object.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using dalvinia;
using UnityEngine;

public class GrenadeSkill : SpecialSkill
{
    // number of damage pulses the effect does.
    private int pulsesDone;

    public int pulses = 1;

    // the time to wait till the attack effect appers.
    public float effectTimeInitial1 = 0.1f;

    // the time to wait till the attack effect appers.
    public float effectTimeInitial2 = 0.1f;

    // duration of the effect
    public float effectTimePulse = 1f;

    // the cooldown after use
    public float effectCooldown = 3;

    public float damageBase;
    [HideInInspector] public float damage;

    public EEffectAffectGroup affectGroup;
    public GameObject grenadeObject;
    public GameObject grenadeTrail;
    public GameObject effectObject;
    public GameObject warningObject;
    public LayerMask affectMask;
    /// <summary>
    /// Parent to return to after a throw, because UseEffect detaches the skill so it can stand at
    /// the target's position.
    /// </summary>
    private Transform savedParent;

    // affect range.
    public float affectRange = 15f;


    [FMODUnity.EventRef]
    public string FMODEvent_Explode;

    private FMOD.Studio.EventInstance eventInstance_Explode;

    [FMODUnity.EventRef]
    public string FMODEvent_Prepare;

    private FMOD.Studio.EventInstance eventInstance_Prepare;


    void Awake()
    {
        savedParent = transform.parent;

        damage = damageBase;
    }

    private void Start()
    {
        eventInstance_Explode = FMODUnity.RuntimeManager.CreateInstance(FMODEvent_Explode);

        eventInstance_Prepare = FMODUnity.RuntimeManager.CreateInstance(FMODEvent_Prepare);   
    }

    // overriden virtual function from parent script, SpecialSkill.
    public override void UseEffect()
    {
        savedParent = transform.parent;
        transform.parent = null;

        if (statesController.chaseTarget)
        {
            statesController.gameObject.transform.LookAt(statesController.chaseTarget.position);


            transform.position = statesController.chaseTarget.position;

            grenadeObject.SetActive(true);
            grenadeObject.transform.parent = statesController.weapons.mainHandWeaponTransform.parent;
            grenadeObject.transform.localPosition = Vector3.zero;
        }
      

        // Stopping every coroutine first cancels any earlier throw and the random initial
        // cooldown, so only one sequence drives the flags.
        StopAllCoroutines();
        StartCoroutine(EffectSequesnce());
    }

    private void OnEnable()
    {
        if (GameRoomManager.instance.levelGenerator && PhotonGameManager.instance)
        {
            damage = damageBase +
                     damageBase * (GameRoomManager.instance.levelGenerator.levelPower - 1) *
                     PhotonGameManager.instance.parameters.powerLevelDemodificatorForWeapons;
        }
        else
        {
            damage = damageBase;
        }

        transform.parent = savedParent;

        skillStarted = false;
        skillCompleted = true;
        skillOnCooldown = false;

        // The coroutine runs up to its first yield immediately, so skillOnCooldown is already true
        // again when OnEnable returns. This keeps a freshly enabled character from throwing at
        // once.
        StartCoroutine(RandomInitialCooldown());
    }

    public IEnumerator RandomInitialCooldown()
    {
        skillOnCooldown = true;
        // Both bounds are floats, so the wait falls anywhere from 1 to effectCooldown + 5 seconds,
        // which is 1 to 8 with the default cooldown of 3.
        yield return new WaitForSeconds(UnityEngine.Random.Range(1, effectCooldown + 5));
        skillOnCooldown = false;
    }

    private void OnDisable()
    {
        warningObject.SetActive(false);
        effectObject.SetActive(false);

        skillCompleted = true;
        skillOnCooldown = false;
        skillStarted = false;

        if (statesController)
        {
            statesController.weapons.CurrentWeaponModelSetActive(true);
        }

        grenadeObject.SetActive(false);
        grenadeTrail.SetActive(false);

        // Returning the grenade under this object undoes the hand parenting set in UseEffect.
        grenadeObject.transform.parent = transform;
    }

    public IEnumerator MoveGrenade()
    {
        grenadeTrail.SetActive(true);

        grenadeObject.SetActive(true);

        float time = 0;

        Transform grenadeTr = grenadeObject.transform;
        Vector3 savedPos = grenadeTr.position;

        float timeForEffect = effectTimeInitial2;

        while (time < timeForEffect)
        {
            // Moves the grenade linearly from its start point to the warning marker, plus a sine
            // arc peaking 5 units high halfway. At time / timeForEffect = 0.5 it is 5 units above
            // the midpoint, and near 0 and 1 it stays close to the straight line.
            grenadeTr.position = Vector3.Lerp(savedPos, warningObject.transform.position, time / timeForEffect) +
                                 Vector3.up * Mathf.Sin(time / timeForEffect * 3.14f) * 5;

            time += Time.deltaTime;
            yield return null;
        }

        grenadeTrail.SetActive(false);
        grenadeObject.SetActive(false);
    }

    public IEnumerator EffectSequesnce()
    {
        yield return new WaitForSeconds(UnityEngine.Random.Range(0f, 0.1f));
        skillStarted = true;
        skillCompleted = false;


        if (statesController)
        {
            statesController.weapons.ikIsEnabled = false;
        }

        if (animator)
        {
            animator.SetBool("ThrowGrenade", true);
        }

        warningObject.SetActive(true);
        yield return new WaitForSeconds(effectTimeInitial1);
        // Assigning the parent keeps the grenade's world position, so MoveGrenade starts from
        // where the hand left it.
        grenadeObject.transform.parent = transform;

        StartCoroutine(MoveGrenade());
        yield return new WaitForSeconds(effectTimeInitial2);
        warningObject.SetActive(false);

        eventInstance_Explode.set3DAttributes(FMODUnity.RuntimeUtils.To3DAttributes(this.transform.gameObject));
        eventInstance_Explode.start();


        // Each pulse turns the effect on, waits half of effectTimePulse, deals damage, then waits
        // the other half. With 2 pulses of 1 second, damage lands 0.5 s and 1.5 s after the
        // explosion sound.
        for (int i = 0; i < pulses; i++)
        {
            effectObject.SetActive(true);
            yield return new WaitForSeconds(effectTimePulse / 2);
            SpreadDamage();
            yield return new WaitForSeconds(effectTimePulse / 2);
        }

        if (statesController)
        {
            statesController.weapons.CurrentWeaponModelSetActive(true);
        }

        if (animator)
        {
            animator.SetBool("ThrowGrenade", false);
        }

        skillCompleted = true;
        skillOnCooldown = true;
        // effectObject stays visible through the cooldown and its random extra of 0.1 to 2
        // seconds. IK and the parent are restored only after that wait.
        yield return new WaitForSeconds(effectCooldown + UnityEngine.Random.Range(0.1f, 2f));
        effectObject.SetActive(false);
        skillOnCooldown = false;
        skillStarted = false;

        if (statesController)
        {
            statesController.weapons.ikIsEnabled = true;
        }

        transform.parent = savedParent;
    }

    public void SpreadDamage()
    {
        RaycastHit[] hitObjects = Physics.SphereCastAll(transform.position, affectRange, Vector3.up, 0f, affectMask);

        foreach (var HitObj in hitObjects)
        {
            // Player-tagged colliders are hit when affectGroup is player, and any collider when it
            // is all. Other affectGroup values hit nothing here.
            if ((HitObj.collider.gameObject.CompareTag("Player") && affectGroup == EEffectAffectGroup.player) ||
                affectGroup == EEffectAffectGroup.all)
            {
                dalvinia.LivingForm receiverLF = HitObj.collider.GetComponent<dalvinia.LivingForm>();

                if (receiverLF)
                {
                    // Shields take the whole hit whenever they are above zero, and any excess does
                    // not pass to health. For example, shields of 5 against damage 20 end at 0
                    // with health unchanged.
                    if (receiverLF.shields > 0)
                    {
                        receiverLF.shields -= damage;

                        if (receiverLF.shields < 0)
                            receiverLF.shields = 0;
                    }
                    else if (receiverLF.health > 0)
                    {
                        receiverLF.health -= damage;

                        if (receiverLF.health < 0)
                            receiverLF.health = 0;
                    }

                    if (damage >= 1 && HitObj.collider.gameObject.CompareTag("Player"))
                    {
                        FloatingTextController.CreateFloatingText(damage.ToString("F0"), HitObj.collider.gameObject.transform,
                            new Vector3(UnityEngine.Random.Range(-0.1f, 1f),
                                UnityEngine.Random.Range(-0.1f, 0.1f), UnityEngine.Random.Range(-0.1f, 0.1f)), EDamageType.slash);
                    }

                    receiverLF.DamageTaken(damage, livingForm);
                }
            }
        }
    }
}
