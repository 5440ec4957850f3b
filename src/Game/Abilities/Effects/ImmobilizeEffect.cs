/*
 * Ability effect that, on activation, registers an ImmobilizeForTime instance for the picked
 * target, without the base activation wait or any immediate action.
 */
using System.Collections;
using UnityEngine;

namespace Game.Abilities.Effects
{
    public class ImmobilizeEffect : AbilityEffect
    {
        public override void Init(Entity _user)
        {
            base.Init(_user);
        }

        public override IEnumerator OnActivate(Target _target)
        {
            ImmobilizeForTime ift = new ImmobilizeForTime();
            AddEffectInstance(ift, _target);
            yield break;
        }
    }
}
