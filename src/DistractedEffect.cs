/*
 * Ability effect that, after the base activation coroutine finishes, fires the
 * investigate-tile-changed event of each unit that the area selects around the picked target, so
 * those units refresh their investigations directly. Nothing happens without a target object.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DistractedEffect : Game.Abilities.AbilityEffect
{
    public override IEnumerator OnActivate(Game.Abilities.Target _target)
    {
        yield return StartCoroutine(base.OnActivate(_target));

        if (_target != null && _target.targetGO)
        {
            List<GameObject> effectTargets = AoE.Targets(User, _target.targetGO.transform);

            foreach (GameObject effectTargetGO in effectTargets)
            {
                Entity targetEnt = effectTargetGO.GetComponent<Entity>();

                // Objects without an Entity, or whose Entity has no Unit, are skipped.
                if (targetEnt != null && targetEnt.Unit != null)
                {
                    targetEnt.Unit.onInvestigateTileChanged.Invoke();
                }
            }
        }
    }

    public override string PlainEnglish
    {
        get
        {
            string text = string.Empty;

            text += "The target becomes distracted, updating their investigations without going through the Mark Tile Effect method.";

            return text;
        }
    }
}
