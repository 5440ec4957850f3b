/*
 * Makes the user perform its normal attack action against targets in the effect's area, with AP
 * and attack-action costs taken either from the user's main attack or from this effect. In
 * single-target mode the aiming system picks one attackable entity; otherwise each attackable
 * entity is attacked in turn, each attack finishing before the next starts. Attack puts the costs
 * and the retaliation flag onto MainAttack for one attack and restores them afterwards.
 */
using System.Collections;
using UnityEngine;

namespace Game.Abilities.Effects
{
	[AddComponentMenu("Ability Effect/Attack Effect")]
	public class AttackEffect : AbilityEffect
	{
		[SerializeField][Tooltip("Should this ability use the default AP cost for this effect or use custom values")]
		private CostMode apCostMode;
		[SerializeField]
		private int apCost;
		[SerializeField] [Tooltip("Should this ability use the default Attack costs for this effect or use a custom value")]
		private CostMode attackActionCostMode;
		
		[SerializeField]
		private int attackActionCost;
		[SerializeField]
		private bool isRetaliation;
		[SerializeField]
		private bool singleTarget = true;

		public override bool EffectConditions(Target _target)
		{
			if (_target.targetGO == null) return false;
			if (!this.User.IsAlive) return false;

			// At least one attack action must remain regardless of the configured attack-action
			// cost, which IsUsableWithTargets checks separately.
			if (this.User.AttackActions.Current.Value < 1) return false;

            return true;
		}

		public override IEnumerator OnActivate(Target _target)
		{
			yield return StartCoroutine(base.OnActivate(_target));

            if (_target.targetGO == null) yield break;
			if (!this.User.IsAlive) yield break;

			var targetGO = _target.targetGO;
			
			var effectTargets = AoE.Targets(User, _target.targetGO.transform);
			if (this.singleTarget)
			{
				var entTargets = new System.Collections.Generic.List<Entity>();
				foreach (var effectTarget in effectTargets)
				{
					if (effectTarget == null) continue;

					var ent = effectTarget.GetComponent<Entity>();
					entTargets.Add(ent);
				}

				// Non-attackable entities are dropped first, so ChooseBestTarget only sees valid
				// candidates; if it returns null, nothing is attacked.
				entTargets = entTargets.FindAll((x) => this.User.Unit.IsAttackable(x));

				var bestTarget = AimingSystem.Instance.ChooseBestTarget(this.User, entTargets);
				if (bestTarget != null)
				{
					yield return this.User.StartCoroutine(Attack(bestTarget.gameObject));
				}
			}
			else
			{
				foreach (var effectTargetGO in effectTargets)
				{
					if (effectTargetGO == null) continue;
					var ent = effectTargetGO.GetComponent<Entity>();
					if(this.User.Unit.IsAttackable(ent))
						yield return this.User.StartCoroutine(Attack(ent.gameObject));
				}
			}
		}

        /// <summary>
        /// Returns the same choice that single-target activation makes, or null when singleTarget
        /// is off.
        /// </summary>
        private Entity TargetToAttack(Target _target)
		{
			Entity foundEnt = null;
			var effectTargets = AoE.Targets(User, _target.targetGO.transform);
			if (this.singleTarget)
			{
				var entTargets = new System.Collections.Generic.List<Entity>();
				foreach (var effectTarget in effectTargets)
				{
					if (effectTarget == null) continue;

					var ent = effectTarget.GetComponent<Entity>();
					entTargets.Add(ent);
				}

				entTargets = entTargets.FindAll((x) => this.User.Unit.IsAttackable(x));
				foundEnt = AimingSystem.Instance.ChooseBestTarget(this.User, entTargets);
			}

			return foundEnt;
		}

		private IEnumerator Attack(GameObject _target)
		{
			User.MainAttack.IsRetaliating = this.isRetaliation;
			
			// The originals are saved first so the main attack returns to its own costs once
			// DoAction completes; in Default cost mode the properties read MainAttack itself, so
			// the values written are unchanged.
			var originalAP = User.MainAttack.APCost;
			var originalActions = User.MainAttack.AttackActionCost;
			
			User.MainAttack.AttackActionCost = this.AttackActionCost;
			User.MainAttack.APCost = this.APCost;

			yield return User.StartCoroutine(User.Actions.DoAction(DefaultActions.Instance.attack, _target, null));
			
			User.MainAttack.APCost = originalAP;
			User.MainAttack.AttackActionCost = originalActions;
			User.MainAttack.IsRetaliating = false;
		}
		
		public override bool IsUsableWithTargets(System.Collections.Generic.List<Target> _targets)
		{
			// The effect is usable only if both the effective AP cost and the attack-action cost
			// are covered; with a custom AP cost of 3 and 2 AP left, it returns false.
			if (this.APCost > this.User.AP.Current.Value || AttackActionCost > User.AttackActions.Current.Value) return false;
			return base.IsUsableWithTargets(_targets);
		}

		public int AttackActionCost
		{
			get
			{
				// Default mode reads the main attack's cost on every access, so it follows later
				// changes to that attack.
				if(attackActionCostMode == CostMode.Default)
					return User.MainAttack.AttackActionCost;
				
				return attackActionCost;
			}
		}
		
		public int APCost {
			get
			{
				if (apCostMode == CostMode.Default)
					return User.MainAttack.APCost;
				
				return apCost;
			}
		}

		public override string PlainEnglish
		{
			get
			{
				var s = string.Empty;

				s += DefaultDelayText + ", the ability performs an attack using the user's default attack configuration against " +
				     AoE.PlainEnglish("and") + ".";

				s += " This effect costs " + (apCostMode != CostMode.Default ? apCost + " AP." : " the user's default AP attack cost.");
				s += " This effect costs " + (attackActionCostMode != CostMode.Default ? attackActionCost + " Attack Actions." : " the user's default AttackAction cost.");
				return s;
			}
		}
	}
}
