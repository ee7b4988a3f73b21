/*
 * Holds weapon stats as a ScriptableObject asset, with damage settings in a nested serializable
 * class. Critical hits in that class come from a random generator that runs in limited cycles.
 * Damage builds the generator so it gives max successes per cycle of length tries, with length
 * derived from critChance. CopyFrom and Zero overwrite the values in place.
 */
using UnityEngine;

namespace dalvinia
{
    [CreateAssetMenu(menuName = "Weapons/Base Weapon")]
    public class BaseWeaponStats : ScriptableObject
    {
        public EBaseWeaponStatsWeaponType weaponType;
        public Damage damage;
        public float attackPrepare;
        public float attackSpeed;
        public float attackRange;
        public float attackSpread;
        public float attackBlastRadius;
        public int ammoMagazine = 10;
        public int ammoMax = 100;
        public float reloadTime = 1;
    }

    [System.Serializable]
    public class Damage
    {
        public float damageImpact = 1;
        public float shieldDamageBuff;
        public float healthDamageBuff;
        public float critChance = 1;
        public NonCoreanRandom critRandom;
        public float critMultiplier = 2;
        public StatusEffectStats statusEffect = new StatusEffectStats();

        public Damage()
        {
            // Spreading ten hits over 1000 / critChance tries makes critChance a percentage; for
            // example, 5 gives length 200, a rate of 10 in 200.
            critRandom = new NonCoreanRandom(10, Mathf.RoundToInt(1000f / critChance));
            
        }

        public void CopyFrom(Damage d)
        {
            damageImpact = d.damageImpact;
            shieldDamageBuff = d.shieldDamageBuff;
            healthDamageBuff = d.healthDamageBuff;
            damageImpact = d.damageImpact;
            damageImpact = d.damageImpact;
            damageImpact = d.damageImpact;
            critChance = d.critChance;
            critMultiplier = d.critMultiplier;
            critRandom.max = 10;
            // The generator's counters are not reset here, so a cycle already in progress
            // continues with the new length.
            critRandom.length = Mathf.RoundToInt(1000f / critChance);
            statusEffect.CopyParameters(d.statusEffect);
        }

        public void Zero()
        {
            damageImpact = 0;
            shieldDamageBuff = 0;
            healthDamageBuff = 0;
            critChance = 0;
            critMultiplier = 0;
            statusEffect.effectType = StatusEffectType.none;
            statusEffect.ClearOnlyStats();
        }
    }
    
        
    [System.Serializable]
    public class NonCoreanRandom
    {
        public int max;
        public int length;
        int goods = 0;
        int tries = 0;

        public NonCoreanRandom(int in_max, int in_length)
        {
            max = in_max;
            length = in_length;
            goods = 0;
            tries = 0;
        }

        public void Restart()
        {
            goods = 0;
            tries = 0;
        }

        public bool Roll()
        {
            // Ends a cycle early once all max successes are used, resetting the counts and
            // returning false for that roll.
            if (length - tries <= 0 || max - goods <= 0)
            {
                Restart();
                return false;
            }

            bool result = false;

            // The chance is remaining successes over remaining tries: with max 2 and length 4 it
            // starts at 50% and drops to 33% after a hit. When the two counts are equal it reaches
            // 100, and the roll always succeeds because Random.Range never goes above 100.
            float rand = (float) (max - goods) / (float) (length - tries) * 100f;
            tries++;
            if (UnityEngine.Random.Range(0f, 100f) <= rand)
            {
                goods++;
                result = true;
            }
            else
            {
                result = false;
            }

            // The counts also reset after the last try, so the next call starts a fresh cycle.
            if (tries == length)
            {
                goods = 0;
                tries = 0;
            }
            
            return result;
        }
    }
}
