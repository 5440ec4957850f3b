/*
 * Looks under each AoE target, including inactive children, for every EffectSettings component
 * whose GameObject name equals the name of the effectToRemove prefab. Each match is turned off at
 * once and then destroyed. The base activation runs only after the removal, and nothing happens
 * when no prefab is set.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Solnelix;

namespace Game.Abilities.Effects
{
	[AddComponentMenu("Ability Effect/Remove Spawn Effect")]
	public class RemoveSpawnEffect : AbilityEffect
	{
		public GameObject effectToRemove;
		public override IEnumerator OnActivate(Target _target)
		{
			if (effectToRemove == null)
			{
				yield break;
			}

			List<GameObject> effectTargets = AoE.Targets(User, _target.targetGO.transform);
			{
				List<EffectSettings> settingsToRemove = new List<EffectSettings>();
				{
					List<EffectSettings> effectsFound = new List<EffectSettings>();
					foreach (GameObject eg in effectTargets)
					{
						effectsFound = eg.GetComponentsInChildren<EffectSettings>(true).ToList();
						if (effectsFound.Count == 0)
						{
							continue;
						}
						foreach (EffectSettings es in effectsFound)
						{
							if (es == null)
							{
								continue;
							}
							if (es.name == effectToRemove.name)
							{
								// Unity delays Destroy until later in the frame, so turning the
								// object off hides the effect at once.
								es.gameObject.SetActive(false);
								settingsToRemove.Add(es);

							}
						}
					}

					// The objects are destroyed only after the search is done, so the components
					// being walked are not removed while the loop is still going.
					for (int i = 0; i < settingsToRemove.Count; i++)
					{
						Destroy(settingsToRemove[i].gameObject);
					}
					yield return StartCoroutine(base.OnActivate(_target));
				}
			}
		}

		#region Plain English
		public override string PlainEnglish
		{
			get
			{
				string plainEnglish = string.Empty;
				string effectName = string.Empty;
				if (effectToRemove != null)
				{
					effectName = effectToRemove.name;
					plainEnglish += this.DefaultDelayText + ", the ability will attempt to remove " + effectName + " from "+ AoE.PlainEnglish() + ".";
					// Matching is done only through EffectSettings components, so a prefab without
					// one can never be matched.
					if (effectToRemove.GetComponent<EffectSettings>() == false)
					{
						plainEnglish += "\n\n";
						plainEnglish += "<color=#ff0000ff>The ability does NOT contain an EffectSettings so the ability will not be found. Please check the ability and apply EffectSettings.</color>";
					}
				}
				else
				{
					plainEnglish += "<color=#ff0000ff>Effect to remove has not been set. This ability will do nothing.</color>";
				}
				return plainEnglish;
			}
		}
		#endregion
	}
}
