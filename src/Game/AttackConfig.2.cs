/*
 * Serializable settings for one attack, exposed through the AdvancedInspector editor attributes.
 * They cover damage, damage type, range, falloff damage, a projectile prefab, a fire point and an
 * animation parameter. It has no methods and only stores these values.
 */
using UnityEngine;
using Solnelix;
using Game.Utility;
using AdvancedInspector;
using Game.Abilities.Status;

namespace Game
{
    /// <summary>
    /// Stores the specifics of an attack
    /// </summary>
    [System.Serializable]
    [AdvancedInspector.AdvancedInspector(false, false)]
    public class AttackConfig
    {
        [AdvancedInspector.Inspect]
        [Designer(0)]
        public int damage = 0;

        [AdvancedInspector.Inspect]
        [SerializeField]
        [Designer(0)]
        public DamageType damageType = DamageType.Generic;

        [AdvancedInspector.Inspect]
        [Designer(0)]
        public int range = -1;

        [Designer(0)]
        [AdvancedInspector.Inspect]
        public int falloffDamage = 0;

        [Designer(0)]
        [AdvancedInspector.Inspect]
        [SerializeField]
        private GameObject bulletPrefab = null;

        [AdvancedInspector.Inspect]
        [SerializeField]
        private Transform firePoint = null;

        [AdvancedInspector.Inspect]
        public float weaponAnimationParameter = 0;

        /// <summary>
        /// Neither particle field is serialized or marked for inspection, so the editor does not
        /// set them.
        /// </summary>
        private ParticleSystem dischargeParticles = null;

        private ParticleSystem.EmissionModule dischargeEmission;
    }
}
