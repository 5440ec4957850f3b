/*
 * Gives a game unit its selectable presence: hover and selection glow, a world-space canvas with
 * stats and AP bars, invisible pick colliders for the living unit and its corpse, speech bubbles,
 * floating text, dialogue lines and overwatch markers. Awake localises the name and fetches the
 * unit's Entity, which Start needs when it builds the child objects and subscribes to the entity's
 * events. From then on the entity's events drive visibility: renderer visibility, hiding spots,
 * movement, faction change and death each call EnableWorldCanvasInfo, ChangeAPCounterState or
 * OnUIColliderUpdate. Selection flows from FindInteractableObjects into OnSelect and OnDeselect,
 * which update the HUD unit card and ability bar.
 */
using Game;
using System;
using System.Collections.Generic;
using Solnelix;
using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Any unit that wants to show a unitwhere and have interactions with the unitcard and with the HUD needs to have this component
/// </summary>
public class UIInfo : GameBehaviour, ISelectable
{ 
    #region Serialized Fields

    [Tooltip("The name that will show for this unit on the unit card.")]
    [SerializeField]
    private string displayName;
    [SerializeField]
    private Sprite profilePicture;
    [Tooltip("Should this unit's AP counter display when selected?")]
    public bool displayAPCounter = true;
    [Tooltip("Should this unit's Stats Bar be displayed?")]
    [SerializeField]
    private bool displayStatsBar = true;
    [SerializeField]
    private bool displayHealth = true;
    [SerializeField]
    private bool displayArmour = true;
    [SerializeField]
    private bool displayAttackActions = true;
    [SerializeField]
    private bool displayDamagePreview = true;
    [Tooltip("Should floating damage text appear for this unit when it takes damage?")]
    [SerializeField]
    private bool damageTextOnHit = true;
    [SerializeField]
    private bool canBeSelected = true;
    [SerializeField]
    private bool generateCollider = true;
    [SerializeField]
    [Multiline]
    private string tooltip = string.Empty;
    [SerializeField]
    private Color hoverGlowColor = new Color(1f, 1f, 1f, 0.4f);
    [SerializeField]
    private Color selectionGlowColor = new Color(1f, 1f, 1f, 0.8f);
    [SerializeField]
    public bool constantlyDisplayStatsBar;
    
    [SerializeField]
    private float worldCanvasOffset = 1.35f;
    [SerializeField]
    private Collider preSetUICollider;

    #endregion
    #region System Fields

    private bool addOtherRestricts;
    private bool isSelected;
    private LifeformUIParentWorldCanvas uiParent;
    private APCounter apCounter;
    private GameObject worldCanvas;
    private Entity user;
    private bool check;
    //for floating text 
    private static int turnsSinceLastSpoken = 6;
    private static int turnsTilNext = 5;
    private DialoguePool currentDiaPool;
    private SpeechBubbles speech;
    private AbilityButtonVR abilityButtonVR;
    private HighlighterController highlight;

    // UI Colliders
    private CapsuleCollider defaultCapsule;
    private Collider finalUICollider;
    private GameObject uiGO;
    private GameObject corpseuiGO;
    private BoxCollider corpseCollider;
    private AttackActionUIDisplay attackActionDisplay;

    private GameObject groupAttackTile;

    [GameSave]
    private GameObject overwatchTile;

    public GroupAttackUIMarker groupAttackMarker;
    private string translatedName;
    private List<string> labels;
    private List<Entity> actors;

    #endregion
    #region Initialization

    protected override void Awake()
    {
        base.Awake();

        // Runs before user is assigned, so TranslateName's null check on user is what keeps this
        // call from touching the unit card.
        TranslateName();

        user = GetComponent<Entity>();
        // The glow controller is added here in Awake, so it already exists before any selection
        // can happen.
        AddHighlight();
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // The subscription is paired with the removal in OnDisable, so a disabled unit does not
        // refresh its name when the language changes.
        LocaliseUtil.AddOnLocaliseEvent(TranslateName);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        LocaliseUtil.RemoveOnLocaliseEvent(TranslateName);
    }

    protected override void Start()
    {
        base.Start();

        //Load the speech bubble.
        GameObject sBubble = Instantiate(DefaultPrefabs.Instance.speechBubble);
        sBubble.tag = "NoSave";
        sBubble.transform.Reset(transform);
        sBubble.transform.localPosition = new Vector3(-0.9f, 0.61f, -0.29f);
        speech = sBubble.GetComponent<SpeechBubbles>();

        worldCanvas = Instantiate(DefaultPrefabs.Instance.unitWorldspaceCanvas, Vector3.zero, Quaternion.identity);
        // Passing false keeps the prefab's local transform, and the next lines set the offset
        // relative to the unit.
        worldCanvas.transform.SetParent(transform, false);
        worldCanvas.tag = "NoSave";
        worldCanvas.transform.localPosition = Vector3.up * worldCanvasOffset;
        // The new world canvas is already a child, so the search below also covers it; the loop
        // stops at the first canvas that holds a LifeformUIParentWorldCanvas, and uiParent stays
        // null if none does.
        List<Canvas> parentCanvases = gameObject.GetComponentsInChildren<Canvas>().ToList();
        foreach (Canvas c in parentCanvases)
        {
            if (c != null)
            {
                uiParent = c.GetComponentInChildren<LifeformUIParentWorldCanvas>();
               if (uiParent != null)
               {
                   break;
               }
            }
        }

        groupAttackTile = Instantiate(DefaultPrefabs.Instance.groupAttackTile, Vector3.zero, Quaternion.identity);
        groupAttackTile.tag = "NoSave";

        groupAttackTile.transform.SetParent(transform, false);
        groupAttackTile.gameObject.SetActive(false);
       
        //FIND APCOUNTER
        apCounter = GetComponentInChildren<APCounter>();
        user.AP.Current.onValueChanged += OnAPChange;
        // Passing the current value as both old and new fills in the counter text right away
        // instead of waiting for the first AP change.
        OnAPChange(user.AP.Current.Value, user.AP.Current.Value);

        // Set up attack actions for this unit's UI display
        attackActionDisplay = GetComponentInChildren<AttackActionUIDisplay>();
        if( attackActionDisplay )
        {
            attackActionDisplay.InitAttackActionDisplay( User );
        }

        if (uiParent != null)
        {
            EnableWorldCanvasInfo(true);
        }

        //Find AP counter Vr button for components.
        abilityButtonVR = gameObject.GetComponentInChildren<AbilityButtonVR>();
        if (abilityButtonVR != null)
        {
            abilityButtonVR.entity = user;
        }

        // Only a non-empty key adds a Tooltip, and the key is localised once here, so a later
        // language change does not update it.
        if(tooltip != string.Empty)
        {
            Tooltip t = gameObject.AddComponent<Tooltip>();
            t.tooltip = LocaliseUtil.GetTerm(tooltip);
        }

        if (user.Faction == Faction.Human)
        {
            gameObject.AddComponent(typeof(AttackPreview));
        }

        // Must run after uiParent and the prefabs are set, because the event handlers subscribed
        // below use the colliders it creates.
        SetUpColliders();

        // Death and exile share one handler, so an exiled unit loses its pick collider, canvas and
        // overwatch tile the same way a dead one does.
        user.Events.onDeathInternal.AddListener(OnDeath);

        user.Events.onExile.AddListener(OnDeath);

        GlobalEventsManager.Instance.onTileVisibilityChange += OnUIColliderUpdate;
        User.Events.onActionFinish.AddListener((x, y) => { OnUIColliderUpdate(); });

        user.Events.onFactionChange.AddListener((x, y) => { ChangeAPCounterState(isSelected); });

        user.Events.onRendererVisible.AddListener(() => { EnableWorldCanvasInfo(true); });

        // When the renderer goes off screen, the canvas stays visible only if the animation config
        // still reports the unit as visible.
        user.Events.onRendererInvisible.AddListener(() => { EnableWorldCanvasInfo(user.AniConfig.IsVisible); });

        user.Events.onEnterHidingSpot.AddListener(x => { EnableWorldCanvasInfo(false); });

        user.Events.onExitHidingSpot.AddListener(x => { EnableWorldCanvasInfo(true); });

        user.Events.onStartMove.AddListener(() => { ChangeAPCounterState(false); });

        user.Events.onMoveEnd.AddListener(() => { ChangeAPCounterState(isSelected); });
        if (uiParent != null)
        {
            // 0.8 is the alpha for an unselected unit; DisplayUI raises it to 1 and OnDeselect
            // lowers it back.
            uiParent.canvasGroup.alpha = 0.8f;
       
            groupAttackMarker = uiParent.GetComponentInChildren<GroupAttackUIMarker>();
        }
    }

    #endregion

    public override void OnPostLoad()
    {
        base.OnPostLoad();

        // Event handlers do not replay on load, so a unit loaded inside a hiding spot has its
        // canvas hidden again here.
        if (User.HidingSpot)
        {
            EnableWorldCanvasInfo(false);
        }
    }
    #region UI

    private void TranslateName()
    {
        translatedName = LocaliseUtil.GetTerm(displayName);

        // Refreshes the open unit card only when this unit is selected, so a language change
        // updates the name shown on screen.
        if (user && user.UI && user.UI.isSelected)
        {
            HUD.Instance.unitCard.ShowUI(user);
        }
    }

    private void SetUpColliders()
    {
        float corpseColHei = 0.2f;
        corpseuiGO = new GameObject("CorpsePick");
        corpseuiGO.transform.Reset(transform);
        corpseCollider = corpseuiGO.AddComponent<BoxCollider>();
        // With height 0.2 and center at 0.1, the box runs from the pivot up to 0.2, a flat 1 by 1
        // pick area lying on the ground for the corpse.
        corpseCollider.size = new Vector3(1, corpseColHei, 1);
        corpseCollider.center = new Vector3(0, corpseColHei * 0.5f, 0);
        // Starts inactive; nothing in this class turns it on.
        corpseuiGO.SetActive(false);

        uiGO = new GameObject("UIPick");
        uiGO.transform.Reset(transform);
        corpseuiGO.layer = uiGO.layer = LayerMask.NameToLayer("Units");

        // A preset collider takes precedence; the capsule is generated only when there is no
        // preset and generateCollider is true, and otherwise finalUICollider stays null.
        if (DefaultCollider != null)
        {
            AddPreMadeCollider();
        }
        else if (GenerateDefaultCollider)
        {
            //initialize the collider attached to invisible go for units to be resealed the UI
            defaultCapsule = uiGO.AddComponent<CapsuleCollider>();
            // Center 0.75 with height 1.5 makes the capsule span from the pivot to 1.5 units up,
            // with a radius of 0.4.
            defaultCapsule.center = Vector3.up * 0.75f;
            defaultCapsule.radius = 0.4f;
            defaultCapsule.height = 1.5f;
            finalUICollider = defaultCapsule.GetComponent<CapsuleCollider>();
        }
    }

    private void AddHighlight()
    {
        //Do not do this if high light exists
        if (!highlight)
        {
            highlight = gameObject.AddComponent<HighlighterController>();

            //to prevent it from glowing up in OnMouserOver
            if (hoverGlowColor.a > 0 || (CanBeSelected && selectionGlowColor.a > 0))
            {
                highlight.hoverColor = hoverGlowColor;
                highlight.originalColor = hoverGlowColor;
                highlight.selectionColor = selectionGlowColor;
            }
            else
            {
                highlight.hoverColor = highlight.originalColor = highlight.selectionColor = Color.clear;
            }
        }
    }

    private void OnDeath()
    {
        // Hiding the pick object turns off both the capsule and any copied preset collider under
        // it, so a dead unit can no longer be clicked.
        UIGameobject.SetActive(false);

        EnableWorldCanvasInfo(false);

        if (gameObject == FindInteractableObjects.Instance.Selectable)
        {
            FindInteractableObjects.Instance.Deselect(gameObject);
        }

        RemoveOverwatchTile();

        if(User.HidingSpot != null)
        {
            // The link is cleared on both sides so the hiding spot can take a new occupier.
            User.HidingSpot.Occupier = null;
            User.HidingSpot = null;
        }
    }

    private void OnAPChange(int _old, int _new)
    {
        // Both the counter and its text component can be missing on units whose prefab has no AP
        // display, in which case the change is ignored.
        if (apCounter && apCounter.apValueTest)
        {
            apCounter.apValueTest.SetAPStringText(_new.ToString());
        }
    }


    public virtual void OnTurnEnd()
    { }

    public virtual void OnClick()
    { }
        
    public virtual void OnSelect()
    {
        if (CanBeSelected)
        {
            // A unit inside a hiding spot may be selected even when its renderer is hidden.
            if (user.IsRendererVisible || user.HidingSpot)
            {
                SelectUnit();
            }
        }
    }

    private void SelectUnit()
    {
        isSelected = true;
        
        // The entity's own event fires before the global one, and both fire before the AP bar and
        // unit card are updated.
        user.Events.onSelected.Invoke();

        GlobalEventsManager.Instance.onEntitySelected.Invoke(user);

        ChangeAPCounterState(isSelected);

        if (user != null)
        {
            DisplayUI();
        }
    }

    /// <summary>
    /// Method is calling to OnSelect within the Find Interactable Instance
    /// </summary>
    public void Select()
    {
        if (FindInteractableObjects.Instance != null)
        {
            FindInteractableObjects.Instance.Select(gameObject);
        }
    }

    /// <summary>
    /// Also called for units that are not selected through SelectUnit; it renames, fills the unit
    /// card, shows the upgrade tree when the card allows it, brings the canvas to full alpha and
    /// shows the ability bar.
    /// </summary>
    public void DisplayUI()
    {
        TranslateName();

        HUD.Instance.unitCard.ShowUI(user);

        // Show the upgrade tree if the unitcard allows it (i.e. it's not a GetHelp card view)
        if (HUD.Instance.unitCard.IsUpgradeTreeAllowed)
        {
            HUD.Instance.unitCard.ShowTree(user, user.Upgrades.FinalUpgradeTree);
        }

        if (uiParent != null)
        {
            uiParent.canvasGroup.alpha = 1;
        }

        ShowEntityAbilityBar();
    }

    public virtual void OnDeselect()
    {
        // No CanBeSelected check here, so deselection always resets the AP bar, canvas alpha and
        // unit card.
        user.Events.onDeselected.Invoke();
        GlobalEventsManager.Instance.onEntityDeselected.Invoke(user);

        ChangeAPCounterState(false);

        isSelected = false;
        if(uiParent != null)
        {
            uiParent.canvasGroup.alpha = 0.8f;
        }
        

        HUD.Instance.unitCard.Hide();
    }

    private void EnableWorldCanvasInfo(bool _enable)
    {
        // The AP bar needs both enabling and selection; for example, revealing an unselected unit
        // shows its stats bar but not its AP bar.
        ChangeAPCounterState(_enable && isSelected);

        if (uiParent != null)
        {
            // DisplayStatsBar also requires DisplayAnyUI, so the bar stays hidden for dead, hidden
            // or fogged units even when _enable is true.
            uiParent.EnableStatsBar(DisplayStatsBar ? _enable : false);
        }

        if ( attackActionDisplay )
        {
            if( _enable && DisplayAttackActions )
            {
                attackActionDisplay.Reveal(); // hook for weapon spinning for (for instance)
            }
            else
            {
                attackActionDisplay.Hide();
            }
        }
    }

    private void ChangeAPCounterState(bool _state)
    {
        // A dead unit or one in a hiding spot never shows the counter, whatever _state says.
        bool show = _state && user.IsAlive && user.HidingSpot == null;

        // Human-faction units never show the AP bar on the world canvas.
        if(User.Faction == Faction.Human)
        {
            show = false;
        }

        if (uiParent != null)
        {
            uiParent.EnableAPCounterBar(displayAPCounter ? show : false);
        }
    }

    public virtual void OnCommand(GameObject _gameObject)
    {

    }

    #endregion
    #region Properties

    public SpeechBubbles Speech
    {
        get { return speech; }
    }

    [GameSave]
    public bool CanBeSelected
    {
        get { return canBeSelected; }
        set
        {
            canBeSelected = value;
            // AddHighlight does nothing once a controller exists, so this setter only adds the
            // glow when none was added yet.
            AddHighlight();
        }
    }

    public bool DamageTextOnHit
    {
        get { return damageTextOnHit; }
    }

    public Entity User
    {
        get { return user; }

    }

    public string DisplayName
    {
        get { return translatedName; }
    }

    public bool AddOtherRestricts
    {
        get
        {
            return addOtherRestricts;
        }

        set
        {
            addOtherRestricts = value;
        }
    }

    public Sprite ProfilePicture
    {
        get
        {
            // Falls back to the animation config's picture when none is assigned here, and returns
            // null when neither exists.
            return profilePicture != null ?
                profilePicture :
                (User.AniConfig != null) ? User.AniConfig.ProfilePicture : null;
        }
    }

    public bool IsCurrentlySelected
    {
        get { return isSelected; }
    }

    public void ShowEntityAbilityBar()
    {
        if (user != null && HUD.Instance.abilityBar != null)
        {
            HUD.Instance.abilityBar.ShowEntityBar(user);
        }
    }

    #endregion

    #region FloatyText Methods

    /// <summary>
    /// The floating text is spawned at the given world position and is not parented to the unit.
    /// </summary>
    public void DisplayFloatyText(string _text, FloatyText.EffectType _effectType, Vector3 _position)
    {
        GameObject floatyText = Instantiate(DefaultPrefabs.Instance.floatyText, _position, Quaternion.identity);

        FloatyText ft = floatyText.GetComponent<FloatyText>();
        if (ft != null) ft.SetFloatyText(_text, _effectType);
    }

    public DialoguePool SayMessage(string _dialogueEvent, string _restrictTags = "", int _triggerChance = 100, bool _interuptable = true)
    {
        // Returns null without speaking when the unit is off screen or while announcements are
        // queued, so callers must handle a null pool.
        if (!user.IsRendererVisible)
        {
            return null;
        }

        if (Announcements.Instance.PAMessageList.Count != 0)
        {
            return null;
        }

        labels = user.Labels;
        for (int i = 0; i < labels.Count; i++)
        {
            // Each label is lowercased and added after a comma; with no starting tags and labels
            // Sniper and Elite the result is ",sniper,elite".
            _restrictTags += "," + labels[i].ToLower();
        }
        DialoguePool pool = DialogueSystem.Instance.ConsumeMessagePool(_dialogueEvent, _restrictTags);
        if (pool != null)
        {
            actors = new List<Entity>();
            actors.Add(user);
            // The unit is set as the only actor, so the chosen lines are spoken by this unit.
            pool.SetOverrideActors(actors);
            pool.SetInteruptable(_interuptable);
            DialogueSystem.Instance.AddCommandList(pool);
            // Kept so CancelCurrentMessage can interrupt this line later.
            currentDiaPool = pool;

            turnsSinceLastSpoken = 0;
            turnsTilNext = UnityEngine.Random.Range(5, 5);
        }
        return pool;
    }

    public void CancelCurrentMessage()
    {
        if (currentDiaPool != null)
        {
            currentDiaPool.Interrupt();
        }
    }

    public void AddPreMadeCollider()
    {
        // Needs uiGO, so it works only after SetUpColliders has created the pick object.
        if (DefaultCollider != null)
        {
            // The copy becomes a child of the pick object and keeps the preset's local offset from
            // the unit.
            GameObject p = Instantiate(DefaultCollider.gameObject, uiGO.transform.position + DefaultCollider.transform.localPosition,
                uiGO.transform.rotation, uiGO.transform);

            Collider pCollider = p.GetComponent<Collider>();
            if (pCollider != null)
            {
                UICollider = pCollider;
            }
        }
    }

    #endregion

    #region Overwatch

    public void AddOverwatchTile(Transform _transform)
    {
        if (_transform != null)
        {
            Vector3 adjustedPosition = _transform.position;
            // Finds the overwatch tiles already on the same grid cell as the given transform.
            List<OverwatchTile> overwatchTiles = Grid.Instance.GetGridObjectsWithComponent<OverwatchTile>(Grid.Instance.WorldToGridSpace(_transform.position));
            foreach (OverwatchTile overwatchTile in overwatchTiles)
            {
                // Each existing tile raises the new one by 0.005; with two tiles already there it
                // sits 0.01 above the base height.
                adjustedPosition.y += 0.005f;
            }

            overwatchTile = InstantiateWrapper.Instantiate(DefaultPrefabs.Instance.overwatchTile, adjustedPosition, Quaternion.identity);
            
            // The tile is parented to the grid, not the unit, so it stays in place when the unit
            // moves.
            overwatchTile.transform.SetParent(Grid.Instance.transform);
            overwatchTile.transform.rotation = Quaternion.identity;
        }
    }

    public void RemoveOverwatchTile()
    {
        // Only the most recently added tile is tracked, so this removes that one.
        if(overwatchTile != null)
        {
            Destroy(overwatchTile);
        }
    }

    #endregion

    #region Collider
    public bool GenerateDefaultCollider
    {
        get { return generateCollider; }
    }

    public Collider DefaultCollider
    {
        get { return preSetUICollider; }
    }

    public Collider UICollider
    {
        get { return finalUICollider; }
        set
        { finalUICollider = value; }
    }

    public Collider CorpseCollider
    {
        get { return corpseCollider; }
    }

    //Always have this collider on so it doesnt require to change the collider all the time
    //that is used for selecting, viewing by code
    public GameObject UIGameobject
    {
        get { return uiGO; }
    }

    //Have this GO for selecting the corpse 
    public GameObject CorpseGO
    {
        get { return corpseuiGO; }
    }


    /// <summary>
    /// When the tile fov is changed, this will make the UI collider adapt by making it disabled
    /// </summary>
    public void OnUIColliderUpdate()
    {
        // Both pick colliders are switched together: enabled only while the renderer is visible
        // and the unit is not in a hiding spot.
        bool shouldEnableCollider = user.IsRendererVisible &&
                                    user.HidingSpot == null;

        if (UICollider)
        {
            UICollider.enabled = shouldEnableCollider;
        }

        if (CorpseCollider)
        {
            CorpseCollider.enabled = shouldEnableCollider;
        }
        
    }
    #endregion

    #region Entity UI Display
    public bool DisplayStatsBar
    {
        // Needs the master flag, at least one of health, armour or attack actions enabled, and
        // DisplayAnyUI.
        get { return displayStatsBar && (displayHealth || displayArmour || displayAttackActions) && DisplayAnyUI; }
    }

    public bool DisplayHealth
    {
        // These two do not check DisplayAnyUI, unlike the stats bar and attack actions.
        get { return displayStatsBar && displayHealth; }
    }
    public bool DisplayArmour
    {
        get { return displayStatsBar && displayArmour; }
    }    
    public bool DisplayAttackActions
    {
        get { return displayStatsBar && displayAttackActions && DisplayAnyUI; }
    }
    public bool DisplayDamagePreview
    {
        get { return displayDamagePreview; }
    }


    /// <summary>
    /// Anything beyond fow and alive not to show ui on fight panel and on attack preview
    /// </summary>
    public bool DisplayAnyUI
    {
        // True only for a live unit on a tile whose fog-of-war state is visible and that is either
        // not hiding or is leaving its hiding spot.
        get { return User != null && User.IsAlive && (User.HidingSpot == null || User.HidingSpot.IsExiting) && User.CurrentTile && User.CurrentTile.TileFOW.FOWState == TileVisibilityState.Visible; }
    }

    #endregion Entity Info Display

    #region Group Attacks

    public GameObject GroupAttackTile
    {
        get { return groupAttackTile; }
    }

    #endregion Group Attacks

    #region Overwatch

    public GameObject OverwatchTile
    {
        get { return overwatchTile; }
    }

    #endregion Overwatch
    
    public HighlighterController Highlight
    {
        get { return highlight; }
    }
}
