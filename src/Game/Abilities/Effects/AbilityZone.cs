/*
 * Keeps a zone effect alive that grants abilities to entities inside an area. The constructor
 * subscribes OnTileReached to the global tile-reached event and Cancel unsubscribes it, so an
 * instance listens from creation until it is cancelled. Init copies its settings from an
 * AbilityZoneEffect. The applyAbilityEvents flags then decide when abilities are granted: on init,
 * at the start of each tick turn, when an entity steps into the area, or when it moves between
 * area tiles. Every grant goes through ApplyEffect.
 */
using System.Collections.Generic;
using UnityEngine;
using Solnelix;

namespace Game.Abilities.Effects
{
	[GameSave]
	public class AbilityZone : EffectInstance
	{
		public AbilityZone()
		{
			GlobalEventsManager.Instance.onEntityReachedTile += this.OnTileReached;
		}

		[GameSave] public bool shouldTopUp;
		[GameSave] public List<Ability> abilitiesGained = new List<Ability>();
		[GameSave] public List<Tile> affectedTiles = new List<Tile>();
		[GameSave] public List<GameObject> effectTargets = new List<GameObject>();
		[GameSave] public AbilityZoneEffect.Scope scope;
		[GameSave] public AbilityZoneEffect.ApplyAbilityEvents applyAbilityEvents;
		[GameSave] public bool moveWithTarget;
		[GameSave] public bool clearInstanceOnCancel;
		/// <summary>
		/// Maps each ability this zone created to the entity that received it; ClearAbilities walks
		/// it to remove them, and Local scope treats its keys as this zone's own abilities.
		/// </summary>
		[GameSave] public Dictionary<Ability, Entity> abilityEntities = new Dictionary<Ability, Entity>();
		
		public override void Init(AbilityEffect _effect, Target _target)
		{
			base.Init(_effect, _target);

			var ae = _effect as AbilityZoneEffect;
			
			shouldTopUp = ae.ShouldTopUp;
			abilitiesGained = ae.AbilitiesGained;
			affectedTiles = AoE.AreaTiles(_effect.User, OriginTrans);
			effectTargets = AoE.Targets(this.User, OriginTrans);
			scope = ae.refreshmodescope;
			applyAbilityEvents = ae.applyabilityevents;
			moveWithTarget = ae.MoveWithTarget;
			clearInstanceOnCancel = ae.ClearInstancesOnCancel;
			
			if (applyAbilityEvents.HasFlag(AbilityZoneEffect.ApplyAbilityEvents.OnEnter))
				AddAbilityToTargets();
			
			// A zero duration makes the zone one-shot: it grants on enter if that flag is set,
			// then cancels at once, which stops tile events and, with clearInstanceOnCancel set,
			// removes the abilities just granted.
			if (duration == 0) Cancel();
		}
		
		public override void OnTurnStart(TurnManager.TurnType _turn)
		{
			base.OnTurnStart(_turn);

			if (_turn != tickTurn)
				return;
			
			if (!IsActive) return;
			
			if (applyAbilityEvents.HasFlag(AbilityZoneEffect.ApplyAbilityEvents.OnStartTurn))
			{
				AddAbilityToTargets();
			}
		}

		private void AddAbilityToTargets()
		{
			// Targets are recomputed on each grant, so entities that moved in or out since Init
			// are picked up.
			this.effectTargets = AoE.Targets(User, OriginTrans);
			
			for (int i = 0; i < this.effectTargets.Count; i++)
			{
				ApplyEffect(effectTargets[i]);
			}
		}

		public override void ApplyEffect(GameObject _target)
		{
			Entity entity = _target.GetComponent<Entity>();
			
			base.ApplyEffect(_target);
			
			if (entity != null && entity.Abilities && !entity.HidingSpot)
			{
				Ability ability = GetAbilityWithinScope(this.scope, entity);
				
				// With nothing in scope every gained ability is created; otherwise only those
				// whose prefab the entity has no instance of yet are created, so repeated grants
				// do not stack duplicates.
				if (ability == null)
				{
					foreach (var ablity in this.abilitiesGained)
					{
						if (ablity != null)
						{
							ability = entity.Abilities.CreateAbility(ablity);
							if (ability != null) abilityEntities.AddIfNew(ability, entity);
						}
					}
				}
				else
				{
					foreach (var ablity in abilitiesGained)
					{
						if (ablity != null && !entity.Abilities.Instances.Exists((x) => entity.Abilities.Instance2Prefab(x) == ablity))
						{
							ability = entity.Abilities.CreateAbility(ablity);
							if (ability != null) abilityEntities.AddIfNew(ability, entity);
						}
					}
				}
				
				// Refresh runs on whatever ability holds after the loops: the last CreateAbility
				// result, or, in the second branch, the in-scope ability when nothing new was
				// created.
				if (ability != null) HandleRefresh(ability);
			}
		}

		private void OnTileReached(Entity _entity, Tile _currentTile, Tile _lastTile)
		{
			if (!IsActive) return;
			
			if (applyAbilityEvents.HasFlag(AbilityZoneEffect.ApplyAbilityEvents.OnEnter))
			{
				if (moveWithTarget) affectedTiles = AoE.AreaTiles(User, OriginTrans);
				
				// Entering means the new tile is in the area and the previous one is not, so
				// stepping from outside onto an area tile grants and stepping back out does not;
				// the grant goes to all current targets, not only the moving entity.
				if (this.affectedTiles.Contains(_currentTile) && !this.affectedTiles.Contains(_lastTile))
				{
					AddAbilityToTargets();
				}
			}
			
			if (applyAbilityEvents.HasFlag(AbilityZoneEffect.ApplyAbilityEvents.OnMoveWithin))
			{
				if (moveWithTarget) affectedTiles = AoE.AreaTiles(User, OriginTrans);
				
				if (affectedTiles.Contains(_lastTile) && this.affectedTiles.Contains(_currentTile))
				{
					AddAbilityToTargets();
				}
			}
		}

		private Ability GetAbilityWithinScope(AbilityZoneEffect.Scope _scope, Entity _ent)
		{
			switch (_scope)
			{
				case AbilityZoneEffect.Scope.Global:
					// Global scope matches any instance made from a gained prefab, whoever granted
					// it; Local scope only counts instances this zone created; any other scope
					// yields null.
					return _ent.Abilities.Instances.Find((x) => this.abilitiesGained.Contains(_ent.Abilities.Instance2Prefab(x)));
				case AbilityZoneEffect.Scope.Local:
					for (int i = 0; i < _ent.Abilities.Instances.Count; i++)
					{
						if (this.abilityEntities.ContainsKey(_ent.Abilities.Instances[i]))
						{
							return _ent.Abilities.Instances[i];
						}
					}
					return null;
			}
			return null;
		}

		private void HandleRefresh(Ability _ab)
		{
			if (this.shouldTopUp)
			{
				for (int i = 0; i < _ab.AbilityEffects.Length; i++)
				{
					_ab.AbilityEffects[i].RefreshEffectInstances();
				}
			}
		}
		
		public override void Cancel()
		{
			base.Cancel();
			if (clearInstanceOnCancel) ClearAbilities();
			GlobalEventsManager.Instance.onEntityReachedTile -= this.OnTileReached;
		}
		
		private void ClearAbilities()
		{
			foreach (Ability ability in abilityEntities.Keys)
			{
				abilityEntities[ability].Abilities.RemoveAbility(ability.Prefab);
			}
			abilityEntities.Clear();
		}
	}
}
