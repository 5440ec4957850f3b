/*
 * Fires when a chosen kind of event happens to a target set of units. OnPostLoad maps every
 * supported event value to a serialized handler object and picks the one for eventType. It then
 * calls Init(this) so the handler can read this trigger's settings through the public properties
 * below. Next it calls SetUpTrigger: with the entities list when unitType is Specific, or with no
 * arguments otherwise. The handler then filters the events it hears and finally calls
 * SetOffTrigger. The Display methods tell the inspector which settings to show for the chosen
 * event and unit type.
 */
using System.Collections.Generic;
using UnityEngine;
using AdvancedInspector;

[AddComponentMenu("Triggers/Unit Event Trigger")]
public class UnitEventTrigger : Trigger
{
    //----------------------------------------------------------
    // ENUMS

    public enum EventTypeEnum
    {
        Dies,
        Spawns,
        GainsHealth,
        LosesHealth,
        Attacks,
        /// <summary>
        /// Members from here on are numbered from 6, so the value 5 has no name: BeginsDialogue is
        /// 7 and MovedTiles is 24. Unity stores the chosen value as its integer, so renumbering or
        /// reordering changes what saved scenes select.
        /// </summary>
        UsesAbility = 6,
        BeginsDialogue,
        FinishesDialogue,
        IsSelected,
        IsDeselected,
        EntersHidingSpot,
        GainsAbility,
        LosesAbility,
        Sees,
        IsConsumed,
        ExitsHidingSpot,
        BecomesInvisible,
        BecomesVisible,
        HearsSound,
        ChangesAlertState,
        IsHit,
        IsExiled,
        StartsTurn,
        MovedTiles
    };

    //---------------------------------------------------
    // INSPECTOR VARIABLES

    [Inspect(-50)] [DescriptorAttribute("Event", "")] [SerializeField] EventTypeEnum eventType;

    /// <summary>
    /// Picks which SetUpTrigger overload is used and how DefaultSetOffTrigger filters the
    /// triggering entity.
    /// </summary>
    [Inspect(-100)] [DescriptorAttribute("Target Unit Type", "")] [SerializeField] UnitTypeEnum unitType;
    /// <summary>
    /// Read only when unitType is Specific; the handler subscribes to these entities' own events.
    /// </summary>
    [Inspect("DisplayEntities", -80)] [DescriptorAttribute("Target Unit(s)", "")] [SerializeField] List<Entity> entities;
    /// <summary>
    /// Read only when unitType is Label, through TargetLabels in DefaultSetOffTrigger. An empty
    /// list accepts any entity.
    /// </summary>
    [Inspect("DisplayLabels", -80)] [DescriptorAttribute("Target Label(s)", "")] [SerializeField] List<string> targetLabels;
    /// <summary>
    /// The handler chosen for eventType. It stays null when eventType has no entry in
    /// allTriggerTypes.
    /// </summary>
    private UnitEventTriggerBase unitTriggerEvent;

    /// <summary>
    /// Each handler object is serialized with its own settings, but only the one matching eventType
    /// is used.
    /// </summary>
    [Inspect("DisplayUETDies", -40)] [DescriptorAttribute("'Dies' Variables", "")] [SerializeField] [DisplayAsParent]
    UnitEventTriggerDies UETDies  = new UnitEventTriggerDies();
    /// <summary>
    /// Handlers with no Inspect attribute are still serialized and put in the map, but get no
    /// inspector section of their own.
    /// </summary>
    [SerializeField] UnitEventTriggerSpawns UETSpawns  = new UnitEventTriggerSpawns();
    [SerializeField] UnitEventTriggerIsSelected UETSelected  = new UnitEventTriggerIsSelected();
    [SerializeField] UnitEventTriggerIsDeselected UETDeselected  = new UnitEventTriggerIsDeselected();
    [Inspect("DisplayUETSees", -40)] [DescriptorAttribute("'Sees' Variables", "")] [SerializeField] [DisplayAsParent]
    UnitEventTriggerSees UETSees = new UnitEventTriggerSees();
    [SerializeField] UnitEventTriggerIsConsumed UETIsConsumed = new UnitEventTriggerIsConsumed();
    [Inspect("DisplayUETEnterHiding", -40)] [DescriptorAttribute("'Enters Hiding Spot' Variables", "")] [SerializeField] [DisplayAsParent]
    UnitEventTriggerEnterHiding UETEntersHiding = new UnitEventTriggerEnterHiding();
    [Inspect("DisplayUETExitsHiding", -40)] [DescriptorAttribute("'Exits Hiding Spot' Variables", "")] [SerializeField] [DisplayAsParent]
    UnitEventTriggerExitHiding UETExitsHiding = new UnitEventTriggerExitHiding();
    [SerializeField] UnitEventTriggerHearsSound UETHearsSound = new UnitEventTriggerHearsSound();
    [SerializeField] UnitEventTriggerGainsHealth UETGainsHealth  = new UnitEventTriggerGainsHealth();
    [SerializeField] UnitEventTriggerLosesHealth UETLosesHealth  = new UnitEventTriggerLosesHealth();
    [Inspect("DisplayUETAttacks", -40)] [DescriptorAttribute("'Attacks' Variables", "")] [SerializeField] [DisplayAsParent]
    UnitEventTriggerAttacks UETAttacks = new UnitEventTriggerAttacks();
    [Inspect("DisplayUETUsesAbility", -40)] [DescriptorAttribute("'Uses Ability' Variables", "")] [SerializeField] [DisplayAsParent]
    UnitEventTriggerUsesAbility UETUsesAbility = new UnitEventTriggerUsesAbility();
    [Inspect("DisplayUETBeginsDialogue", -40)] [DescriptorAttribute("'Begins Dialogue' Variables", "")] [SerializeField] [DisplayAsParent]
    UnitEventTriggerDialogueBegins UETBeginsDialogue = new UnitEventTriggerDialogueBegins();
    [Inspect("DisplayUETChangesAlertState", -40)] [DescriptorAttribute("'Changes Alert State' Variables", "")] [SerializeField] [DisplayAsParent]
    UnitEventTriggerChangesAlertState UETChangesAlertState = new UnitEventTriggerChangesAlertState();
    [Inspect("DisplayUETIsHit", -40)] [DescriptorAttribute("'Is Hit' Variables", "")] [SerializeField] [DisplayAsParent]
    UnitEventTriggerIsHit UETIsHit = new UnitEventTriggerIsHit();
    [SerializeField] UnitEventTriggerIsExiled UETIsExiled = new UnitEventTriggerIsExiled();
    [SerializeField] UnitEventTriggerStartTurn UETStartsTurn = new UnitEventTriggerStartTurn();
    [Inspect("DisplayUETGainsAbility", -40)] [DescriptorAttribute("'Gains Ability' Variables", "")] [SerializeField] [DisplayAsParent]
    UnitEventTriggerGainsAbility UETGainsAbility = new UnitEventTriggerGainsAbility();
    [Inspect("DisplayUETMovedTiles", -40)] [DescriptorAttribute("'Moved Tiles' Variables", "")] [SerializeField] [DisplayAsParent]
    UnitEventTriggerMovedTiles UETMovedTiles = new UnitEventTriggerMovedTiles();

    /// <summary>
    /// When true, DefaultSetOffTrigger ignores entities that are not alive.
    /// </summary>
    [Inspect(60)] [DescriptorAttribute("Target(s) Must Be Alive", "The target unit(s) must be alive for this to trigger.")] [SerializeField]
    bool aliveOnly = true;

    // List of triggers mapped to the corresponding enumerator -> used to setup the unit trigger
    private Dictionary<EventTypeEnum, UnitEventTriggerBase> allTriggerTypes = new Dictionary<EventTypeEnum, UnitEventTriggerBase>();

    //---------------------------------------------------
    // INSPECTOR FUNCTIONS

    // Returns true if the enum has the required value - uses custom inspector to add new variables
    private bool DisplayUETDies() { return eventType == EventTypeEnum.Dies; }
    /// <summary>
    /// Exposes the Dies handler so other code can read its settings.
    /// </summary>
    public UnitEventTriggerDies DiesTrigger { get { return UETDies; } }
    private bool DisplayUETSpawns() { return eventType == EventTypeEnum.Spawns; }
    private bool DisplayUETSelected() { return eventType == EventTypeEnum.IsSelected; }
    private bool DisplayUETDeselected() { return eventType == EventTypeEnum.IsDeselected; }
    private bool DisplayUETSees() { return eventType == EventTypeEnum.Sees; }
    private bool DisplayUETIsConsumed() { return eventType == EventTypeEnum.IsConsumed; }
    private bool DisplayUETEnterHiding() { return eventType == EventTypeEnum.EntersHidingSpot; }
    private bool DisplayUETExitsHiding() { return eventType == EventTypeEnum.ExitsHidingSpot; }
    private bool DisplayUETHearsSound() { return eventType == EventTypeEnum.HearsSound; }
    private bool DisplayUETGainsHealth() { return eventType == EventTypeEnum.GainsHealth; }
    private bool DisplayUETLosesHealth() { return eventType == EventTypeEnum.LosesHealth; }
    private bool DisplayUETAttacks() { return eventType == EventTypeEnum.Attacks; }
    private bool DisplayUETUsesAbility() { return eventType == EventTypeEnum.UsesAbility; }
    private bool DisplayUETBeginsDialogue() { return eventType == EventTypeEnum.BeginsDialogue; }
    private bool DisplayUETChangesAlertState() { return eventType == EventTypeEnum.ChangesAlertState; }
    private bool DisplayUETIsHit() { return eventType == EventTypeEnum.IsHit; }
    private bool DisplayUETIsExiled() { return eventType == EventTypeEnum.IsExiled; }
    private bool DisplayUETStartsTurn() { return eventType == EventTypeEnum.StartsTurn; }
    private bool DisplayUETGainsAbility() { return eventType == EventTypeEnum.GainsAbility; }
    private bool DisplayUETMovedTiles() { return eventType == EventTypeEnum.MovedTiles; }

    // Displays the Entities variables if they are needed for the trigger
    private bool DisplayEntities() { return unitType == UnitTypeEnum.Specific; }
    /// <summary>
    /// The target list or label list is shown only for the unit type that reads it.
    /// </summary>
    private bool DisplayLabels() { return unitType == UnitTypeEnum.Label; }

    //---------------------------------------------------
    // SET UP FUNCTIONS

    // Initial setup for all triggers
    public override void OnPostLoad()
    {
        base.OnPostLoad();

        // The map must be built before SetUpEventTrigger looks up eventType in it.
        SetUpTriggerTypes();
        SetUpEventTrigger();
    }

    // Adds all possible triggers for finding the one needed
    private void SetUpTriggerTypes()
    {
        // Dictionary.Add throws if the key is already present, so this may run only once per
        // component, and each key appears only once here. FinishesDialogue, LosesAbility,
        // BecomesInvisible and BecomesVisible have no entry, so no handler is found for them.
        allTriggerTypes.Add(EventTypeEnum.EntersHidingSpot, UETEntersHiding);
        allTriggerTypes.Add(EventTypeEnum.ExitsHidingSpot, UETExitsHiding);
        allTriggerTypes.Add(EventTypeEnum.IsConsumed, UETIsConsumed);
        allTriggerTypes.Add(EventTypeEnum.Sees, UETSees);
        allTriggerTypes.Add(EventTypeEnum.IsSelected, UETSelected);
        allTriggerTypes.Add(EventTypeEnum.IsDeselected, UETDeselected);
        allTriggerTypes.Add(EventTypeEnum.Dies, UETDies);
        allTriggerTypes.Add(EventTypeEnum.Spawns, UETSpawns);
        allTriggerTypes.Add(EventTypeEnum.HearsSound, UETHearsSound);
        allTriggerTypes.Add(EventTypeEnum.GainsHealth, UETGainsHealth);
        allTriggerTypes.Add(EventTypeEnum.LosesHealth, UETLosesHealth);
        allTriggerTypes.Add(EventTypeEnum.Attacks, UETAttacks);
        allTriggerTypes.Add(EventTypeEnum.UsesAbility, UETUsesAbility);
        allTriggerTypes.Add(EventTypeEnum.BeginsDialogue, UETBeginsDialogue);
        allTriggerTypes.Add(EventTypeEnum.ChangesAlertState, UETChangesAlertState);
        allTriggerTypes.Add(EventTypeEnum.IsHit, UETIsHit);
        allTriggerTypes.Add(EventTypeEnum.IsExiled, UETIsExiled);
        allTriggerTypes.Add(EventTypeEnum.StartsTurn, UETStartsTurn);
        allTriggerTypes.Add(EventTypeEnum.GainsAbility, UETGainsAbility);
        allTriggerTypes.Add(EventTypeEnum.MovedTiles, UETMovedTiles);
    }

    private void SetUpEventTrigger()
    {
        // Find the corresponding trigger
        if (allTriggerTypes.ContainsKey(eventType))
        {
            // When eventType has no entry, unitTriggerEvent keeps its previous value, null on
            // first setup, and the block below does nothing.
            unitTriggerEvent = allTriggerTypes[eventType];
        }

        // Pass variables to trigger event
        if (unitTriggerEvent != null)
        {
            // Init comes before SetUpTrigger so the handler's uet reference is set when it
            // subscribes and logs errors.
            unitTriggerEvent.Init(this);
            // Links the events to the entities if required
            if (unitType == UnitTypeEnum.Specific)
            {
                // Specific targets are wired to each entity's own events; other unit types use
                // global events and are filtered later.
                unitTriggerEvent.SetUpTrigger(entities);
            }
            else
            {
                unitTriggerEvent.SetUpTrigger();
            }
        }
    }

    protected override void OnDisable()
    {
        base.OnDisable();
    }

    /// <summary>
    /// Handlers read these through their uet reference while filtering.
    /// </summary>
    public UnitTypeEnum UnitType { get { return unitType; } }
    public List<Entity> Entities { get { return entities; } }
    public List<string> TargetLabels { get { return targetLabels; } }
    public bool AliveOnly { get { return aliveOnly; } }
    public UnitEventTriggerBase UnitTriggerEvent { get { return unitTriggerEvent; } }
    /// <summary>
    /// Same as CanTrigger without the save-loading check; handlers test it before doing their own
    /// filtering. A destroyed trigger, whose handlers stay subscribed, never allows.
    /// </summary>
    public bool AllowTrigger
    {
        // The this != null test uses Unity's overloaded equality, which treats a destroyed
        // component as null.
        get { return this != null && (!Triggered || repeatingTrigger) && this.gameObject.activeInHierarchy && this.enabled; }
    }
}
