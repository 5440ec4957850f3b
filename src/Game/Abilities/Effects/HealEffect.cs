/*
 * Ability effect that restores health in an area, either at once or over turns, through a
 * HealOverTime instance that copies Amount in its Init. With a Duration of exactly zero, the
 * instance applies one immediate heal to each selected object. Any other Duration registers it
 * with AddEffectInstance for later ticks. The summary warns when no target types are chosen or the
 * amount is zero.
 */
using Solnelix;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Abilities.Effects
{
    [AddComponentMenu("Ability Effect/Heal Effect")]
    public class HealEffect : AbilityEffect
    {
        [IntRangeAttribute(0,int.MaxValue)]
        [SerializeField]
        private int amount;

        public override IEnumerator OnActivate(Target _target)
        {
            yield return StartCoroutine(base.OnActivate(_target));

            // End If No Target
            if (_target.targetGO == null)
                yield break;

            // Only a Duration of exactly zero takes the immediate path here, whereas DamageEffect
            // also treats negative values as immediate.
            HealOverTime hot = new HealOverTime();

            // Check for Single Tick
            if (Duration == 0)
            {
                hot.Init(this, _target);

                List<GameObject> effectTargets = AoE.Targets(User, _target.targetGO.transform);
                foreach (GameObject effectTargetGO in effectTargets)
                {
                    if (effectTargetGO == null) continue;

                    hot.ApplyEffect(effectTargetGO);
                }
            }
            else
            {
                AddEffectInstance(hot, _target);
            }
        }

        public override string PlainEnglish
        {
            get
            {
                string text = string.Empty;

                text += DefaultDelayText + ", The ability heals " + AoE.PlainEnglish("and") + ", by " + amount + " HP";
                text += DefaultDurationText;

                if (!AoE.TargetConfig.targettypes.HasAnyFlag())
                {
                    text += "  <warning>Warning: You have not selected any target types to heal.  You won't be able to heal!</warning>";
                }

                if (amount == 0)
                {
                    text += "  <warning>Warning: Your heal value is 0. This won't heal anyone!</warning>";
                }

                return text;
            }
        }

        public int Amount { get => amount; }
    }
}
