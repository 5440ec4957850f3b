using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Solnelix;
using Game.UI;

namespace Game.Abilities.Effects {
	/*
	 * Use this to cause an entity to be selected. Click/touch of the user's icon in the action queue as well as
	 * other kinds of UI happenings or game events can call this up.
	 */
	[AddComponentMenu("Ability Effect/Select Unit Effect")]
	public class SelectUnitEffect : AbilityEffect {
		public override IEnumerator OnActivate(Target _target) {
			yield return StartCoroutine(base.OnActivate(_target));
            if (_target.targetGO == null)
            {
                yield break;
            }
			var effectTargets = AoE.Targets(User, _target.targetGO.transform);
            // Only the first AoE target is selected; later ones are ignored.
            if(effectTargets.Count > 0 && effectTargets[0] != null)
            {
                FindInteractableObjects.Instance.Select(effectTargets[0]);
            }
		}

        public override string PlainEnglish
        {
            get
            {
                string final = string.Empty;

                final += DefaultDelayText + " this ability will select the target.";

                return final;
            }
        }
    }
}
