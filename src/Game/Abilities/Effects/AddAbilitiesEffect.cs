/*
 * Grants a fixed list of abilities to every entity in the effect's area when it activates, and
 * describes that grant in readable text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Solnelix;
using UnityEngine;
using Object = UnityEngine.Object;


namespace Game.Abilities.Effects
{
	[AddComponentMenu("Ability Effect/Add Abilities")]
	public class AddAbilitiesEffect : AbilityEffect
	{
		[ObjectPicker(new[] { "Assets/LevelDesign/NewAbilities" }, 0.7f)]
		[SerializeField] private List<Ability> abilitiesToAdd = new List<Ability>();
		public List<Ability> AbilitiesToAdd => this.abilitiesToAdd;

		public override IEnumerator OnActivate(Target _target)
		{
			yield return StartCoroutine(base.OnActivate(_target));
			Entity ent = null;
			List<GameObject> effectTargets = AoE.Targets(User, _target.targetGO.transform);
			foreach (var effectTarget in effectTargets)
			{
				ent = effectTarget.GetComponent<Entity>();
				if (ent == null) continue;
				
				foreach (Ability ability in this.abilitiesToAdd)
				{
					// Null entries are skipped, and an ability the entity already has is only
					// added again when that ability allows multiples.
					if (ability != null && ent.Abilities && (ability.AllowMultiple || !ent.Abilities.HasAbility(ability)))
					{
						ent.Abilities.AddAbility(ability);
					}
				}
			}
		}
		
		public override bool IsUsableWithTargets(List<Target> _abilTargets)
		{
			return base.IsUsableWithTargets(_abilTargets);
		}

		public override string PlainEnglish
		{
			get
			{
				var s = string.Empty;
				// An empty list, or one holding a single null entry, gives the warning instead of
				// a description.
				if ((this.abilitiesToAdd.Count == 1 && this.abilitiesToAdd.Exists((x) => x == null)) || this.abilitiesToAdd.Count == 0) return "<warning>NO ABILITIES ADDED.</warning>";
				var abilityString = string.Empty;
				Ability checking;
				string nonNullChecking;
				if (abilitiesToAdd.Count > 1)
				{
					for (int i = 0; i < this.abilitiesToAdd.Count; i++)
					{
						checking = this.abilitiesToAdd[i];
						nonNullChecking = checking != null ? ("\"" + (checking.DisplayName != string.Empty ? checking.DisplayName : checking.PrefabName) + "\"") : "NO ENTRY";
						// Items are joined with commas and the last gets "and": A, B, C becomes
						// "A", "B", and "C", while two items give "A" and "B" with a space instead
						// of a comma. Null entries print NO ENTRY, and an empty DisplayName falls
						// back to PrefabName.
						abilityString += i != this.abilitiesToAdd.Count - 1 ? nonNullChecking + (this.abilitiesToAdd.Count != 2 ? ", " : " ") : "and " + nonNullChecking;
					}
				}
				else if (this.abilitiesToAdd.Count == 1)
				{
					checking = this.abilitiesToAdd[0];
					string nc = checking != null ? ("\"" + (checking.DisplayName != string.Empty ? checking.DisplayName : checking.PrefabName) + "\"") : "NO ENTRY";
					abilityString += nc;
				}
				s += DefaultDelayText + ": the effect gives " +
					abilityString +
					" to " +
					AoE.PlainEnglish("and") + ".";
				return s;
			}
		}
	}
}
