/*
 * Builds and drives the animated model of an Entity. In play mode, Awake instantiates the model
 * prefab under this object and attaches an AnimatorController set up from the serialized runtime
 * controller and starting parameters. It also subscribes to tile-visibility and game-start events.
 * Skins and accessories are ModelOption children whose active state UpdateVisiblity recomputes
 * from the chosen skin, the accessory lists and the fog, hiding-spot and cutscene checks in
 * IsVisible. OnPostLoad needs the user and controller that Awake sets; it hooks death, revive and
 * hit events and restores a death pose for entities loaded with no health.
 */
using HighlightingSystem;
using Solnelix;
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

/// <summary>
/// ExecuteInEditMode lets Awake and the properties run in the editor, which is why Awake and
/// OnPostLoad return early unless playing and PrefabModelOptions has an edit-mode fallback.
/// </summary>
[ExecuteInEditMode]
[RequireComponent(typeof(Entity))]
public class EntityAnimationConfig : GameBehaviour
{
    [ObjectPicker(new[] { "Assets/LevelDesign/Prefabs/Units/Rigs" })]
    [SerializeField] private GameObject modelPrefab = null;

    [SerializeField] private RuntimeAnimatorController animatorController;

    /// <summary>
    /// Only the first entry names the skin that Skin reads back; the Skin setter refills this list
    /// with every prefab option whose name matches.
    /// </summary>
    [SerializeField] private List<ModelOption> activeSkins;
    /// <summary>
    /// An accessory counts as present when it is named in prefabAccessories, instanceAddAccessories
    /// or runtimeAddAccessories and in neither remove list; see HasAccessory.
    /// </summary>
    [SerializeField] private List<ModelOption> prefabAccessories;
    [SerializeField] private List<ModelOption> instanceAddAccessories;
    [SerializeField] private List<ModelOption> instanceRemoveAccessories;
    /// <summary>
    /// The runtime lists hold option names; ToggleAccessory removes every copy of a name from the
    /// opposite list before appending, so the most recent toggle wins.
    /// </summary>
    [GameSave] protected List<string> runtimeAddAccessories = new List<string>();
    [GameSave] protected List<string> runtimeRemoveAccessories = new List<string>();

    [SerializeField] private float aniAcceleration = 4.5f;
    [SerializeField] private float aniDecceleration = 4.5f;
    [SerializeField] private bool snapRotateStartMove = true;
    [SerializeField] private bool snapRotateMove = false;

    /// <summary>
    /// Applied only on a fresh spawn: Awake writes SpecialSpawn, PreSpawnType (1 or 0) and
    /// SpecialIdle before the starting parameter lists.
    /// </summary>
    [SerializeField] private bool specialSpawn;
    [SerializeField] private float specialIdle = 0;

    /// <summary>
    /// Written in the order float, int, bool, then triggers, and only when not loading from a save
    /// slot.
    /// </summary>
    [SerializeField] private List<AnimationParameters> startingFloatValues;
    [SerializeField] private List<AnimationParameters> startingIntValues;
    [SerializeField] private List<AnimationParameters> startingBoolValues;
    [SerializeField] private List<AnimationParameters> initialTriggers;

    [SerializeField] List<EntityAnimationEvent> entityAnimationEvents = new List<EntityAnimationEvent>();

    /// <summary>
    /// previousIdleState holds the IdleState integer read from the animator before the last
    /// SetIdleState call, so ReturnToPreviousIdle can restore it.
    /// </summary>
    [SerializeField] private int previousIdleState;
    [SerializeField] private int currentIdleState;

    [ObjectPicker(new[] { "Assets/Art/Effects/Blood Effects" })]
    [SerializeField] private GameObject bloodOnHit = null;

    [ObjectPicker(new[] { "Assets/Art/Effects/Blood Effects" })]
    [SerializeField] private GameObject bloodOnDeath = null;

    /// <summary>
    /// Names of instance model options whose child ParticleSystem OnGameStart plays again.
    /// </summary>
    [GameSave] public List<string> activeParticleSystems = new List<string>();

    private bool invisible = false;
    private Entity user;

    /// <summary>
    /// instanceModelOptions are the ModelOption components under this object once the model is
    /// spawned; prefabModelOptions are those in the model prefab asset, so the two lists hold
    /// different objects.
    /// </summary>
    private List<ModelOption> instanceModelOptions = new List<ModelOption>();
    private List<ModelOption> prefabModelOptions = new List<ModelOption>();

    private const float loadingAnimSpeed = 1000000;

    private GameObject modelGO;
    private AnimatorController aniController;

    [GameSave] protected string currentAnimation = string.Empty;

    /// <summary>
    /// Effects registered through AddRuntimeEffect; UpdateVisiblity moves their whole hierarchy
    /// between the Fogged and Default layers.
    /// </summary>
    [GameSave] public List<GameObject> runtimeEffects = new List<GameObject>();

    public GameObject ModelPrefab
    {
        get
        {
            return modelPrefab;
        }
    }

    public float Acceleration
    {
        get
        {
            return aniAcceleration;
        }
    }
    public float Deceleration
    {
        get
        {
            return aniDecceleration;
        }
    }
    public bool SnapRotateStartMove
    {
        get
        {
            return snapRotateStartMove;
        }
    }
    public bool SnapRotateMove
    {
        get
        {
            return snapRotateMove;
        }
    }

    protected override void Awake()
    {
        // In edit mode Awake stops here, so no model is spawned, base setup is skipped and no
        // events are subscribed.
        if (!Application.isPlaying) return;

        base.Awake();

        user = GetComponent<Entity>();

        if (ModelPrefab != null)
        {
            // The model is spawned as a child and reset relative to this transform before options
            // are collected, so the search below finds the new model's options, inactive ones
            // included.
            modelGO = Instantiate(ModelPrefab, this.transform);
            modelGO.transform.Reset(this.transform);

            GetComponentsInChildren(true, instanceModelOptions);
            ModelPrefab.GetComponentsInChildren(true, prefabModelOptions);

            Animator anim = modelGO.GetComponentInChildren<Animator>(true);
            // The wrapper's Animator stays disabled while parameters are written and is enabled
            // only after the idle state is read.
            if (anim != null && animatorController)
            {
                aniController = anim.gameObject.AddComponent<AnimatorController>();
                AniController.AnimatorComponent.enabled = false;
                AniController.RuntimeController = animatorController;
                AniController.SetParams();

                // On a save-slot load, none of the spawn flags, starting values or triggers are
                // written.
                if (!LoadLevel.LoadingFromSlot)
                {
                    if (specialSpawn)
                    {
                        AniController.SetBool("SpecialSpawn", true);
                        AniController.SetFloat("PreSpawnType", 1f);
                    }
                    else
                    {
                        AniController.SetBool("SpecialSpawn", false);
                        AniController.SetFloat("PreSpawnType", 0);
                    }
                    AniController.SetFloat("SpecialIdle", specialIdle);
                    foreach (var initFloat in startingFloatValues)
                    {
                        AniController.SetFloat(initFloat.animationName, initFloat.floatParam);
                    }
                    foreach (var initInt in startingIntValues)
                    {
                        AniController.SetInt(initInt.animationName, initInt.intParam);
                    }
                    foreach (var initBool in startingBoolValues)
                    {
                        AniController.SetBool(initBool.animationName, initBool.boolParam);
                    }

                    foreach (var initTrigger in initialTriggers)
                    {
                        AniController.SetTrigger(initTrigger.triggerName);
                    }
                }

                // Seeds both idle fields from the animator's current IdleState, so an early
                // ReturnToPreviousIdle restores the starting idle.
                UpdatePreviousIdle();
                currentIdleState = previousIdleState;
                AniController.AnimatorComponent.enabled = true;

                // AnimatorSave is added to the entity only when an animator wrapper was created.
                user.gameObject.AddComponent<AnimatorSave>();
            }
        }

        // The handler removes itself on the first raise after this component is destroyed.
        GlobalEventsManager.Instance.onTileVisibilityChange += OnTileVisibilityChange;

        // With no model prefab this list is empty and nothing changes. This pass uses
        // IsOptionAllowed alone, without the fog and cutscene checks that UpdateVisiblity adds.
        for (int i = 0; i < instanceModelOptions.Count; i++)
        {
            instanceModelOptions[i].gameObject.SetActive(IsOptionAllowed(instanceModelOptions[i]));
        }

        InitialisationManager.Instance.onGameStartEvery += OnGameStart;
    }

    private void OnTileVisibilityChange()
    {
        // Unity's overloaded equality makes this true once the component is destroyed, so the
        // handler unsubscribes instead of touching a dead object.
        if (this == null)
        {
            GlobalEventsManager.Instance.onTileVisibilityChange -= OnTileVisibilityChange;
            return;
        }
        UpdateVisiblity();
    }

    /// <summary>
    /// _forceOn shows allowed options even when IsVisible is false, but never an option that
    /// IsOptionAllowed rejects. A renderer event fires for each option whose state changes, so one
    /// call can raise several. Example: an allowed skin on a fogged entity with _forceOn false gets
    /// wanted false, is deactivated, and onRendererInvisible fires.
    /// </summary>
    public void UpdateVisiblity(bool _forceOn = false)
    {
        for (int i = 0; i < instanceModelOptions.Count; i++)
        {
            bool valueWillBe = IsOptionAllowed(instanceModelOptions[i]);
            // Options that are disallowed and already inactive are skipped.
            if (!valueWillBe && instanceModelOptions[i].gameObject.activeSelf == false) continue;
            // In edit mode no option is toggled; only the effect layer pass below runs.
            if (Application.isPlaying)
            {
                bool wantedVisibility = (IsVisible || _forceOn) && valueWillBe;
                if (instanceModelOptions[i].gameObject.activeSelf != wantedVisibility)
                {
                    instanceModelOptions[i].gameObject.SetActive(wantedVisibility);
                    if (wantedVisibility == true)
                    {
                        user.Events.onRendererVisible.Invoke();
                    }
                    else
                    {
                        user.Events.onRendererInvisible.Invoke();
                    }
                }
            }
        }

        //So skills etc that are casted on the ground (pasive or summoned) can be hidden as well
        foreach (var effect in runtimeEffects)
        {
            if (effect != null)
            {
                Transform[] childTransforms = effect.GetComponentsInChildren<Transform>(true);
                foreach (var obj in childTransforms)
                {
                    if (obj != null)
                    {
                        // The layer follows user.IsRendererVisible rather than IsVisible, and
                        // every child transform is relayered, inactive ones included.
                        obj.gameObject.layer = !user.IsRendererVisible ? LayerMask.NameToLayer("Fogged") : LayerMask.NameToLayer("Default");
                    }
                }
            }
        }
    }

    [GameSave]
    public bool IsInvisible
    {
        get
        {
            return invisible;
        }
        set
        {
            invisible = value;
        }
    }
    /// <summary>
    /// All three parts must hold. First, the entity is not exiled or invisible, and it is seen by
    /// SwarmerSeeEntity, by a seen exterior tile while leaving a hiding spot, or by the
    /// ShowAllUnits option. Second, it is not inside a hiding spot unless entering or exiting.
    /// Third, when a cutscene exists, it is not playing, does not hide non-actors, or has this
    /// entity as an actor.
    /// </summary>
    public bool IsVisible
    {
        get
        {
            return !user.IsExiled && !IsInvisible && (FogOfWarManager.Instance.SwarmerSeeEntity(user) || (user.HidingSpot != null && user.HidingSpot.IsExiting && FogOfWarManager.Instance.SwarmerSeeTile(user.HidingSpot.ExternalTile)) || SROptions.Current.ShowAllUnits)
                && (user.HidingSpot == null || user.HidingSpot.IsEntering || user.HidingSpot.IsExiting)
                && ((CutsceneManager.Instance.Current != null) ? !CutsceneManager.Instance.Current.IsPlaying || (CutsceneManager.Instance.Current.IsPlaying && !CutsceneManager.Instance.Current.ShouldHideNonActors || (CutsceneManager.Instance.Current.ShouldHideNonActors && CutsceneManager.Instance.Current.HasActor(user))) : true);
        }
    }

    /// <summary>
    /// An option is allowed when its name equals the current Skin or it is an accessory that
    /// HasAccessory reports present.
    /// </summary>
    private bool IsOptionAllowed(ModelOption _option)
    {
        return Skin == _option.optionName || HasAccessory(_option);
    }

    void LateUpdate()
    {
    }

    /// <summary>
    /// Chooses CinematicDie when the last damage was cinematic, otherwise Die. It sets that name as
    /// a bool if the controller declares one, otherwise fires it as a trigger. Pending GetHurt and
    /// Alerted triggers are reset first, so they are not consumed after death.
    /// </summary>
    private void OnDeath()
    {
        string dieBool = (user.LastDamage != null && user.LastDamage.IsCinematicDamage) ? "CinematicDie" : "Die";
        if (user.AniController != null)
        {
            AniController.CancelCutsceneAnimation();
            AniController.ResetTrigger("GetHurt");
            AniController.ResetTrigger("Alerted");
            if (AniController.HasBool(dieBool))
                AniController.SetBool(dieBool, true);
            else
                AniController.SetTrigger(dieBool);
        }
        // Handheld accessories are hidden through ToggleAccessory, which records them in
        // runtimeRemoveAccessories.
        DisableHeldAccessories();

        if (bloodOnDeath != null)
        {
            GameObject bod = Instantiate(bloodOnDeath, user.transform.position, Quaternion.identity, user.gameObject.transform);
        }
    }
    private void OnTakeDamage()
    {
        // Fires GetHurt and spawns hit blood only for a living entity that has an animator
        // wrapper.
        if (user.IsAlive && user.AniController != null)
        {
            if (user.IsAlive)
            {
                user.AniController.SetTrigger("GetHurt");
                if (bloodOnHit != null)
                {
                    GameObject boh = Instantiate(bloodOnHit, user.transform.position, Quaternion.identity, user.gameObject.transform);
                }
            }
            else user.AniController.ResetTrigger("GetHurt");
        }
    }
    private void OnRevive()
    {
        if (user.AniController != null)
        {
            // Plays the Movement state on layer 0 so a revived entity leaves its death state.
            AniController.PlayInFixedTime("Movement", 0, 1);
        }
    }

    /// <summary>
    /// SetTrigger, SetBoolTrue and SetBoolFalse do nothing when the entity has no animator wrapper.
    /// </summary>
    public void SetTrigger(string _trigger)
    {
        if (user.AniController != null)
        {
            AniController.SetTrigger(_trigger);
        }
    }

    public void SetBoolTrue(string _bool)
    {
        if (user.AniController != null)
        {
            user.AniController.SetBool(_bool, true);
        }
    }

    public void SetBoolFalse(string _bool)
    {
        if (user.AniController != null)
        {
            user.AniController.SetBool(_bool, false);
        }
    }


    private void OnGameStart()
    {
        // Fixing particle systems after unweildy prefab reparenting during saving/reloading
        foreach (var optName in activeParticleSystems)
        {
            // For each saved name, the first ParticleSystem under the matching instance option,
            // inactive children included, is found. Its FollowTargetCustom parent, if any, is set
            // to follow, and the system is played.
            ParticleSystem ps = instanceModelOptions.Find(x => x.optionName == optName).GetComponentInChildren<ParticleSystem>(true);
            if (ps)
            {
                FollowTargetCustom followTarget = ps.GetComponentInParent<FollowTargetCustom>();
                if (followTarget != null)
                {
                    followTarget.followTransform = true;
                }
                ps.Play();
            }
        }
    }

    /// <summary>
    /// Event listeners are added here, after the loaded state is in place, and visibility is
    /// refreshed once.
    /// </summary>
    public override void OnPostLoad()
    {
        if (!Application.isPlaying) return;
        user.Events.onDeathInternal.AddListener(OnDeath);
        user.Events.onRevive.AddListener(OnRevive);
        user.Events.onBeenHit.AddListener(OnTakeDamage);

        UpdateVisiblity();

        // An entity at zero health or less goes straight to its death state. That is Die on layer
        // 0 with any cutscene animation cancelled, or CinematicDeath on the Cutscene layer when
        // the last damage was cinematic.
        if (user.Health.Current.Value <= 0 && AniController != null)
        {
            if (user.LastDamage == null || !user.LastDamage.IsCinematicDamage)
            {
                AniController.CancelCutsceneAnimation();
                AniController.PlayInFixedTime("Die", 0, loadingAnimSpeed);
            }
            else
                AniController.PlayInFixedTime("CinematicDeath", aniController.GetLayerIndex("Cutscene"), loadingAnimSpeed);
        }
    }

    private void DisableHeldAccessories()
    {
        foreach (var acc in ActiveAccessories)
        {
            if (acc.accessoryType == ModelOption.AccessoryType.Handheld)
                ToggleAccessory(acc, false);
        }
    }

    public void EnableAccessory(string _accessoryName)
    {
        ToggleAccessory(_accessoryName, true);
    }

    public void DisableAccessory(string _accessoryName)
    {
        ToggleAccessory(_accessoryName, false);
    }

    public void ToggleAccessory(string _accessoryName, bool _toggleValue)
    {
        // Looks for an instance accessory with this name; a missing name yields null, which the
        // overload below ignores.
        ToggleAccessory(instanceModelOptions.Find(x => x.modelOptionType == ModelOption.ModelOptionType.Accessory && x.optionName == _accessoryName), _toggleValue);
    }
    public void ToggleAccessory(ModelOption _accessory, bool _toggleValue)
    {
        if (_accessory == null || _accessory.modelOptionType != ModelOption.ModelOptionType.Accessory)
        {
            return;
        }

        // Only options under this object are recorded, so a prefab-asset option passed in is
        // ignored. Every accepted call raises onAccessoryChange and refreshes visibility, even if
        // presence does not change.
        if (instanceModelOptions.Contains(_accessory))
        {
            if (_toggleValue)
            {
                // Example: enabling hat after disabling it drops hat from the remove list and
                // appends it to the add list, so HasAccessory turns true unless
                // instanceRemoveAccessories names it.
                runtimeRemoveAccessories.RemoveAll(x => x == _accessory.optionName);
                runtimeAddAccessories.Add(_accessory.optionName);
            }
            else
            {
                runtimeAddAccessories.RemoveAll(x => x == _accessory.optionName);
                runtimeRemoveAccessories.Add(_accessory.optionName);
            }
            GlobalEventsManager.Instance.onAccessoryChange.Invoke(this);
            UpdateVisiblity();
        }
    }

    public void TriggerAnimationEvent(string _eventName)
    {
        // Every event with a matching name fires, so duplicate names fire more than once.
        foreach (var item in entityAnimationEvents)
        {
            if (item != null && item.EventName == _eventName)
            {
                item.FireEvent();
            }
        }
    }

    public void UpdatePreviousIdle()
    {
        if (user != null && user.AniController != null)
            previousIdleState = user.AniController.GetInteger("IdleState");
    }

    /// <summary>
    /// -1 means previousIdleState. The current IdleState is saved before the new value is written,
    /// so the two swap. Example: with IdleState 2, SetIdleState(5) stores 2 and writes 5;
    /// ReturnToPreviousIdle then stores 5 and writes 2.
    /// </summary>
    public void SetIdleState(int val = -1)
    {
        if (val == -1)
            val = previousIdleState;

        if (user != null && user.AniController != null)
        {
            UpdatePreviousIdle();
            user.AniController.SetInt("IdleState", val);
        }
    }

    public void ReturnToPreviousIdle()
    {
        SetIdleState(previousIdleState);
    }

    public void SetIdleVariation(float val)
    {
        if (user != null && user.AniController != null)
            user.AniController.SetFloat("IdleVariation", val);
    }

    public AnimatorController AniController
    {
        get
        {
            return aniController;
        }
    }

    public bool HasAccessory(ModelOption _accessory)
    {
        if (_accessory.modelOptionType != ModelOption.ModelOptionType.Accessory)
        {
            return false;
        }
        return HasAccessory(_accessory.optionName);
    }

    /// <summary>
    /// Matching is by name only, so a prefab option and an instance option with the same name are
    /// the same accessory. Any remove entry, instance or runtime, outweighs any add entry.
    /// </summary>
    public bool HasAccessory(string _name)
    {
        return (PrefabAccessories.Find(y => y.optionName == _name)
                || InstancesAddAccessories.Find(y => y.optionName == _name)
                || runtimeAddAccessories.Find(y => y == _name) != null)
                && !InstancesRemoveAccessories.Find(y => y.optionName == _name)
                && runtimeRemoveAccessories.Find(y => y == _name) == null;
    }

    /// <summary>
    /// Expects "accessory|animation", for example "Shield|Raise", which plays clip Raise. Fewer
    /// than two parts returns without effect, and parts after the second are ignored. Only
    /// ActiveAccessories are searched, and the legacy Animation component plays the clip.
    /// </summary>
    public void PlayAccessoryAnimation(string _accessoryAnimNames)
    {
        string[] both = _accessoryAnimNames.Split('|');

        if (both.Length < 2) return;

        string accessoryName = both[0];
        string animName = both[1];

        ModelOption accessory = ActiveAccessories.Find(x => x != null && x.optionName == accessoryName && x.modelOptionType == ModelOption.ModelOptionType.Accessory);

        if (accessory)
        {
            Animation ani = accessory.GetComponentInChildren<Animation>();
            if (ani)
            {
                ani.Play(animName);
            }
        }
    }

    /// <summary>
    /// Reparents the accessory under the grid, out of the entity hierarchy, and tags its renderers
    /// IgnoreHighlight. It stays in instanceModelOptions, so visibility updates still toggle it.
    /// </summary>
    public void DeparentAccessory(string _accessoryName)
    {
        ModelOption acc = ActiveAccessories.Find(x => x != null && x.optionName == _accessoryName && x.modelOptionType == ModelOption.ModelOptionType.Accessory);

        if (acc)
        {
            acc.transform.SetParent(Solnelix.Grid.Instance.transform);
            DisableAccessoryHighlight(acc);
        }
    }

    void DisableAccessoryHighlight(ModelOption _accessory)
    {
        Renderer[] rends = _accessory.GetComponentsInChildren<Renderer>(true);
        foreach (var rend in rends)
        {
            if (rend != null)
            {
                rend.gameObject.tag = "IgnoreHighlight";
            }
        }
        Highlighter highlighter = GetComponent<Highlighter>();
        if (highlighter != null)
        {
            highlighter.enabled = false;
            highlighter.enabled = true;
        }
    }

    public Sprite ProfilePicture
    {
        get
        {
            // Returns null with no model prefab or no skin among the prefab options; otherwise it
            // takes the profile picture of the first prefab skin that is also in ActiveSkins.
            if (ModelPrefab == null)
            {
                return null;
            }

            if (PrefabModelOptions.Count == 0 || PrefabModelOptions.Find(x => x.modelOptionType == ModelOption.ModelOptionType.Skin) == null)
            {
                return null;
            }
            else
            {
                // First gives null when no prefab skin is in ActiveSkins, even though the earlier
                // check found some skin.
                var chosenSkin = PrefabModelOptions.Where(x =>
                {
                    return x != null && x.modelOptionType == ModelOption.ModelOptionType.Skin && ActiveSkins.Contains(x);
                }).ToList().First();

                return chosenSkin ? chosenSkin.profilePicture : null;
            }
        }
    }

    public string CurrentAnimation
    {
        get
        {
            return currentAnimation;
        }
        set
        {
            currentAnimation = value;
        }
    }

    /// <summary>
    /// The getter gives the first active skin's name, or empty. The setter keeps every prefab
    /// option with that name, whatever its type, so an unknown name leaves no skin. It loads prefab
    /// options itself if Awake has not yet.
    /// </summary>
    [GameSave]
    public string Skin
    {
        get
        {
            return activeSkins.Count > 0 && activeSkins[0] != null ? activeSkins[0].optionName : string.Empty;
        }
        set
        {
            activeSkins.Clear();

            if (prefabModelOptions.Count == 0 && modelPrefab)
            {
                ModelPrefab.GetComponentsInChildren(true, prefabModelOptions);
            }

            for (int i = 0; i < prefabModelOptions.Count; i++)
            {
                if (prefabModelOptions[i].optionName == value)
                {
                    activeSkins.Add(prefabModelOptions[i]);
                }
            }
            UpdateVisiblity();
        }
    }

    /// <summary>
    /// Returns the Renderer of each prefab-asset skin in ActiveSkins, not of the spawned model. An
    /// option without a Renderer gives a null entry.
    /// </summary>
    public Renderer[] GetSkins
    {
        get
        {
            if (ModelPrefab != null)
            {
                return ModelPrefab.GetComponentsInChildren<ModelOption>(true).Where(x =>
                {
                    return x.modelOptionType == ModelOption.ModelOptionType.Skin && ActiveSkins.Contains(x);
                }).ToList().ConvertAll<Renderer>(x => x.GetComponent<Renderer>()).ToArray<Renderer>();
            }

            return null;
        }
    }

    /// <summary>
    /// Rebuilt on each call from instance accessories that are active in the hierarchy, enabled and
    /// present per HasAccessory. Options that UpdateVisiblity has hidden, for example while fogged,
    /// are left out.
    /// </summary>
    public List<ModelOption> ActiveAccessories
    {
        get
        {
            return instanceModelOptions.Where(x =>
                    {
                        return x.gameObject.activeInHierarchy && x.enabled && x.modelOptionType == ModelOption.ModelOptionType.Accessory && HasAccessory(x);
                    }).ToList();
        }
    }

    public List<ModelOption> ActiveSkins
    {
        get
        {
            return activeSkins;
        }
    }

    public List<ModelOption> PrefabAccessories
    {
        get
        {
            return prefabAccessories;
        }
    }

    public List<ModelOption> InstancesAddAccessories
    {
        get
        {
            return instanceAddAccessories;
        }
    }

    public List<ModelOption> InstancesRemoveAccessories
    {
        get
        {
            return instanceRemoveAccessories;
        }
    }

    public List<AnimationParameters> StartingFloatValues
    {
        get
        {
            return startingFloatValues;
        }
    }

    /// <summary>
    /// In edit mode the list is rebuilt from the prefab when it is empty or holds a destroyed
    /// entry. In play mode it is whatever Awake or the Skin setter filled.
    /// </summary>
    public List<ModelOption> PrefabModelOptions
    {
        get
        {
            //Redundancy to avoid nulls in editor.
            if (!Application.isPlaying)
            {
                if (modelPrefab != null)
                {
                    if (prefabModelOptions == null || prefabModelOptions.Count == 0 || prefabModelOptions.Contains(null))
                    {
                        prefabModelOptions = new List<ModelOption>(modelPrefab.GetComponentsInChildren<ModelOption>(true));
                    }
                }
            }
            return prefabModelOptions;
        }
    }

    /// <summary>
    /// Searches active children only and returns the first point with the requested position, or
    /// null.
    /// </summary>
    public GameObject GetAttachPoint(Game.AttachPointPosition _seAttachPoint)
    {
        Game.AttachPoint[] points = GetComponentsInChildren<Game.AttachPoint>();
        if (points != null && points.Length > 0)
        {
            Game.AttachPoint point = points.ToList().Find(x => x != null && x.PointPosition == _seAttachPoint);
            return point ? point.gameObject : null;
        }
        return null;
    }

    /// <summary>
    /// Each addition also prunes null and destroyed entries, which Unity's equality treats as null.
    /// </summary>
    public void AddRuntimeEffect(GameObject _effect)
    {
        runtimeEffects.Add(_effect);
        runtimeEffects.RemoveAll(x => x == null);
    }

    public GameObject ModelGO
    {
        get
        {
            return modelGO;
        }
    }
}
