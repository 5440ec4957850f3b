/*
 * Tracks one objective through the Hidden, Revealed, Completed and Failed statuses, raises a
 * UnityEvent on each change, and builds its localised display text. Reveal, Complete, Fail and
 * Hide change the status and then call OnUpdate, which raises onUIUpdate for listeners that redraw
 * the UI. Saved fields are restored by the save system, after which OnPostLoad calls LoadObjective
 * to redisplay a visible top-level objective and its visible children without replaying events
 * recorded as already called. Objectives nest through the transform hierarchy: the nearest
 * Objective above this one is its parent, and completing a parent fails its still-open optional
 * children.
 */
using UnityEngine;
using UnityEngine.Events;
using Solnelix;
using System.Collections;
using System.Collections.Generic;

[AdvancedInspector.AdvancedInspector(false, false)]
public class Objective : GameBehaviour
{

    /// <summary>
    /// Only its mainUI and its GameObject are used here: the ObjectiveUIText setter writes into
    /// mainUI, and LoadObjective deactivates the GameObject for a faded top-level objective.
    /// </summary>
    public ObjectiveObjectManager manager;

    /// <summary>
    /// LoadObjective loads a visible child only while that child's ui is still null, and
    /// deactivates this ui only when it is set.
    /// </summary>
    public ObjectiveUI ui;

    [AdvancedInspector.Inspect(-15)]
    public string uniqueID = string.Empty;

    /// <summary>
    /// Holds a localisation term rather than display text; FinalUIText looks it up through
    /// LocaliseUtil before parsing fields.
    /// </summary>
    [GameSave]
    [SerializeField]
    [Multiline]
    [AdvancedInspector.Inspect(-5)]
    private string objectiveUIText = string.Empty;

    /// <summary>
    /// Starts as Hidden and is changed only by Reveal, Complete, Fail and Hide.
    /// </summary>
    [AdvancedInspector.Inspect("IsPlaying", -10)]
    [GameSave]
    private ObjectiveStatus currentStatus = ObjectiveStatus.Hidden;

    /// <summary>
    /// Optional marks a child that Complete on its parent fails, and that FinalUIText prefixes when
    /// it has a parent.
    /// </summary>
    [SerializeField]
    [AdvancedInspector.Inspect(-7)]
    public ObjectiveType objectivePriority;

    /// <summary>
    /// Unlike the other texts, this one is field-parsed but not passed through LocaliseUtil.
    /// </summary>
    [SerializeField]
    [AdvancedInspector.Inspect(-5)]
    private string statusInfo = string.Empty;

    [SerializeField]
    [AdvancedInspector.Inspect(-5)]
    private string hint = string.Empty;

    [SerializeField]
    [AdvancedInspector.Inspect]
    private int objectiveUIIndex;

    /// <summary>
    /// Name of the bool stat that SaveAPIKey writes; when it is empty, no stat is written.
    /// </summary>
    [SerializeField]
    [AdvancedInspector.Inspect]
    private string statAPIKey;

    /// <summary>
    /// Read by LoadObjective and IsHidden: a completed objective with this set counts as hidden and
    /// has its ui deactivated on load.
    /// </summary>
    [SerializeField]
    [AdvancedInspector.Inspect]
    private bool fadeUIWhenCompleted = true;

    /// <summary>
    /// The same rule as above, applied to a failed objective.
    /// </summary>
    [SerializeField]
    [AdvancedInspector.Inspect]
    private bool fadeUIWhenFailed = true;

    [SerializeField]
    [AdvancedInspector.Inspect]
    private bool showCheckbox = true;

    /// <summary>
    /// Awake adds a listener that sets revealed, and OnPostLoad adds another that sets
    /// calledOnRevealEvent.
    /// </summary>
    [SerializeField]
    [AdvancedInspector.Inspect]
    private UnityEvent onReveal;

    [SerializeField]
    [AdvancedInspector.Inspect]
    private UnityEvent onComplete;

    [SerializeField]
    [AdvancedInspector.Inspect]
    private UnityEvent onFail;

    [SerializeField]
    [AdvancedInspector.Inspect]
    private UnityEvent onHide;

    /// <summary>
    /// LoadObjective and the FinishDisplaying coroutine invoke this only while
    /// calledOnDisplayedEvent is false.
    /// </summary>
    [SerializeField]
    [AdvancedInspector.Inspect]
    private UnityEvent onDisplayed;

    /// <summary>
    /// Raised by OnUpdate for any status other than Hidden, and by every localisation change.
    /// </summary>
    [SerializeField]
    [AdvancedInspector.Inspect]
    private UnityEvent onUIUpdate;

    public UnityEvent OnObjectiveReveal
    {
        get { return onReveal; }
    }

    public UnityEvent OnObjectiveSuccess
    {
        get { return onComplete; }
    }

    public UnityEvent OnObjectiveFail
    {
        get { return onFail; }
    }

    public UnityEvent OnObjectiveHide
    {
        get { return onHide; }
    }

    public UnityEvent OnUIUpdate
    {
        get { return onUIUpdate; }
    }

    /// <summary>
    /// Example: an Optional objective with a parent gets the localised optional prefix in front of
    /// its parsed text, while an Optional top-level objective gets no prefix; if the
    /// objectiveUIText lookup returns null, the result is an empty string.
    /// </summary>
    [AdvancedInspector.Inspect(-3), AdvancedInspector.ReadOnly]
    public string FinalUIText
    {
        get
        {
            string finalText = string.Empty;
            // Both lookups rerun on every read and refresh the two cached fields, so the text
            // follows the current language.
            localisedUIText = LocaliseUtil.GetTerm(objectiveUIText);
            localisedOptionalText = LocaliseUtil.GetTerm(optionalObjectivePrex);

            if (localisedUIText != null)
            {
                finalText = localisedUIText.ParseFields(gameObject);
                // ParentObjective is tested through Unity's object-to-bool conversion, so a
                // destroyed parent counts as absent.
                if (objectivePriority == ObjectiveType.Optional && ParentObjective)
                {
                    if(localisedOptionalText != null)
                    {
                        finalText = localisedOptionalText + finalText;
                    }
                    else
                    {
                        // Used only when the optional-prefix term cannot be found.
                        finalText = "(OpTiOnAl)" + finalText;
                    }
                }
            }
            return finalText;
        }
    }

    [AdvancedInspector.Inspect(-3), AdvancedInspector.ReadOnly]
    public string FinalStatusInfoText
    {
        get
        {
            return statusInfo.ParseFields(gameObject);
        }
    }

    [AdvancedInspector.Inspect(-3), AdvancedInspector.ReadOnly]
    public string FinalHintText
    {
        get
        {
            string term = LocaliseUtil.GetTerm(hint);
            // A missing hint term yields an empty string instead of null.
            return term != null ? term.ParseFields(gameObject) : string.Empty;
        }
    }

    public ObjectiveStatus CurrentStatus
    {
        get { return currentStatus; }
    }

    #region Bools
    [GameSave]
    protected bool showInUI = false;

    /// <summary>
    /// Gates Complete: Reveal sets it and Fail clears it.
    /// </summary>
    [GameSave]
    protected bool objectiveActive = false;

    /// <summary>
    /// Once Complete has set this, Reveal refuses to run again, even after Hide.
    /// </summary>
    [GameSave]
    protected bool objectiveBeenCompleted = false;

    /// <summary>
    /// Set by the FinishDisplaying coroutine; once it is true, FinishDisplaying does nothing.
    /// </summary>
    [GameSave]
    protected bool displayedOnce;

    /// <summary>
    /// These two saved flags stop LoadObjective from re-raising events that were raised before the
    /// save; OnPostLoad adds the listeners that set them.
    /// </summary>
    [GameSave]
    protected bool calledOnDisplayedEvent;

    [GameSave]
    protected bool calledOnRevealEvent;

    public UnityEvent OnFinishedDisplaying
    {
        get { return onDisplayed; }
    }
    #endregion

    protected override void Awake()
    {
        base.Awake();

        // Each Awake empties the shared static list and each Start adds its own objective back, so
        // the list holds only objectives whose Start ran after the most recent Awake of any
        // Objective.
        objectives.Clear();

        // The search starts at the parent transform, so this objective never finds itself; a
        // root-level objective has no parent, and transform.parent.gameObject would then throw.
        parentObjective = transform.parent.gameObject.GetComponentInParent<Objective>(true);

        // revealed records that onReveal fired in this session; OnPostLoad uses it to skip loading
        // a second time.
        onReveal.AddListener(() =>
        {
            revealed = true;
        });
    }

    protected override void Start()
    {
        base.Start();
        objectives.Add(this);
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        // Paired with the removal in OnDisable, so a disabled objective receives no localisation
        // callbacks.
        LocaliseUtil.AddOnLocaliseEvent(OnLocalise);
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        LocaliseUtil.RemoveOnLocaliseEvent(OnLocalise);
    }

    private void OnLocalise()
    {
        // A language change alters FinalUIText and FinalHintText, so listeners are asked to
        // redraw.
        OnUIUpdate.Invoke();
    }

    public override void OnPostLoad()
    {
        base.OnPostLoad();

        // These listeners are added only after loading, so the called flags record events raised
        // from then on and are kept by the next save.
        onReveal.AddListener(() =>
        {
            calledOnRevealEvent = true;
        });

        onDisplayed.AddListener(() =>
        {
            calledOnDisplayedEvent = true;
        });

        //Here i am checking if theres a current status because an objective that is currently visable needs to bring up the UI on load
        if (currentStatus != ObjectiveStatus.Hidden)
        {
            //This checks to see if its a sub objective as this should be the only one loaded in if the parent is hidden
            //the revealed bool checks to see if the OnReveal has been set because if it has the UI will have been loaded on load 
            if (!IsSubObjective && !revealed)
            {
                LoadObjective();
            }
        }
    }

    public void LoadObjective()
    {
        //Check that game save hasnt rembered ever calling any events or we wont see the UI
        if (!calledOnRevealEvent)
        {
            onReveal.Invoke();
        }

        //Loads Objective
        ObjectiveText.Instance.DisplayObjective(this, false);

        if (!calledOnDisplayedEvent)
        {
            onDisplayed.Invoke();
        }

        // Only a top-level objective walks its direct children and loads each visible one whose ui
        // is still null; a child is a sub-objective, so its own LoadObjective does not recurse
        // further.
        if (!IsSubObjective)
        {
            foreach (Transform child in transform)
            {
                Objective obj = child.gameObject.GetComponent<Objective>();

                if (obj != null)
                {
                    if (obj.CurrentStatus != ObjectiveStatus.Hidden && obj.ui == null)
                    {
                        obj.LoadObjective();
                    }
                }
            }
        }

        if (ui != null)
        {
            //if theres a completed bool and the thigs come up as complete already fade the UI out
            //This is to account for the scenario that the game was saved after the objective was already finished
            if (CurrentStatus == ObjectiveStatus.Completed && fadeUIWhenCompleted)
            {
                ui.gameObject.SetActive(false);

                if (manager != null && !IsSubObjective)
                {
                    manager.gameObject.SetActive(false);
                }
            }
            //as above but for when its failed....
            if (CurrentStatus == ObjectiveStatus.Failed && fadeUIWhenFailed)
            {
                ui.gameObject.SetActive(false);

                if (manager != null && !IsSubObjective)
                {
                    manager.gameObject.SetActive(false);
                }
            }
        }

        // Ends with OnUpdate so that listeners redraw the restored status.
        OnUpdate();
    }

    /// <summary>
    /// Runs only while the objective is active, a flag that Reveal sets and Fail clears.
    /// </summary>
    [AdvancedInspector.Inspect(AdvancedInspector.InspectorLevel.Debug)]
    public void Complete()
    {
        if (IsObjectiveActive)
        {
            currentStatus = ObjectiveStatus.Completed;
            onComplete.Invoke();

            objectiveBeenCompleted = true;

            // GetComponentsInChildren includes this object, but its status is already Completed,
            // so only descendants that are Revealed and Optional are failed; for example, a
            // revealed optional child becomes Failed and raises its onFail.
            Objective[] optionalObjective = gameObject.GetComponentsInChildren<Objective>();

            foreach (Objective obj in optionalObjective)
            {
                if (obj.currentStatus == ObjectiveStatus.Revealed && obj.currentStatus != ObjectiveStatus.Completed && obj.objectivePriority == ObjectiveType.Optional)
                    obj.Fail();
            }

            OnUpdate();
        }
    }

    /// <summary>
    /// Only a Revealed objective can fail; clearing objectiveActive then blocks a later Complete.
    /// </summary>
    [AdvancedInspector.Inspect(AdvancedInspector.InspectorLevel.Debug)]
    public void Fail()
    {
        if (currentStatus == ObjectiveStatus.Revealed)
        {
            currentStatus = ObjectiveStatus.Failed;
            onFail.Invoke();
            objectiveActive = false;
            OnUpdate();
        }
    }

    /// <summary>
    /// Needs Hidden status and no earlier completion, so an objective that was completed and later
    /// hidden cannot be revealed again; DisplayObjective is called while the status is still Hidden
    /// and before onReveal fires.
    /// </summary>
    [AdvancedInspector.Inspect(AdvancedInspector.InspectorLevel.Debug)]
    public void Reveal()
    {
        if (currentStatus == ObjectiveStatus.Hidden && !objectiveBeenCompleted)
        {
            ObjectiveText.Instance.DisplayObjective(this, true);
            currentStatus = ObjectiveStatus.Revealed;
            onReveal.Invoke();
            showInUI = true;
            objectiveActive = true;
            OnUpdate();
        }
    }

    /// <summary>
    /// Any status other than Hidden returns to Hidden, including Completed and Failed;
    /// objectiveActive is left unchanged.
    /// </summary>
    [AdvancedInspector.Inspect(AdvancedInspector.InspectorLevel.Debug)]
    public void Hide()
    {
        if (currentStatus != ObjectiveStatus.Hidden)
        {
            currentStatus = ObjectiveStatus.Hidden;
            if (onHide != null)
                onHide.Invoke();
            showInUI = false;
            OnUpdate();
        }
    }

    /// <summary>
    /// Ignored once displayedOnce is set, or unless the status is Revealed; otherwise a coroutine
    /// waits before marking the objective as displayed.
    /// </summary>
    [AdvancedInspector.Inspect(AdvancedInspector.InspectorLevel.Debug)]
    public void FinishDisplaying()
    {
        if(!displayedOnce && currentStatus == ObjectiveStatus.Revealed)
            StartCoroutine(WaitForObjectiveDisplayUpdate());
    }

    IEnumerator WaitForObjectiveDisplayUpdate()
    {
        // Polls once per frame until the objectives manager clears updatingObjectives, so
        // displayedOnce is set only after the current update pass ends.
        while (ObjectivesManager.Instance.updatingObjectives)
        {
            yield return null;
        }

        displayedOnce = true;

        if (!calledOnDisplayedEvent)
        {
            onDisplayed.Invoke();
        }
    }

    /// <summary>
    /// This is called when the objective is loaded or updated.
    /// </summary>
    public void OnUpdate()
    {
        // A hidden objective raises no UI update.
        if (currentStatus != ObjectiveStatus.Hidden)
            onUIUpdate.Invoke();
    }

    /// <summary>
    /// This method is called when the UI object thinks an achievement has been completed and we want to save it!
    /// </summary>
    public void SaveAPIKey()
    {
        // Writes IsCompleted rather than the current status: a failed objective reports false, and
        // a completed objective that was later hidden still reports true.
        if (statAPIKey != string.Empty)
        {
            Achievements.Instance.UpdateBoolStat(statAPIKey, IsCompleted);
        }
    }

    /// <summary>
    /// Referenced by name in the Inspect attribute on currentStatus.
    /// </summary>
    private bool IsPlaying()
    {
        return Application.isPlaying;
    }

    public string ObjectiveUIText
    {
        get { return objectiveUIText; }
        // Setting the term also pushes the recomputed FinalUIText into the manager's main text
        // when both manager and mainUI exist.
        set 
        { 
            objectiveUIText = value;
            if (manager && manager.mainUI)
            {
                manager.mainUI.MainText.text = FinalUIText;
            }
        }
    }

    /// <summary>
    /// Set once in Awake, and null for a top-level objective.
    /// </summary>
    private Objective parentObjective;

    /// <summary>
    /// Localisation term for the prefix added to the text of an optional sub-objective.
    /// </summary>
    private string optionalObjectivePrex = "ui/objectives/general/optional";
    /// <summary>
    /// Caches that every read of FinalUIText overwrites.
    /// </summary>
    private string localisedUIText;
    private string localisedOptionalText;

    public bool IsObjectiveActive
    {
        get { return objectiveActive; }
    }

    public bool IsSubObjective
    {
        get { return ParentObjective != null; }
    }

    public static List<Objective> objectives = new List<Objective>();

    /// <summary>
    /// Carries no GameSave attribute, unlike calledOnRevealEvent, so it reflects reveals from the
    /// current session only.
    /// </summary>
    private bool revealed;

    public bool FadeWhenCompleted
    {
        get { return fadeUIWhenCompleted; }
    }

    public bool FadeWhenFailed
    {
        get { return fadeUIWhenFailed; }
    }

    public bool ShowCheckbox
    {
        get { return showCheckbox; }
    }

    public Objective ParentObjective
    {
        get { return parentObjective; }
    }

    public bool IsFinishedDisplaying
    {
        get { return displayedOnce; }
    }

    public bool CalledOnDisplayedEvent
    {
        get { return calledOnDisplayedEvent; }
    }

    /// <summary>
    /// Counts a finished objective as hidden when its fade flag is set, which matches the cases in
    /// which LoadObjective deactivates ui.
    /// </summary>
    public bool IsHidden
    {
        get
        {
            if (CurrentStatus == ObjectiveStatus.Hidden)
                return true;
            
            if (CurrentStatus == ObjectiveStatus.Completed && fadeUIWhenCompleted)
                return true;
            
            if (CurrentStatus == ObjectiveStatus.Failed && fadeUIWhenFailed)
                return true;

            return false;
        }
    }

    public int ObjectiveUIIndex
    {
        get { return objectiveUIIndex; }
    }

    public bool IsCompleted
    {
        get { return objectiveBeenCompleted; }
    }
}
