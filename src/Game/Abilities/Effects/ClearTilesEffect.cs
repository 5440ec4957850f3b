/*
 * Ability effect that clears every marked tile held by the unit on the picked target object. It
 * neither runs the base activation nor uses the area, so only the target itself is affected.
 * Missing targets, entities or units are ignored.
 */
using System.Collections;
using UnityEngine;

namespace Game.Abilities.Effects
{
    [AddComponentMenu("Ability Effect/Clear Tiles Effect")]
    public class ClearTilesEffect : AbilityEffect
    {
        public override IEnumerator OnActivate(Target _target)
        {
            if (_target != null && _target.targetGO != null)
            {
                var ent = _target.targetGO.GetComponent<Entity>();
                if (ent != null)
                {
                    if (ent.Unit != null)
                    {
                        ent.Unit.ClearAllMarkedTiles();
                    }
                }
            }
            // The effect's delay is waited by the ability before this runs.
            yield break;
        }

        public override string PlainEnglish
        {
            get
            {
                string text = string.Empty;

                text += DefaultDelayText + ", the ability will clear all the investigate tiles this unit has";

                return text;
            }
        }
    }
}
