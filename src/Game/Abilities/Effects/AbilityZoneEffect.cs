/*
 * Configures and starts a zone effect that grants a list of abilities to entities in its area.
 * OnActivate first resolves each listed ability against the user, in place. It then waits for the
 * base activation, hooks the target's death event if clearing on death is set, and registers a new
 * AbilityZone instance. The serialized settings for trigger events, top-up, target-following and
 * cancel clearing are exposed through read-only properties. PlainEnglish builds an editor
 * description from those same settings.
 */
using Game.Actions;
using Solnelix;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Abilities.Effects
{
    [AddComponentMenu("Ability Effect/Ability Zone Effect")]
    public class AbilityZoneEffect : AbilityEffect
    {
        #region Enum
        public enum Scope
        {
            Global,
            Local,
            None
        }

        /// <summary>
        /// Each value is a distinct bit, so any mix can be chosen: OnEnter|OnStartTurn is 3, and
        /// all three together is 7.
        /// </summary>
        [Flags]
        public enum ApplyAbilityEvents
        {
            OnEnter = 1,
            OnStartTurn = 2,
            OnMoveWithin = 4
        }
        #endregion

        #region Fields

        [ObjectPickerAttribute(new string[] { "Assets/LevelDesign/NewAbilities" }, 0.7f, new string[] { "abilityType:Debuff" })]
        [SerializeField]
        private List<Ability> abilitiesGained = new List<Ability>();

        [SerializeField]
        private bool moveWithTarget = false;

        /// <summary>
        /// Not serialized and never assigned here, so it stays Global and can only be read through
        /// refreshmodescope.
        /// </summary>
        Scope scope = Scope.Global;

        [Solnelix.EnumFlags]
        [SerializeField]
        private ApplyAbilityEvents applyAbilityEvents = ApplyAbilityEvents.OnEnter;

        // Should the abilities be topped up on zone duration refresh?
        [SerializeField]
        private bool shouldTopUp;

        /// <summary>
        /// Only exposed through ClearInstancesOnCancel; nothing in this class acts on it.
        /// </summary>
        [SerializeField]
        bool clearInstancesOnCancel;

        /// <summary>
        /// When set, OnActivate subscribes ClearEffectInstances to the target entity's death event.
        /// </summary>
        [SerializeField]
        bool clearInstancesOnDeath;

        #endregion

        #region Public Methods

        // This coroutine acts once upon application on the target.
        public override IEnumerator OnActivate(Target _target)
        {
            // Each slot is overwritten with the CheckAbilityPrefab result for the user, so the
            // serialized list itself changes before the base activation runs.
            for (int i = 0; i < abilitiesGained.Count; i++)
            {
                abilitiesGained[i] = CheckAbilityPrefab(User, abilitiesGained[i]);
            }


            yield return StartCoroutine(base.OnActivate(_target));

            // A target without an Entity component still gets a zone instance; only the death hook
            // is skipped.
            Entity targetEnt = _target.targetGO.GetComponent<Entity>();
            if (targetEnt && clearInstancesOnDeath)
            {
                targetEnt.Events.onDeath.AddListener(ClearEffectInstances);
            }

            AddEffectInstance(new AbilityZone(), _target);
        }

        public override string PlainEnglish
        {
            get
            {
                string text = string.Empty;
                string abilityText = "a status effect";
                // Null slots are dropped so that empty inspector entries are not named. With
                // abilities A, B and C, the loop yields "A, B, " and the next step appends "and
                // C". With two abilities the result is "A, and B".
                List<Ability> abilities = abilitiesGained.FindAll(x => x != null);
                if (abilities.Count == 1)
                {
                    abilityText = abilities[0].name;
                }
                else if (abilities.Count > 1)
                {
                    abilityText = string.Empty;
                    for (int i = 0; i < abilities.Count - 1; i++)
                    {
                        abilityText += abilities[i].name + ", ";
                    }
                    abilityText += "and " + abilities[abilities.Count - 1].name;
                }

                text += DefaultDelayText + ": the zone gives " + abilityText + " to " + AoE.PlainEnglish("and", true);
                string conditionsText = string.Empty;
                // Clauses follow a fixed order: start of turn, then entering, then moving within.
                // ", and" goes before any clause that has an earlier one, so
                // OnStartTurn|OnMoveWithin reads " at the start of the ...'s turn, and when the
                // zone is moved within".
                if (applyabilityevents.HasFlag(ApplyAbilityEvents.OnStartTurn))
                {
                    conditionsText += " at the start of the " + TickTurn + "'s turn";
                }
                if (applyabilityevents.HasFlag(ApplyAbilityEvents.OnEnter))
                {
                    if (applyabilityevents.HasFlag(ApplyAbilityEvents.OnStartTurn))
                    {
                        conditionsText += ", and";
                    }
                    conditionsText += " when the zone is entered";
                }
                if (applyabilityevents.HasFlag(ApplyAbilityEvents.OnMoveWithin))
                {
                    if (applyabilityevents.HasFlag(ApplyAbilityEvents.OnStartTurn) ||
                        applyabilityevents.HasFlag(ApplyAbilityEvents.OnEnter))
                    {
                        conditionsText += ", and";
                    }
                    conditionsText += " when the zone is moved within";
                }
                text += conditionsText;
                // A Duration of 1 reads "1 turn."; any other value, including 0, reads "turns.".
                text += ". The zone lasts for " + this.Duration + " turn" + (this.Duration == 1 ? "." : "s.");
                if (shouldTopUp)
                {
                    // The condition clauses are reused, so the refresh sentence names the same
                    // triggers as the first sentence.
                    text += " The zone will refresh " + abilityText + " on affected units" + conditionsText;
                }
                // An empty target-type flag set selects nothing, so a warning tag is appended to
                // the description.
                if (!AoE.TargetConfig.targettypes.HasAnyFlag())
                {
                    text += "  <warning>Warning: You have not selected any target types to effect.  This ability effect won't do anything!</warning>";
                }
                return text;
            }
        }
        #endregion

        #region Properties

        public bool ShouldTopUp
        {
            get
            {
                return shouldTopUp;
            }
        }
        public List<Ability> AbilitiesGained
        {
            get
            {
                return abilitiesGained;
            }
        }

        public Scope refreshmodescope
        {
            get
            {
                return scope;
            }
        }

        public ApplyAbilityEvents applyabilityevents
        {
            get
            {
                return applyAbilityEvents;
            }
        }

        public bool MoveWithTarget
        {
            get
            {
                return moveWithTarget;
            }
        }

        public bool ClearInstancesOnCancel
        {
            get
            {
                return clearInstancesOnCancel;
            }
        }
        #endregion
    }
}
