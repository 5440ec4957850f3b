/*
 * Effect instance that, on Init, caches the objects the area selects around its origin.
 */
using UnityEngine;

namespace Game.Abilities.Effects
{
    public class ImmobilizeForTime : EffectInstance
    {
        public override void Init(AbilityEffect _effect, Target _target)
        {
            base.Init(_effect, _target);
            cachedEffectTargetGOs = AoE.Targets(User, OriginTrans);
        }
    }
}
