/*
 * Ability effect that sets the alert state of each unit the area selects around the picked target.
 * For each unit whose state really changes, it pans the camera to the user, waits for the pan,
 * applies the change, then ends the tracking; this is why HasManualCameraPan is true. With
 * increaseOnly set, units already at or above the chosen state are skipped.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Abilities.Effects
{
    public class ChangeAlertStateEffect : AbilityEffect
    {
        [SerializeField]
        private Unit.AlertState stateToChangeTo;

        [SerializeField]
        private bool increaseOnly = true;

        public override IEnumerator OnActivate(Target _target)
        {
            yield return StartCoroutine(base.OnActivate(_target));

            if (_target.targetGO == null) yield break;

            List<GameObject> effectTargets = AoE.Targets(User, _target.targetGO.transform);

            foreach (GameObject effectTargetGO in effectTargets)
            {
                if (effectTargetGO == null) continue;

                Entity entity = effectTargetGO.GetComponent<Entity>();

                if (entity != null && entity.Unit != null)
                {
                    // The check uses enum order: a chosen state that is not above the unit's
                    // current one leaves the unit unchanged.
                    if (increaseOnly && stateToChangeTo <= entity.Unit.alertState)
                        continue;

                    if (entity.Unit.alertState != stateToChangeTo)
                    {
                        // Each changed unit gets its own pan, and the loop waits for it before
                        // moving to the next unit.
                        TrackTarget track = BeginTracking(User.transform);

                        while (IsPanning(track))
                        {
                            yield return null;
                        }

                        DoAlertStateChange(entity);
                        EndTracking(track);
                    }
                }
            }
        }

        private void DoAlertStateChange(Entity _entity)
        {
            if (_entity.Unit != null)
            {
                _entity.Unit.SetAlertState(stateToChangeTo, true);

                if (stateToChangeTo == Unit.AlertState.Alert)
                {
                    // Setting Alert also drops all of the unit's investigations.
                    _entity.Unit.ClearAllInvestigations(false);
                }
            }            
        }

        public override string PlainEnglish
        {
            get
            {
                string text = string.Empty;

                text += DefaultDelayText + ", the ability will change the alert state  on " + AoE.PlainEnglish("and") + ", to " + stateToChangeTo + ".";

                return text;
            }
        }

        public override bool HasManualCameraPan => true;
    }
}
