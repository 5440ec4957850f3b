/*
 * Fires its ability when the user hears a sound, passing the sound's source tile as the trigger
 * target. Init subscribes to the user's hearing event, OnDestroy unsubscribes, and a flag can
 * limit firing to investigatable sounds.
 */
using UnityEngine;
using UnityEngine.Events;
using Game.Abilities;
using System.Collections.Generic;

namespace Game.Abilities.Triggers
{
    public class OnSoundHeardTrigger : AbilityTrigger
    {
        private enum Restriction
        {
            None,
            EnemyNotInVision
        }

        [SerializeField]
        bool onlyIfInvestigatable;

        protected override void Init()
        {
            base.Init();
            User.Events.onSoundHeard.AddListener(OnSoundHeard);
        }

        void OnDestroy() {
            User.Events.onSoundHeard.RemoveListener(OnSoundHeard);
        }

        /// <summary>
        /// Sounds are ignored while the current cutscene disallows unit sight and hearing;
        /// otherwise the source tile's game object becomes the only TriggerTarget, matching
        /// ReturnedTargets.
        /// </summary>
        void OnSoundHeard(GameObject _producer, Tile _sourceTile, HearingSystem.SoundType _soundType)
        {
            if (Cutscene.current != null && !Cutscene.current.AllowUnitSightHearing) {
                return;
            }

            bool triggerOK = true;
            List<Target> triggerTargets = new List<Target>();
            triggerTargets.Add(new Target(_sourceTile.gameObject, TargetType.TriggerTarget));

            // With onlyIfInvestigatable set, every other sound type is dropped without triggering.
            if (onlyIfInvestigatable && _soundType != HearingSystem.SoundType.Investigatable) {
                triggerOK = false;
            }

            if(triggerOK)
                OnTrigger(triggerTargets);
        }

        public override string PlainEnglish
        {
            get
            {
                return "This ability will trigger when the user hears a sound.";
            }
        }

        public override TargetType[] ReturnedTargets
        {
            get
            {
                return new TargetType[] { TargetType.TriggerTarget };
            }
        }
    }
}
