/*
 * On each enable, sphere-casts upward from the object's position with radius range over a distance
 * of 1 against affectMask. A coroutine then damages the hits, handling one hit per frame. Hits
 * tagged Player, NPC, Barrel or NonSelectable that carry a LivingForm with health left lose
 * shields first and then health, scaled by level power, and receive the status effect. NPCs are
 * also pushed away from the blast. Before each hit, the shared statusEffect's tickDamage is reset
 * to the value cached in Awake, because NPC hits scale it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using dalvinia;

public class EffectDamageCollider : MonoBehaviour
{
    public EEffectAffectGroup affectGroup;
    
    public LayerMask affectMask;
    public float affectDamage;

    private float damage;

    public LivingForm livingForm;

    public StatusEffectStats statusEffect;
    private float effTDmg;

    public float range = 5.0f;
    
    public float npcDamageMultiplier = 1.0f;
    
    public float impactForce = 25.0f;

    void Awake()
    {
        // Cached so the NPC multiplier applied to tickDamage is always applied to the original
        // value and never compounds across hits.
        effTDmg = statusEffect.tickDamage;
    }
    
    IEnumerator ExplosionEnumerator(RaycastHit[] hits)
    {
        foreach (var hit in hits)
        {
            if (hit.collider.gameObject.CompareTag("Player") 
                || hit.collider.gameObject.CompareTag("NPC")
                || hit.collider.gameObject.CompareTag("Barrel")
                || hit.collider.CompareTag("NonSelectable"))
            {
                // Only player or all groups deal damage; any other group leaves hits untouched.
                if (affectGroup == EEffectAffectGroup.player || affectGroup == EEffectAffectGroup.all)
                {
                    if (GameRoomManager.instance.levelGenerator && PhotonGameManager.instance)
                    {
                        // Adds a share for each level above 1. For example, affectDamage 10,
                        // levelPower 3 and a demodificator of 0.5 give 10 + 10*2*0.5 = 20.
                        damage = affectDamage + (affectDamage * (GameRoomManager.instance.levelGenerator.levelPower - 1) * PhotonGameManager.instance.parameters.powerLevelDemodificatorForWeapons);
                    }
                    else
                    {
                        damage = affectDamage;
                    }

                    statusEffect.tickDamage = effTDmg;

                    if (hit.collider.gameObject.CompareTag("NPC"))
                    {
                        damage *= npcDamageMultiplier;
                        
                        statusEffect.tickDamage = effTDmg * npcDamageMultiplier;

                        AI_StateController npc = hit.collider.GetComponent<AI_StateController>();
                        
                        if (npc)
                        {
                            // Pushes the NPC along the direction from the effect to the collider,
                            // scaled by impactForce.
                            npc.ApplyImpulse((hit.collider.transform.position - transform.position).normalized * impactForce, transform.position);
                        }
                    }
                    
                    LivingForm livingForm = hit.collider.GetComponent<LivingForm>();
                    
                    if (livingForm && livingForm.health > 0)
                    {
                        // Keeps the pre-shield amount for the floating text and for DamageTaken.
                        float f_dmgGraphic = damage;
                        
                        if (livingForm.shields > 0)
                        {
                            // Shields soak damage first. Shields of 5 against damage of 20 leave
                            // the shields at 0 and 15 damage for health.
                            float shieldDownForce = livingForm.shields;

                            livingForm.shields -= damage;

                            damage -= shieldDownForce;

                            if (livingForm.shields < 0)
                            {
                                livingForm.shields = 0;
                            }
                        }
                    
                        if (damage < 0) damage = 0; 

                        // Health is lowered only while still positive and is clamped at zero.
                        if (livingForm.health > 0)
                        {
                            livingForm.health -= damage;
                        
                            if (livingForm.health < 0) 
                                livingForm.health = 0;
                        }
                        
                        // The text shows only for pre-shield damage of at least 1 on NPC or Player
                        // targets.
                        if (f_dmgGraphic >= 1)
                        {
                            if (hit.collider.gameObject.CompareTag("NPC") || hit.collider.gameObject.CompareTag("Player"))
                            {
                                FloatingTextController.CreateFloatingText(f_dmgGraphic.ToString("F0"), hit.collider.gameObject.transform, new Vector3(Random.Range(-0.1f, 1f), Random.Range(-0.1f, 0.1f), Random.Range(-0.1f, 0.1f)), dalvinia.EDamageType.slash, false);
                            }
                        }

                        livingForm.DamageTaken(f_dmgGraphic, this.livingForm);    
                        
                        if (statusEffect.effectType != StatusEffectType.none)
                        {
                            livingForm.StartStatusEffect(statusEffect, this.livingForm);
                        }
                    }
                }
            }
            yield return null;
        }
    }

    private void OnEnable()
    {
        Ray myRay = new Ray(transform.position, Vector3.up);
        
        RaycastHit[] hits = Physics.SphereCastAll(myRay, range, 1, affectMask);

        StartCoroutine(ExplosionEnumerator(hits));
    }
    
    private void OnDrawGizmosSelected()
    {
        Gizmos.DrawWireSphere(transform.position, range);
    }
}
