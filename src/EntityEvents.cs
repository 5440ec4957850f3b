/*
 * Gathers the per-entity UnityEvents that other code raises or listens to, grouped by movement,
 * vision, abilities, turns, AI, UI and misc. Init must be called once the entity's Health and
 * Armour exist. It subscribes to their current-value changes and forwards the internal death event
 * to the global death event. Health changes are turned into damage, death and revive events, and
 * armour changes into armour damage. The nested classes give each generic UnityEvent argument list
 * a concrete named type.
 */
using UnityEngine;
using Game;
using System;
using UnityEngine.Events;
using Solnelix;
using Game.Abilities;
using Game.Actions;
using Game.Abilities.Effects;

[Serializable]
public class EntityEvents
{
	/// <summary>
	/// The entity given to Init. The health and armour handlers report against it.
	/// </summary>
	private Entity user;
	public UnityEvent onSpawn = new UnityEvent ();
	public UnityEvent onDeath = new UnityEvent ();
	public UnityEvent onRevive = new UnityEvent ();
	public UnityEvent onExile = new UnityEvent ();
	public UnityEvent onTakeDamage = new UnityEvent ();
	public UnityEvent onHealthDamage = new UnityEvent ();
	public UnityEvent onArmourDamage = new UnityEvent ();
	public UnityEvent onConsumed = new UnityEvent ();
	/// <summary>
	/// Hidden from the inspector. It fires on every death, even during a slot load when onDeath is
	/// skipped, and Init links it to the global onEntityDeath.
	/// </summary>
	[HideInInspector]
	public UnityEvent onDeathInternal = new UnityEvent ();

	//Movement
	public EntityTileEvent onReachTile = new EntityTileEvent ();
	public EntityTileEvent checkNextTile = new EntityTileEvent ();
	public UnityEvent onStartMove = new UnityEvent ();

	//Vision
	public GlobalEventsManager.HidingSpotEvent onEnterHidingSpot = new GlobalEventsManager.HidingSpotEvent ();
	public GlobalEventsManager.HidingSpotEvent onExitHidingSpot = new GlobalEventsManager.HidingSpotEvent ();
	public EntityVisionEvent onFirstEnterVision = new EntityVisionEvent ();
	public EntityVisionEvent onEnterVision = new EntityVisionEvent ();
	public EntityVisionEvent onExitVision = new EntityVisionEvent ();
	public EntityVisionEvent onMoveInsideVision = new EntityVisionEvent ();
	public UnityEvent onUpdateVision = new UnityEvent ();
    public UnityEvent onRendererVisible = new UnityEvent ();
    public UnityEvent onRendererInvisible = new UnityEvent ();

    public EntitySoundHeardEvent onSoundHeard = new EntitySoundHeardEvent ();

	//Actions & Abilities
	public GlobalEventsManager.EntityAbilityEvent onAbilityBegin = new GlobalEventsManager.EntityAbilityEvent ();
	public GlobalEventsManager.EntityAbilityEvent onAbilityActivate = new GlobalEventsManager.EntityAbilityEvent ();
	public GlobalEventsManager.EntityAbilityEvent onAbilityFinish = new GlobalEventsManager.EntityAbilityEvent ();
	public GlobalEventsManager.EntityAbilityEvent onAbilityGained = new GlobalEventsManager.EntityAbilityEvent ();
	public EntityActionEvent onActionBegin = new EntityActionEvent ();
	[HideInInspector]
	public EntityAbilityEffectBeginEvent onAbilityEffectBegin = new EntityAbilityEffectBeginEvent ();
	[HideInInspector]
	public EntityAbilityEffectEndEvent onAbilityEffectEnd = new EntityAbilityEffectEndEvent ();
	public EntityActionEvent onActionFinish = new EntityActionEvent ();
	public EntityActionEvent onEffectBegin = new EntityActionEvent ();
	public EntityCombatEvent onPreAttack = new EntityCombatEvent ();
	public EntityCombatEvent onAttack = new EntityCombatEvent ();
	public EntityCombatEvent onKill = new EntityCombatEvent ();
	public UnityEvent onBeenHit = new UnityEvent ();
	public EntityImpactEvent onImpact = new EntityImpactEvent ();
	public UnityEvent onAttackConfirm = new UnityEvent ();

	//Turns and Move
	public UnityEvent onTurnStart = new UnityEvent ();
	public UnityEvent onTurnEnd = new UnityEvent ();
	public UnityEvent onMoveEnd = new UnityEvent ();
	public UnityEvent onPreMove = new UnityEvent ();

	//AI
	public UnityEvent onAIEnd = new UnityEvent ();
	public UnityEvent onAIStart = new UnityEvent ();
	public UnityEvent onReachedPatrolPoint = new UnityEvent ();
	public EntityStateChangeEvent onAlertStateChange = new EntityStateChangeEvent ();
	public EntityFactionEvent onFactionChange = new EntityFactionEvent ();

	//UI
	public UnityEvent onSelected = new UnityEvent ();
	public UnityEvent onDeselected = new UnityEvent ();

	//Misc
	public UnityEvent onEntityEscaped = new UnityEvent ();
	public EntityTransformedEvent onTransformed = new EntityTransformedEvent ();
	public UnityEvent onEffectAdded = new UnityEvent ();
	public EntityAccessoryEvent onToggleAccessory = new EntityAccessoryEvent ();

    /// <summary>
    /// The listener added to onDeathInternal passes the entity to the global death event only when
    /// that event is non-null.
    /// </summary>
    public void Init(Entity _entity)
    {
        user = _entity;
        user.Health.Current.onValueChanged += OnHealthChanged;
        user.Armour.Current.onValueChanged += OnArmourChanged;

        onDeathInternal.AddListener(() =>
        {
            if (GlobalEventsManager.Instance.onEntityDeath != null) GlobalEventsManager.Instance.onEntityDeath.Invoke(user);
        });
    }

	/// <summary>
	/// A drop counts as damage only when health falls from a positive value, so hits on an
	/// already-dead entity raise nothing. For example, 5 to 0 fires onHealthDamage and then the
	/// death path, while 0 to -2 fires neither.
	/// </summary>
	void OnHealthChanged(int _old, int _new)
	{
		if (_new < _old && _old > 0)
        {
			onHealthDamage.Invoke ();

            // Reactions are removed and the internal death event fires before onDeath. onDeath is
            // skipped while loading from a slot. A non-lethal hit sets the unit to Alert instead.
            if (_new <= 0)
            {
                Reactions.Instance.RemoveEntityReactions(user);
                onDeathInternal.Invoke();

                if (!LoadLevel.LoadingFromSlot) onDeath.Invoke();
            }
			else if (user && user.Unit) user.Unit.SetAlertState (Unit.AlertState.Alert, true);
        }

		// This check is independent of the damage branch. Any rise from zero or below to a
		// positive value, such as 0 to 3, counts as a revive.
		if (_new > 0 && _old <= 0)
			onRevive.Invoke ();
	}

	void OnArmourChanged (int _old, int _new)
	{
		// Armour uses the same rule as health: 4 to 2 fires onArmourDamage, while 0 to 0 or any
		// increase does not.
		if (_new < _old && _old > 0) onArmourDamage.Invoke ();
	}

	/// <summary>
	/// TeleportUnit invokes onReachTile of this type with the previous tile first and the new tile
	/// second.
	/// </summary>
	public class EntityTileEvent : UnityEvent<Tile, Tile> {}
	public class EntityVisionEvent : UnityEvent<Entity> {}
	public class EntityActionEvent : UnityEvent<BasicAction, BasicAction> {}	
	public class EntityStateChangeEvent : UnityEvent<Unit.AlertState, Unit.AlertState> {}	
	public class EntitySoundHeardEvent : UnityEvent<GameObject, Tile, HearingSystem.SoundType> {}
	public class EntityCombatEvent : UnityEvent<Entity, Entity> {}
	public class EntityTransformedEvent : UnityEvent<Entity, Entity> {}
	public class EntityAccessoryEvent : UnityEvent<string, bool> {}
	public class EntityFactionEvent : UnityEvent<Faction, Faction> {}
	public class EntityImpactEvent : UnityEvent<DamageInfo> {}
	public class EntityAbilityEffectBeginEvent : UnityEvent<Ability, Ability, AbilityEffect> {}
	public class EntityAbilityEffectEndEvent : UnityEvent<Ability, Ability, AbilityEffect> {}
}
