/*
 * Defines the core game unit. In Awake it gathers its sibling components, such as abilities,
 * actions, vision and audio, picks a center grid object, registers itself with LifeformManager and
 * forwards AP and health changes to global events and the HUD. Health, armour, AP and attack
 * actions are saved clamped values; turn code calls OnTurnStart and OnTurnEnd to refill or drain
 * them, and Damage turns health loss into entity events. Exile takes the entity out of play
 * without touching health, and the faction and label checks let other systems decide who is an
 * enemy and what tags apply.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class Entity : GameBehaviour
{
    [SerializeField]
    protected bool canBeSeen = true;

    [SerializeField]
    protected bool canHear = true;

    [SerializeField]
    private bool canBeAttacked = true;

    [SerializeField]
    private List<string> labels = new List<string>();

    [GameSave, ClampedInt(false, true), SerializeField]
    private Solnelix.ClampedInt health;

    [GameSave, ClampedInt(false, false), SerializeField]
    private Solnelix.ClampedInt armour;

    public int OriginalArmour { get { return originalArmour; } }

    [GameSave, ClampedInt(false, true), SerializeField]
    private Solnelix.ClampedInt ap;

    [GameSave, ClampedInt(false, true), SerializeField]
    private Solnelix.ClampedInt attackActions;

    [SerializeField]
    private Faction faction;

    [SerializeField]
    private TurnManager.TurnType turn;

    [SerializeField]
    private int biomassWorth;

    [SerializeField]
    private int turnPriority;

    [GameSave, SerializeField]
    private Solnelix.BoolWrapper invincible;

    [SerializeField]
    private bool enableProfiling;

    [SerializeField]
    private EntityMovement movement = new EntityMovement();

    [SerializeField]
    private EntityRotation rotation = new EntityRotation();

    [SerializeField]
    private EntityEvents events = new EntityEvents();

    [SerializeField]
    private string identifier = string.Empty;

    /// <summary>
    /// Entities nested below this one in the hierarchy, filled through RegisterChild when a child's
    /// parent changes, and refreshed before this entity's own grid objects in UpdateGridObjects.
    /// </summary>
    protected List<Entity> childEntities = new List<Entity>();

    /// <summary>
    /// Kept apart from armour because armour's current value can drop; Awake captures it only on a
    /// fresh load, and OriginalArmour exposes it.
    /// </summary>
    [GameSave]
    private int originalArmour;

    /// <summary>
    /// The grid object whose tile stands for the whole entity in GridObject, CurrentTile and, when
    /// not hidden, MovementTile.
    /// </summary>
    private Solnelix.GridObject centerGridObject;

    private DamageInfo lastDamage = new DamageInfo();

    private EntityAbilities abilities;

    private EntityActions actions;

    private EntityAnimationConfig animationConfig;

    private EntityVision vision;

    private EntityCommands commands;

    private UIInfo uiInfo;

    private EntityUpgrades upgrades;

    private EntityAudio entAudio;

    private Game.Unit unit;

    private List<Game.AttackConfig> attacks = new List<Game.AttackConfig>();

    private List<Solnelix.GridObject> gridObjects = new List<Solnelix.GridObject>();

    [GameSave]
    private bool isExiled = false;

    [GameSave]
    private Game.HidingSpot hidingSpot;

    [GameSave]
    private bool completedTurn;

    [GameSave]
    private Entity spawner;

    [GameSave, SerializeField]
    protected int biomassToBuild = 0;
    
    protected override void Awake()
    {
        // The true flag includes inactive children, and this list is filled once here and not
        // rebuilt later.
        gridObjects.AddRange(GetComponentsInChildren<Solnelix.GridObject>(true));

        // With one grid object it is the center. Otherwise the grid object nearest a point 0.1
        // forward and 0.1 right of the pivot is chosen, so a pivot equally far from several grid
        // objects still yields one nearest.
        if(gridObjects.Count == 1)
        {
            centerGridObject = gridObjects[0];
        }
        else
        {
            // Calculate offset to create smoother sightline
            centerGridObject = ClosestEntityGridObject(transform.position + transform.forward * 0.1f + transform.right * 0.1f);
        }     

        animationConfig = GetComponent<EntityAnimationConfig>();
        vision = GetComponent<EntityVision>();
        uiInfo = GetComponent<UIInfo>();
        commands = GetComponent<EntityCommands>();
        abilities = GetComponent<EntityAbilities>();
        actions = GetComponent<EntityActions>();
        unit = GetComponent<Game.Unit>();
        upgrades = GetComponent<EntityUpgrades>();
        entAudio = GetComponent<EntityAudio>();

        // Fills attacks with every AttackConfig on this GameObject; the first one becomes
        // MainAttack.
        GetComponents(attacks);

        base.Awake();

        // Armour's max is raised after base.Awake, so armour can rise far above its starting value
        // before clamping applies.
        armour.Max.Value = 99999;

        // When loading from a slot, originalArmour comes from the save rather than from the saved
        // current value, which may already be reduced.
        if (!LoadLevel.LoadingFromSlot)
        {
            originalArmour = armour.Current.Value;
        }

        // AP changes reach both the global event, with this entity as sender, and the HUD ability
        // bar; the bar is also redrawn whenever an ability effect begins.
        AP.Current.onValueChanged += (x, y) => GlobalEventsManager.Instance.onAPChanged.Invoke(x, y, this);
        AP.Current.onValueChanged += (x, y) => HUD.Instance.abilityBar.UpdateEntityBar(this);
        Events.onAbilityEffectBegin.AddListener((x, y, z) => HUD.Instance.abilityBar.UpdateEntityBar(this));

        Health.Current.onValueChanged += (x, y) => GlobalEventsManager.Instance.onHealthChanged.Invoke(x, y, this);

        if (gridObjects.Count == 0)
        {
            Debug.Log("Entity \"" + this + "\" does not have any gridObjects!", gameObject);
        }

        // Actions and abilities are optional components and are initialised only when present,
        // while movement, rotation and events are serialized objects created with the entity and
        // always initialised.
        if(actions)
        {
            actions.Init(this);
        }

        if(abilities)
        {
            abilities.Init(this);
        }

        movement.Init(this);
        rotation.Init(this);
        events.Init(this);

        // Registration here is what lets AmIBeingGroupAttacked and WhoIsGroupAttackingMe find this
        // entity.
        LifeformManager.Instance.allEntities.Add(this);
    }

    public override void OnPostLoad()
    {
        base.OnPostLoad();

        // After loading, re-keys this entity's grid objects and those of its registered children.
        UpdateGridObjects();
    }

    public void OnSpawn()
    {
        // Runs as a coroutine, so the caller returns before any spawn animation finishes.
        StartCoroutine(onSpawn());
    }

    private IEnumerator onSpawn()
    {
        Events.onSpawn.Invoke();
        if (GlobalEventsManager.Instance.onEntitySpawned != null) GlobalEventsManager.Instance.onEntitySpawned(this);

        // The wait happens only when an animator exists; without one the reach-tile events fire in
        // the same frame as onSpawn.
        if (animationConfig != null && animationConfig.AniController != null)
        {
            yield return StartCoroutine(animationConfig.AniController.WaitForAniEnd("Spawn", 3f));
        }

        // Passing the current tile as both origin and destination lets reach-tile listeners treat
        // the spawn as arriving on the tile the entity already occupies.
        Events.onReachTile.Invoke(CurrentTile, CurrentTile);
        if (GlobalEventsManager.Instance.onEntityReachedTile != null) GlobalEventsManager.Instance.onEntityReachedTile(this, CurrentTile, CurrentTile);
    }

    /// <summary>
    /// Refills AP and attack actions to their maxima, clears the diagonal-move count and the
    /// completed flag, then raises onTurnStart so listeners see the refreshed values.
    /// </summary>
    public virtual void OnTurnStart()
    {
        completedTurn = false;
        AP.Current.Value = AP.Max.Value;
        AttackActions.Current.Value = AttackActions.Max.Value;
        movement.Diagonals = 0;

        Events.onTurnStart.Invoke();
    }

    public virtual void OnTurnEnd()
    {
        // Only entities that act on the human turn lose unspent AP here; others keep theirs until
        // the next OnTurnStart refills it.
        if (Turn == TurnManager.TurnType.Human)
        {
            AP.Current.Value = 0;
        }
            
        Events.onTurnEnd.Invoke();
    }

    public void Damage(DamageInfo _info)
    {
        // The info is stored before health changes, so listeners can read it through LastDamage.
        // onTakeDamage fires only for positive damage, while onBeenHit and onImpact fire on every
        // hit; a hit of 0 raises two events and a hit of 3 raises three.
        lastDamage = _info;
        Health.Current.Subtract(lastDamage.Damage);

        if (lastDamage.Damage > 0)
        {
            Events.onTakeDamage.Invoke();
        }

        Events.onBeenHit.Invoke();
        Events.onImpact.Invoke(_info);
    }

    public string Name
    {
        get
        {
            // Falls back to the GameObject name when there is no UIInfo or its display name is
            // empty.
            return UI != null && !string.IsNullOrEmpty(UI.DisplayName) ? UI.DisplayName : name;
        }
    }

    public Solnelix.GridObject GridObject
    {
        get
        {
            return centerGridObject;
        }
    }

    public List<Solnelix.GridObject> GridObjects
    {
        get
        {
            return gridObjects;
        }
    }

    public Tile CurrentTile
    {
        get
        {
            return centerGridObject != null ? centerGridObject.tile : null;
        }
    }

    public List<Tile> CurrentTiles
    {
        get
        {
            // Builds a new list on each access, with one tile per grid object in GridObjects
            // order.
            List<Tile> returnList = new List<Tile>();

            GridObjects.ForEach(x => returnList.Add(x.tile));

            return returnList;
        }
    }

    public Solnelix.GridObject ClosestEntityGridObject(Vector3 _position)
    {
        // A single grid object is returned without measuring; otherwise Lowest picks the grid
        // object with the smallest world distance to _position.
        if(gridObjects.Count == 1)
        {
            return gridObjects[0];
        }

        return Solnelix.IListExtentions.Lowest(gridObjects, x =>
        {
            return Vector3.Distance(_position, x.transform.position);
        });
    }

    public Tile ClosestEntityTile(Vector3 _position)
    {
        Solnelix.GridObject closestGridObject = ClosestEntityGridObject(_position);

        return closestGridObject != null ? closestGridObject.tile : null;
    }

    public void UpdateGridObjects()
    {
        // Children are refreshed before this entity's own grid objects.
        childEntities.ForEach(x => x.UpdateGridObjects());
        GridObjects.ForEach(x => x.UpdateGridKey());
    }

    public Tile MovementTile
    {
        get
        {
            // While hidden, movement starts from the hiding spot's external tile rather than from
            // the tile the entity occupies.
            if (hidingSpot != null)
            {
                return hidingSpot.ExternalTile;
            }
            else
            {
                return CurrentTile;
            }
        }
    }

    public Room CurrentRoom
    {
        get
        {
            return CurrentTile.CurrentRoom;
        }
    }

    public Solnelix.ClampedInt Health
    {
        get
        {
            return health;
        }
    }

    [GameSave]
    public DamageInfo LastDamage
    {
        get
        {
            return lastDamage;
        }

        set
        {
            lastDamage = value;
        }
    }

    public Solnelix.ClampedInt Armour
    {
        get
        {
            return armour;
        }
    }

    public Solnelix.ClampedInt AP
    {
        get
        {
            return ap;
        }
    }

    public Solnelix.ClampedInt AttackActions
    {
        get
        {
            return attackActions;
        }
    }

    [GameSave]
    public Faction Faction
    {
        get
        {
            return faction;
        }
        set
        {
            var old = faction;
            faction = value;
            Events.onFactionChange.Invoke(old, faction);
        }
    }

    public TurnManager.TurnType Turn
    {
        get
        {
            return turn;
        }
    }

    public int BiomassWorth
    {
        get
        {
            return biomassWorth;
        }
    }

    public bool EnableProfiling
    {
        get
        {
            return enableProfiling;
        }
    }

    public EntityAbilities Abilities
    {
        get
        {
            return abilities;
        }
    }

    public EntityActions Actions
    {
        get
        {
            return actions;
        }
    }

    public EntityMovement Movement
    {
        get
        {
            return movement;
        }
    }

    public EntityRotation Rotation
    {
        get
        {
            return rotation;
        }
    }

    public EntityEvents Events
    {
        get
        {
            return events;
        }
    }

    public UIInfo UI
    {
        get
        {
            return uiInfo;
        }
    }

    public EntityCommands Commands
    {
        get
        {
            return commands;
        }
    }

    public EntityUpgrades Upgrades
    {
        get
        {
            return upgrades;
        }
    }

    public EntityAnimationConfig AniConfig
    {
        get
        {
            return animationConfig;
        }
    }

    public AnimatorController AniController
    {
        get
        {
            if (animationConfig == null)
            {
                return null;
            }

            return animationConfig.AniController;
        }
    }

    public EntityVision Vision
    {
        get
        {
            return vision;
        }
    }

    public Game.Unit Unit
    {
        get
        {
            return unit;
        }
    }

    public bool IsAlive
    {
        get
        {
            // An exiled entity counts as dead even with health left.
            return Health.Current.Value > 0 && !IsExiled;
        }
    }

    public bool IsExiled
    {
        get
        {
            return isExiled;
        }
    }

    public bool EntityCompletedTurn
    {
        get
        {
            return completedTurn;
        }

        set
        {
            completedTurn = value;
        }
    }

    public bool IsRendererVisible
    {
        get
        {
            // With an animation config, the renderer must not be flagged invisible and fog of war
            // must reveal the entity. Without one but hidden, it is visible only while leaving the
            // spot and only if that spot's external tile is revealed. Otherwise fog of war alone
            // decides.
            if(AniConfig != null)
            {
                return !AniConfig.IsInvisible && FogOfWarManager.Instance.SwarmerSeeEntity(this);
            }
            else if(HidingSpot != null)
            {
                return HidingSpot.IsExiting && FogOfWarManager.Instance.SwarmerSeeTile(MovementTile);
            }
            else
            {
                return FogOfWarManager.Instance.SwarmerSeeEntity(this);
            }
        }
    }

    public Game.AttackConfig MainAttack
    {
        get
        {
            // MainAttack is the first AttackConfig collected in Awake, or null when there is none.
            if(attacks.Count > 0)
            {
                return attacks[0];
            }

            return null;
        }
    }

    public bool HasAnimator
    {
        get
        {
            return AniController != null;
        }
    }

    public Game.HidingSpot HidingSpot
    {
        get
        {
            return hidingSpot;
        }

        set
        {
            hidingSpot = value;
        }
    }

    public Entity Spawner
    {
        get
        {
            return spawner;
        }

        set
        {
            spawner = value;
        }
    }

    protected void Update()
    {
        // && binds tighter than ||, so this covers every alien entity, or any entity during the
        // alien turn when ControlHumans is on. Each frame adds 1 until the max is reached, so AP 2
        // of 5 is full after three frames.
        if(Faction == Faction.Alien || TurnManager.Instance.CurrentTurn == TurnManager.TurnType.Alien && SROptions.Current.ControlHumans)
        {
            if (SROptions.Current.InfiniteAP && ap.Current.Value != ap.Max.Value)
            {
                ap.Current.Value += 1;
            }

            if(SROptions.Current.InfiniteAttackActions && attackActions.Current.Value != attackActions.Max.Value)
            {
                attackActions.Current.Value += 1;
            }   
        }

        // Additional features for SRDebugger
        if (SROptions.Current.AllowDelete && Input.GetKeyDown(KeyCode.Delete))
        {
            // Holding left Alt with Delete exiles the entity. Separately, if this entity is the
            // selected object, its health is set to 0, so both can happen on the same press.
            if (Input.GetKey(KeyCode.LeftAlt))
            {
                Exile();
            }

            if(Solnelix.FindInteractableObjects.Instance.Selectable == gameObject)
            {
                Health.Current.Value = 0;
            }
        }
     }

    public void Exile()
    {
        // The isExiled guard makes repeat calls do nothing. A first call hides visuals,
        // deactivates the animator's GameObject and clears the selection if this entity was
        // selected. Health is left unchanged, yet IsAlive reports false from then on.
        if (!IsExiled)
        {
            isExiled = true;

            Events.onExile.Invoke();
            if (GlobalEventsManager.Instance.onEntityExiled != null) GlobalEventsManager.Instance.onEntityExiled(this);

            if(AniConfig != null)
            {
                AniConfig.UpdateVisiblity(false);
            }

            if(AniController != null)
            {
                AniController.gameObject.SetActive(false);
            }

            if (Solnelix.FindInteractableObjects.Instance.Selectable == gameObject)
            {
                Solnelix.FindInteractableObjects.Instance.Select(null);
            }
        }
    }

    public bool HasLabel(string _label)
    {
        // Both sides are compared in lower case, so "Guard" matches a stored "guard".
        _label = _label.ToLower();
        return labels.Exists(x => x.ToLower() == _label);
    }

    public bool HasAnyLabel(List<string> _labels)
    {
        // The match is case-insensitive, and an empty _labels list gives false.
        return labels.Exists(x => _labels.Exists(y => y.ToLower() == x.ToLower()));
    }

    public bool HasAllLabel(List<string> _labels)
    {
        // Returns true for an empty _labels list, and false at the first label this entity lacks,
        // ignoring case.
        foreach (var label in _labels)
        {
            if (!labels.Exists(x => x.ToLower() == label.ToLower()))
            {
                return false;
            }
        }

        return true;
    }

    public List<string> Labels
    {
        get
        {
            return labels;
        }
    }

    public EntityAudio GetEntityAudio
    {
        get
        {
            return entAudio;
        }
    }

    public int TurnPriority
    {
        get
        {
            return turnPriority;
        }
    }

    public bool IsVisible
    {
        get
        {
            // An entity in a hiding spot is never visible here, even when CanBeSeen is true.
            return CanBeSeen && HidingSpot == null;
        }
    }

    [GameSave]
    public bool CanBeSeen
    {
        get
        {
            return canBeSeen;
        }

        set
        {
            canBeSeen = value;
        }
    }

    [GameSave]
    public bool CanHear
    {
        get
        {
            return canHear;
        }

        set
        {
            canHear = value;
        }
    }

    [GameSave]
    public bool CanBeAttacked
    {
        get
        {
            return canBeAttacked;
        }

        set
        {
            canBeAttacked = value;
        }
    }

    public int BiomassCost
    {
        get
        {
            return biomassToBuild;
        }

        set
        {
            biomassToBuild = value;
        }
    }

    public Solnelix.BoolWrapper Invincible
    {
        get
        {
            return invincible;
        }
    }

    public string Identifier
    {
        get
        {
            return identifier;
        }
    }

    public bool IsMyEnemy(Entity _entity, bool _assimilateAlertTest = true)
    {
        // Null is never an enemy, and two Mirage entities are always enemies. Otherwise only
        // differing factions qualify, and only if the assimilated-alert test is skipped or passes
        // and MirageTest agrees. The check is one-sided: a Mirage asked about a Human gets false,
        // while a Human asked about a Mirage gets true. Equal factions other than Mirage give
        // false.
        if (_entity == null)
        {
            return false;
        }

        if(Faction == Faction.Mirage && _entity.Faction == Faction.Mirage)
        {
            return true;
        }

        if (Faction != _entity.Faction)
        {
            if (!_assimilateAlertTest || EntityVision.AssimilatedAlertTest(this, _entity))
            {
                return MirageTest(_entity);
            }
        }

        return false;
    }

    private bool MirageTest(Entity _entity)
    {
        // Only a Mirage entity looking at a Human is excused here; every other pair that reaches
        // this test is hostile.
        if (Faction == Faction.Mirage && _entity.Faction == Faction.Human)
        {
            return false;
        }

        return true;
    }

    public bool IsMyFriend(Entity _entity, bool _assimilateAlertTest = true)
    {
        // Plain negation, so a null entity counts as a friend.
        return !IsMyEnemy(_entity, _assimilateAlertTest);
    }

    public void RegisterChild(Entity _child)
    {
        childEntities.Add(_child);
    }

    public void OnTransformParentChanged()
    {
        // The walk starts at the parent, never at this entity, and stops at the nearest ancestor
        // that has an Entity; that ancestor then refreshes this entity's grid objects in its own
        // UpdateGridObjects.
        Transform look = transform.parent;
        Entity lookEntity = null;

        while(look != null && lookEntity == null)
        {
            lookEntity = look.GetComponent<Entity>();
            look = look.parent;
        }

        if(lookEntity != null)
        {
            lookEntity.RegisterChild(this);
        }
    }

    public bool AmIBeingGroupAttacked
    {
        get
        {
            // Scans every registered entity on each access, so the cost grows with
            // LifeformManager's list.
            return LifeformManager.Instance.allEntities.Exists(x => GroupAttack.ValidConnection(x, this));
        }
    }

    public List<Entity> WhoIsGroupAttackingMe
    {
        get
        {
            return LifeformManager.Instance.allEntities.FindAll(x => GroupAttack.ValidConnection(x, this));
        }
    }
}
