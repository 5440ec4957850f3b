/*
 * Ability effect that, after the base activation wait, stops the current movement of each entity
 * the area selects around the picked target. Entities with free movement keep moving, as the
 * summary text also states.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Abilities.Effects
{
    [AddComponentMenu("Ability Effect/Cancel Movement Effect")]
    public class CancelMovementEffect : AbilityEffect
    {
        public override IEnumerator OnActivate(Target _target)
        {
            yield return StartCoroutine(base.OnActivate(_target));

            if (_target != null && _target.targetGO)
            {
                List<GameObject> effectTargets = AoE.Targets(User, _target.targetGO.transform);

                foreach (GameObject effectTargetGO in effectTargets)
                {
                    if (effectTargetGO == null) continue;

                    Entity ent;

                    ent = effectTargetGO.GetComponent<Entity>();

                    // Destroyed objects and objects without an Entity component are skipped before
                    // this check, so only entities without free movement are cancelled.
                    if (ent != null && !ent.Movement.IsFreeMovement)
                    {
                        ent.Movement.CancelMovement();
                    }
                }
            }
        }

        public override string PlainEnglish
        {
            get
            {
                string text = string.Empty;

                text += DefaultDelayText + ", " + AoE.PlainEnglish("and");
                text += " will be stopped in their tracks unless they have Free Movement.";

                return text;
            }
        }
    }
}
