using Solnelix;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Game.Abilities;
using Object = UnityEngine.Object;

namespace Game.Abilities.Effects
{
    /// <summary>
    /// A turn that only moves along patrol points when in calm. Never does anything else.
    /// </summary>
    [AddComponentMenu("Ability Effect/MotivatioAI Effect")]
    public class MotivatioEntityAI : EntityAI
    {
        //Behavior for Motivato Entities
        public override IEnumerator DoTurn(Entity _user)
        {
            // With a null user the turn does nothing, and the base turn logic is skipped.
            if (_user != null)
            {
                yield return _user.StartCoroutine(base.DoTurn(_user));
            }
        }

        //Always just go to patrol point
        public override IEnumerator CalmTurn()
        {
            // Unlike the guard, this unit never runs the base calm logic; it only patrols.
            if (User.AP.Current.Value == 0) { yield break; }
            if (User.Unit.patrolRoute != null)                                                                                                              //if there is a target to loop to
            { yield return StartCoroutine(User.Actions.DoAction(DefaultActions.Instance.patrolAction)); }                                                   //moves to the (first) patrol point target to loop to
        }

        //Motivato's Don't do anything else
        public override IEnumerator SuspiciousTurn()
        {
            // Yields one frame so that callers waiting on the coroutine still get a frame of
            // delay.
            yield return null; //Waits a frame
        }

        public override IEnumerator AlertTurn()
        {
            yield return null; //Waits a frame
        }
    }
}
