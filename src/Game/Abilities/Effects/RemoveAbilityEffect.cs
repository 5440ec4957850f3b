/*
 * For every Entity in the AoE that has an abilities component, removes each ability in the list
 * using the configured removalAmount. Each listed prefab is first passed through
 * CheckAbilityPrefab together with the entity, and the result is what gets removed. Null targets,
 * entities without abilities and null list entries are skipped. PlainEnglish joins the names of
 * the listed abilities into one readable sentence.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Solnelix;

namespace Game.Abilities.Effects
{
	/// <summary>
	/// Removes abilities from the target entity based on the ability's DisplayName or PrefabName
	/// </summary>
	[AddComponentMenu("Ability Effect/Remove Ability Effect")]
	public class RemoveAbilityEffect : AbilityEffect
	{
        [SerializeField, ObjectPicker(new string[]{ "Assets/LevelDesign/NewAbilities" }, 0.7f, null)]
        private List<Ability> abilitiesToRemove = new List<Ability>();
		[SerializeField]
		private RemovalAmount removalAmount;

		public override IEnumerator OnActivate(Target _target)
		{
			yield return StartCoroutine(base.OnActivate(_target));

			if (_target != null && _target.targetGO)
			{
				List<GameObject> effectTargets = AoE.Targets(User, _target.targetGO.transform);

				foreach (GameObject effectTarget in effectTargets)
				{
					if (effectTarget == null)
						continue;

					Entity entity = effectTarget.GetComponent<Entity>();
					if (entity == null || !entity.Abilities)
						continue;

					foreach (Ability prefabToRemove in abilitiesToRemove)
					{
						if (prefabToRemove == null)
							continue;

						//determine if the ability we are trying to remove is SUPPOSED to be the prefab name or the display name
						Ability convertedPrefab = CheckAbilityPrefab(entity, prefabToRemove);

						entity.Abilities.RemoveAbilityPrefab(convertedPrefab, removalAmount);
					}
				}
			}
		}

		#region Plain English
		public override string PlainEnglish
		{
			get
			{
				string plainEnglish = string.Empty;
				string removalList = string.Empty;
				List<Ability> nonNullAbilities = abilitiesToRemove.FindAll(x => x != null);

				for (int i = 0; i < nonNullAbilities.Count; i++)
				{
					Ability prefab = nonNullAbilities[i];
					if (!prefab) 
						continue;

					//if we have a display name
					if (prefab.DisplayName != string.Empty)
						removalList += prefab.DisplayName;
					else
						removalList += prefab.PrefabName;

					// Joins the names as a list. Three names A, B and C become "A, B and C": index
					// 0 adds ", ", index 1 (Count - 2) adds " and ", and the last index adds
					// nothing. Two names become "A and B".
					if (i == nonNullAbilities.Count - 2)
					{
						removalList += " and ";
					}
					else if (i < nonNullAbilities.Count - 1)
					{
						removalList += ", ";
					}
				}

				if (nonNullAbilities.Count > 0 && removalList != string.Empty)
				{
					
					//otherwise add the ability
					if (nonNullAbilities.Count > 1 || removalAmount == RemovalAmount.All)
					{
						// The plural "abilities" is used for more than one ability, or when all
						// copies are removed.
						removalList += " abilities";
					}
					else
					{
						removalList += " ability";
					}
					// The removal amount is printed in lower case before the names, for example
					// "remove all ...".
					plainEnglish += DefaultDelayText + ", this ability will attempt to remove " + removalAmount.ToString().ToLower() + " " + removalList + " from " + AoE.PlainEnglish() + ".";
				}
				else
				{
					plainEnglish += "<warning>Warning: No abilities specified to remove. Nothing will happen!</warning>";
				}
				return plainEnglish;
			}
		}
		#endregion
	}
}
