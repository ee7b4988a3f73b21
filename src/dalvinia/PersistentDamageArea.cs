/*
 * Deals repeated damage to anything on the Attackable or AttackableNPC layers that stays inside
 * this trigger. A collider is hit on entry and then once every damageDelay seconds while it
 * remains, tracked by a per-collider time in nextTick. Damage per tick is scaled from level power
 * when the area is enabled.
 */
using System.Collections.Generic;
using UnityEngine;

namespace dalvinia
{
    public class PersistentDamageArea : MonoBehaviour
    {
        // The time interval between damage ticks
        public float damageDelay = 2;

        // damage done per damage tick
        public float damagePerTick = 10;
        public LivingForm livingForm;

        /// <summary>
        /// Time at which each collider is next due a tick. Entries are dropped on exit, and
        /// re-entering resets the timer.
        /// </summary>
        readonly Dictionary<Collider, float> nextTick = new Dictionary<Collider, float>();

        float damage;

        public bool showDamageNumbers;


        void OnEnable()
        {
            damage = damagePerTick;


            if (GameRoomManager.instance.levelGenerator)
            {
                damage = damagePerTick +
                         damagePerTick * (GameRoomManager.instance.levelGenerator.levelPower - 1) *
                         PhotonGameManager.instance.parameters.powerLevelDemodificatorForWeapons;
            }
        }

        void OnTriggerEnter(Collider other)
        {
            if (other.gameObject.layer != LayerMask.NameToLayer("Attackable") &&
                other.gameObject.layer != LayerMask.NameToLayer("AttackableNPC"))
            {
                return;
            }

            // With damageDelay 2, a collider entering at time 5 is hit at once and next at time 7,
            // or at the first stay callback after it.
            nextTick[other] = Time.time + damageDelay;
            DealDamage(other);
        }

        void OnTriggerExit(Collider other)
        {
            nextTick.Remove(other);
        }

        void OnTriggerStay(Collider other)
        {
            if (other.gameObject.layer != LayerMask.NameToLayer("Attackable") &&
                other.gameObject.layer != LayerMask.NameToLayer("AttackableNPC"))
            {
                return;
            }


            // Each collider keeps its own timer, so every collider in the zone gets a tick
            // once per interval.
            float next;
            if (nextTick.TryGetValue(other, out next) && next > Time.time)
                return;

            nextTick[other] = Time.time + damageDelay;


            DealDamage(other);
        }

        public void DealDamage(Collider other)
        {
            LivingForm lf = other.GetComponent<LivingForm>();

            // Targets already at zero health are skipped. Shields absorb the whole tick while
            // above zero, with nothing spilling into health; otherwise health drops, clamped at 0.
            if (lf && lf.health > 0)
            {
                if (lf.shields > 0)
                {
                    lf.shields -= damage;

                    if (lf.shields < 0)
                        lf.shields = 0;
                }
                else if (lf.health > 0)
                {
                    lf.health -= damage;
                    if (lf.health < 0)
                        lf.health = 0;
                }

                // Numbers appear only when showDamageNumbers is set and the tick is at least 1.
                if (damage >= 1 && showDamageNumbers)
                {
                    FloatingTextController.CreateFloatingText(damage.ToString("F0"), other.gameObject.transform,
                        new Vector3(UnityEngine.Random.Range(-0.1f, 1f),
                            UnityEngine.Random.Range(-0.1f, 0.1f), UnityEngine.Random.Range(-0.1f, 0.1f)), EDamageType.slash);
                }


                lf.DamageTaken(damage, livingForm);
            }
        }
    }
}
