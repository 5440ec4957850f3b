/*
 * Applies one stat change from a StatModEffect to the targeted Entity and can undo it later. Init
 * copies the stat, mode and value from the effect, finds the Entity on the target object, applies
 * the change at once, and cancels straight away when the effect is not revertable. ApplyMod stores
 * in modifier how much the stat actually moved, and RevertMod subtracts that stored amount rather
 * than the configured value. StatValue reads and writes the chosen stat through one switch, giving
 * 0 and ignoring writes when the target or the needed component is absent.
 */
using UnityEngine;
using Game;
using Game.Abilities;
using Game.Abilities.Effects;

namespace Game.Abilities.Effects
{
    /// <summary>
    /// Stat mod instance This handles the modification
    /// of the ability values.
    /// </summary>
    public class StatModInstance : EffectInstance
    {

        [GameSaveAttribute] private StatModEffect.Stat stat;

        [GameSaveAttribute] private StatModEffect.AppMode applicationMode;
        /// <summary>
        /// Configured amount: a flat change, or a percentage of the current stat in Percentage
        /// mode.
        /// </summary>
        [GameSaveAttribute] private float value;
        /// <summary>
        /// Real change made by ApplyMod, read back after the write; FinalValue exposes it and
        /// RevertMod undoes it.
        /// </summary>
        [GameSaveAttribute] private float modifier;


        /// <summary>
        /// The effect this instance came from; IsFireAndForgot reads it, so Cancel depends on Init
        /// having received a StatModEffect.
        /// </summary>
        [GameSaveAttribute] private StatModEffect sme;
        [GameSaveAttribute] private Entity target;



        public override void Init(AbilityEffect _effect, Target _target)
        {
            base.Init(_effect, _target);

            sme = _effect as StatModEffect;

            // When the effect is not a StatModEffect, nothing is copied or applied and the
            // instance stays idle.
            if (sme != null)
            {

                stat = sme.ModifiedStat;
                applicationMode = sme.ApplicationMode;
                value = sme.Value;
                // If the object has no Entity, StatValue reads 0 and ignores writes, so ApplyMod
                // records a modifier of 0 and the mod does nothing.
                target = targetGO.GetComponent<Entity>();

                ApplyMod();
            
                // A non-revertable mod is cancelled right away; Cancel skips RevertMod in that
                // case, so the change stays on the entity.
                if (IsFireAndForgot)
                {
                    Cancel();
                }
            }
        }

        /// <summary>
        /// Example: Percentage mode, value 25, Health 37 gives Floor(9.25) = 9, Health becomes 46
        /// and modifier 9; flat value 2.7 on AP 5 writes 7.7, truncated to 7, so modifier becomes
        /// 2. A negative percentage floors downward: -25 of 37 gives -10.
        /// </summary>
        private void ApplyMod()
        {
            // Store the old value
            float old = StatValue;

            // Either Add the StatMode as a percentage of the stat or add a certain value.
            modifier = (applicationMode == StatModEffect.AppMode.Percentage) ? Mathf.Floor(StatValue * (value / 100f)) : value;
            
            // Set the new stat value
            StatValue += modifier;

            // Set the modifier to the difference 
            modifier = StatValue - old;
        }

        /// <summary>
        /// Subtracts the recorded change from the current value instead of restoring the old one,
        /// so changes made to the stat in the meantime stay; with the example above, Health 46 goes
        /// back to 37.
        /// </summary>
        public void RevertMod()
        {
            StatValue += -FinalValue;
        }

        public override void Cancel()
        {
            // Only revertable mods are undone, and the undo happens before the base cancel runs.
            if (!IsFireAndForgot)
            {
                RevertMod();
            }

            base.Cancel();
        }

        private float StatValue
        {
            get
            {
                if (target)
                {
                    switch (stat)
                    {
                        case StatModEffect.Stat.AP:
                            return target.AP.Current.Value;
                        case StatModEffect.Stat.APMax:
                            return target.AP.Max.Value;
                        case StatModEffect.Stat.Armour:
                            return target.Armour.Current.Value;
                        case StatModEffect.Stat.AttackAction:
                            return target.AttackActions.Current.Value;
                        case StatModEffect.Stat.AttackActionMax:
                            return target.AttackActions.Max.Value;
                        case StatModEffect.Stat.Health:
                            return target.Health.Current.Value;
                        case StatModEffect.Stat.HealthMax:
                            return target.Health.Max.Value;
                        case StatModEffect.Stat.DamageBase:
                            // Damage stats read from the main attack and give 0 when the entity
                            // has none.
                            return target.MainAttack ? (float) target.MainAttack.Damage : 0f;
                        case StatModEffect.Stat.DamageBonus:
                            return target.MainAttack ? (float)target.MainAttack.DamageBonus : 0f;
                        case StatModEffect.Stat.DamageMultiplier:
                            return target.MainAttack ? target.MainAttack.DamageMultiplier : 0f;
                        case StatModEffect.Stat.VisionRange:
                            return target.Vision ? target.Vision.Range.Value : 0f;
                        default:
                            return 0f;
                    }
                }
                else
                {
                    return 0f;
                }
            }
            set
            {
                if (target)
                {
                    // Every stat but vision range is written as a truncated int: 7.9 becomes 7 and
                    // -2.5 becomes -2.
                    int val = (int)value;

                    switch (stat)
                    {
                        case StatModEffect.Stat.AP:
                            target.AP.Current.Value = val;
                            break;
                        case StatModEffect.Stat.APMax:
                            target.AP.Max.Value = val;
                            break;
                        case StatModEffect.Stat.Armour:
                            target.Armour.Current.Value = val;
                            break;
                        case StatModEffect.Stat.AttackAction:
                            target.AttackActions.Current.Value = val;
                            break;
                        case StatModEffect.Stat.AttackActionMax:
                            target.AttackActions.Max.Value = val;
                            break;
                        case StatModEffect.Stat.Health:
                            target.Health.Current.Value = val;
                            break;
                        case StatModEffect.Stat.HealthMax:
                            target.Health.Max.Value = val;
                            break;
                        case StatModEffect.Stat.DamageBase:
                            if (target.MainAttack)
                            {
                                target.MainAttack.Damage = val;
                            }
                            break;
                        case StatModEffect.Stat.DamageBonus:
                            if (target.MainAttack)
                            {
                                target.MainAttack.DamageBonus = val;
                            }
                            break;
                        case StatModEffect.Stat.DamageMultiplier:
                            if (target.MainAttack)
                            {
                                target.MainAttack.DamageMultiplier = val;
                            }
                            break;
                        case StatModEffect.Stat.VisionRange:
                            if (target.Vision)
                            {
                                // Vision range keeps the fractional value, and after it changes a
                                // vision refresh is forced on the effect's user.
                                target.Vision.Range.Value = value;

                                User.Vision.ForceUpdateVision();
                            }
                            break;
                    }
                }
            }
        }

                /// <summary>
        /// Gets the stat.
        /// </summary>
        /// <value>The stat.</value>
        public StatModEffect.Stat Stat
        {
            get
            {
                return stat;
            }
        }

        /// <summary>
        /// Gets the final value of the stat modifier.
        /// This is determined by ap plication mode, etc.
        /// </summary>
        /// <value>The final value.</value>
        public float FinalValue
        {
            get
            {
                return modifier;
            }
        }

        public StatModEffect.AppMode ApplicationMode
        {
            get
            {
                return applicationMode;
            }
        }



        /// <summary>
        /// True when the source effect is not revertable.
        /// </summary>
        public bool IsFireAndForgot
        {
            get
            {
                return !sme.Revertable;
            }
        }
    }
}
