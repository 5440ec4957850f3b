/*
 * Drives one objective panel's UI by relaying an objective's lifecycle events (reveal, finished
 * displaying, success, fail, hide, UI update) into its own ObjectiveUnityEvents, which ObjectiveUI
 * rows and other listeners subscribe to. Init must run after mainUI.connectedObjective is set. It
 * wires every Objective under that objective, refreshes once, and marks the panel initialised. A
 * panel still uninitialised when the game-start callback fires destroys itself. Showing or hiding
 * the main objective toggles the whole panel, and the optional-objectives header follows the main
 * text object's active state.
 */
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;

using TMPro;

using Solnelix;
using Solnelix.Utils;

public class ObjectiveObjectManager : MonoBehaviour
{
    public ObjectiveUI mainUI;
    public GameObject mainObjectiveTextObject;
    public GameObject subObjectiveTemplate;
    public Animation SpawnAnimation { get { return spawnAnimation; } }
    public TextMeshProUGUI spawnTextTMP;
    public GameObject hintObject;
    public Transform subObjectiveParent;

    [SerializeField]
    GameObject optionalObjHeader;
    public GameObject OptionalObjHeader { get { return optionalObjHeader; } }
    public ObjectiveUnityEvent onReveal;
    public ObjectiveUnityEvent onDisplayed;
    public ObjectiveUnityEvent onComplete;
    public ObjectiveUnityEvent onFail;
    public ObjectiveUnityEvent onUIUpdate;
    public ObjectiveUnityEvent onHide;
    bool initialised = false;
    Animation spawnAnimation;

    private void Awake()
    {
        // Runs DestroySavedOOM on each onGameStartEvery callback, so a panel created without going
        // through Init does not outlive a game start.
        InitialisationManager.Instance.onGameStartEvery += DestroySavedOOM;
    }

    void DestroySavedOOM()
    {
        // initialised becomes true only on the last line of Init, so a panel whose Init never
        // finished is destroyed here.
        if (!initialised)
        {
            Destroy(gameObject);
        }
    }

    public void Init()
    {
        // Passing true includes inactive children, so hidden sub-objectives are wired too.
        // GetComponentsInChildren also returns the connected objective's own component.
        List<Objective> objectives = new List<Objective>(mainUI.connectedObjective.GetComponentsInChildren<Objective>(true));

        // foreach gives each iteration its own _objective variable, so every lambda below calls
        // back with its own objective rather than the last one.
        foreach (Objective _objective in objectives)
        {
            // These refresh listeners are added before the specific handlers further down, so each
            // state change refreshes the UI and the optional header, then raises the matching
            // manager event.
            _objective.OnObjectiveReveal.AddListener(() =>
            {
                OnUIUpdate(_objective);
            });
            _objective.OnObjectiveHide.AddListener(() =>
            {
                OnUIUpdate(_objective);
            });
            _objective.OnObjectiveFail.AddListener(() =>
            {
                OnUIUpdate(_objective);
            });
            _objective.OnObjectiveSuccess.AddListener(() =>
            {
                OnUIUpdate(_objective);
            });
            _objective.OnFinishedDisplaying.AddListener(() =>
            {
                OnUIUpdate(_objective);
            });
            _objective.OnUIUpdate.AddListener(() =>
            {
                OnUIUpdate(_objective);
            });

            _objective.OnObjectiveReveal.AddListener(() =>
            {
                OnReveal(_objective);
            });
            _objective.OnObjectiveSuccess.AddListener(() =>
            {
                OnSuccess(_objective);
            });
            _objective.OnObjectiveFail.AddListener(() =>
            {
                OnFail(_objective);
            });
            _objective.OnObjectiveHide.AddListener(() =>
            {
                OnHide(_objective);
            });
            _objective.OnFinishedDisplaying.AddListener(() =>
            {
                OnDisplayed(_objective);
            });
        }

        // The list is the snapshot taken above. Exists relies on Unity's object-to-bool
        // conversion, so the container is hidden on any hide once no listed objective has a live
        // ParentObjective.
        onHide.AddListener((Objective y) =>
        {
            // If our subobjs don't exist anymore, remove this
            if (!objectives.Exists(x => x.ParentObjective))
            {
                subObjectiveParent.gameObject.SetActive(false);
            }
        });

        // Initial refresh so rows and the header reflect the objective's current state before any
        // event fires.
        OnUIUpdate(mainUI.connectedObjective);
        // SpawnAnimation stays null until this line runs, which ObjectiveUI.UpdateHint and
        // ObjectiveText.DoObjectiveAnimation both check.
        spawnAnimation = spawnTextTMP.GetComponent<Animation>();
        initialised = true;
    }

    void OnUIUpdate(Objective _objective)
    {
        onUIUpdate.Invoke(_objective);
        UpdateOptionalObjectivesHeader(_objective);
    }

    void OnReveal(Objective _objective)
    {
        onReveal.Invoke(_objective);
    }

    void OnDisplayed(Objective _objective)
    {
        onDisplayed.Invoke(_objective);
        if (_objective.ui != null)
        {
            // A row whose objective has an empty FinalUIText is kept inactive, e.g. FinalUIText ""
            // leaves the row hidden.
            _objective.ui.gameObject.SetActive(_objective.FinalUIText != string.Empty);
        }
        UpdateOptionalObjectivesHeader(_objective);

        // The panel itself is shown only when its own main objective finishes displaying, not when
        // a sub-objective does.
        if (_objective == mainUI.connectedObjective)
        {
            gameObject.SetActive(true);
        }
    }

    void OnSuccess(Objective _objective)
    {
        onComplete.Invoke(_objective);
    }
    void OnFail(Objective _objective)
    {
        onFail.Invoke(_objective);
    }
    void OnHide(Objective _objective)
    {
        // Subscribers, including the container check set up in Init, run before the panel or row
        // is deactivated.
        onHide.Invoke(_objective);
        if (_objective == mainUI.connectedObjective)
        {
            gameObject.SetActive(false);
        }
        if (_objective.ui != null)
        {
            _objective.ui.gameObject.SetActive(false);
        }
    }

    public void RemoveHint()
    {
        if (hintObject != null)
        {
            hintObject.SetActive(false);
        }
    }

    void UpdateOptionalObjectivesHeader(Objective _objective)
    {
        // Only top-level optional objectives that have finished displaying change the header. It
        // mirrors mainObjectiveTextObject.activeSelf, so an active main text shows the header.
        if (_objective == null || !_objective.IsFinishedDisplaying)
        {
            return;
        }

        if (_objective.objectivePriority == ObjectiveType.Optional &&
            _objective.ParentObjective == null)
        {
            OptionalObjHeader.SetActive(mainObjectiveTextObject.activeSelf);
        }
    }
}
