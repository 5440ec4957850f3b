/*
 * Ability effect that deals damage to entities in an area, either at once or over several turns.
 * All damage goes through a DamageOverTime instance, which copies this effect's settings from its
 * read-only properties during Init. With a Duration of zero or less, the instance is used only to
 * apply one immediate tick to each selected object. Otherwise the instance is registered with
 * AddEffectInstance and ticks later. The PlainEnglish summary also warns when no target types are
 * chosen or the damage is zero.
 */
using Solnelix;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Abilities.Effects
{
    [AddComponentMenu("Ability Effect/Damage Effect")]
    public class DamageEffect : AbilityEffect
    {
        [IntRangeAttribute(0,int.MaxValue)]
        [SerializeField]
        private int damage = 10;

        [SerializeField]
        private DamageType damageType;

        [SerializeField]
        private bool ignoreArmour;

        /// <summary>
        /// When false, entities in a hiding spot take no damage, both on the immediate tick here
        /// and on the later ticks in DamageOverTime.
        /// </summary>
        [SerializeField]
        private bool damageHidingEntities;

        [SerializeField]
        private bool displayDamageText = true;

        public override IEnumerator OnActivate(Target _target)
        {
            yield return StartCoroutine(base.OnActivate(_target));

            // Failure Condition
            if (_target.targetGO == null)
                yield break;

            DamageOverTime dot = new DamageOverTime();

            // Check for Single Tick
            if (Duration <= 0)
            {
                // Init copies the damage settings into the instance before ApplyEffect reads them.
                dot.Init(this, _target);

                List<GameObject> effectTargets = AoE.Targets(User, _target.targetGO.transform);

                foreach (GameObject effectTargetGO in effectTargets)
                {
                    if (effectTargetGO == null) continue;

                    if (!damageHidingEntities) //we cant hurt things in hiding
                    {
                        Entity ent = effectTargetGO.GetComponent<Entity>();
                        if (ent != null && ent.HidingSpot != null)
                        {
                            continue;
                        }
                    }

                    dot.ApplyEffect(effectTargetGO);
                }
            }
            else
            {
                // Later ticks come from DamageOverTime.OnTurnStart, which picks the area again on
                // each tick.
                AddEffectInstance(dot, _target);
            }
        }

        public override string PlainEnglish
        {
            get
            {
                string text = string.Empty;
                string word = "tile";

                if (AoE.Radius != 1)
                {
                    word += "s";
                }

                text += DefaultDelayText + ", the ability does " + damage + " damage to " + AoE.PlainEnglish("and");
                text += DefaultDurationText;
                if (ignoreArmour)
                {
                    text += "  This damage ignores armour.";
                }
                
                if(!AoE.TargetConfig.targettypes.HasAnyFlag())
                {
                    text += "  <warning>Warning: You have not selected any target types to damage.  You won't be able to hurt anything!</warning>";
                }

                if (damage == 0)
                {
                    text += "  <warning>Warning: Your damage value is 0. This won't hurt anyone!</warning>";
                }

                return text;
            }
        }
        public int Damage { get => damage; }
        public bool IgnoreArmour { get => ignoreArmour; }
        public bool DisplayDamageText { get => displayDamageText; }
        public bool DamageHidingUnits { get => damageHidingEntities; }
        public DamageType damagetype { get => damageType; }
    }
}
