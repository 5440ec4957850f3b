/*
 * Modifies a stat on targets for a span of turns. After the base activation it creates one
 * StatModInstance per live AoE target; the stat, value, mode and revertability are exposed through
 * the public properties. PlainEnglish describes the change, its duration and its revert rule for
 * the editor.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Solnelix;

namespace Game.Abilities.Effects
{
    [AddComponentMenu("Ability Effect/Stat Mod Effect")]
    public class StatModEffect : AbilityEffect
    {
        /// <summary>
        /// Members carry explicit numbers and serialized fields store the number, so existing
        /// entries keep theirs when members change.
        /// </summary>
        public enum Stat
        {
            AP = 0,
            Armour = 1,
            AttackAction = 2,
            DamageBase = 3,
            Health = 5,
            VisionRange = 6,
            APMax = 7,
            AttackActionMax = 8,
            DamageMultiplier = 9,
            DamageBonus = 10,
            HealthMax = 11
        }

        public enum AppMode
        {
            FixedAmount,
            Percentage,
        }

        [SerializeField]
        Stat stat;

        [SerializeField]
        AppMode applicationMode;

        /// <summary>
        /// Read as a flat amount or, in Percentage mode, as a percent.
        /// </summary>
        [SerializeField,FloatRange(float.MinValue,float.MaxValue,false)]
        float value;

        [SerializeField]
        bool revertable = true;


        public override IEnumerator OnActivate(Target _target)
        {
            yield return StartCoroutine(base.OnActivate(_target));  //wait for animation stuff to do it's thing.

            StatModInstance smi = null;
            List<GameObject> effectTargets = AoE.Targets(User, _target.targetGO.transform);
			foreach (GameObject go in effectTargets)
            {
                if (go == null)
                {
                    continue;
                }

                smi = new StatModInstance();
                AddEffectInstance(smi, new Target(go, TargetType.Defender));
            }
        }

        public override string PlainEnglish
        {
            get
            {
                string final = string.Empty;

                string appMode = ApplicationMode == StatModEffect.AppMode.Percentage ? "%" : string.Empty;
                string dur = string.Empty;
                // With revertable on, duration 0 or 1 reads "until the next turn tick" and 3 reads
                // "until there has been 3 turn ticks"; a negative duration or revertable off reads
                // forever.
                if (duration >= 0 && revertable)
                    if (duration == 0 || duration == 1)
                        dur = ", until the next turn tick";
                    else
                        dur = ", until there has been " + duration + " turn ticks";
                else
                    dur = " , forever";


                string rev = string.Empty;
                // A negative duration leaves out the word "also".
                if(revertable)
                    rev = "  The stat will" + ((duration < 0) ? " " : " also ") + "revert if the ability is removed.";

                // Example: Armour, FixedAmount, value 2, duration 1, revertable gives "...modifies
                // the ARMOUR of ... by 2, until the next turn tick." followed by the revert
                // sentence.
                final += DefaultDelayText + ", the ability modifies the " + stat.ToString().ToUpper() + " of " + AoE.PlainEnglish("and") +" by " + value + appMode + dur + "." + rev;

                if (!AoE.TargetConfig.targettypes.HasAnyFlag())
                {
                    final += "  <warning>Warning: You have not selected any types to effect.  This ability effect won't do anything!</warning>";
                }


                return final;
            }
        }

        public Stat ModifiedStat { get { return stat; } }
        public float Value { get { return value; } }
        public AppMode ApplicationMode { get { return applicationMode; } }
        public bool Revertable { get { return revertable; } }

    }
}
