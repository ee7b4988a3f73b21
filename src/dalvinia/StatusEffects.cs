/*
 * Runs timed status effects (fire, cold, electro and their pairs) on the LivingForm this object
 * belongs to. effectsStats holds one slot per effect type. StartEffect copies the incoming
 * parameters into the matching slot and starts the EffectProcessing coroutine; if that slot is
 * still running, it only overwrites the slot, and the running coroutine reads the new values. The
 * coroutine turns the visual on, slows movement for cold types, deals scaled initial damage and
 * reaches nearby NPCs for combined types. It then deals tick damage until the duration runs out
 * and undoes the slowdown and the visual. OnEnable and OnDisable clear every slot.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
namespace dalvinia
{
    public class StatusEffects : MonoBehaviour
    {
        public StatusEffectsVisual statusEffectsVisual;
        public StatusEffectStats[] effectsStats;
        public LivingForm livingForm;
        public AI_StateController aiStateController;
        public CharacterController characterController;
        private LayerMask mask;
        /// <summary>
        /// Damage scale is base + base × (usedPowerLevel − 1) × powerLevelDemodificatorForWeapons,
        /// so 1 leaves damage unchanged; base 10, level 3 and a factor of 0.5 give 10 + 10 × 2 ×
        /// 0.5 = 20.
        /// </summary>
        public float usedPowerLevel = 1;
        /// <summary>
        /// Result buffer shared by the area casts; a cast stores at most 20 hits, and any beyond
        /// that are dropped.
        /// </summary>
        RaycastHit[] hits = new RaycastHit[20];

        /// <summary>
        /// Returns false when the object is inactive or a matching slot was still running, and true
        /// otherwise, including when no slot has this type. Example: a cold slot with 2 seconds
        /// left receives 5 seconds; it is overwritten to 5, no second coroutine starts, and the
        /// call returns false. An incoming duration of 0 on a running slot ends that slot's loop at
        /// its next check.
        /// </summary>
        public bool StartEffect(StatusEffectStats in_stats, LivingForm in_LivingForm)
        {
            if (gameObject.activeInHierarchy == false)
            {
                return false;
            }
            bool answer = false;
            foreach (StatusEffectStats stat in effectsStats)
            {
                if (stat.effectType == in_stats.effectType)
                {
                    if (stat.duration > 0)
                    {
                        // Once a running slot sets answer, any later slot of the same type is
                        // overwritten but not started.
                        answer = true;
                    }
                    stat.CopyParameters(in_stats);
                    /* Если эффект длительный, то его перезаписываем, а значит и процесс обработки его вызывать не нужно */
                    if (answer == false)
                    {
                        StartCoroutine(EffectProcessing(stat, in_LivingForm));

                    }

                }
            }
            return !answer;
        }



        private void OnEnable()
        {
            foreach (StatusEffectStats stat in effectsStats)
            {
                // ClearOnlyStats zeroes the numbers but keeps effectType, so each slot still
                // matches its type on the next StartEffect.
                stat.ClearOnlyStats();
            }
        }

        /// <summary>
        /// When the GameObject is deactivated Unity stops its coroutines, so EffectProcessing never
        /// reaches its own cleanup; visuals, slots and speed are reset here instead.
        /// </summary>
        private void OnDisable()
        {
            foreach (StatusEffectStats stat in effectsStats)
            {
                statusEffectsVisual.Effect(stat.effectType, false);
                stat.ClearOnlyStats();
            }
            if (aiStateController)
            {
                aiStateController.speedMultiplier = 1f;
            }
            if (characterController)
            {
                characterController.speedMultiplier = 1f;
            }
        }

        public IEnumerator EffectProcessing(StatusEffectStats effectStats, LivingForm in_LivingForm)
        {
            statusEffectsVisual.Effect(effectStats.effectType, true);

            if (aiStateController)
            {
                // For cold types additionalForce is used directly as the speed multiplier, for
                // example 0.5 for half speed, until the effect ends.
                if (effectStats.effectType == StatusEffectType.cold || effectStats.effectType == StatusEffectType.cold_electro)
                {
                    aiStateController.speedMultiplier = effectStats.additionalForce;
                }
            }
            if (characterController)
            {
                if (effectStats.effectType == StatusEffectType.cold || effectStats.effectType == StatusEffectType.cold_electro)
                {
                    characterController.speedMultiplier = effectStats.additionalForce;
                }
            }

            /*
             * Начальный урон
             */
            if (effectStats.initialDamage > 0)
            {
                float visualDemo = 1;
                float outDamage = effectStats.initialDamage + effectStats.initialDamage * (usedPowerLevel - 1) * PhotonGameManager.instance.parameters.powerLevelDemodificatorForWeapons;
                // Damage numbers are offset randomly by up to 1 unit on each axis so overlapping
                // hits stay readable.
                FloatingTextController.CreateFloatingText(outDamage.ToString("F0"), transform, new Vector3(Random.Range(-visualDemo, visualDemo), Random.Range(-visualDemo, visualDemo), Random.Range(-visualDemo, visualDemo)), EDamageType.slash, false);
                livingForm.TakeDamage(outDamage, in_LivingForm);
            }


            /*
             * Радиус
             */
            if (effectStats.effectType == StatusEffectType.cold_electro || effectStats.effectType == StatusEffectType.fire_electro)
            {
                mask = LayerMask.GetMask("AttackableNPC");
                // A sphere of effectStats.radius is swept 10 units upward against the
                // AttackableNPC layer only. Every LivingForm hit that has a status effects manager
                // receives this same slot's parameters and attacker.
                int hitsCount = Physics.SphereCastNonAlloc(transform.position, effectStats.radius, Vector3.up, hits, 10f, mask);
                if (hitsCount > 0)
                {
                    for (int i = 0; i < hitsCount; i++)
                    {
                        var hit = hits[i];
                        if (hit.collider != null)
                        {
                            LivingForm other = hit.collider.gameObject.GetComponent<LivingForm>();
                            if (other)
                            {
                                if (other.statusEffectsManager)
                                {
                                    other.StartStatusEffect(effectStats, in_LivingForm);
                                }
                            }
                        }
                    }
                }
            }
            else if (effectStats.effectType == StatusEffectType.fire_cold)
            {
                mask = LayerMask.GetMask("AttackableNPC");
                int hitsCount = Physics.SphereCastNonAlloc(transform.position, effectStats.radius, Vector3.up, hits, 10f, mask);
                if (hitsCount > 0)
                {
                    for (int i = 0; i < hitsCount; i++)
                    {
                        var hit = hits[i];
                        if (hit.collider != null)
                        {
                            LivingForm other = hit.collider.gameObject.GetComponent<LivingForm>();
                            if (other)
                            {
                                // fire_cold deals the initial damage to each nearby NPC other than
                                // this one instead of spreading the effect; without
                                // PhotonGameManager the unscaled damage is used.
                                if (other.statusEffectsManager && livingForm != other)
                                {
                                    float visualDemo = 1;
                                    float outDamage = effectStats.initialDamage;
                                    if (PhotonGameManager.instance)
                                    {
                                        outDamage = effectStats.initialDamage + effectStats.initialDamage * (usedPowerLevel - 1) * PhotonGameManager.instance.parameters.powerLevelDemodificatorForWeapons;
                                    }
                                    FloatingTextController.CreateFloatingText(outDamage.ToString("F0"), transform, new Vector3(Random.Range(-visualDemo, visualDemo), Random.Range(-visualDemo, visualDemo), Random.Range(-visualDemo, visualDemo)), EDamageType.slash, false);
                                    other.TakeDamage(outDamage, in_LivingForm);
                                }
                            }
                        }
                    }
                }
            }

            /*
             * Продолжительное ика
             */
            if (effectStats.duration > 0 && effectStats.tickDuration > 0)
            {
                // Ticking needs both values positive, since a zero tickDuration would never lower
                // duration. Example: duration 3 and tickDuration 1 deal tick damage at 0, 1 and 2
                // seconds; after the third wait duration reaches 0 and the loop ends.
                float sdvig = 1;
                // Продолжительность не закончилась
                while (effectStats.duration > 0)
                {
                    // Урон
                    if (effectStats.tickDamage > 0)
                    {
                        float outDamage = effectStats.tickDamage;
                        if (PhotonGameManager.instance)
                        {
                            outDamage = effectStats.tickDamage + effectStats.tickDamage * (usedPowerLevel - 1) * PhotonGameManager.instance.parameters.powerLevelDemodificatorForWeapons;
                        }
                        FloatingTextController.CreateFloatingText(outDamage.ToString("F0"), transform, new Vector3(Random.Range(-sdvig, sdvig), Random.Range(-sdvig, sdvig), Random.Range(-sdvig, sdvig)), Color.yellow);
                        // Tick hits pass the shield and health bonuses, which the initial and area
                        // hits do not pass.
                        livingForm.TakeDamage(outDamage, in_LivingForm, effectStats.tickDamageBonusToShields, effectStats.tickDamageBonusToHealth);
                    }
                    yield return new WaitForSeconds(effectStats.tickDuration);

                    // Продолжительность
                    // Taken after the wait, so the slot's duration stays above 0 while this
                    // coroutine runs, and a refresh never starts a second one.
                    effectStats.duration -= effectStats.tickDuration;
                }
            }
            /*
             * Удаляем эффекты
             */
            if (aiStateController)
            {
                // Speed goes back to 1 only for the cold types, the same ones that changed it at
                // the start.
                if (effectStats.effectType == StatusEffectType.cold || effectStats.effectType == StatusEffectType.cold_electro)
                {
                    aiStateController.speedMultiplier = 1;
                }
            }
            if (characterController)
            {
                if (effectStats.effectType == StatusEffectType.cold || effectStats.effectType == StatusEffectType.cold_electro)
                {
                    characterController.speedMultiplier = 1;
                }
            }
            /*
             * Визуал
             */
            statusEffectsVisual.Effect(effectStats.effectType, false);
        }

    }

    /// <summary>
    /// Holds one effect's parameters; the instances in effectsStats act as per-type slots and are
    /// overwritten in place.
    /// </summary>
    [System.Serializable]
    public class StatusEffectStats
    {
        public StatusEffectType effectType;
        public float chance;
        public float duration;
        public float tickDuration;
        public float tickDamage;
        public float tickDamageBonusToShields;
        public float tickDamageBonusToHealth;
        public float initialDamage;
        public float additionalForce;
        public float radius;

        /// <summary>
        /// Copies every field, including effectType, so the slot takes the incoming values as a
        /// whole.
        /// </summary>
        public void CopyParameters(StatusEffectStats in_stats)
        {
            effectType = in_stats.effectType;
            chance = in_stats.chance;
            duration = in_stats.duration;
            tickDuration = in_stats.tickDuration;
            tickDamage = in_stats.tickDamage;
            tickDamageBonusToShields = in_stats.tickDamageBonusToShields;
            tickDamageBonusToHealth = in_stats.tickDamageBonusToHealth;
            initialDamage = in_stats.initialDamage;
            additionalForce = in_stats.additionalForce;
            radius = in_stats.radius;
        }
        public void ClearOnlyStats()
        {
            chance = 0;
            duration = 0;
            tickDuration = 0;
            tickDamage = 0;
            tickDamage = 0;
            initialDamage = 0;
            radius = 0;
            tickDamageBonusToShields = 0;
            tickDamageBonusToHealth = 0;
        }
    }
}
