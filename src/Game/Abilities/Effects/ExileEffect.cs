/*
 * Ability effect that, after the base activation coroutine completes, exiles each entity the area
 * selects around the picked target. It does nothing without a target object, and skips destroyed
 * objects and objects without an Entity component.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Game.Abilities.Effects
{
    [AddComponentMenu("Ability Effect/Exile Effect")]
    public class ExileEffect : AbilityEffect
    {
        public override IEnumerator OnActivate(Target _target)
        {
            yield return StartCoroutine(base.OnActivate(_target));

            if (_target != null && _target.targetGO)
            {
                // The area is centred on the picked target's transform.
                List<GameObject> effectTargets = AoE.Targets(User, _target.targetGO.transform);

                foreach (GameObject effectTargetGO in effectTargets)
                {
                    if (effectTargetGO == null) continue;

                    Entity ent = effectTargetGO.GetComponent<Entity>();

                    if (ent)
                    {
                        ent.Exile();
                    }
                }
            }
        }

        public override string PlainEnglish
        {
            get
            {
                string text = string.Empty;

                text += DefaultDelayText + ", The ability will exile " + AoE.PlainEnglish("and") + ".";

                return text;
            }
        }
    }
}
