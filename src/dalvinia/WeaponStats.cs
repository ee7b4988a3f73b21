/*
 * Serializable holder for a weapon's working stats and the card buff totals that WeaponParameters
 * sums and applies.
 */
using System;

namespace dalvinia
{
    [Serializable]
    public class WeaponStats
    {
        public float attackPrepare = 0f;
        public float attackSpeed;
        public float attackRange;
        public float minrange;
        public float maxrange;
        public float attackBlastRadius = 0f;
        public float attackSpread;
        public float reloadTime;
        public int currentAmmoMagazine;
        public int currentAmmoMagazineMax;
        public int currentAmmo;
        public int currentAmmoMax;
        public int pellets;
        
        public Damage damage = new Damage();

        /// <summary>
        /// Summed card modifiers; impact is scaled by one plus its buff, so impact 10 with buff 0.5
        /// becomes 15.
        /// </summary>
        public Damage damageBuff = new Damage();
        
        /// <summary>
        /// Fractions of the stat each changes; accuracyBuff subtracts from spread, the rest add.
        /// </summary>
        public float speedBuff = 0f;
        public float accuracyBuff = 0f;
        public float reloadBuff = 0f;
        public float magazineBuff = 0f;
        public float maxBulletsBuff = 0f;
        public float rangeBuff = 0f;
        public float pelletsBuff = 0f;
        public float weight = 0f;

        public int powerLevel = 1;

        public WeaponStats()
        {
        }
    }
}
