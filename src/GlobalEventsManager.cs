using Game;
using Game.Actions;
using static Game.Unit;
using Solnelix.Saving;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// This singleton class holds many global events that can be accessed from anywhere.
/// These events should not be used in Game Saves as when the game is loaded, no objects will be subscribed to the events.
/// </summary>
public class GlobalEventsManager : MonoBehaviour
{
    #region Events
    /// <summary>Invoked when a tile changes</summary>
    public OnTileVisibilityChange onTileVisibilityChange;
    /// <summary>Invoked when you click on a tile</summary>
    public OnTileClick onTileClick;
    /// <summary>Invoked when you hover over a tile</summary>
    public OnTileHover onTileHover;

    /// <summary>Invoked when a game object begins moving towards tileto</summary>
    public System.Action<Entity, Tile, Tile> onEntityBeginMoveTile;
    /// <summary>Invoked when a game object reached tileto</summary>
    public System.Action<Entity, Tile, Tile> onEntityReachedTile;

    /// <summary>
    /// Plain delegates such as this one are null until something subscribes, so invoke them with a
    /// null check.
    /// </summary>
    public System.Action<Entity> onEntityExiled;

    /// <summary>Invoked when a turn is started</summary>
    public OnStartTurn onStartTurn;
    /// <summary>Invoked when a turn ends</summary>
    public OnEndTurn onEndTurn;

    //LIFEFORMS
    /// <summary>
    /// Invoked before an entity has attacked another.
    /// 
    /// 1: Entity - Attacker
    /// 2: Entity - Defender
    /// 3: Attack.DamageResult - Damage Result (use this to change damage dealt)
    /// </summary>
    public OnPreEntityAttacked onPreEntityAttacked;
    /// <summary>
    /// Invoked when an Entity is consumed (usually by a killer, but not always)
    /// </summary>
    public OnEntityConsumed onEntityConsumed;

    public System.Action<Entity> onEntityDeath;

    //INTERACTABLES
    /// <summary>
    /// Invoked when when units are within door's pick radius
    /// </summary>
    public OnDoorApproach onDoorApproach;
    
    /// <summary>
    /// Invoked when a Panoptica Event Trigger entity is begun
    /// </summary>
    public OnPAEventTrigger onPAEventTrigger; 
    /// <summary>
    /// Invoked when a Panoptica Message is a Success Message (i.e. Not invalidated or negated)
    /// </summary>
    public OnPAMessageSuccess onPAMessageSuccess; 

    /// <summary>
    /// Invoked when a new entity is spawned
    /// </summary>
    public OnEntitySpawn onEntitySpawned;

    /// <summary>
    /// These delegate fields start null; callers must check before invoking.
    /// </summary>
    public OnSelected onSelect;
    public OnEntityEscape onEntityEscaped;
    public OnEntityTransformed onEntityTransformed;

    #endregion
    #region Delegates
    /// <summary>
    /// The delegates are declared public so listeners outside this class can match their
    /// signatures.
    /// </summary>
    public delegate void OnTileVisibilityChange();
    public delegate void OnTileClick(Tile _tile);
    public delegate void OnTileHover(Tile _tile);
    public delegate void OnStartTurn(TurnManager.TurnType _turnType);
    public delegate void OnEndTurn(TurnManager.TurnType _turnType);
    // LIFEFORMS
    public delegate void OnPreEntityAttacked(Entity _attacker, Entity _defender, Attack.DamageResult _damageResult);
    public delegate void OnEntityConsumed(Entity _ent);
    // INTERACTABLES
    public delegate void OnDoorApproach(Entity _gridObject, Door _door);
    public delegate void OnPAEventTrigger(DialogueSystem.TriggerEvents _triggerEvent, int _chanceToTrigger);
    public delegate void OnPAMessageSuccess();
    /// <summary>Used for commands to create new game objects</summary>
    public delegate void OnEntitySpawn(Entity _entity);
    public delegate void OnSelected(GameObject _gameObject);
    public delegate void OnEntityEscape(Entity entity);
    public delegate void OnEntityTransformed(Entity _oldEntity, Entity _newEntity);
    #endregion

    /// <summary>
    /// UnityEvent subclasses like this are created up front below, so they can be invoked without a
    /// null check.
    /// </summary>
    public class HidingSpotEvent : UnityEvent<HidingSpot>
    {

    }

    //LIFEFORMS
    /// <summary>Invoked when an Entity attacks another.<para>1: Attacker</para><para>2: Defender</para></summary>
    public class OnEntityAttacked : UnityEvent<Entity, Entity>
    {

    }

    /// <summary>Invoked when an Entity sees another.<para>1: Seer/Observer</para><para>2: Spotted</para></summary>
    public class EntitySightingEvent : UnityEvent<Entity, Entity>
    {

    }

    public class EntityHearsSound : UnityEvent<Entity>
    {

    }
    #region Events
    // DOORS
    /// <summary>Invoked when a door is opened.<para>1: Opened door.</para><para>2: Opening entity.</para></summary>
    public class OnDoorOpened : UnityEvent<Door, Entity>
    {

    }
    /// <summary><para>1: Opened door.</para></summary>
    public class OnDoorStateChanged : UnityEvent<Door>
    {

    }


    // UNITS
    /// <summary><para>1: New ability gained</para><para>2: Old Ability replaced</para><para>3: Unit who is gaining the new ability</para></summary>
    public class EntityAbilityEvent : UnityEvent<Game.Abilities.Ability, Game.Abilities.Ability, Entity>
    {

    }
    /// <summary><para>1: Effect in string form.</para></summary>
    public class EntityAbilityEffect : UnityEvent<string>
    {

    }
    /// <summary><para>1: Entity</para></summary>
    public class EntitySelectionEvent : UnityEvent<Entity>
    {

    }
    /// <summary><para>1: Entity</para><para>2: Old alert state.</para><para>3: New alert state.</para></summary>
    public class ChangeAlertStateEvent : UnityEvent<Entity, Game.Unit.AlertState, Game.Unit.AlertState>
    {

    }
    /// <summary><para>1: Old value.</para><para>2: New value.</para></summary>
    public class ValueChangedEvent : UnityEvent<int, int, Entity>
    {

    }
    /// <summary><para>1: New value.</para></summary>
    public class AccessoryChangeEvent : UnityEvent<EntityAnimationConfig>
    {

    }
    #endregion

    #region Unity UnityEvents
    /// <summary>
    /// Every UnityEvent below is created inline, so Invoke is valid even when nobody has
    /// subscribed.
    /// </summary>
    public UnityEvent onPreLargeRenderers = new UnityEvent();

    // Hiding spot
    public HidingSpotEvent onHidingSpotEnter = new HidingSpotEvent();
    public HidingSpotEvent onHidingSpotEntered = new HidingSpotEvent();
    public HidingSpotEvent onHidingSpotExit = new HidingSpotEvent();
    public HidingSpotEvent onHidingSpotExited = new HidingSpotEvent();

    // Combat
    /// <summary>
    /// Invoked when an entity is attacked.
    /// 
    /// 1: Entity - Attacker
    /// 2: Entity - Defender
    /// </summary>
    public OnEntityAttacked onEntityAttacked = new OnEntityAttacked();
    /// <summary>
    /// Invoked when an entity sees another.
    /// 
    /// 1: Entity - Observer
    /// 2: Entity - Spotted
    /// </summary>
    public EntitySightingEvent onEnterVision = new EntitySightingEvent();
    public EntityHearsSound onSoundHeard = new EntityHearsSound();
    
    // Doors
    /// <summary>
    /// Invoked when a door is opened
    /// 
    /// 1: Door - the door that was opened
    /// 2: Entity - the entity that opened the door
    /// </summary>
    public OnDoorOpened onDoorOpened = new OnDoorOpened();
    /// <summary>
    /// Invoked when a door state changes
    /// 
    /// 1: Door - the door that had its state changed
    /// </summary>
    public OnDoorStateChanged onDoorStateChanged = new OnDoorStateChanged();

    /// <summary>
    /// Invoked when an ability is activated.
    /// 
    /// 1: Ability - New ability gained
    /// 2: Ability - Old Ability replaced
    /// 3: Unit - Unit who is gaining the new ability
    /// </summary>
    public EntityAbilityEvent onAbilityActivate = new EntityAbilityEvent();

    /// <summary>
    /// Invoked when an ability is added to an entity.
    /// 
    /// 1: Ability - New ability gained
    /// 2: Ability - Old Ability replaced
    /// 3: Unit - Unit who is gaining the new ability
    /// </summary>
    public EntityAbilityEvent onAbilityGained = new EntityAbilityEvent();


    /// <summary>
    /// Invoked when an ability effect is used from AbilityFeedbackActivator
    /// 
    /// 1: string - Effect
    /// </summary>
    public EntityAbilityEffect onAbilityEffect = new EntityAbilityEffect();

    /// <summary>
    /// These parameterless events only mark phase boundaries; listeners must read the context they
    /// need from elsewhere.
    /// </summary>
    public UnityEvent onAbilityStart = new UnityEvent();
    public UnityEvent onAbilityEnd = new UnityEvent();
    public UnityEvent onActionBegin = new UnityEvent();
    public UnityEvent onActionFinish = new UnityEvent();
    public UnityEvent onReactionStart = new UnityEvent();
    public UnityEvent onReactionEnd = new UnityEvent();
    public UnityEvent onAllReactionsEnded = new UnityEvent();

    /// <summary>
    /// Invoked when an entity starts is selected
    /// 
    /// 1: Entity - the entity that was selected
    /// </summary>
    public EntitySelectionEvent onEntitySelected = new EntitySelectionEvent();
    /// <summary>
    /// Invoked when an unit is deselected
    /// 
    /// 1: Entity - the entity that was deselected
    /// </summary>
    public EntitySelectionEvent onEntityDeselected = new EntitySelectionEvent();

    /// <summary>
    /// Invoked when an entity changes its alert state
    /// 
    /// 1: Entity - entity
    /// 2: Unit.AlertState - old state
    /// 3: Unit.AlertState - new state
    /// </summary>
    public ChangeAlertStateEvent onAlertStateChange = new ChangeAlertStateEvent();

    /// <summary>
    /// Invoked when an entity changes its ap
    /// 
    /// 1: int - old value
    /// 2: int - new value
    /// 3: Entity - entity
    /// </summary>
    public ValueChangedEvent onAPChanged = new ValueChangedEvent();

    /// <summary>
    /// Invoked when an entity changes its health
    /// 
    /// 1: int - old value
    /// 2: int - new value
    /// 3: Entity - entity
    /// </summary>
    public ValueChangedEvent onHealthChanged = new ValueChangedEvent();

    public AccessoryChangeEvent onAccessoryChange = new AccessoryChangeEvent();

    /// <summary>
    /// onVictory, onLoss and onGameOver are separate from GameStateManager's onWin and onLose;
    /// raising one does not raise the others.
    /// </summary>
    public UnityEvent onVictory = new UnityEvent();
    public UnityEvent onLoss = new UnityEvent();
    public UnityEvent onGameOver = new UnityEvent();
    #endregion

    /// <summary>
    /// Subscriptions live on this instance, so after Reset or a scene change, listeners have to
    /// subscribe again.
    /// </summary>
    private static GlobalEventsManager instance;
    /// <summary>The instance of the script</summary>
    public static GlobalEventsManager Instance
    {
        get
        {
            // Touching Instance before any manager has woken creates a bare object, so events are
            // never missing.
            if (instance == null)
            {
                GameObject instanceGO = new GameObject("GlobalEventsManager");
                instance = instanceGO.AddComponent<GlobalEventsManager>();
            }

            return (instance);
        }
    }

    /// <summary>
    /// This clears only the static reference; the old object and its subscribers stay alive until
    /// Unity destroys them.
    /// </summary>
    public static void Reset()
    {
        instance = null;
    }

    void Awake()
    {
        if (instance == null)
        {
            instance = this;
        }
        else
        {
            // A duplicate is disabled and deactivated at once, because Destroy only takes effect
            // at the end of the frame.
            enabled = false;
            Destroy(gameObject);
            gameObject.SetActive(false);
        }
    }
}
