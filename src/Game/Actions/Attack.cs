/*
 * Runs a full melee or ranged attack as a coroutine. DoAction first checks that the attack is
 * possible at all, then repositions the attacker: it leaves a hiding spot or paths into range. It
 * resolves pending reactions, re-validates, then runs camera tracking, rotation, PreAttack, the
 * animation, DoAttack and PostAttack in that order. PreAttack spends AP, DoAttack spends attack
 * actions and applies damage, and PostAttack emits sounds and may end the turn. Static helpers
 * such as CanAttack, CanAttackFromPosition, InRange, PathToAttack and CalculateDamageInfo need no
 * instance, so other systems can query them. The invalid and aborted paths mark the user's turn
 * complete and report Fail.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Solnelix;

namespace Game.Actions
{
	public class Attack : BasicAction
	{
		/// <summary>
		/// Intermediate record built by PrepareDamageResult; its damage is then replaced by the
		/// modifier function in CalculateDamageInfo, which also receives the flags.
		/// </summary>
		public struct DamageResult
		{
			public int damage;
			public bool backAttack;
			public bool defenderUnaware;
			public bool armourPiercing;
		}

		/// <summary>
		/// Reset at the start of each DoAction so that ConfirmAttack fires onAttackConfirm once,
		/// even when both the move step and the final confirmation call it.
		/// </summary>
		private bool attackConfirmed;

		public Attack() { }

		public override void Init(Entity _user)
		{
			base.Init(_user);
		}

		public override void OnActionPrepare(object _targetObj)
		{
			base.OnActionPrepare(_targetObj);
		}

		public override IEnumerator DoAction(object _defenderObj)
		{
			attackConfirmed = false;
			yield return StartCoroutine(base.DoAction(_defenderObj));

			ActionResult result = new ActionResult();
			GameObject defenderGO = _defenderObj as GameObject;
			// With no target, the action ends with a result whose status was never set, and the
			// turn is not marked complete.
			if(_defenderObj == null)
			{
				OnActionFinish(result);
				yield break;
			}

			Entity attacker = User;
			User.Unit.CurrentAttackTarget = defenderGO;
			// Looked up in parents so that a child object of the defender, such as a collider, can
			// be passed as the target.
			Entity defender = defenderGO.GetComponentInParent<Entity>();
			AttackConfig attackConfig = attacker.MainAttack;
			result.actionResultStatus = ActionResultStatus.Success;

			// If the defender has alternative target points, defenderGO becomes the point closest
			// to the attacker, so later range, sight and rotation use that point instead of the
			// root.
			AttackTargetTransforms att = defender.GetComponent<AttackTargetTransforms>();
			if(att)
			{
				defenderGO = att.ClosestTransform(User.transform).gameObject;
			}

			//first we check if the attack is at all possible. if it's totally invalid, we don't show the UI or anything.
			if(!BasicCanAttack(user, attackConfig, defender))
			{
				User.EntityCompletedTurn = true;
				result.actionResultStatus = ActionResultStatus.Fail;
				OnActionFinish(result);
				yield break;
			}

			// While hiding, range and sight are tested from the spot's external point, where the
			// attacker will stand after leaving. If it cannot attack from there, it moves, and the
			// move exits the spot first; otherwise it only exits.
			if(attacker.HidingSpot != null)
			{
				if(!CanAttackFromPosition(attacker, attacker.HidingSpot.externalPoint.position, attackConfig, defender, defender.transform.position))
				{
					yield return StartCoroutine(MoveToNewAttackPosition(attackConfig, attacker, defender));
				}
				else
				{
					if(attacker.HidingSpot)
					{
						yield return StartCoroutine(attacker.Actions.DoAction(DefaultActions.Instance.exitHidingSpot));
					}
				}
			}
			else if(!CanAttack(user, attackConfig, defender, defenderGO.transform.position))
			{
				// Out of range or sight from the current tile: it tries to path into range. If
				// there is no path or not enough resources, nothing moves and the final check
				// decides.
				yield return StartCoroutine(MoveToNewAttackPosition(attackConfig, attacker, defender));
			}

			// Reactions set off by the movement are resolved here so that the final check sees
			// their outcome.
			if(Reactions.Instance.IsReacting)
			{
				yield return StartCoroutine(Reactions.Instance.HandleReactions());
			}
			//final attack param check before confirming all other conditions are valid
			if(CanConfirmAttack(attacker, attackConfig, defender, defenderGO.transform.position))
			{
				ConfirmAttack();
				TrackTarget track = BeginTracking(User.transform);

				// The attack only proceeds after the camera has finished panning to the attacker.
				while(IsPanning(track))
				{
					yield return null;
				}

				if(attackConfig.rotateToFaceDefender)
				{
					yield return StartCoroutine(PreAttackRotation(attacker, attackConfig, defenderGO));
				}

				yield return StartCoroutine(PreAttack(attacker, attackConfig, defender));

				// At least two frames separate the trigger from the damage, even with no animator.
				// Example: captured at frame 100, the loop exits at frame 102.
				int preAniFrame = Time.frameCount;
				if(attacker.AniController != null)
				{
					attacker.AniController.SetTrigger("Attack");
					yield return StartCoroutine(attacker.AniController.WaitForAniEvent("Attack", 5f));
				}
				while(Time.frameCount - preAniFrame < 2)
				{
					yield return null;
				}

				// DoAttack deducts the attack action and applies damage; PostAttack then emits
				// sounds, raises kill events and may end the turn.
				yield return StartCoroutine(DoAttack(attacker, attackConfig, defender));

				yield return StartCoroutine(PostAttack(attacker, defender));

				// Like the trigger above, this is skipped when there is no animator.
				if(attacker.AniController != null)
				{
					yield return StartCoroutine(attacker.AniController.WaitForAniEnd("Attack", 5f));
				}

				// Reactions queued by the hit are handled before tracking ends and completion is
				// reported.
				if(Reactions.Instance.Queue.Count > 0)
				{
					yield return StartCoroutine(Reactions.Instance.HandleReactions());
				}

				User.Unit.CurrentAttackTarget = null;
				EndTracking(track);
				OnActionFinish(result);
			}
			else
			{
				//Abort the attack
				if(User.AniController != null && User.AniController.HasBool("InOverwatch"))
					User.AniController.SetBool("InOverwatch", false);
				// Aborting leaves overwatch if the animator has that flag, ends the user's turn
				// and reports Fail.
				User.EntityCompletedTurn = true;
				result.actionResultStatus = ActionResultStatus.Fail;
				OnActionFinish(result);
			}
		}

		/// <summary>
		/// Raises onAttackConfirm at most once per DoAction; MoveToNewAttackPosition calls it
		/// before moving so listeners learn of the commitment early.
		/// </summary>
		private void ConfirmAttack()
		{
			if(!attackConfirmed)
			{
				attackConfirmed = true;
				User.Events.onAttackConfirm.Invoke();
			}
		}

		/// <summary>
		/// Full check from the attacker's current position: basic eligibility, then range, then
		/// line of sight, stopping at the first failure.
		/// </summary>
		public static bool CanAttack(Entity _attacker, AttackConfig _attackConfig, Entity _defender, Vector3 _defenderPosition)
		{
			if(!BasicCanAttack(_attacker, _attackConfig, _defender))
			{
				return false;
			}

			if(!InRange(_attacker.transform.position, _defenderPosition, _attackConfig, _attacker)) //range
			{
				return false;
			}

			if(!CanSee(_attacker, _attacker.transform.position, _defender, _defenderPosition))//obstructions
			{
				return false;
			}
			return true;
		}

		private bool CanConfirmAttack(Entity _attacker, AttackConfig _attackConfig, Entity _defender, Vector3 _defenderPosition)
		{
			if(_attacker.HidingSpot != null)
			{
				return false;
			}

			if(!BasicCanAttack(_attacker, _attackConfig, _defender))
			{
				return false;
			}

			if(!InRange(_attacker.transform.position, _defenderPosition, _attackConfig, _attacker)) //range
			{
				return false;
			}

			if(!CanSee(_attacker, _attacker.transform.position, _defender, _defenderPosition))//obstructions
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Position-independent checks. It fails on nulls, a disabled attack action, either side
		/// dead, an unattackable defender, too few attack actions or AP, or a blocked hiding-spot
		/// exit. Example: AP 1 against APCost 2 returns false.
		/// </summary>
		public static bool BasicCanAttack(Entity _attacker, AttackConfig _attackConfig, Entity _defender)
		{
			if(_attacker == null || _defender == null || _attackConfig == null)
			{
				return false;
			}

			if(DisableUnitActionPassiveEffect.IsActionDisabled(_attacker, DefaultActions.Instance.attack))
			{
				return false;
			}

			if(!_attacker.IsAlive || !_defender.IsAlive)
			{
				return false;
			}

			if(!_defender.CanBeAttacked)
			{
				return false;
			}

			if(_attacker.AttackActions.Current.Value < _attackConfig.AttackActionCost)
			{
				return false;
			}

			if(_attacker.AP.Current.Value < _attackConfig.APCost)//AP cost
			{
				return false;
			}

			if(_attacker.Movement.IsHidingSpotExitObstructed)
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Tests a hypothetical attacker position for cost, range and obstruction. It skips the
		/// alive and disabled checks, and it skips the obstruction test when the attacker has no
		/// Vision.
		/// </summary>
		public static bool CanAttackFromPosition(Entity _attacker, Vector3 _attackerPosition, AttackConfig _attackConfig, Entity _defender, Vector3 _defenderPosition)
		{
			if(_attacker == null || _attackConfig == null)
				return false;

			if(_attacker.AttackActions.Current.Value < _attackConfig.AttackActionCost)
			{
				return false;
			}

			if(_attacker.AP.Current.Value < _attackConfig.APCost)//AP cost
			{
				return false;
			}

			if(!InRange(_attackerPosition, _defenderPosition, _attackConfig, _attacker)) //range
			{
				return false;
			}
			if(_attacker.Vision != null && !_attacker.Vision.IsUnobstructed(_attackerPosition, _defender, _defenderPosition, _attacker.Vision.Range.Value))
			{
				return false;
			}

			return true;
		}

		/// <summary>
		/// Moves only when both costs can still be paid and a non-empty path exists. The hiding
		/// spot is exited before the move, since the path starts from outside it.
		/// </summary>
		IEnumerator MoveToNewAttackPosition(AttackConfig _attackConfig, Entity _attacker, Entity _defender)
		{
			if(user.AttackActions.Current.Value >= _attackConfig.AttackActionCost && user.AP.Current.Value >= _attackConfig.APCost)
			{
				List<PathNode> attackPath = PathToAttack(user, _defender, _attackConfig);
				if(attackPath != null && attackPath.Count > 0)
				{
					ConfirmAttack();

					if(_attacker.HidingSpot)
					{
						yield return StartCoroutine(_attacker.Actions.DoAction(DefaultActions.Instance.exitHidingSpot));
					}
					yield return StartCoroutine(_attacker.Actions.DoAction(DefaultActions.Instance.move, attackPath));
				}
			}
		}

		/// <summary>
		/// Aims at the defender's target point closest to the attacker, and its tile, when such
		/// points exist. The attacker's current AP is passed as the path budget. Returns null for a
		/// null attacker or defender.
		/// </summary>
		public static List<PathNode> PathToAttack(Entity _attacker, Entity _defender, AttackConfig _attackConfig)
		{
			if(_attacker == null)
				return null; //this means something is wrong. I'm banking on not having to else out the rest of this section
			if(_defender == null)
				return null;

			Vector3 targetPosition = _defender.transform.position;

			AttackTargetTransforms targetTransforms = _defender.GetComponent<AttackTargetTransforms>();
			Tile targetTile = _defender.CurrentTile;
			if(targetTransforms != null)
			{
				Transform targetTransform = targetTransforms.ClosestTransform(_attacker.transform);
				if(targetTransform)
				{
					targetPosition = targetTransform.position;
					// First() gives null if no Tile sits at the closest target transform position.
					targetTile = Solnelix.Grid.Instance.GetGridObjectsWithComponent<Tile>(targetPosition).First();
				}
			}

			return _attacker.Movement.GetPathInToAttackRange(targetTile, _attackConfig, _defender, targetPosition, _attacker.AP.Current.Value);
		}


		public static bool InRange(Entity _attacker, Vector3 _defenderPosition, AttackConfig _attackConfig)
		{
			return InRange(_attacker.transform.position, _defenderPosition, _attackConfig, _attacker);
		}

		public static bool InRange(Entity _attacker, GameObject _defender, AttackConfig _attackConfig)
		{
			return InRange(_attacker.transform.position, _defender.transform.position, _attackConfig, _attacker);
		}

		/// <summary>
		/// Effective range is the smaller of attack range and vision range, plus 0.51 of tolerance.
		/// Example: range 5 and vision 3 give 3, so distance 3.5 passes and 3.6 fails. A null
		/// config returns false.
		/// </summary>
		public static bool InRange(Vector3 _attackerPosition, Vector3 _defenderPosition, AttackConfig _attackConfig, Entity _attacker)
		{
			if(_attackConfig == null)
				return false;

			float realRange = Mathf.Min(_attackConfig.range, _attacker.Vision.Range.Value);
			if(Vector3.Distance(_attackerPosition, _defenderPosition) <= realRange + .51f)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Requires the defender to be in the attacker's current EnemiesInVision set and an
		/// unobstructed line to the defender within vision range.
		/// </summary>
		public static bool CanSee(Entity _attacker, Vector3 _attackerPosition, Entity _defender, Vector3 _defenderPosition)
		{
			if(_attacker == null)
				return false;
			if(_defender == null)
				return false;

			if((_attacker.Vision.EnemiesInVision.Contains(_defender) && _attacker.Vision.IsUnobstructed(_attacker.transform.position, _defender, _defenderPosition, _attacker.Vision.Range.Value)))
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Turns the attacker toward the resolved target point; a null target skips the rotation.
		/// </summary>
		IEnumerator PreAttackRotation(Entity _attacker, AttackConfig _attackConfig, GameObject _defenderGO)
		{
			if(_defenderGO != null)
			{
				yield return StartCoroutine(_attacker.Rotation.RotateToFace(EntityRotation.RotationMethod.Smart, _defenderGO.transform.position - _attacker.transform.position, 90f));
			}
		}

		/// <summary>
		/// AP is spent here, before any null check on the defender. A defender that sees the
		/// attacker gets the Defend trigger, otherwise Stop. The global pre-attack event receives a
		/// damage preview from the current position, and any queued reactions are then handled.
		/// </summary>
		IEnumerator PreAttack(Entity _attacker, AttackConfig _attackConfig, Entity _defender)
		{
			_attacker.AP.Current.Subtract(_attackConfig.APCost);
			if(_defender == null)
				yield break;

			if(_defender.AniController != null)
			{
				if(_defender.Vision.EnemiesInVision.Count > 0 && _defender.Vision.EnemiesInVision.Contains(_attacker))
				{
					_defender.AniController.SetTrigger("Defend", -1f);
				}
				else
				{
					_defender.AniController.SetTrigger("Stop", 3f);
				}
			}

			DamageResult damage = PrepareDamageResult(_attackConfig, _attacker, _defender, _attacker.transform.position);

			_attacker.Events.onPreAttack.Invoke(User, _defender);
			GlobalEventsManager.Instance.onPreEntityAttacked?.Invoke(_attacker, _defender, damage);
			if(Reactions.Instance.Queue.Count > 0)
			{
				yield return StartCoroutine(Reactions.Instance.HandleReactions());
			}
		}

		/// <summary>
		/// The attack sound is always made. A hostile defender with a Unit also makes its hit
		/// sound. A kill raises onKill and records the corpse. AttackComplete fires on a kill or
		/// when attack actions reach 0, and 0 remaining attack actions also ends the turn.
		/// </summary>
		IEnumerator PostAttack(Entity _attacker, Entity _defender)
		{
			HearingSystem.Instance.MakeSound(_attacker.gameObject, _attacker.transform.position, _attacker.MainAttack.AttackSoundRange, _attacker, HearingSystem.SoundType.Investigatable, _attacker.MainAttack.soundRangeEnum, _attacker.CurrentTile);

			if(_defender != null && _attacker != null && _defender.Unit != null && _attacker.IsMyEnemy(_defender, true))
			{
				HearingSystem.Instance.MakeSound(_defender.gameObject, _defender.transform.position, _defender.Unit.soundRangeOnEnemyHit, _defender, HearingSystem.SoundType.Investigatable, _defender.Unit.soundRangeEnum, _defender.CurrentTile);
			}
			if(!_defender.IsAlive)
			{
				_attacker.Events.onKill.Invoke(_attacker, _defender);
				_attacker.Unit.AllCorpsesSeen.Add(_defender);

				_attacker.AniConfig.SetTrigger("AttackComplete");
			}
			else if(_attacker.AttackActions.Current.Value == 0)
			{
				_attacker.AniConfig.SetTrigger("AttackComplete");
			}

			if(User.AttackActions.Current.Value == 0)
			{
				if(User.AniController != null && User.AniController.HasBool("InOverwatch"))
					User.AniController.SetBool("InOverwatch", false);
				User.EntityCompletedTurn = true;
			}

			yield return null;
		}

		/// <summary>
		/// The attack action cost is subtracted only when a config is given; damage follows either
		/// way.
		/// </summary>
		public IEnumerator DoAttack(Entity _attacker, AttackConfig _attackConfig, Entity _defender)
		{
			if(_attackConfig != null)
			{
				_attacker.AttackActions.Current.Subtract(_attackConfig.AttackActionCost);
			}

			yield return StartCoroutine(DoDamage(_attacker, _attackConfig, _defender));
		}

		/// <summary>
		/// The weapon is recorded only for units with at least one equipped weapon. Damage is
		/// scaled by ModifiedDamage, and floaty text shows only when the defender's UI enables it.
		/// </summary>
		public IEnumerator DoDamage(Entity _attacker, AttackConfig _attackConfig, Entity _defender)
		{
			Weapon currentWeapon = null;
			if (_attacker.Unit != null)
			{
				if (_attacker.Unit.equippedWeapons.Count > 0)
				{
					currentWeapon = _attacker.Unit.CurrentWeapon;
				}
			}
			DamageInfo info = CalculateDamageInfo(_attacker, _attackConfig, _defender, _attacker.transform.position, ModifiedDamage, currentWeapon);

			_defender.Damage(info);

			if(_defender != null && _defender.UI != null && _defender.UI.DamageTextOnHit)
			{
				this.DisplayFloatyText(info, _attacker, _defender);
			}


			_attacker.Events.onAttack.Invoke(_attacker, _defender);
			GlobalEventsManager.Instance.onEntityAttacked.Invoke(_attacker, _defender);
			yield break;
		}

		/// <summary>
		/// The source action in DamageInfo is the active ability's prefab if one is in use.
		/// Otherwise it is the group-attack proxy when the main attack's group target is this
		/// defender, and otherwise the default attack prefab.
		/// </summary>
		public static DamageInfo CalculateDamageInfo(Entity _attacker, AttackConfig _attackConfig, Entity _defender, Vector3 _attackerPos, Func<Entity, int, DamageResult, int> _modifiedDamage, Weapon _damagingWeapon = null)
		{
			DamageResult result = PrepareDamageResult(_attackConfig, _attacker, _defender, _attackerPos);

			result.damage = _modifiedDamage(_attacker, result.damage, result);

			GameObject actionGO = DefaultActions.Instance.attack;
			if(_attacker.Abilities.AbilityInUse != null)
			{
				actionGO = _attacker.Abilities.AbilityInUse.Prefab.gameObject;
			}
			else if(_attacker != null && _defender != null && _attacker.MainAttack != null && _attacker.MainAttack.GroupAttackTarget == _defender)
			{
				actionGO = DefaultActions.Instance.groupAttackProxy;
			}

			return new DamageInfo(result.damage, _attackConfig.damageType, _attacker.gameObject, _defender.gameObject, actionGO, result.armourPiercing, _attackConfig.IsRetaliating, _damagingWeapon);
		}

		void DisplayFloatyText(DamageInfo _info, Entity _attacker, Entity _defender)
		{
			FloatyText.EffectType effectType = FloatyText.EffectType.Standard;
			// Shows the damage negated, so 7 becomes "-7", at the attacker-defender midpoint
			// raised 2.4 units.
			_defender.UI.DisplayFloatyText((-_info.Damage).ToString(), effectType, (Vector3.Lerp(_attacker.transform.position, _defender.transform.position, .5f) + Vector3.up * 2.4f));
		}

		public static DamageResult PrepareDamageResult(AttackConfig _attackConfig, Entity _attacker, Entity _defender, Vector3 _attackerPos)
		{
			return new DamageResult()
			{
				defenderUnaware = DefenderUnaware(_defender),
				backAttack = IsBackAttackDirection(_attackerPos, _defender),
				damage = _attackConfig.Damage,
				armourPiercing = _attackConfig.pierceArmour
			};
		}

		/// <summary>
		/// Scales by the multiplier as a percent, truncates, adds the bonus and clamps at 0.
		/// Example: 10 at 150 plus 2 gives 15 + 2 = 17; 10 at 50 with bonus -10 gives 5 - 10,
		/// clamped to 0.
		/// </summary>
		public static int ModifiedDamage(Entity _attacker, int _damage, DamageResult _result)
		{
			return Mathf.Clamp((int)(_damage * (_attacker.MainAttack.DamageMultiplier / 100f)) + _attacker.MainAttack.DamageBonus, 0, int.MaxValue);
		}

		/// <summary>
		/// Only a Unit in the Alert state counts as aware; a null defender or one without a Unit is
		/// unaware.
		/// </summary>
		private static bool DefenderUnaware(Entity _defender)
		{
			if(_defender != null && _defender.Unit != null && _defender.Unit.alertState == Unit.AlertState.Alert)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// The direction from attacker to defender is compared with the defender's forward.
		/// Directly behind gives an angle of 0, a back attack; head-on gives 180, not one; the
		/// cutoff is below 50 degrees.
		/// </summary>
		private static bool IsBackAttackDirection(Vector3 _attackerPos, Entity _defender)
		{
			if(_defender != null)
			{
				Vector3 attackDirUnit = (_defender.transform.position - _attackerPos).normalized;

				float angle = Vector3.Angle(attackDirUnit, _defender.transform.forward);

				if(angle < 50f)
				{
					return true;
				}
			}
			return false;
		}

	}
}
