/*
 * Represents one ability on an entity as a Unity component. It holds the designer-set costs,
 * cooldown, texts, icons and targeting settings, and drives the AbilityEffect components that sit
 * on the same GameObject. Init binds the ability to its user and hooks click events. Begin runs
 * ChooseTarget, which shows the range and waits in WaitForGameObjectClick, and then OnActivate
 * spends the costs, either at once or through a queued Reaction. EffectQueue then runs each effect
 * through DoAbilityEffect and calls HandleFinish when every effect has reported back. The same
 * component also gates use through cooldown, AP, attack action, biomass and stat-threshold checks,
 * and builds the rich-text description shown in the editor and the UI.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using AdvancedInspector;
using Solnelix;
using UnityEngine;
using UnityEngine.Events;
using Game.Abilities.Effects;

namespace Game.Abilities
{
    /// <summary>
    /// Shared state matters here. selectedGO and clicked are written by click callbacks and read by
    /// the selection loop. reticuleTrans and lastReticuleTrans are refreshed every frame while
    /// picking. The effects array is re-read from AbilityEffects before each pass over the effects.
    /// </summary>
    [AdvancedInspector(false, false)]
    public class Ability : GameBehaviour
    {
        #region Private Fields

        /// <summary>
        /// Working copy of the effect list, reassigned from AbilityEffects before each loop.
        /// EffectQueue's completion callback reads this field at the moment each effect reports
        /// back, rather than a copy taken when the queue started.
        /// </summary>
        private AbilityEffect[] effects;

        /// <summary>
        /// Written by OnGameObjectClick. WaitForGameObjectClick leaves its loop once this is
        /// non-null, but ChooseTarget only records it as a pick if it is in the candidate list.
        /// </summary>
        private GameObject selectedGO;
        /// <summary>
        /// Set by OnClick, CancelTileSelection and the loop's own abort conditions. Any of these
        /// ends WaitForGameObjectClick without a selection.
        /// </summary>
        private bool clicked;
        /// <summary>
        /// The tile one grid step in front of the user. RotatePrepareTile computes it, and
        /// RotateTileEffect reads it to keep that tile highlighted while it is not hovered.
        /// </summary>
        protected Tile facingTile;

        /// <summary>
        /// Description compares this field to string.Empty exactly, so text made only of spaces
        /// counts as a real description and is localised and parsed like any other.
        /// </summary>
        [Tooltip("The description of the mechanics of the ability.  Use %ScriptName.VariableName% to add dynamic properties. Leaving this field blank makes it use the PlainEnglish auto-generated description.")]
        [SerializeField]
        private string description = "This is ability of some sort.";

        [Tooltip("The flavour text of the ability")]
        [SerializeField]
        private string flavour = "The flavour text";

        /// <summary>
        /// Returned by PassiveDescription after localisation and %Script.Variable% field parsing.
        /// </summary>
        [SerializeField]
        private string passiveDescription = "I AM VISIBLE ONLY FOR THE PASSIVE GRID";

        /// <summary>
        /// MiniTooltip returns the LocaliseUtil.GetTerm result directly, without the raw-text
        /// fallback that the other text properties use.
        /// </summary>
        [SerializeField]
        private string miniTooltip = string.Empty;

        /// <summary>
        /// Activated abilities go through target picking. Passive ones activate themselves once in
        /// Init with only the User target. Triggered ones take their text and extra targets from an
        /// AbilityTrigger component.
        /// </summary>
        [SerializeField]
        private AbilityType abilityType = AbilityType.Activated;

        /// <summary>
        /// Only a master switch. The ShouldDisplayInPassives property still decides per ability
        /// type when this is true.
        /// </summary>
        [SerializeField]
        private bool shouldDisplayInPassives = true;
		
        /// <summary>
        /// Takes effect only for Triggered or Passive abilities (see IsBuff). When it does,
        /// OnTurnStart removes the ability once none of its effects is active.
        /// </summary>
        [SerializeField]
        private bool isBuff = false;

        /// <summary>
        /// Same gating as isBuff, through IsDebuff.
        /// </summary>
        [SerializeField]
        private bool isDebuff = false;

        [SerializeField]
        private TurnManager.TurnType triggerTurn = TurnManager.TurnType.Any;

        /// <summary>
        /// Used as a localisation key, with the raw text as fallback. It also becomes the name of
        /// the Reaction queued for reaction abilities.
        /// </summary>
        [SerializeField]
        private string displayName = string.Empty;

        // The ability's normal icon
        [SerializeField]
        private Sprite normalIcon;

        // The ability's pressed icon
        [SerializeField]
        private Sprite pressedIcon;

        // The ability's hovered icon
        [SerializeField]
        private Sprite hoveredIcon;

        // The ability's passive icon
        [SerializeField]
        private Sprite passiveIcon;

        /// <summary>
        /// Exposed read-write through DisplayOnAbilityBar; nothing in this class reads it.
        /// </summary>
        [SerializeField]
        private bool displayOnAbilityBar = true;

        /// <summary>
        /// Exposed read-write through SortOrder for code outside this class.
        /// </summary>
        [SerializeField]
        private int sortOrder = 0;

        [SerializeField]
        private int barIndex = 7000; // Specifies the order on the ability UI bar.

        /// <summary>
        /// Copied into currentCooldown when the ability activates, and decremented on each of the
        /// user's turn starts. For example, with cooldown 2 the counter drops 2 → 1 → 0 over two of
        /// the user's turns, after which IsCoolingDown is false.
        /// </summary>
        [SerializeField]
        private int cooldown = 0;

        // The effect that happens when the ability starts.
        // Intended for self-buffing abilities like sacrifice.
        [SerializeField]
        private GameObject userEffect;

        /// <summary>
        /// Spawned on the first PickTarget, TriggerTarget or CursorTile target in the target list,
        /// and parented to that target's object.
        /// </summary>
        [SerializeField]
        private GameObject targetEffect;

        /// <summary>
        /// When true, OnActivate hands the spend-and-run step to the Reactions queue instead of
        /// running it at once.
        /// </summary>
        [SerializeField]
        private bool isReactionAbility;

        /// <summary>
        /// Exposed through AllowMultiple; nothing in this class reads it.
        /// </summary>
        [SerializeField]
        private bool allowMultiple = false;

        /// <summary>
        /// Checked by HasEnoughAP, spent in OnActivate's delayed step, and added back by Cancel
        /// when the ability is cancellable. The IntRange attribute keeps the inspector value at
        /// zero or above.
        /// </summary>
        [IntRange(0, int.MaxValue)]
        [SerializeField]
        private int apCost;

        /// <summary>
        /// Drawn from the BiomassManager pool, which is shared by everyone, not held per user.
        /// </summary>
        [IntRange(0, int.MaxValue)]
        [SerializeField]
        private int biomassCost;

        /// <summary>
        /// Spent on activation. HasEnoughAA requires at least this many attack actions on the user.
        /// </summary>
        [IntRange(0, int.MaxValue)]
        [SerializeField]
        private int attackActionCost;

        /// <summary>
        /// Must be held but is never spent. For example, with requirement 2, cost 1 and one attack
        /// action left, HasEnoughAA is false.
        /// </summary>
        [IntRange(0, int.MaxValue)]
        [SerializeField]
        private int attackActionRequirement;

        /// <summary>
        /// Exposed through Restrictions; the flags are not interpreted in this class.
        /// </summary>
        [EnumFlags]
        [SerializeField]
        private Restrictions restrictions;

        /// <summary>
        /// Holds the pick mode, pick area and targets, the visual pick settings and the cancel
        /// settings read throughout targeting and PlainEnglish.
        /// </summary>
        [SerializeField]
        private ActivatedAbilityConfig activatedAbilityConfig = new ActivatedAbilityConfig();

        [SerializeField]
        private TriggeredAbilityConfig triggeredAbilityConfig = new TriggeredAbilityConfig();

        /// <summary>
        /// Its priorities are copied onto the queued Reaction, and its targetType selects which
        /// target supplies the reaction's source point.
        /// </summary>
        [SerializeField]
        private ReactionConfig reactionConfig = new ReactionConfig();

        /// <summary>
        /// Every non-null entry must pass UsableWithinThreshold for UsableChecks to succeed.
        /// PlainEnglish also lists the entries.
        /// </summary>
        [SerializeField]
        public List<AbilityThresholdRequirements> statThresholds = new List<AbilityThresholdRequirements>();

        [SerializeField]
        private bool cameraPan = true;

        /// <summary>
        /// When true, UsableChecks fails if the user is not alive.
        /// </summary>
        [SerializeField]
        private bool onlyIfAlive = true;

        /// <summary>
        /// Set by Init. If Init has not run, the User property looks it up lazily in the parent
        /// objects.
        /// </summary>
        private Entity user;
        /// <summary>
        /// The first AoERangeEffect among the effects, found in Init. It sets the crosshair colour
        /// and previews the AoE tiles while picking; null when there is none.
        /// </summary>
        private AoERangeEffect aoeRangeEff;
        /// <summary>
        /// The transform the crosshair points at in the current frame: the hovered object, or an
        /// area tile it snaps to. Null when nothing is hovered.
        /// </summary>
        private Transform reticuleTrans;
        /// <summary>
        /// The last non-null reticuleTrans. It supplies the CursorTile target, the AoE preview
        /// anchor and the crosshair position when nothing is hovered.
        /// </summary>
        private Transform lastReticuleTrans;

        /// <summary>
        /// A value above zero means the ability is cooling down. It is saved, so a cooldown
        /// survives a game load.
        /// </summary>
        [GameSave]
        protected int currentCooldown;

        /// <summary>
        /// True from Begin or ChooseTarget until selection ends. It feeds InUse.
        /// </summary>
        private bool isPicking;

        /// <summary>
        /// Saved, so Init does not re-activate a passive ability that had already activated before
        /// a load.
        /// </summary>
        [GameSave]
        private bool hasBeenActivated;

        /// <summary>
        /// Cache behind the AbilityEffects property.
        /// </summary>
        private AbilityEffect[] abilityEffects;
        /// <summary>
        /// Filled by EffectQueue from the target list, so effects can read it through PickTarget
        /// while they run.
        /// </summary>
        private Target pickTarget;
        /// <summary>
        /// Filled by EffectQueue from the target list, so effects can read it through TriggerTarget
        /// while they run.
        /// </summary>
        private Target triggerTarget;

        /// <summary>
        /// Mask saved by SaveLayers before target picking changes it. ResetLayers treats zero as
        /// "nothing saved".
        /// </summary>
        private LayerMask originalInteractionLayers = 0;
        private LayerMask originalUILayers = 0;

        #endregion
        #region Unity Events

        /// <summary>
        /// Caches the sibling effects and subscribes to turn starts. OnDestroy removes the
        /// subscription, and OnTurnStart also removes it when a buff or debuff expires.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            abilityEffects = gameObject.GetComponents<AbilityEffect>();
            GlobalEventsManager.Instance.onStartTurn += OnTurnStart;
        }

        /// <summary>
        /// Unsubscribes from turn starts first, because the turn-start subscription is made in
        /// Awake even when Init never ran.
        /// </summary>
        private void OnDestroy()
        {
            GlobalEventsManager.Instance.onStartTurn -= OnTurnStart;
            // A removed ability stops listening to its user and the clicks it hooked in Init.
            if (user == null) return;
            user.Events.onDeselected.RemoveListener(OnEndPreview);
            FindInteractableObjects.Instance.onGameObjectClick -= OnGameObjectClick;
            FindInteractableObjects.Instance.onClick.RemoveListener(OnClick);
        }

        /// <summary>
        /// Ends every effect and reports the ability as finished through HandleFinish, even if it
        /// never started.
        /// </summary>
        protected override void OnDisable()
        {
            base.OnDisable();

            effects = AbilityEffects;

            foreach (AbilityEffect ae in effects)
            {
                ae.OnFinish();
            }
            HandleFinish();
        }

        #endregion
        #region Ability Interaction

        /// <summary>
        /// Does two jobs each turn start: it removes an expired buff or debuff, then ticks the
        /// cooldown down if the new turn belongs to the user's side.
        /// </summary>
        public virtual void OnTurnStart(TurnManager.TurnType _turn)
        {
            if (IsDebuff || IsBuff)
            {
                // Find returns null when no effect is active, and also when there are no effects
                // at all, so an effectless buff or debuff is removed on the first turn start.
                if (AbilityEffects.ToList().Find(x => x.IsActive) == null)
                {
                    GlobalEventsManager.Instance.onStartTurn -= OnTurnStart;
                    User.Abilities.RemoveAbilityInstance(this);
                }
            }

            // The cooldown only ticks on the user's own turn type and is clamped at zero. For
            // example, 1 → 0, and after that it stays at 0.
            if (User.Turn == _turn)
            {
                currentCooldown--;
                if (currentCooldown < 0)
                    currentCooldown = 0;
            }
        }

        /// <summary>
        /// Binds the ability to its user. It hooks deselection and click events, initialises each
        /// effect with the user, finds the AoE range effect, and auto-activates a passive ability
        /// that has not activated yet.
        /// </summary>
        public void Init(Entity _user)
        {
            user = _user;
            user.Events.onDeselected.AddListener(OnEndPreview);
            FindInteractableObjects.Instance.onGameObjectClick += OnGameObjectClick;
            FindInteractableObjects.Instance.onClick.AddListener(OnClick);

            effects = AbilityEffects;

            foreach (AbilityEffect ae in effects)
            {
                ae.Init(user);
            }
            // Stays null when no effect is an AoERangeEffect. Later code tests it with Unity's
            // implicit bool conversion.
            aoeRangeEff = effects.ToList().Find(x => x is AoERangeEffect) as AoERangeEffect;
            // A passive ability activates with just a User target, with no picking, and only while
            // hasBeenActivated is false.
            if (AbilityType == AbilityType.Passive && !hasBeenActivated)
            {
                List<Target> targets = new List<Target>();
                targets.Add(new Target(User.gameObject, TargetType.User));
                OnActivate(targets);
            }
        }

        /// <summary>
        /// Entry point for player use, run as a coroutine. It announces the start, waits for target
        /// selection, and then either activates or finishes.
        /// </summary>
        public IEnumerator Begin()
        {
            isPicking = true;

            User.Events.onAbilityBegin.Invoke(Prefab, this, user);

            List<Target> finalTargets = new List<Target>();

            yield return StartCoroutine(ChooseTarget(finalTargets));

            // Only a list holding a User target activates. ChooseTarget adds User only in None
            // mode or after a valid pick, so a cancelled or empty pick ends the ability through
            // HandleFinish instead.
            if (finalTargets.Exists(x => x.targetType == TargetType.User))
            {
                OnActivate(finalTargets);
            }
            else
            {
                HandleFinish();
            }
        }

        /// <summary>
        /// Validates the targets, clears the previews, and builds a closure that re-checks the
        /// costs, spends them, fires the activation events, spawns the cosmetic effects and starts
        /// EffectQueue. That closure runs at once, or is queued as a Reaction for reaction
        /// abilities.
        /// </summary>
        public void OnActivate(List<Target> _targets)
        {
            // Captured by both closures. onAbilityFinish sets it, and the reaction's
            // isReactionFinished check reads it.
            bool isAbilityFinished = false;
            Action onAbilityFinish = () =>
            {
                isAbilityFinished = true;
            };

            // Null, empty or unusable targets end the ability through HandleFinish without
            // spending anything or starting a cooldown.
            if (_targets == null || _targets.Count == 0 || !IsUsableWithTargets(_targets))
            {
                HandleFinish();
                return;
            }

            // Removes the effect and targeting previews before anything runs.
            OnEndPreview();

            // Costs are re-checked here rather than trusted from IsUsableWithTargets, because a
            // queued reaction can run after other reactions have already spent AP, attack actions
            // or biomass. If any is short, nothing is spent, the effects never run and the ability
            // finishes.
            Action ReactionEvent = () =>
            {
                // Delayed ability executed after potential reactions have finished.
                // This prevents the user from dying to a killing blow before a reaction has had a chance to fire.

                if (this == null || gameObject == null)
                {
                    // If the ability was destroyed while its reaction waited, nothing runs.
                    // Unity's overloaded equality makes a destroyed component compare equal to
                    // null, and isReactionFinished treats the same case as finished.
                    return;
                }

                // A failed cost check ends the ability, so a reaction counts as finished.
                if (user.AP.Current.Value < APCost)
                {
                    HandleFinish();
                    onAbilityFinish();
                    return;
                }

                if (BiomassManager.Instance.Biomass.Value < BiomassCost)
                {
                    HandleFinish();
                    onAbilityFinish();
                    return;
                }

                if (user.AttackActions.Current.Value < AttackActionCost)
                {
                    HandleFinish();
                    onAbilityFinish();
                    return;
                }

                // Put ability on cooldown
                user.AP.Current.Value -= APCost;
                // Biomass comes from the shared pool through Subtract, while AP and attack actions
                // are reduced directly on the user's values.
                BiomassManager.Instance.Biomass.Subtract(BiomassCost);
                user.AttackActions.Current.Value -= AttackActionCost;
                // The cooldown starts only here, after the costs are paid, so a cancelled pick or
                // a failed cost check leaves the ability ready to use.
                currentCooldown = cooldown;
                hasBeenActivated = true;

                // Both the per-user and the global activation events fire before any effect
                // starts.
                User.Events.onAbilityActivate.Invoke(Prefab, this, user);

                GlobalEventsManager.Instance.onAbilityActivate.Invoke(Prefab, this, user);

                // The ability has some kind of effect on the user that isn't part of the ability's actual function.
                if (userEffect != null)
                {
                    // The clone is parented to the user so that it moves with them.
                    GameObject userClone = InstantiateWrapper.Instantiate(userEffect, User.transform.position, User.transform.rotation, string.Empty);
                    userClone.transform.SetParent(User.transform);
                }

                // The ability has some kind of effect on the target that isn't part of the ability's actual function.
                if (targetEffect != null)
                {
                    // Takes the first match in list order. For a Manual pick, Begin supplies User,
                    // PickTarget, CursorTile, so the PickTarget object receives the effect.
                    Target target = _targets.Find(x => x != null && (x.targetType == TargetType.PickTarget || x.targetType == TargetType.TriggerTarget || x.targetType == TargetType.CursorTile));
                    if (target != null)
                    {
                        GameObject targetClone = InstantiateWrapper.Instantiate(targetEffect, target.targetGO.transform.position, target.targetGO.transform.rotation, string.Empty);
                        targetClone.transform.SetParent(target.targetGO.transform);
                    }
                }

                // EffectQueue reports the end of the ability through HandleFinish and
                // onAbilityFinish once all effects are done.
                StartCoroutine(EffectQueue(_targets, onAbilityFinish));
            };
            
            if (IsReactionAbility)
            {
                // Creates a delayed action for the reaction system to run

                Reaction reaction = new Reaction();

                reaction.name = DisplayName;
                reaction.reactionType = string.Empty;
                reaction.primaryPriority = reactionConfig.primaryPriority;
                reaction.secondaryPriority = reactionConfig.secondaryPriority;
                reaction.overwritePriority = reactionConfig.overwritePriority;
                reaction.reactionStart = ReactionEvent;
                // Reports the reaction as done once the ability finished, or once its object was
                // destroyed.
                reaction.isReactionFinished = () => this == null || gameObject == null || isAbilityFinished != false;
                reaction.owner = User;

                // The source point is set only when a target of the configured type exists and
                // still has an object; otherwise the reaction keeps its default point.
                Target source = _targets.Find(x => x.targetType == reactionConfig.targetType);
                if (source != null && source.targetGO != null)
                {
                    reaction.sourcePoint = source.targetGO.transform.position;
                }

                Reactions.Instance.AddReaction(reaction);
            }
            else
            {
                // A non-reaction ability spends its costs and starts its effects within this same
                // call.
                ReactionEvent();
            }
        }

        

        /// <summary>
        /// The single end signal for the ability. It is reached after a cancelled or empty pick,
        /// unusable targets, a failed cost check, completion of all effects, having no effects, and
        /// OnDisable.
        /// </summary>
        private void HandleFinish()
        {
            User.Events.onAbilityFinish.Invoke(Prefab, this, user);
			GlobalEventsManager.Instance.onAbilityEnd.Invoke();
        }

        /// <summary>
        /// Joins the effects through a counter. Each effect calls effectFinish when done, and the
        /// call that makes the count equal the effect count ends the ability.
        /// </summary>
        private IEnumerator EffectQueue(List<Target> _targets, Action _onAbilityFinish)
        {
            string timerName = string.Empty;
            if (user.EnableProfiling)
            {
                Debug.Log(timerName);
                Timer.StartTimer(timerName);
            }

            effects = AbilityEffects;

            // For example, with three effects HandleFinish runs on the third callback, whichever
            // effect finishes last.
            int complete = 0;
            Action effectFinish = () =>
            {
                complete++;
                if (complete == effects.Count())
                {
                    HandleFinish();

                    if (_onAbilityFinish != null)
                    {
                        _onAbilityFinish();
                    }
                }
            };

            // With no effects nothing reports back, so the ability finishes here.
            if (effects.Count() == 0)
            {
                // _onAbilityFinish is optional; the Passive path through Init still passes a
                // closure because it goes through OnActivate.
                HandleFinish();

                if (_onAbilityFinish != null)
                {
                    _onAbilityFinish();
                }
            }

            // Stored so that effects can read the picked and triggering targets through the public
            // properties while they run.
            pickTarget = _targets.Find(x => x.targetType == TargetType.PickTarget);
            triggerTarget = _targets.Find(x => x.targetType == TargetType.TriggerTarget);

            foreach (AbilityEffect ae in effects)
            {
                if (ae != null)
                {
                    // Each effect gets the target whose type matches its AoE origin. If there is
                    // none, DoAbilityEffect logs it, skips activation and still reports done, so
                    // the counter still completes.
                    Target target = _targets.Find(x => x.targetType == ae.AoE.AoEOrigin);
                    // WaitForFinish runs the effects in sequence. For example, with A (wait), B
                    // (no wait), C (wait): A runs to the end, then B starts and C starts in the
                    // same frame, and the queue waits for C.
                    if (ae.WaitForFinish)
                    {
                        yield return StartCoroutine(DoAbilityEffect(ae, target, effectFinish));
                    }
                    else
                    {
                        StartCoroutine(DoAbilityEffect(ae, target, effectFinish));
                    }
                }
            }

            if (user.EnableProfiling)
            {
                Timer.OutputTimer(timerName, false);
            }
        }

        /// <summary>
        /// Waits frame by frame while the effect reports panning for its track, then ends the
        /// track. A null track means no waiting.
        /// </summary>
        private IEnumerator DoAbilityCameraTrack(AbilityEffect _effect)
        {
            TrackTarget track = null;
            track = _effect.BeginTracking(User.transform);
            if (track != null)
            {
                while (_effect.IsPanning(track))
                {
                    yield return null;
                }
                _effect.EndTracking(track);
            }
        }

        /// <summary>
        /// Runs one effect in a fixed order: prepare, optional camera pan, optional delay,
        /// activation on the target, finish, then the completion callback. OnActivate runs as a
        /// coroutine on the effect's own component, so its lifetime follows that object.
        /// </summary>
        private IEnumerator DoAbilityEffect(AbilityEffect _effect, Target _target, Action _onEffectFinish)
        {
            _effect.OnPrepare();

            if (_effect.UseDefaultCameraPan)
            {
                yield return DoAbilityCameraTrack(_effect);
            }

            if (_effect.Delay > 0)
            {
                yield return new WaitForSeconds(_effect.Delay);
            }

            if (_target != null)
            {
                yield return _effect.StartCoroutine(_effect.OnActivate(_target));
            }
            else
            {
                Debug.Log("Ability: " + name + " AbilityEffect: " + _effect.GetType().Name + " did not choose a valid target.");
            }

            _effect.OnFinish();
            _onEffectFinish();
        }

        /// <summary>
        /// Clears the lingering effect instances of every effect. Cancel calls this.
        /// </summary>
        public void ClearAllEffectInstances()
        {
            for (int i = 0; i < AbilityEffects.Length; i++)
            {
                AbilityEffects[i].ClearEffectInstances();
            }
        }

        #endregion
        #region Targeting

        /// <summary>
        /// In None mode the only target is the user, added immediately. Otherwise it builds the
        /// candidate objects and the area tiles, shows the range, sets up per-object visuals, marks
        /// the valid targets, waits for a click, then undoes all of that and records the selection.
        /// </summary>
        public IEnumerator ChooseTarget(List<Target> _finalTargets)
        {
            isPicking = true;
            GlobalEventsManager.Instance.onAbilityStart.Invoke();
            #region Targeting Setup

            if (activatedAbilityConfig.Pickmode == ActivatedAbilityConfig.PickMode.None)
            {
                _finalTargets.Add(new Target(User.gameObject, TargetType.User));
            }
            else
            {
                List<GameObject> potentialTargets = new List<GameObject>();

                potentialTargets = activatedAbilityConfig.PickConfig.Targets(user, user.transform);

                List<Tile> tiles = activatedAbilityConfig.PickConfig.AreaTiles(user, user.transform);

                // Tiles outside the room are dropped. They are then neither shown in the range nor
                // usable for reticule snapping or hover validation.
                tiles.RemoveAll(x => !x.InRoom);

                DisplayAbilityRange(tiles);

                // Only the prepare and per-frame start callbacks can be assigned below, so the
                // finish and selected steps in WaitForGameObjectClick are skipped.
                Action<GameObject> prepareObjects = null;
                Action<GameObject> goStartEffects = null;
                Action<GameObject> goFinishEffects = null;
                Action<GameObject> goSelected = null;

                if (activatedAbilityConfig.PickEffectSettings.Effect.HasFlag(PickEffectSettings.PickEffect.RotateTileSprite))
                {
                    prepareObjects += RotatePrepareTile;
                    goStartEffects += RotateTileEffect;
                }

                TargetConfig.EffectTargetTypes targetTypes = activatedAbilityConfig.PickConfig.TargetConfig.targettypes;

                // The generic tile sprite applies only to Activated abilities that have a sprite
                // and are not in rotate mode, so the two tile styles never combine.
                if (AbilityType == AbilityType.Activated && activatedAbilityConfig.PickEffectSettings.TileSelectionSprite != null
                    && !activatedAbilityConfig.PickEffectSettings.Effect.HasFlag(PickEffectSettings.PickEffect.RotateTileSprite))
                {
                    prepareObjects += GenericPrepareTile;
                    goStartEffects += GenericTileEffect;
                }

                if (prepareObjects != null)
                {
                    // Prepare callbacks run once per candidate, while the start callbacks run
                    // again on every frame of the selection loop.
                    potentialTargets.ForEach(x => prepareObjects(x));
                }

                // Switches the selection layers if needed and tells each candidate's IValidTarget
                // components which target types are wanted.
                PreparePickTargets(targetTypes, potentialTargets);

                effects = AbilityEffects;
                for (int i = 0; i < effects.Length; i++)
                {
                    effects[i].OnBeginPickTargets();
                }

                // Blocks until a click, a cancel, a change of selection away from the user, or a
                // cutscene.
                yield return StartCoroutine(WaitForGameObjectClick(potentialTargets, tiles, goStartEffects, goFinishEffects, goSelected));

                effects = AbilityEffects;
                for (int i = 0; i < effects.Length; i++)
                {
                    effects[i].OnEndPickTargets();
                }

                // Restores the layers and candidate state, and resets each candidate's tile
                // sprite.
                ResetPickTargets(potentialTargets);

                TileHighlightPlayer.Instance.SetRangeArea(null);

                // Null lists mark targeting as inactive, which resets the cursor and hides the
                // crosshair.
                UpdateAbilityWorldUI(null, null, null, null);

                // A null selection, or a click on a non-candidate, adds no targets, so Begin ends
                // the ability through HandleFinish.
                if (potentialTargets.Contains(selectedGO))
                {
                    _finalTargets.Add(new Target(User.gameObject, TargetType.User));
                    _finalTargets.Add(new Target(selectedGO, TargetType.PickTarget));

                    if (activatedAbilityConfig.Pickmode == ActivatedAbilityConfig.PickMode.Manual)
                    {
                        // Manual mode also passes the last non-null reticule as the CursorTile
                        // target.
                        _finalTargets.Add(new Target(lastReticuleTrans.gameObject, TargetType.CursorTile));
                    }
                }
            }

            isPicking = false;
            #endregion
        }

        /// <summary>
        /// Runs one frame at a time until selectedGO is set or clicked is true. Each frame it
        /// refreshes the visuals and the cursor, forwards hover changes to the effects, and aborts
        /// when the user is no longer selected or a cutscene is playing.
        /// </summary>
        protected IEnumerator WaitForGameObjectClick(List<GameObject> _gameObjects, List<Tile> _areaTiles, Action<GameObject> _goStartEffects, Action<GameObject> _goFinishEffects, Action<GameObject> _goSelected)
        {
            selectedGO = null;
            clicked = false;

            GameObject lastHovered = null;

            List<HighlighterController> highlights = new List<HighlighterController>();

            // Collects the highlighters of the candidates that are entities with UI, so they can
            // glow during selection and lose their override colour afterwards.
            if (_gameObjects != null)
            {
                Entity ent = null;
                foreach (GameObject go in _gameObjects)
                {
                    ent = go.GetComponent<Entity>();
                    if (ent && ent.UI && ent.UI.Highlight)
                    {
                        highlights.Add(ent.UI.Highlight);
                    }
                }
            }

            effects = AbilityEffects;

            while (selectedGO == null && !clicked)
            {
                if (_goStartEffects != null)
                {
                    _gameObjects.ForEach(x => _goStartEffects(x));
                }

                UpdateAbilityWorldUI(FindInteractableObjects.Instance.Interactable, _gameObjects, _areaTiles, highlights);
                // A hover change means either a different interactable or a different reticule
                // transform than the last recorded one.
                bool hoverChange = lastHovered != FindInteractableObjects.Instance.Interactable ||
                                       (reticuleTrans ? reticuleTrans != lastReticuleTrans : false);

                if (hoverChange)
                {
                    GameObject targetGO = FindInteractableObjects.Instance.Interactable;
                    if (targetGO != null)
                    {
                        // Hovering a non-candidate sends the effects a null preview target.
                        if (!_gameObjects.Contains(targetGO))
                        {
                            targetGO = null;
                        }

                        for (int j = 0; j < effects.Length; j++)
                        {
                            // Effects anchored on the cursor tile get the reticule object. It is
                            // non-null here, because UpdateAbilityWorldUI set it from the same
                            // non-null interactable this frame.
                            effects[j].OnChangePickTarget(effects[j].AoE.AoEOrigin != TargetType.CursorTile ? targetGO : reticuleTrans.gameObject);
                        }
                        // Only updated while something is hovered, so moving onto empty space
                        // keeps the previous value.
                        lastHovered = targetGO;
                    }
                }

                // If the player selects anything other than this ability's user, picking is
                // abandoned with no target.
                if (FindInteractableObjects.Instance.Selectable != User.gameObject)
                {
                    clicked = true;
                    selectedGO = null;
                }

                if (Cutscene.current != null)
                {
                    clicked = true;
                    selectedGO = null;
                }

                yield return null;
            }

            // Cleanup after the loop: reset the cursor, remove the highlighters' priority-2
            // override colours, then run the finish and selected callbacks if they were given.
            CursorManager.Instance.SetBackToDefaultCursor();

            foreach (HighlighterController highlight in highlights)
            {
                highlight.overrideColours.RemoveAll(x => x.priority == 2);
            }

            if (_goFinishEffects != null)
            {
                _gameObjects.ForEach(x => _goFinishEffects(x));
            }

            if (selectedGO != null && _goSelected != null)
            {
                _goSelected(selectedGO);
            }
        }

#region Ability World swag
        /// <summary>
        /// Called every frame during picking with live data, and with all nulls to tear the
        /// targeting UI down. A null object list sets the cursor to null and hides the crosshair.
        /// </summary>
        private void UpdateAbilityWorldUI(GameObject _interactable, List<GameObject> _gameObjects, List<Tile> _areaTiles, List<HighlighterController> _highlights)
        {
            bool activeUI = _gameObjects != null;
            bool isTarget = ValidHoverTarget(_interactable, _areaTiles, _gameObjects);

            Vector2 hotspot = new Vector2();

            if (CursorManager.Instance.abilityTargettingTexture != null)
            {
                // Centres the hotspot on the targeting texture. For a 32×32 texture that gives
                // (15.5, 16).
                hotspot = new Vector2(CursorManager.Instance.abilityTargettingTexture.width - 1f, CursorManager.Instance.abilityTargettingTexture.height) * 0.5f;
            }

            if (TimeManager.Instance != null && TimeManager.Instance.paused)
            {
                CursorManager.Instance.SetBackToDefaultCursor();
            }
            else
            {
                // Three cursor states: null when targeting is inactive, the transparent cursor
                // over an invalid hover, and the targeting texture over a valid one.
                CursorManager.Instance.SetCursor(!activeUI ? null :
                                                                    (!isTarget) ? CursorManager.Instance.abilityTargettingTransparent :
                                                                    CursorManager.Instance.abilityTargettingTexture,
                                                            hotspot);
            }

            HandleTargetingReticule(activeUI, isTarget, _interactable, _areaTiles);


            OverrideColour oc = TileHighlightPlayer.Instance.RangeAreaOverrideColour;

            if (_highlights != null)
            {
                foreach (HighlighterController highlight in _highlights)
                {
                    // The range-area override colour is added at most once per priority, even
                    // though this runs every frame.
                    if (!highlight.overrideColours.Exists(x => x.priority == oc.priority))
                    {
                        highlight.overrideColours.Add(oc);
                    }

                    highlight.GlowOn();
                }
            }

            if (aoeRangeEff)
            {
                if (activeUI)
                {
                    // The AoE preview anchors on lastReticuleTrans, the last non-null reticule.
                    aoeRangeEff.ShowTiles(lastReticuleTrans);
                }
            }
        }

        /// <summary>
        /// A hover is valid only if the object is a candidate and stands on an area tile, matched
        /// within 0.01 units. An entity matches through any of its current tiles, anything else
        /// through its own position. The tile must also have movement connections, unless some
        /// candidate sits on it.
        /// </summary>
        private bool ValidHoverTarget(GameObject _target = null, List<Tile> _area = null, List<GameObject> _targets = null)
        {
            if (_target == null)
            {
                return false;
            }

            // _targets and _area are only dereferenced after the null-target check, so the
            // teardown call with all nulls returns false here without touching them.
            if (!_targets.Contains(_target))
            {
                return false;
            }

            Entity ent = _target.GetComponent<Entity>();
            Tile tile = null;
            if (ent)
            {
                foreach (Tile t in ent.CurrentTiles)
                {
                    tile = _area.Find(x =>
                    {
                        return Vector3.Distance(x.transform.position, t.transform.position) < 0.01f;
                    });

                    if (tile != null)
                        break;
                }

                if (tile == null)
                {
                    return false;
                }
            }
            else
            {
                tile = _area.Find(x =>
                {
                    return Vector3.Distance(x.transform.position, _target.transform.position) < 0.01f;
                });

                if (tile == null)
                {
                    return false;
                }
            }

            // For example, a tile with no movement connections passes only if a candidate's
            // position lies within 0.01 of that tile.
            if (tile.Node.movementConnections.Count == 0 &&
                !_targets.Exists(x => Vector3.Distance(x.transform.position, tile.transform.position) < 0.01f))
            {
                return false;
            }

            return true;
        }

        /// <summary>
        /// Hands the tiles' path nodes to the range highlighter, but only when the pick settings
        /// ask for the range to be shown.
        /// </summary>
        public void DisplayAbilityRange(List<Tile> _tiles)
        {
            if (activatedAbilityConfig.PickEffectSettings.ShowRange)
            {
                List<PathNode> nodes = _tiles.ConvertAll(x => x.Node);
                TileHighlightPlayer.Instance.SetRangeArea(nodes);
            }
        }

        /// <summary>
        /// Chooses the crosshair colour and alpha (0.65 when invalid, 0.85 when valid, clear when
        /// inactive). It moves the reticule to the hovered object or snaps it to a tile, then
        /// places the crosshair at the reticule, else the last reticule, else the origin.
        /// </summary>
        private void HandleTargetingReticule(bool _activeUI, bool _validTarget, GameObject _interactable, List<Tile> _area)
        {
            Color crosshairColour = !_validTarget ? TileHighlightPlayer.Instance.InvalidColour :
                                                    (aoeRangeEff && aoeRangeEff.DisplayAOERange) ? aoeRangeEff.AOERangeColour :
                                                    TileHighlightPlayer.Instance.RangeAreaColour;

            crosshairColour.a = !_validTarget ? 0.65f : 0.85f;

            if (!_activeUI)
            {
                crosshairColour = Color.clear;
            }

            if (reticuleTrans)
            {
                // Saved before the overwrite below, so lastReticuleTrans always holds the most
                // recent non-null reticule.
                lastReticuleTrans = reticuleTrans;
            }

            reticuleTrans = (_interactable) ? _interactable.transform : null;

            // With an area of more than one tile, the reticule snaps to a tile. For an entity
            // overlapping the area, that is the overlapping tile nearest the mouse on the floor;
            // otherwise it is the area tile nearest the hovered object. With an area of one tile
            // it stays on the hovered object.
            if (reticuleTrans && _area.Count > 1)
            {
                Entity ent = _interactable.GetComponent<Entity>();

                if (ent && ent.CurrentTiles.Intersect(_area).Count() > 0)
                {
                    List<Tile> tilesOfInterest = ent.CurrentTiles.Intersect(_area).ToList();

                    Vector3 mousePos = FindInteractableObjects.Instance.MouseFloorPosition();

                    reticuleTrans = tilesOfInterest.Lowest(x => Vector3.Distance(x.transform.position, mousePos)).transform;
                }
                else
                {
                    reticuleTrans = _area.Lowest(x => Vector3.Distance(x.transform.position, _interactable.transform.position)).transform;
                }
            }

            TileHighlightPlayer.Instance.SetWorldCrosshair(_activeUI, user.transform.position,
                !reticuleTrans ? (!lastReticuleTrans ? Vector3.zero : lastReticuleTrans.position) : reticuleTrans.position, _validTarget, crosshairColour);
        }

        #endregion

        /// <summary>
        /// Hooked in Init. The selection loop treats any clicked object as a selection, and
        /// ChooseTarget then filters it against the candidates.
        /// </summary>
        private void OnGameObjectClick(GameObject _go)
        {
            selectedGO = _go;
        }

        /// <summary>
        /// Any click ends the selection loop. A click that hit an object has already set selectedGO
        /// through OnGameObjectClick.
        /// </summary>
        private void OnClick()
        {
            clicked = true;
        }

        public void CancelTileSelection()
        {
            clicked = true;
        }

        /// <summary>
        /// Ends target picking, clears the effect instances and the AoE preview, and resets the
        /// cursor. If the ability is cancellable it also adds AP, attack actions and biomass equal
        /// to the costs, and grants the configured cancel ability.
        /// </summary>
        public void Cancel()
        {
            CancelTileSelection();
            ClearAllEffectInstances();

            if(aoeRangeEff)
            {
                aoeRangeEff.OnEndPreview();
            }

            if (IsCancellable)
            {
                User.AP.Current.Add(APCost);
                User.AttackActions.Current.Add(AttackActionCost);
                BiomassManager.Instance.Biomass.Add(BiomassCost);
                user.Abilities.AddAbility(activatedAbilityConfig.CancelSettings.CancelAbility);
            }

            CursorManager.Instance.SetBackToDefaultCursor();
        }

        /// <summary>
        /// Previews are suppressed while TurnManager reports that someone is doing something.
        /// </summary>
        public void OnPreview()
        {
            if (!TurnManager.IsSomeoneDoingSomething)
            {
                foreach (AbilityEffect ae in AbilityEffects)
                {
                    ae.OnPreview();
                }
            }
        }

        /// <summary>
        /// Also hooked to the user's deselection in Init. It ends every effect preview and tears
        /// down the targeting UI.
        /// </summary>
        public void OnEndPreview()
        {
            foreach (AbilityEffect ae in AbilityEffects)
            {
                ae.OnEndPreview();
            }
            UpdateAbilityWorldUI(null, null, null, null);
        }
        #endregion
        #region Properties
        #region Descriptions

        /// <summary>
        /// Builds the rich-text description used when the description field is blank. It covers
        /// costs and requirements for Activated abilities, how to use the ability, type-specific
        /// text with setup warnings, stat thresholds, the activation summary, each effect's text
        /// and warnings, and a duration-mismatch warning.
        /// </summary>
        public string PlainEnglish
        {
            get
            {
                string copyString = string.Empty;

                if (abilityType == AbilityType.Activated)
                {
                    // For example, apCost 2 and attackActionCost 2 produce the "Cost" heading
                    // followed by lines "2 AP" and "2 Attack Actions".
                    if (apCost > 0 || biomassCost > 0 || attackActionCost > 0)
                    {
                        copyString += "<b>Cost</b>";
                        copyString += "\n";

                        if (apCost > 0)
                        {
                            copyString += "\n" + apCost + " AP";
                        }

                        if (biomassCost > 0)
                        {
                            copyString += "\n" + biomassCost + " Biomass";
                        }

                        if (attackActionCost > 0)
                        {
                            copyString += "\n" + attackActionCost + " Attack Action";

                            if (attackActionCost > 1)
                            {
                                copyString += "s";
                            }
                        }

                        copyString += "\n\n";
                    }

                    if (attackActionRequirement > 0)
                    {
                        copyString += "<b>Requirements</b>";
                        copyString += "\n";

                        if (attackActionRequirement > 0)
                        {
                            copyString += "\n" + attackActionRequirement + " Attack Action";

                            if (attackActionRequirement > 1)
                            {
                                copyString += "s";
                            }
                        }
                        copyString += "\n\n";
                    }
                }

                copyString += "<b>How to Use</b>";
                copyString += "\n\n";
                copyString += !onlyIfAlive ? "This ability can work when the user is <color=#00ff00ff>alive</color> or <color=#ff0000ff>dead</color>.\n\n" :
                                                     "This ability can only work when the user is <color=#00ff00ff>alive</color>.\n\n";

                switch (abilityType)
                {
                    case AbilityType.Passive:
                        {
                            copyString += "This ability is passive, and therefore activated as soon as it is added to the unit.";
                            break;
                        }
                    case AbilityType.Activated:
                        {
                            // Pick modes other than Manual and None add no usage text.
                            if (activatedAbilityConfig.Pickmode == ActivatedAbilityConfig.PickMode.Manual || activatedAbilityConfig.Pickmode == ActivatedAbilityConfig.PickMode.None)
                            {
                                copyString += "This ability will show up as a button on the ability bar.  When clicked, " +
                                                    ((APCost <= 0 && BiomassCost <= 0 && AttackActionCost <= 0) ? "" : "and the above cost(s) are satisfied, ");

                                if (activatedAbilityConfig.Pickmode == ActivatedAbilityConfig.PickMode.None)
                                {
                                    copyString += " the ability will activate.";
                                }
                                else
                                {
                                    copyString += " the player must choose " +
                                                    activatedAbilityConfig.PickConfig.PlainEnglish("or", false) + ".  " +
                                                    "If the player picks a valid target, the ability activates, otherwise, the ability ends.";

                                    if (!activatedAbilityConfig.PickConfig.TargetConfig.targettypes.HasAnyFlag())
                                    {
                                        copyString += "  <warning>Warning: You have not selected any target types to pick.  You won't be able to pick anything!</warning>";
                                    }

                                    // Warns when the pick area is zero-sized. Box, Cross and
                                    // FrontBox check that both dimensions are zero; Circle checks
                                    // the radius.
                                    switch (activatedAbilityConfig.PickConfig.Area)
                                    {
                                        case AoEConfig.AoEArea.Box:
                                            if (activatedAbilityConfig.PickConfig.Dimensions.x == 0 && activatedAbilityConfig.PickConfig.Dimensions.y == 0)
                                            {
                                                copyString +=
                                                    "  <warning>Warning: Your pick dimensions are 0.  You will only be able to target objects on the user's tile!</warning>";
                                            }
                                            break;
                                        case AoEConfig.AoEArea.Circle:
                                            if (activatedAbilityConfig.PickConfig.Radius == 0)
                                            {
                                                copyString +=
                                                    "  <warning>Warning: Your pick radius is 0.  You will only be able to target objects on the user's tile!</warning>";
                                            }
                                            break;
                                        case AoEConfig.AoEArea.Cross:
                                            if (activatedAbilityConfig.PickConfig.Dimensions.x == 0 && activatedAbilityConfig.PickConfig.Dimensions.y == 0)
                                            {
                                                copyString +=
                                                    "  <warning>Warning: Your pick dimensions are 0.  You will only be able to target objects on the user's tile!</warning>";
                                            }
                                            break;
                                        case AoEConfig.AoEArea.FrontBox:
                                            if (activatedAbilityConfig.PickConfig.Dimensions.x == 0 && activatedAbilityConfig.PickConfig.Dimensions.y == 0)
                                            {
                                                copyString +=
                                                    "  <warning>Warning: Your pick dimensions are 0.  You will only be able to target objects on the user's tile!</warning>";
                                            }
                                            break;
                                    }
                                }
                            }
                            break;
                        }
                    case AbilityType.Triggered:
                        {
                            // Triggered abilities take their usage text from the AbilityTrigger
                            // component on the same object.
                            AbilityTrigger temp = gameObject.GetComponent<AbilityTrigger>();
                            if (temp != null)
                            {
                                copyString += temp.PlainEnglish;
                            }
                            else
                            {
                                copyString += "<warning>Warning: The ability is set to trigger type but no trigger type has been selected!</warning>";
                            }
                            break;
                        }
                }

                if (statThresholds.Count > 0)
                {
                    copyString += "\n\n <b>Stat Thresholds</b>";
                    copyString += "\n\n The ability will only be activated if:";

                    for (int i = 0; i < statThresholds.Count; i++)
                    {
                        string statString = string.Empty;

                        if (statThresholds[i] != null)
                        {
                            AbilityThresholdRequirements ATR = statThresholds[i];

                            // An entry with the None stat is listed as a warning;
                            // UsableWithinThreshold also passes it.
                            if (ATR.stat == AbilityThresholdRequirements.Stat.None)
                            {
                                copyString += "\n<color=#ff0000ff>Stat Threshold element " + i + " has no stat selected. This ability will not be restricted by this.</color>";
                            }
                            else
                            {
                                statString += "\n\nThe unit's <color=#00ff00ff>" + ATR.stat.ToString() + "</color> value is: ";

                                if (ATR.conditions.HasAnyFlag())
                                {
                                    string thresholdType = string.Empty;
                                    string listing = "\n  * ";

                                    // For example, a Percentage threshold of 50 reads "50% of the
                                    // maximum value", and a Value threshold of 50 reads "50".
                                    switch (ATR.thresholdType)
                                    {
                                        case AbilityThresholdRequirements.ThresholdType.Percentage:
                                            thresholdType = ATR.thresholdValue + "% of the maximum value";
                                            break;
                                        case AbilityThresholdRequirements.ThresholdType.Value:
                                            thresholdType = ATR.thresholdValue + "";
                                            break;
                                    }

                                    if (ATR.conditions.HasFlag(AbilityThresholdRequirements.Conditions.AboveThreshold))
                                    {
                                        statString += listing + "above " + thresholdType + " ";
                                    }

                                    // This mirrors UsableWithinThreshold, where the below check
                                    // sits in an else branch and is skipped whenever above is set.
                                    if (ATR.conditions.HasFlag(AbilityThresholdRequirements.Conditions.BelowThreshhold))
                                    {
                                        if (ATR.conditions.HasFlag(AbilityThresholdRequirements.Conditions.AboveThreshold))
                                        {
                                            statString += listing + "<color=#ff0000ff>BELOW THRESHOLD CHECK WILL NOT APPLY BECAUSE ABOVE THRESHOLD IS ALSO CHECKED</color>";
                                        }
                                        else
                                        {
                                            statString += listing + "below " + thresholdType + " ";
                                        }
                                    }

                                    if (ATR.conditions.HasFlag(AbilityThresholdRequirements.Conditions.NotAtMax))
                                    {
                                        statString += listing + "not at the maximum value ";
                                    }

                                    if (ATR.conditions.HasFlag(AbilityThresholdRequirements.Conditions.NotAtMin))
                                    {
                                        statString += listing + "not at the minimum value ";
                                    }

                                    copyString += statString;
                                }
                                else
                                {
                                    copyString += "\n<color=#ff0000ff>Stat threshold element " + i + " has no conditions set. This ability will not be restricted by this. </color>";
                                }
                            }
                        }

                    }
                }


                // An ability with no effects and no user or target prefab gets a warning instead
                // of the activation summary.
                if (AbilityEffects.Length == 0 && userEffect == null && targetEffect == null)
                {
                    copyString += "  <warning>Warning: This ability does nothing!  To get started, add an AbilityEffect on the right or " +
                                 "add a prefab to the user or target effect slot.</warning>";
                }
                else
                {
                    switch (abilityType)
                    {
                        case AbilityType.Triggered:
                            {
                                copyString += "\n\nWhen triggered, the ability will activate.";
                                break;
                            }
                    }
                    copyString += "\n\n<b>Upon activating:</b>";
                    copyString += "\n\n - The costs are applied.";

                    if (cooldown > 0)
                        copyString += "\n\n - The ability can't be used for another " + cooldown + " turn" + (cooldown != 1 ? "s" : string.Empty);
                }

                // Each effect's Duration is compared with the previous effect's. A previous
                // duration of 0 skips the comparison, so durations 2 then 3 flag a problem, while
                // 0 then 3 do not.
                bool hasEffectDurationProblem = false;
                int referenceDuration = 0;
                foreach (AbilityEffect effect in AbilityEffects)
                {
                    if (referenceDuration > 0 && referenceDuration != effect.Duration)
                    {
                        hasEffectDurationProblem = true;
                    }

                    referenceDuration = effect.Duration;

                    copyString += "\n\n - " + effect.PlainEnglish;

                    copyString += effect.Warning(this);
                }

                if (hasEffectDurationProblem && AbilityType == AbilityType.Passive && ShouldDisplayInPassives)
                {
                    copyString += "\n\n<warning>Warning: ability effects have different durations and will not display properly in UI.</warning>";
                }

                return copyString;
            }
        }

        /// <summary>
        /// Turns a white glow on if the target has a HighlighterController, and does nothing
        /// otherwise.
        /// </summary>
        private void GlowEffect(GameObject _target)
        {
            HighlighterController hc = _target.GetComponent<HighlighterController>();
            if (hc != null)
            {
                hc.GlowOn(Color.white);
            }
        }

        /// <summary>
        /// Turns the target's glow off if it has a HighlighterController.
        /// </summary>
        private void RemoveGlow(GameObject _target)
        {
            HighlighterController hc = _target.GetComponent<HighlighterController>();
            if (hc != null)
            {
                hc.GlowOff();
            }
        }

        /// <summary>
        /// Enables the selection sprite of the tile under the target, with the configured sprite at
        /// half alpha.
        /// </summary>
        public void GenericPrepareTile(GameObject _target)
        {
            Tile tile = Grid.Instance.GetGridObjectsWithComponent<Tile>(_target.transform.position).First();
            if (tile != null)
            {
                SpriteRenderer sr = tile.Effects.tileSelect;
                sr.enabled = true;

                sr.sprite = activatedAbilityConfig.PickEffectSettings.TileSelectionSprite;
                sr.SetAlpha(0.5f);
            }
        }

        /// <summary>
        /// Runs every frame while picking. The hovered tile gets the highlight colour and, for
        /// Activated abilities, the legal-pick cursor; other tiles get the normal colour and reset
        /// the cursor.
        /// </summary>
        public void GenericTileEffect(GameObject _target)
        {
            Tile tile = Grid.Instance.GetGridObjectsWithComponent<Tile>(_target.transform.position).First();

            if (tile != null)
            {
                PickEffectSettings settings = activatedAbilityConfig.PickEffectSettings;

                if (tile.isHovered)
                {
                    if (settings != null)
                    {
                        tile.Effects.tileSelect.color = settings.HighlightTileColour;

                        if (AbilityType == AbilityType.Activated)
                        {
                            SetLegalCursor();
                        }
                    }
                }
                else
                {
                    tile.Effects.tileSelect.color = activatedAbilityConfig.PickEffectSettings.NormalTileColour;

                    if (settings != null && AbilityType == AbilityType.Activated)
                    {
                        CursorManager.Instance.SetBackToDefaultCursor();
                    }
                }
            }
        }

        /// <summary>
        /// Prepares the tile like the generic style, then computes the tile in front of the user by
        /// scaling the user's forward direction by the grid scale and rounding. For example,
        /// forward (0,0,1) with scale (1,1) gives a step of (0,1). It then turns the sprite to
        /// point away from the user.
        /// </summary>
        public void RotatePrepareTile(GameObject _target)
        {
            Tile tile = Grid.Instance.GetGridObjectsWithComponent<Tile>(_target.transform.position).First();
            PickEffectSettings settings = activatedAbilityConfig.PickEffectSettings;

            if (tile != null)
            {
                GenericPrepareTile(_target);

                Vector3 forward = user.transform.forward;

                var xy = Vector2.Scale(new Vector2(forward.x, forward.z), Grid.Instance.scale);
                var direction = new IntVector2(Mathf.RoundToInt(xy.x), Mathf.RoundToInt(xy.y));

                facingTile = Grid.Instance.GetGridObjectsWithComponent<Tile>(user.GetComponent<GridObject>().position + direction).First();

                SpriteRenderer sr = tile.Effects.tileSelect;

                if (tile != facingTile)
                {
                    sr.color = settings.NormalTileColour;
                }
                else
                {
                    sr.color = settings.HighlightTileColour;
                }

                Vector3 dir = sr.transform.position - user.transform.position;

                // The 90° pitch lays the sprite flat on the floor, and the added yaw points it
                // along the flat direction from the user to the tile.
                sr.transform.rotation = Quaternion.Euler(new Vector3(90, 0, 0) + Quaternion.LookRotation(new Vector3(dir.x,0,dir.z)).eulerAngles);

                // The user's own tile has no direction, so its sprite is laid flat with no yaw.
                if (tile == user.CurrentTile)
                {
                    sr.transform.rotation = Quaternion.Euler(90, 0, 0);
                }
            }
        }

        /// <summary>
        /// Applies the generic per-frame colouring, then overrides it so that the facing tile keeps
        /// the highlight colour even when it is not hovered.
        /// </summary>
        public void RotateTileEffect(GameObject _target)
        {
            Tile tile = Grid.Instance.GetGridObjectsWithComponent<Tile>(_target.transform.position).First();
            PickEffectSettings settings = activatedAbilityConfig.PickEffectSettings;


            if (tile != null)
            {
                GenericTileEffect(_target);

                SpriteRenderer sr = tile.Effects.tileSelect;

                if (tile.isHovered)
                {
                    sr.color = settings.HighlightTileColour;
                }
                else
                {
                    if (tile != facingTile)
                    {
                        sr.color = settings.NormalTileColour;
                    }
                    else
                    {
                        sr.color = settings.HighlightTileColour;
                    }
                }
            }
        }

        /// <summary>
        /// The layers are switched before the candidates are notified. ResetPickTargets undoes both
        /// steps.
        /// </summary>
        private void PreparePickTargets(TargetConfig.EffectTargetTypes _targetTypes, List<GameObject> _targets)
        {
            HandleSelectionLayers(_targetTypes);

            foreach (GameObject target in _targets)
            {
                if (target == null)
                {
                    continue;
                }

                IValidTarget[] vts = target.GetComponents<IValidTarget>();

                foreach (IValidTarget vt in vts)
                {
                    vt.OnBecomeValidTarget(_targetTypes);
                }
            }
        }

        /// <summary>
        /// Always saves the current masks. It narrows selection to tile-only layers only when tiles
        /// are wanted without friends or enemies, so units cannot intercept the click.
        /// </summary>
        private void HandleSelectionLayers(TargetConfig.EffectTargetTypes _targetTypes)
        {
            SaveLayers();
            if (_targetTypes.HasFlag(TargetConfig.EffectTargetTypes.Tile) &&
                !_targetTypes.HasFlag(TargetConfig.EffectTargetTypes.Friend) &&
                !_targetTypes.HasFlag(TargetConfig.EffectTargetTypes.Enemy))
            {
                ApplyTileSelectionLayers();
            }
        }

        private void SaveLayers()
        {
            originalInteractionLayers = FindInteractableObjects.Instance.mask;
            originalUILayers = FindInteractableObjects.Instance.uiMask;
        }

        /// <summary>
        /// Default and UI are Unity's built-in layers.
        /// </summary>
        private void ApplyTileSelectionLayers()
        {
            FindInteractableObjects.Instance.mask = LayerMask.GetMask("Default", "UI");
            FindInteractableObjects.Instance.uiMask = LayerMask.GetMask("UI");
        }

        private void ResetPickTargets(List<GameObject> _targets)
        {
            ResetLayers();

            foreach (GameObject target in _targets)
            {
                if (target == null)
                {
                    continue;
                }

                IValidTarget[] vts = target.GetComponents<IValidTarget>();

                foreach (IValidTarget vt in vts)
                {
                    vt.OnEndValidTarget();
                }
            }
            ResetTiles(_targets);
        }

        /// <summary>
        /// A saved interaction mask of zero counts as "not saved", so the masks are then left as
        /// they are.
        /// </summary>
        private void ResetLayers()
        {
            if (originalInteractionLayers != 0)
            {
                FindInteractableObjects.Instance.mask = originalInteractionLayers;
                FindInteractableObjects.Instance.uiMask = originalUILayers;
            }
        }

        private void ResetTiles(List<GameObject> _targets)
        {
            for (int i = 0; i < _targets.Count; i++)
            {
                ResetTile(_targets[i]);
            }
        }

        private void ResetTile(GameObject _target)
        {
            // First() gives null if no Tile is at that position, and the null check after it
            // covers that.
            Tile tile = Grid.Instance.GetGridObjectsWithComponent<Tile>(_target.transform.position).First();
            if (tile != null)
            {
                SpriteRenderer sr = tile.Effects.tileSelect;
                sr.color = Color.white;
                sr.transform.rotation = Quaternion.Euler(new Vector3(90, 0, 0));
                sr.enabled = false;
            }
        }

        /// <summary>
        /// Returns the same text as Description.
        /// </summary>
        public string OnDescribe()
        {
            return Description;
        }

        /// <summary>
        /// Turns the custom warning tags into yellow colour tags for display.
        /// </summary>
        public string ParseWarnings(string _originalString)
        {
            string copyString = _originalString;

            copyString = copyString.Replace("<warning>", "<color=yellow>");
            copyString = copyString.Replace("</warning>", "</color>");

            return copyString;
        }

        /// <summary>
        /// Shimmer calls do nothing when no UIEffects instance exists.
        /// </summary>
        public void StartShimmer()
        {
            if (UIEffects.Instance != null)
            {
                UIEffects.Instance.StartShimmer(gameObject);
            }
        }

        public void StopShimmer()
        {
            if (UIEffects.Instance != null)
            {
                UIEffects.Instance.StopShimmer(gameObject);
            }
        }

        /// <summary>
        /// Uses the configured legal-pick cursor, or falls back to the attack icon when none is
        /// set.
        /// </summary>
        public void SetLegalCursor()
        {
            PickEffectSettings settings = activatedAbilityConfig.PickEffectSettings;

            if (settings != null)
            {
                if (settings.LegalPickCursor != null)
                {
                    CursorManager.Instance.SetCursor(settings.LegalPickCursor);
                }
                else
                {
                    CursorManager.Instance.SetToAttackIcon();
                }
            }
        }

        #endregion
        #region Get & Set

        public Target PickTarget
        {
            get { return pickTarget; }
            private set { pickTarget = value; }
        }

        public Target TriggerTarget
        {
            get { return triggerTarget; }
            private set { triggerTarget = value; }
        }

        /// <summary>
        /// Reads and renames the ability's GameObject.
        /// </summary>
        public string PrefabName
        {
            get { return name; }
            set { name = value; }
        }

        public string DisplayName
        {
            get
            {
                string localisedName = LocaliseUtil.GetTerm(displayName);
                return localisedName != null ? localisedName : displayName;
            }
        }

        public AbilityType AbilityType { get { return abilityType; } }

        public int APCost { get { return apCost; } }
        public int BiomassCost { get { return biomassCost; } }
        public int AttackActionRequirement { get { return attackActionRequirement; } }
        public Sprite AbilityIcon { get { return normalIcon; } }
        public Sprite PressedIcon { get { return pressedIcon; } }
        public Sprite HoveredIcon { get { return hoveredIcon; } }
        public Sprite PassiveIcon { get { return passiveIcon; } }
		public AoERangeEffect AOERangeEffect { get { return aoeRangeEff; } }
        public int BarIndex { get { return barIndex; } set { barIndex = value; } }

        public int Cooldown { get { return cooldown; } }

        public int AttackActionCost { get { return attackActionCost; } }

        /// <summary>
        /// A blank description falls back to PlainEnglish with its warning tags converted.
        /// Otherwise the localised text, or the raw text, has its %Script.Variable% fields filled
        /// from this GameObject, searching the two ability namespaces.
        /// </summary>
        public string Description
        {
            get
            {
                if (description == string.Empty)
                {
                    return ParseWarnings(PlainEnglish);
                }

                string localisedDescription = LocaliseUtil.GetTerm(description);
                return (localisedDescription != null ? localisedDescription : description).ParseFields(gameObject, new[] { "Game.Abilities.Effects", "Game.Abilities" });
            }
        }

        public string Flavour { get { string localisedFlavour = LocaliseUtil.GetTerm(flavour); return (localisedFlavour != null ? localisedFlavour : flavour).ParseFields(gameObject, new[] { "Game.Abilities.Effects", "Game.Abilities" }); } }

        public string PassiveDescription { get { string localisedPassive = LocaliseUtil.GetTerm(passiveDescription); return (localisedPassive != null ? localisedPassive : passiveDescription).ParseFields(gameObject, new[] { "Game.Abilities.Effects", "Game.Abilities" }); } }

        public string MiniTooltip { get { return LocaliseUtil.GetTerm(miniTooltip); } }

        public bool AllowMultiple { get { return allowMultiple; } }

        public bool IsPicking { get { return isPicking; } }

        /// <summary>
        /// True while any effect reports that it is in use.
        /// </summary>
        public bool IsEffectInUse
        {
            get
            {
                for (int i = 0; i < AbilityEffects.Length; i++)
                {
                    if (AbilityEffects[i].InUse)
                    {
                        return true;
                    }
                }
                return false;
            }
        }
        public bool InUse { get { return IsEffectInUse || IsPicking; } }

        /// <summary>
        /// Adds three checks to UsableChecks and per-effect usability: the user's abilities have
        /// not disabled this one, its prefab can be resolved, and no passive effect disables the
        /// prefab's action. The prefab null check must precede the last check, which dereferences
        /// Prefab.
        /// </summary>
        public bool IsUsable
        {
            get
            {
                if (!UsableChecks)
                {
                    return false;
                }

                for (int i = 0; i < AbilityEffects.Length; i++)
                {
                    if (!AbilityEffects[i].IsUsable)
                    {
                        return false;
                    }
                }

                if (User.Abilities.IsAbilityDisabled(this))
                {
                    return false;
                }

				if(Prefab == null)
				{
					return false;
				}

                if (DisableUnitActionPassiveEffect.IsActionDisabled(user, Prefab.gameObject))
                {
                    return false;
                }
				
				return true;
            }
        }

        /// <summary>
        /// The check OnActivate uses. It swaps per-effect IsUsable for the target-aware version and
        /// leaves out the disabled-ability and prefab checks done by IsUsable.
        /// </summary>
        public bool IsUsableWithTargets(List<Target> _targets)
        {
            if (!UsableChecks)
            {
                return false;
            }

            for (int i = 0; i < AbilityEffects.Length; i++)
            {
                if (!AbilityEffects[i].IsUsableWithTargets(_targets))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// The checks shared by IsUsable and IsUsableWithTargets, in order: alive, cooldown, AP,
        /// attack actions, biomass, stat thresholds. The first failure returns false.
        /// </summary>
        private bool UsableChecks
        {
            get
            {
                if (onlyIfAlive && !User.IsAlive)
                {
                    return false;
                }

                if (IsCoolingDown)
                {
                    return false;
                }

                if (!HasEnoughAP)
                {
                    return false;
                }

                if (!HasEnoughAA)
                {
                    return false;
                }

                if (!HasEnoughBiomass)
                {
                    return false;
                }

                foreach (AbilityThresholdRequirements ATR in statThresholds)
                {
                    if (ATR != null && !UsableWithinThreshold(ATR))
                    {
                        return false;
                    }
                }

                return true;
            }
        }

        /// <summary>
        /// Equal amounts pass. For example, with cost 3 and 3 AP current, this is true.
        /// </summary>
        public bool HasEnoughAP
        {
            get
            {
                if (APCost > User.AP.Current.Value)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Both the cost and the unspent requirement are compared with the same current
        /// attack-action value.
        /// </summary>
        public bool HasEnoughAA
        {
            get
            {
                if (AttackActionCost > User.AttackActions.Current.Value)
                {
                    return false;
                }

                if (AttackActionRequirement > User.AttackActions.Current.Value)
                {
                    return false;
                }

                return true;
            }
        }

        public bool HasEnoughBiomass
        {
            get
            {
                if (BiomassCost > BiomassManager.Instance.Biomass.Value)
                {
                    return false;
                }

                return true;
            }
        }

        /// <summary>
        /// Resolves the chosen stat from the user and checks its conditions. The above check
        /// excludes the below check, while not-at-max and not-at-min apply on their own. For
        /// example, HP 30 of 120 is 25%: Below 50 (percentage) passes, and Above 50 fails.
        /// </summary>
        private bool UsableWithinThreshold(AbilityThresholdRequirements _ATR)
        {
            ClampedInt stat = new ClampedInt();
            float statValue = 0;
            float statMax = 1;
            float statMin = 0;
            float statPercentValue = 100;

            switch (_ATR.stat)
            {
                case AbilityThresholdRequirements.Stat.AP:
                    stat = User.AP;
                    break;
                case AbilityThresholdRequirements.Stat.AttackActions:
                    stat = User.AttackActions;
                    break;
                case AbilityThresholdRequirements.Stat.HP:
                    stat = User.Health;
                    break;
                case AbilityThresholdRequirements.Stat.None:
                    return true;
            }

            // If the user has no such stat, the threshold does not restrict the ability.
            if (stat == null)
            {
                return true;
            }

            statValue = stat.Current.Value;
            statMax = stat.Max.Value;
            statMin = stat.Min.Value;
            // The percentage is the current value as a share of the maximum, without subtracting
            // the minimum.
            statPercentValue = (statValue / statMax) * 100;

            if (_ATR.conditions.HasAnyFlag())
            {
                if (_ATR.conditions.HasFlag(AbilityThresholdRequirements.Conditions.AboveThreshold))
                {
                    switch (_ATR.thresholdType)
                    {
                        case AbilityThresholdRequirements.ThresholdType.Value:
                            if (statValue < _ATR.thresholdValue)
                            {
                                return false;
                            }
                            break;
                        case AbilityThresholdRequirements.ThresholdType.Percentage:
                            if (statPercentValue < _ATR.thresholdValue)
                            {
                                return false;
                            }
                            break;
                    }
                }
                else if (_ATR.conditions.HasFlag(AbilityThresholdRequirements.Conditions.BelowThreshhold))
                {
                    switch (_ATR.thresholdType)
                    {
                        case AbilityThresholdRequirements.ThresholdType.Value:
                            if (statValue > _ATR.thresholdValue)
                            {
                                return false;
                            }
                            break;
                        case AbilityThresholdRequirements.ThresholdType.Percentage:
                            if (statPercentValue > _ATR.thresholdValue)
                            {
                                return false;
                            }
                            break;
                    }
                }

                if (_ATR.conditions.HasFlag(AbilityThresholdRequirements.Conditions.NotAtMax) && statValue == statMax)
                {
                    return false;
                }

                if (_ATR.conditions.HasFlag(AbilityThresholdRequirements.Conditions.NotAtMin) && statValue == statMin)
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Only Activated abilities with both cancel abilities configured, used by a user who has
        /// the cancel-check ability, can be cancelled.
        /// </summary>
        public bool IsCancellable
        {
            get
            {
                return AbilityType == AbilityType.Activated &&
                        activatedAbilityConfig.CancelSettings.CancelAbility != null &&
                        activatedAbilityConfig.CancelSettings.CancelCheckAbility != null &&
                        user.Abilities.HasAbility(activatedAbilityConfig.CancelSettings.CancelCheckAbility);
            }
        }

        /// <summary>
        /// Falls back to the nearest Entity in the parents, including inactive ones, and caches the
        /// result.
        /// </summary>
        public Entity User
        {
            get
            {
                if (user == null)
                {
                    user = gameObject.GetComponentInParent<Entity>(true);
                }

                return user;
            }
        }
        public int CurrentCooldown { get { return currentCooldown; } }

        /// <summary>
        /// The cache is refreshed when empty and on every read in edit mode, so effects added in
        /// the inspector show up in PlainEnglish. Returns null once the GameObject is gone.
        /// </summary>
        public AbilityEffect[] AbilityEffects
        {
            get
            {
                if (gameObject != null)
                {
                    //if the AbilityEffects array is null or empty we refresh it.
                    if (abilityEffects == null || abilityEffects.Length == 0 || ((Application.isEditor) && !Application.isPlaying))
                    {
                        abilityEffects = GetComponents<AbilityEffect>();
                    }

                    return abilityEffects;
                }
                return null;
            }
        }

        /// <summary>
        /// The user is always listed. Manual picking adds the picked object and the cursor tile,
        /// matching what ChooseTarget produces, and Triggered abilities add whatever their
        /// AbilityTrigger returns.
        /// </summary>
        public TargetType[] AvailableTargets
        {
            get
            {
                List<TargetType> targets = new List<TargetType>();

                // The user is always a target for an ability
                targets.Add(TargetType.User);

                switch (abilityType)
                {
                    case AbilityType.Activated:
                        if (activatedAbilityConfig.Pickmode == ActivatedAbilityConfig.PickMode.Manual)
                        {
                            targets.Add(TargetType.PickTarget);
                            targets.Add(TargetType.CursorTile);
                        }
                        break;
                    case AbilityType.Triggered:
                        AbilityTrigger at = GetComponent<AbilityTrigger>();

                        if (at != null)
                        {
                            TargetType[] seed = at.ReturnedTargets;

                            if (seed != null)
                            {
                                targets.AddRange(seed);
                            }
                        }
                        break;
                }

                return targets.ToArray();
            }
        }

        public virtual bool AllowButtonHighlight { get { return false; } }

        /// <summary>
        /// The NoCooldowns option makes every ability ready whatever its counter is.
        /// </summary>
        public virtual bool IsCoolingDown
        {
            get
            {
                return currentCooldown > 0 && !SROptions.Current.NoCooldowns;
            }
        }

        /// <summary>
        /// Maps this instance to its prefab through the user's abilities. The prefab is the payload
        /// of the begin, activate and finish events.
        /// </summary>
        public Ability Prefab
        {
            get
            {
                return User.Abilities.Instance2Prefab(this);
            }
        }

        /// <summary>
        /// A prefab asset belongs to no loaded scene, so its scene handle is invalid.
        /// </summary>
        public bool IsPrefab
        {
            get { return !gameObject.scene.IsValid(); }
        }

        public int SortOrder
        {
            get
            {
                return sortOrder;
            }
            set
            {
                sortOrder = value;
            }
        }

        public bool DisplayOnAbilityBar
        {
            get
            {
                return displayOnAbilityBar;
            }
            set
            {
                displayOnAbilityBar = value;
            }
        }

        public ReactionConfig ReactionConfig { get { return reactionConfig; } }

        public bool IsReactionAbility { get { return isReactionAbility; } }

        public ActivatedAbilityConfig ActivatedConfig { get { return activatedAbilityConfig; } }

        public TriggeredAbilityConfig TriggeredConfig { get { return triggeredAbilityConfig; } }

        public TurnManager.TurnType TriggerTurn { get { return triggerTurn; } }

        public bool CameraPan { get { return cameraPan; } }
        public Restrictions Restrictions { get { return restrictions; } }
		
        /// <summary>
        /// isDebuff and isBuff count only for Triggered and Passive abilities, so OnTurnStart never
        /// removes an Activated ability as an expired buff or debuff.
        /// </summary>
        public bool IsDebuff { get{ return (AbilityType == AbilityType.Triggered || AbilityType == AbilityType.Passive) && isDebuff; }}
		public bool IsBuff { get{ return (AbilityType == AbilityType.Triggered || AbilityType == AbilityType.Passive) && isBuff; }}

        /// <summary>
        /// Passive and Triggered abilities always show when the switch is on. Activated ones show
        /// only for users without controllable commands.
        /// </summary>
        public bool ShouldDisplayInPassives
        {
            get
            {
                if (!shouldDisplayInPassives)
                {
                    return false;
                }

                if (AbilityType == AbilityType.Passive)
                {
                    return true;
                }

                if (AbilityType == AbilityType.Triggered)
                {
                    return true;
                }

                if (AbilityType == AbilityType.Activated)
                {
                    if (User.Commands == null || !User.Commands.IsControllable)
                    {
                        return true; // Uncontrollable units show their activated abilities
                    }
                }

                return false;
            }
        }
        /// <summary>
        /// The largest turnsRemaining across every effect instance, or -1 when no instance exists.
        /// For example, instances with 2 and 5 turns give 5.
        /// </summary>
        public int HighestTurnsRemaining
        {
            get
            {
                int longest = -1;

                foreach (AbilityEffect effect in AbilityEffects)
                {
                    foreach (EffectInstance instance in effect.EffectInstances)
                    {
                        if (instance.turnsRemaining > longest)
                        {
                            longest = instance.turnsRemaining;
                        }
                    }
                }

                return longest;
            }
        }
        /// <summary>
        /// Activated reads as "Active", and other types use their enum name.
        /// </summary>
        public string AbilityTypeStr
        {
            get
            {
                switch (AbilityType)
                {
                    case AbilityType.Activated:
                        {
                            return "Active";
                        }
                }
                return AbilityType + "";
            }
        }
        #endregion
        #endregion
    }
}
