/*
 * Keeps a game unit's AI state: its alert level, the tiles it has marked to investigate, the
 * enemies it last saw and where, the dead bodies it has noticed, its weapons and how its particles
 * show under fog of war. Awake finds the sibling Entity and subscribes to its reach-tile, alert,
 * exile, death, revive and effect events, so most changes happen through those callbacks rather
 * than direct calls. Vision callbacks keep enemyList ordered so that index 0 is the enemy seen or
 * lost most recently, and LastAlienTile reads that enemy's tile from lastKnownEnemyTiles.
 * TileToInvestigate is the head of investigateTileList, and ClearTile moves the unit between Calm
 * and Alert as those tiles are cleared. OnPostLoad rebuilds state after loading and only runs in
 * play mode.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Solnelix;
using UnityEngine;
using Game.Actions;
using static HearingSystem;
using UnityEngine.UI;
using TMPro;

using Object = System.Object;
using Game.Abilities.Effects;

namespace Game
{
    /// <summary>
    /// Implements IValidTarget so that targeting, door and teleport code can act on the unit, and
    /// relies on an Entity component on the same GameObject for faction, vision, movement, UI and
    /// animation.
    /// </summary>
    public class Unit : GameBehaviour, IValidTarget
    {
        /// <summary>
        /// Marked as flags, but every shown assignment uses one value at a time; the animator
        /// receives the raw number, so Calm gives 1, Suspicious 2 and Alert 4.
        /// </summary>
        [Flags]
        public enum AlertState
        {
            Calm = 1,
            Suspicious = 2,
            Alert = 4
        }


        /// <summary>
        /// Change through SetAlertState so that listeners and the animator follow;
        /// ClearAllInvestigations and the initialiser are the only shown writes that bypass it.
        /// </summary>
        [GameSave] public AlertState alertState = AlertState.Calm;


        public bool showInvestigateTile;
        public bool showLastEnemyTile;

        /// <summary>
        /// Raised whenever the investigate or enemy tile collections change, including when nothing
        /// was actually removed.
        /// </summary>
        public Action onInvestigateTileChanged;
        InvestigateTileController investigateTileControl;


        InterestPoint chosenInterest;
        InteractionPoint chosenInteract;
        Tile interactTile;


        public GridObject designatedExitTile;


        [GameSave, SerializeField]
        public PatrolRoute patrolRoute;

        PatrolPoint currentPatrolPoint;


        bool foundInterest;



        public bool highlightBloodTile = true;
        public bool highlightSoundTile = true;
        public bool highlightCorpseTile = true;


        /// <summary>
        /// Saved map from an action type to its instance, with at most one instance per type.
        /// </summary>
        [GameSave]
        public Dictionary<Type, BasicAction> instantiatedActions = new Dictionary<Type, BasicAction>();


        EntityPatrolAction entityPatrolAction;

        [GameSave, HideInInspector]
        public List<Tile> investigateTileList = new List<Tile>();

        [GameSave, HideInInspector]
        public Dictionary<Tile, MarkTileEffect.InvestigateTypes> investigateTileDict =
            new Dictionary<Tile, MarkTileEffect.InvestigateTypes>();

        /// <summary>
        /// Ordered most recent first: both vision callbacks reinsert a living entity at index 0,
        /// which LastAlienTile depends on.
        /// </summary>
        [GameSave] List<Entity> enemyList = new List<Entity>();
        [GameSave] List<Entity> corpsesSeen = new List<Entity>();
        [GameSave] List<Entity> remainsSeen = new List<Entity>();
        /// <summary>
        /// Dead entities already counted by ClearTile, so one corpse raises the alert only once.
        /// </summary>
        [GameSave] List<Entity> deadEntitiesInvestigated = new List<Entity>();

        /// <summary>
        /// Last tile each enemy was seen on; RemoveAlienTile drops every entry that points at a
        /// tile once that tile is cleared.
        /// </summary>
        [GameSave] public Dictionary<Entity, Tile> lastKnownEnemyTiles = new Dictionary<Entity, Tile>();
        public bool randomiseInterestNavigation = true;


        [SerializeField] public int soundRangeOnEnemyHit = 3;
        [SerializeField] public HearingSystem.SoundRangeEnum soundRangeEnum = HearingSystem.SoundRangeEnum.Range2;


        [SerializeField] public List<InterestPoint> pointsOfInterest = new List<InterestPoint>();


        GameObject currentAttackTarget;
        [SerializeField] bool allowFriendlyFire;

        [SerializeField, ObjectPicker(new[] {"Assets/LevelDesign/Prefabs/Units"}, 0.4f, new[] {"faction"})]
        GameObject remainsPrefab;


        GameObject modelGO;
        GameObject remainsGO;

        bool skipNextTurn;


        [GameSave] private bool allowPatrol = true;

        [GameSave] private bool isAIEnabled = true;

        /// <summary>
        /// Entities whose vision currently contains this unit; other units fill it from their own
        /// vision callbacks.
        /// </summary>
        [GameSave] private List<Entity> canBeSeenBy = new List<Entity>();

        Entity user;

        private EntityAnimationConfig ani;

        Weapon equippedWeapon;

        List<Weapon> knownWeapons = new List<Weapon>();

        public Dictionary<Weapon.WeaponType, Weapon> equippedWeapons = new Dictionary<Weapon.WeaponType, Weapon>();

        List<ParticleSystem> knownParticleSystems = new List<ParticleSystem>();

        [SerializeField] bool isInterrupted;

        [SerializeField] bool isAnActor;

        /// <summary>
        /// Starts maintenance only when a default maintenance action is configured; OnPostLoad
        /// calls this once per load.
        /// </summary>
        private void InitAIActions()
        {

            // Maintenance Actions
            if (DefaultActions.Instance.maintenanceAction != null)
            {
                //There are Maintenance Points so there should be an action that allows units to go there
                StartUpMaintenance();
            }

        }



        #region AlertStateManagement

        public void BecomeCalm()
        {
            SetAlertState(AlertState.Calm);
        }

        public void BecomeSuspicious()
        {
            SetAlertState(AlertState.Suspicious);
        }

        public void BecomeAlert()
        {
            SetAlertState(AlertState.Alert);
        }

        /// <summary>
        /// Does nothing when user is still unset (before Awake) or when the state is unchanged. For
        /// example Calm to Alert with allowInterrupt true cancels dialogue, resets the idle
        /// animation state to 0, raises the entity and global events with (Calm, Alert), and sets
        /// the animator int to 4.
        /// </summary>
        public void SetAlertState(AlertState _alertState, bool allowInterrupt = true)
        {
            if (user != null && _alertState != alertState)
            {
                AlertState old = alertState;
                alertState = _alertState;

                // Only leaving Calm interrupts dialogue and resets the idle animation; going back
                // to Calm leaves both alone.
                if (alertState != AlertState.Calm)
                {
                    if (allowInterrupt)
                    {
                        InterruptDialogue();
                    }

                    user.AniConfig.SetIdleState(0);

                }


                if (user.Events != null) user.Events.onAlertStateChange.Invoke(old, _alertState);


                if (GlobalEventsManager.Instance.onAlertStateChange != null)
                {
                    GlobalEventsManager.Instance.onAlertStateChange.Invoke(User, old, _alertState);
                }

                if (user.AniController != null)
                {
                    user.AniController.SetInt("AlertState", (int)alertState);
                }
            }
        }

        /// <summary>
        /// Subscribed in Awake to the entity's alert-change event, so every change made through
        /// SetAlertState stops the unit's sound effects and cancels its current movement.
        /// </summary>
        public void StateChangeEffects(AlertState _old, AlertState _new)
        {
            if (SFXAudioManager.Instance != null)
            {
                SFXAudioManager.Instance.StopSFX(user);
            }

            user.Movement.CancelMovement();
        }

        #endregion

        #region InvestigatableTiles

        /// <summary>
        /// Remains are ignored, and so is any sighting whose tile is missing or cannot be
        /// investigated. A living enemy of another faction moves to the front of enemyList and
        /// clears pending investigations without forcing Calm, because the unit now has a direct
        /// target.
        /// </summary>
        public void EntityEnteredVision(Entity _enemy, Tile _tile = null)
        {
            if (_enemy != null && !_enemy.HasLabel("Remains"))
            {
                if (_tile == null)
                {
                    _tile = _enemy.CurrentTile;
                }

                if (_tile != null && _tile.CanBeInvestigated)
                {
                    // Same-faction entities skip the enemy bookkeeping but still register this
                    // unit as an observer below.
                    if (_enemy.Faction != user.Faction)
                    {
                        enemyList.Remove(_enemy);

                        if (_enemy.IsAlive)
                        {
                            ClearAllInvestigations(false);
                            enemyList.Insert(0, _enemy);
                        }

                        lastKnownEnemyTiles.AddIfNew(_enemy, _tile, true);
                    }

                    if (_enemy.Unit)
                    {
                        _enemy.Unit.CanBeSeenBy.Add(user);
                    }
                }
            }
        }


        /// <summary>
        /// Unlike EntityEnteredVision, this step has no faction check, so any living entity that
        /// leaves vision is moved to the front of enemyList. A dead one is passed to RemoveEnemy,
        /// which drops every last-known record on its tile.
        /// </summary>
        public void EntityLeftVision(Entity _ent, Tile _tile = null)
        {
            if (_ent != null)
            {
                if (_tile == null)
                {
                    _tile = _ent.CurrentTile;
                }

                if (_tile != null && _tile.CanBeInvestigated)
                {
                    lastKnownEnemyTiles.AddIfNew(_ent, _tile, true);
                }

                if (_ent.IsAlive)
                {
                    enemyList.Remove(_ent);
                    enemyList.Insert(0, _ent);
                }
                else
                {
                    RemoveEnemy(_ent);
                }

                // Keeps the other unit's CanBeSeenBy consistent; DeathEffects calls this on
                // observers for that reason.
                _ent.Unit.CanBeSeenBy.Remove(user);
            }
        }

        /// <summary>
        /// Listener for the entity's reach-tile event; it only acts when the unit actually stands
        /// on the destination tile.
        /// </summary>
        void ReachedTileEvent(Tile _from, Tile _to)
        {
            if (user.CurrentTile == _to)
            {
                if ((TileToInvestigate != null || LastAlienTile != null))
                {
                    // When a LookAroundEffect is attached, the tile is not cleared here.
                    LookAroundEffect looker = user.GetComponentInChildren<LookAroundEffect>();

                    if (looker == null)
                    {
                        ClearTile(_to);
                    }

                    // If another investigate tile is still queued after clearing, it is checked at
                    // once, which clears it too when an ally is already standing there.
                    if (TileToInvestigate != null && TileToInvestigate != user.CurrentTile)
                    {
                        CheckSpecificTile(TileToInvestigate);
                    }
                }
                // Renderers are refreshed only when the fog state differs between the two tiles.
                if (_from.TileFOW.FOWState != _to.TileFOW.FOWState)
                    _to.TileFOW.UpdateRenderers();
            }
        }

        /// <summary>
        /// Clears the tile when a living unit is standing on it that is on the user's side: the
        /// same faction, or a Human when the user is Mirage. With LOSRequired true the visibility
        /// test uses TileToInvestigate, not _tileToCheck.
        /// </summary>
        public void CheckSpecificTile(Tile _tileToCheck, bool LOSRequired = true)
        {
            if (!LOSRequired || user.Vision.LastVisionData.allVisionTiles.Contains(TileToInvestigate))
            {
                if (_tileToCheck != null)
                {
                    Entity ent = _tileToCheck.gridObject.GetRelativeGridObjectWithComponentInParent<Entity>(IntVector2.zero, ex =>
                        ex != null && ex.IsAlive && (ex.Faction == user.Faction || (ex.Faction == Faction.Human && user.Faction == Faction.Mirage)) && ex.Unit != null);

                    if (ent != null)
                    {
                        if ((TileToInvestigate != null || LastAlienTile != null))
                        {
                            ClearTile(_tileToCheck);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Clears the next tile on a path when any living unit stands there, whatever its faction.
        /// </summary>
        private void CheckNextTileEvent(Tile _current, Tile _next)
        {
            if (_next != null)
            {
                Entity ent = _next.gridObject.GetRelativeGridObjectWithComponentInParent<Entity>(IntVector2.zero, x => x.IsAlive && x.Unit != null);

                if (ent != null)
                {
                    if ((TileToInvestigate != null || LastAlienTile != null))
                    {
                        ClearTile(_next);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the enemy's last-known tile to where it is now before clearing that tile, so every
        /// enemy recorded on that tile is dropped together with it.
        /// </summary>
        public void RemoveEnemy(Entity _enemy)
        {
            if (lastKnownEnemyTiles.ContainsKey(_enemy))
            {
                lastKnownEnemyTiles[_enemy] = _enemy.CurrentTile;
                RemoveAlienTile(_enemy.CurrentTile);
            }
        }

        /// <summary>
        /// Removes every enemy whose last-known tile is _enemyTile from both lastKnownEnemyTiles
        /// and enemyList. For example, if enemies A and B were both last seen on tile T, one call
        /// with T forgets both, and LastAlienTile then reads the next enemy in the list.
        /// </summary>
        public void RemoveAlienTile(Tile _enemyTile)
        {
            if (lastKnownEnemyTiles.ContainsValue(_enemyTile))
            {
                // The keys are copied first because entries are removed inside the loop, and
                // changing a Dictionary while enumerating its Keys throws.
                var keys = new List<Entity>();

                foreach (var key in lastKnownEnemyTiles.Keys)
                {
                    keys.Add(key);
                }

                foreach (var key in keys)
                {
                    if (lastKnownEnemyTiles.Count > 0 && lastKnownEnemyTiles[key] == _enemyTile)
                    {
                        enemyList.Remove(key);
                        lastKnownEnemyTiles.Remove(key);
                    }

                    // This step checks each enemy's current tile, not its recorded one, and
                    // removes it from the investigate queue.
                    if (investigateTileList.Count > 0 && investigateTileList.Contains(key.CurrentTile))
                    {
                        investigateTileList.Remove(key.CurrentTile);
                    }
                }
            }

            if (onInvestigateTileChanged != null)
            {
                onInvestigateTileChanged();
            }


        }

        /// <summary>
        /// Handles both marker kinds, and a tile can be both the investigate head and the last
        /// enemy tile, so the two checks are independent.
        /// </summary>
        public void ClearTile(Tile _tile)
        {

            //clear regular ground tiles
            if (_tile == TileToInvestigate)
            {
                investigateTileList.Remove(_tile);
                investigateTileDict.Remove(_tile);

                // Looks for dead, non-exiled entities other than the user that have not been
                // counted yet; corpses and remains both qualify.
                List<Entity> foundCorpses =
                    _tile.gridObject
                        .GetRelativeGridObjectsWithComponentInParent<Entity>(IntVector2.zero, //can be either corpse or remains
                            ex => ex != null && ex != user && !ex.IsAlive && !ex.IsExiled &&
                                  !deadEntitiesInvestigated.Contains(ex));

                if (foundCorpses.Count > 0)
                {
                    foreach (var corpse in foundCorpses)
                    {
                        deadEntitiesInvestigated.Add(corpse);
                    }

                    // New bodies always raise the alert, even if other investigate tiles remain.
                    SetAlertState(AlertState.Alert);
                }
                else if (investigateTileDict.Count == 0 && alertState != AlertState.Alert)
                {
                    SetAlertState(AlertState.Calm);
                }

            }

            //clear lastAlien ground tile
            if (_tile == LastAlienTile)
            {
                RemoveAlienTile(LastAlienTile);
            }

            if (onInvestigateTileChanged != null)
            {
                onInvestigateTileChanged();
            }
        }

        //needed when de-exiling a unit
        public void ClearAllMarkedTiles()
        {
            ClearAllEnemyTiles();
            ClearAllInvestigations();
        }

        /// <summary>
        /// Replaces the collections as well as clearing them, so any reference held outside to the
        /// old list or dictionary no longer tracks this unit.
        /// </summary>
        public void ClearAllEnemyTiles()
        {
            lastKnownEnemyTiles.Clear();
            lastKnownEnemyTiles = new Dictionary<Entity, Tile>();
            enemyList.Clear();
            enemyList = new List<Entity>();

            if (onInvestigateTileChanged != null)
            {
                onInvestigateTileChanged();
            }

        }

        /// <summary>
        /// goCalm drops Suspicious to Calm but leaves Alert. It assigns the field directly, so no
        /// alert-change events fire and the animator is not updated.
        /// </summary>
        public void ClearAllInvestigations(bool goCalm = true)
        {
            investigateTileList = new List<Tile>();
            investigateTileDict = new Dictionary<Tile, MarkTileEffect.InvestigateTypes>();

            if (onInvestigateTileChanged != null)
            {
                onInvestigateTileChanged();
            }

            if (goCalm && alertState != AlertState.Alert)
            {
                alertState = AlertState.Calm;
            }
        }

        /// <summary>
        /// Sorts newly seen dead entities by the "Remains" label; nothing is de-duplicated, so an
        /// entity passed twice is stored twice.
        /// </summary>
        public void UpdateBloodAndCorpseLists(List<Entity> _newDeadEnts)
        {
            if (_newDeadEnts != null && _newDeadEnts.Count > 0)
            {
                foreach (var ent in _newDeadEnts)
                {
                    if (ent.HasLabel("Remains"))
                        remainsSeen.Add(ent);
                    else
                    {
                        corpsesSeen.Add(ent);
                    }
                }
            }
        }


        #endregion


        public void AssignNewPatrolRoute(PatrolRoute _newRoute)
        {
            patrolRoute = _newRoute;
        }

        /// <summary>
        /// Tries the interest points in list order and stops at the first one that starts
        /// maintenance; with no default maintenance action or no points it does nothing.
        /// </summary>
        public void StartUpMaintenance()
        {
            if (DefaultActions.Instance.maintenanceAction != null && pointsOfInterest.Count > 0)
            {
                foreach (var ip in pointsOfInterest)
                {
                    SetInterestPoint(ip);
                    if (foundInterest)
                        break;
                }
            }
        }

        /// <summary>
        /// Accepts a point only if one of its free interact tiles is the tile the unit is moving to
        /// or standing on, then takes it. That interact point is marked occupied and the
        /// maintenance action is started aimed at the point's focus object.
        /// </summary>
        public void SetInterestPoint(InterestPoint IP)
        {
            foundInterest = false;

            if (IP != null && IP.HasAvailableInteracts())
            {
                foreach (var interactPoint in IP.AvailableInteractPoints)
                {
                    if (interactPoint.InteractTile == User.Movement.CurrentMoveTile)
                    {
                        // The animation blend value comes from the interest point for this user
                        // and is set before the action starts.
                        User.AniController.AnimatorComponent.SetFloat("InteractAnimation", IP.InteractAnimation(User));

                        CivInterestPoint = IP;
                        CivInteractPoint = interactPoint;
                        CivInteractTile = interactPoint.InteractTile;

                        CivInteractPoint.IsOccupied = true;

                        foundInterest = true;
                        break;
                    }

                }

                if (foundInterest) //valid interest point found and we're at the location
                {
                    StartCoroutine(User.Actions.DoAction(DefaultActions.Instance.maintenanceAction.gameObject,
                        CivInterestPoint.focusPoint.gameObject, null));
                }


            }
        }


        public void DisableAI()
        {
            isAIEnabled = false;
        }

        public void EnableAI()
        {
            isAIEnabled = true;
        }

        #region Accessors

        [GameSave]
        public InterestPoint CivInterestPoint
        {
            get { return chosenInterest; }
            set { chosenInterest = value; }
        }

        [GameSave]
        public InteractionPoint CivInteractPoint
        {
            get { return chosenInteract; }
            set { chosenInteract = value; }
        }

        [GameSave]
        public Tile CivInteractTile
        {
            get { return interactTile; }
            set { interactTile = value; }
        }

        /// <summary>
        /// Returns null when no enemy is tracked or the newest enemy has no recorded tile; only
        /// enemyList[0] is consulted.
        /// </summary>
        [GameSave]
        public Tile LastAlienTile
        {
            get
            {
                if (enemyList.Count > 0 && lastKnownEnemyTiles.ContainsKey(enemyList[0]))
                {
                    return lastKnownEnemyTiles[enemyList[0]];
                }

                return null;
            }
        }

        [GameSave]
        public List<Entity> AllRemainsSeen
        {
            get { return remainsSeen; }
        }

        [GameSave]
        public List<Entity> AllCorpsesSeen
        {
            get { return corpsesSeen; }
        }

        /// <summary>
        /// Yields an empty list when the user has no vision component.
        /// </summary>
        public List<Entity> AttackableEnemiesInVision => user.Vision != null ? user.Vision.EnemiesInVision.FindAll(x => IsAttackable(x)) : new List<Entity>();

        public List<Entity> MoveAttackableEnemiesInVision => user.Vision != null ? user.Vision.EnemiesInVision.FindAll(x => IsMoveAttackable(x)) : new List<Entity>();

        /// <summary>
        /// Alive, attackable and within the main attack's range from where the user stands now,
        /// with no movement taken into account.
        /// </summary>
        public bool IsAttackable(Entity _entity)
        {
            if (!_entity.IsAlive) return false;

            if (!_entity.CanBeAttacked) return false;

            if (!Game.Actions.Attack.InRange(user, _entity.transform.position, user.MainAttack)) return false;

            return true;

        }

        /// <summary>
        /// True when the target is alive and either already in range or reachable within range
        /// using the unit's current AP; unlike IsAttackable it does not read CanBeAttacked.
        /// </summary>
        public bool IsMoveAttackable(Entity _entity)
        {
            if (!_entity.IsAlive)
            {
                return false;
            }
            if (Game.Actions.Attack.InRange(user, _entity.transform.position, user.MainAttack))
            {
                return true;
            }
            else
            {
                // A non-null path means the unit can move into attack range this turn.
                if (user.Movement.GetPathInToAttackRange(_entity.CurrentTile, user.MainAttack, _entity, _entity.transform.position, user.AP.Current.Value) != null)
                    return true;
            }

            return false;
        }

        public EntityPatrolAction EPA
        {
            get { return entityPatrolAction; }
            set { entityPatrolAction = value; }
        }

        public GameObject CurrentAttackTarget
        {
            get { return currentAttackTarget; }
            set { currentAttackTarget = value; }
        }

        public bool AllowPatrol
        {
            get { return allowPatrol; }
            set { allowPatrol = value; }
        }

        public bool IsAIEnabled
        {
            get { return isAIEnabled; }
        }

        public bool IsInterrupted
        {
            get { return isInterrupted; }
            set { isInterrupted = value; }
        }


        /// <summary>
        /// The setter pushes the value to the animator only when the animator defines an "IsActor"
        /// parameter, so models without it accept the flag silently.
        /// </summary>
        [GameSave]
        public bool IsAnActor
        {
            get { return isAnActor; }
            set
            {
                isAnActor = value;
                if (user && user.AniController && user.AniController.AnimatorComponent.HasParam("IsActor"))
                {
                    user.AniController.AnimatorComponent.SetBool("IsActor", value);
                }
            }
        }



        #endregion







        #region Initialisation
        /// <summary>
        /// The Entity must be fetched first because every listener below hangs off its events. The
        /// investigate collections are reset here, so serialized values are discarded on wake.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();

            user = GetComponent<Entity>();

            user.Events.onReachTile.AddListener(ReachedTileEvent);
            user.Events.onAlertStateChange.AddListener(StateChangeEffects);
            user.Events.onExile.AddListener(ExileEffects);
            user.Events.onDeathInternal.AddListener(DeathEffects);
            user.Events.onRevive.AddListener(ReviveEffects);
            user.Events.onEffectAdded.AddListener(RefreshParticles);

            investigateTileList = new List<Tile>();
            investigateTileDict = new Dictionary<Tile, MarkTileEffect.InvestigateTypes>();

            RefreshParticles();


        }

        public List<Entity> CanBeSeenBy => canBeSeenBy;

        public bool SkipNextTurn => skipNextTurn;

        public bool AllowFriendlyFire => allowFriendlyFire;

        /// <summary>
        /// Hides the unit's UI, stops dialogue and forgets all marked tiles.
        /// </summary>
        void ExileEffects()
        {
            if (user.UI != null && User.UI.UIGameobject != null)
            {
                user.UI.UIGameobject.SetActive(false);
            }

            InterruptDialogue();

            ClearAllMarkedTiles();
        }

        /// <summary>
        /// The observer list is copied with ToList because each observer's EntityLeftVision removes
        /// that observer from this unit's CanBeSeenBy, which would otherwise change the list while
        /// it is being iterated.
        /// </summary>
        void DeathEffects()
        {
            InterruptDialogue();
            ClearAllMarkedTiles();

            CanBeSeenBy.ToList().ForEach(x =>
            {
                if (x != null && x.Unit != null)
                {
                    x.Unit.EntityLeftVision(user);
                }
            });
        }

        /// <summary>
        /// The UI is shown again only if the unit can be selected.
        /// </summary>
        void ReviveEffects()
        {
            if (user.UI != null && user.UI.UIGameobject != null)
            {
                user.UI.UIGameobject.SetActive(user.UI.CanBeSelected);
            }
        }

        /// <summary>
        /// The corpse collider follows CanBeSelected, so unselectable units stay uncollidable even
        /// when dead.
        /// </summary>
        public void EnableCorpseCollision()
        { 
            if(user.UI != null) user.UI.CorpseGO.SetActive(user.UI.CanBeSelected);
        }

        public void DisableCorpseCollision() {
            if(user.UI != null) user.UI.CorpseGO.SetActive(false);

        }
        


        /// <summary>
        /// Restores runtime state after a load: dead units get death effects and living ones revive
        /// effects. Then a new investigate controller is created as a child and particles are
        /// re-layered for the current fog.
        /// </summary>
        public override void OnPostLoad()
        {
            if (!Application.isPlaying)
                return;

            InitAIActions();

            if (user.Health.Current.Value <= 0)
            {
                DeathEffects();
            }
            else
            {
                ReviveEffects();
            }


            // Applied after the death or revive effects, so the final UI visibility follows
            // IsAlive rather than CanBeSelected.
            if (user.UI != null && user.UI.UIGameobject != null)
                user.UI.UIGameobject.SetActive(user.IsAlive);

            investigateTileControl = Instantiate(DefaultPrefabs.Instance.investigateController);
            investigateTileControl.transform.parent = this.transform;

            RefreshParticles();
        }

        #endregion


        #region Abilities
        public GameObject RemainsPrefab => remainsPrefab;

        /// <summary>
        /// Spawns the remains prefab, when one is set, at the unit's transform, then exiles the
        /// user; exiling runs even without a prefab.
        /// </summary>
        public void ConvertToRemains()
        {
            if (remainsPrefab != null)
            {
                remainsGO = InstantiateWrapper.Instantiate(remainsPrefab, Vector3.zero, default(Quaternion));
                remainsGO.transform.Reset(transform);
            }


            User.Exile();

        }

        #endregion


        #region Event Subscription

        public Tile TileToInvestigate
        {
            get
            {
                if (investigateTileList.Count > 0)
                {
                    return investigateTileList[0];
                }

                return null;

            }

        }

        /// <summary>
        /// Records the newly seen dead entities and notifies the investigate listeners even when
        /// the list is empty.
        /// </summary>
        public void OnUpdatedInvestigate(List<Entity> _newEntitiesSeen)
        {
            UpdateBloodAndCorpseLists(_newEntitiesSeen);

            if (onInvestigateTileChanged != null) onInvestigateTileChanged();
        }

        //this is for leaving screen etc.
        public void InterruptDialogue()
        {
            IsInterrupted = true;
            IsAnActor = false;

            if (user.UI != null) user.UI.CancelCurrentMessage();
            if (user.AniController != null) user.AniController.CancelCutsceneAnimation();
        }
        #endregion

        #region IValidTarget

        /// <summary>
        /// Opens only when nobody is acting in the turn manager, the door allows the user's
        /// faction, and the user stands on one of the door's side tiles; reactions are then handled
        /// in a coroutine.
        /// </summary>
        public void OpenDoor(Door _door)
        {
            if (!TurnManager.IsSomeoneDoingSomething && EnumExtensions.HasFlag(_door.AllowedFactions, user.Faction))
            {
                if (_door.sideA.Exists(x => x.tile == user.CurrentTile) ||
                    _door.sideB.Exists(x => x.tile == user.CurrentTile))
                {
                    _door.Open(user);
                    StartCoroutine(Reactions.Instance.HandleReactions());
                }
            }
        }

        /// <summary>
        /// The corpse collider is enabled only for dead-target effects and only while the unit is
        /// dead but not exiled.
        /// </summary>
        public void OnBecomeValidTarget(TargetConfig.EffectTargetTypes _targetTypes)
        {
            if (EnumExtensions.HasFlag(_targetTypes, TargetConfig.EffectTargetTypes.IsDead) && !user.IsAlive && !user.IsExiled)
            {
                EnableCorpseCollision();
            }

        }

        public void OnEndValidTarget()
        {
            DisableCorpseCollision();
        }

        public void Teleport(Transform _teleTrans)
        {
            user.Movement.TeleportUnit(_teleTrans);
        }


        #endregion

        #region Interface

        public Entity User => user;
        #endregion


        /// <summary>
        /// Includes inactive children. Renderers tagged with a ModelOption change only when their
        /// option name matches the current skin, so other skins stay as they are; untagged
        /// renderers always change.
        /// </summary>
        public void AlterRenderersState(bool state)
        {
            Renderer[] rends = gameObject.GetComponentsInChildren<Renderer>(true);

            if (rends.Length > 0)
            {
                foreach (var rend in rends)
                {
                    var modelOption = rend.gameObject.GetComponent<ModelOption>();
                    if (modelOption != null)
                    {
                        if (User != null)
                        {
                            if (User.AniConfig.Skin == modelOption.optionName)
                                rend.gameObject.SetActive(state);
                        }
                        else
                        {
                            Debug.LogError("No Entity on " + this.gameObject);
                        }
                    }
                    else
                    {
                        rend.gameObject.SetActive(state);

                    }

                }
            }
        }

        public void ForceOutOfHiding()
        {
            StartCoroutine(user.Actions.DoAction(DefaultActions.Instance.exitHidingSpot));
        }


        #region Weapons

        public Weapon CurrentWeapon
        {
            get { return equippedWeapon; }
            set { equippedWeapon = value; }
        }

        public List<Weapon> KnownWeapons => knownWeapons;

        /// <summary>
        /// Equips the first known weapon with a matching name; an unknown name leaves everything
        /// unchanged.
        /// </summary>
        public void EquipWeapon(string _weaponName)
        {

            foreach (var weapon in knownWeapons)
            {
                if (weapon.WeaponName == _weaponName)
                {
                    EquipWeapon(weapon);
                    break;
                }
            }
        }

        /// <summary>
        /// Replaces any equipped weapon of the same type, registers the new one under its type and
        /// makes it current. A null weapon logs an error, rebuilds the set from the known weapons
        /// and falls back to the Main weapon if there is one.
        /// </summary>
        public void EquipWeapon(Weapon _newWeapon, bool unequipOtherWeapons = true)
        {

            if (_newWeapon != null)
            {
                CheckCurrentWeapons(_newWeapon);

                if (!equippedWeapons.ContainsKey(_newWeapon.TypeOfWeapon))
                {
                    equippedWeapons.Add(_newWeapon.TypeOfWeapon, _newWeapon);
                }
                _newWeapon.EquipWeapon();

                equippedWeapon = _newWeapon;
            }
            else
            {
                Debug.LogError(user.name + " at " + gameObject.transform.position +
                               " is trying to equip a null weapon");

                RefreshWeapons(_newWeapon);

                if (equippedWeapons.ContainsKey(Weapon.WeaponType.Main))
                {
                    equippedWeapon = equippedWeapons[Weapon.WeaponType.Main];
                    equippedWeapon.EquipWeapon();
                }

            }

        }

        /// <summary>
        /// Finds at most one equipped weapon of the same type but a different name and removes it.
        /// A null entry in the set, or a null new weapon, triggers a rebuild instead.
        /// </summary>
        void CheckCurrentWeapons(Weapon _newWeapon)
        {
            bool equipError = false;

            Weapon toBeRemoved = null;
            foreach (Weapon weapon in equippedWeapons.Values)
            {
                if (weapon != null && _newWeapon != null)
                {
                    if (weapon.TypeOfWeapon == _newWeapon.TypeOfWeapon && weapon.WeaponName != _newWeapon.WeaponName)
                    {
                        weapon.Unequip();
                        toBeRemoved = weapon;
                        break;
                    }
                }
                else
                {
                    Debug.LogError(user.name + " at " + gameObject.transform.position +
                                   " has a null weapon equipped.");

                    equipError = true;
                    break;
                }

            }

            if (equipError)
            {
                RefreshWeapons(_newWeapon);
            }

            // Removal happens after the loop because the dictionary cannot be changed while its
            // Values are being enumerated.
            if (toBeRemoved != null)
            {
                equippedWeapons.Remove(toBeRemoved.TypeOfWeapon);
                toBeRemoved.Unequip();
            }
        }

        /// <summary>
        /// With a non-null _newWeapon, every non-null known weapon sets the new weapon under its
        /// type, so the set holds the new weapon alone.
        /// </summary>
        void RefreshWeapons(Weapon _newWeapon)
        {
            // With a null _newWeapon each known weapon is added under its own type, so every known
            // weapon must have a distinct type here, since Add throws on a repeated key.
            equippedWeapons = new Dictionary<Weapon.WeaponType, Weapon>();
            equippedWeapons.Clear();

            foreach (var weapon in knownWeapons)
            {
                if (weapon != null)
                {
                    if (_newWeapon != null)
                    {
                        equippedWeapons[_newWeapon.TypeOfWeapon] = _newWeapon;
                    }
                    else
                    {
                        equippedWeapons.Add(weapon.TypeOfWeapon, weapon);

                    }
                }
            }
        }
        #endregion

        #region Fog of War

        /// <summary>
        /// Collects particle systems from the user's hierarchy, inactive ones included, adds only
        /// the ones not seen before, then applies the layer for the current fog state. It runs
        /// again whenever an effect is added, so new effect particles pick up the fog.
        /// </summary>
        public void RefreshParticles()
        {

            List<ParticleSystem> psList = User.GetComponentsInChildren<ParticleSystem>(true).ToList();
    
            if (psList.Count > 0)
            {
                foreach (var ps in psList)
                {
                    if (!knownParticleSystems.Contains(ps))
                    {
                        knownParticleSystems.Add(ps);
                    }
                }
            }

            UpdateParticles();
        }

        /// <summary>
        /// Blackout, Purge and Shroud all hide the particles and Visible shows them; any other
        /// state, or a missing tile or fog component, leaves the layers as they are.
        /// </summary>
        void UpdateParticles()
        {
            if (user.CurrentTile != null && user.CurrentTile.TileFOW != null)
            {
                switch (user.CurrentTile.TileFOW.FOWState)
                {
                    case TileVisibilityState.Blackout:
                        FogParticles();
                        break;
                    case TileVisibilityState.Purge:
                        FogParticles();
                        break;
                    case TileVisibilityState.Shroud:
                        FogParticles();
                        break;
                    case TileVisibilityState.Visible:
                        RevealParticles();
                        break;
                    default:
                        break;
                }
            }
        }

        /// <summary>
        /// Only the system's own object and its direct children are moved to the fogged layer;
        /// deeper descendants keep their layer.
        /// </summary>
        public void FogParticles()
        {
            foreach (var ps in knownParticleSystems)
            {
                if (ps != null)
                {
                    ps.gameObject.layer = FogOfWarManager.Instance.foggedLayer;

                    for (int i = 0; i < ps.gameObject.transform.childCount; i++)
                    {
                        ps.gameObject.transform.GetChild(i).gameObject.layer = FogOfWarManager.Instance.foggedLayer;
                    }
                }
            }
        }

        /// <summary>
        /// Restores the "Default" layer on the same two levels that FogParticles changes.
        /// </summary>
        public void RevealParticles()
        {
            foreach (var ps in knownParticleSystems)
            {
                if (ps != null)
                {
                    ps.gameObject.layer = LayerMask.NameToLayer("Default");

                    for (int i = 0; i < ps.gameObject.transform.childCount; i++)
                    {
                        ps.gameObject.transform.GetChild(i).gameObject.layer = LayerMask.NameToLayer("Default");
                    }
                }
            }
        }
        #endregion
    }
}
