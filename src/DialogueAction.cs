/*
 * Plays a named conversation with a list of entities through DialogueSystem and keeps saved flags
 * for whether it has started and finished. OnAction starts the dialogue only when every entity is
 * alive, and hands the returned DialoguePool a reference back to this action. StartDialogueTests
 * then runs two per-frame coroutines on a pool. One raises onDialogueBegin when playback starts
 * and onDialogueFinish when the pool goes inactive. The other calls Interrupt when the pool or any
 * actor unit is interrupted. After a load, an unfinished dialogue registers in the system's active
 * list and listens for entity deaths, and the death of a participant interrupts it and switches
 * off its child triggers.
 */
using System.Collections;
using System.Collections.Generic;
using AdvancedInspector;
using UnityEngine;

[AdvancedInspector(useGeneratedGroupEditor = true, useGeneratedEditor = false)]
[AddComponentMenu("Actions/Dialogue")]
public class DialogueAction : GameAction {
    /// <summary>
    /// AllActorsAlive and IsInterrupted read each element without a null check, while OnPostLoad
    /// only logs null slots.
    /// </summary>
    [Inspect(10)]
    [Tooltip("The entities that will participate in the dialogue.")]
    [SerializeField]
    private List<Entity> entities;

    /// <summary>
    /// Comes from DialogueSystem.StartDialogue or from StartDialogueTests; it stays null until one
    /// of those runs and is checked before each use here.
    /// </summary>
    protected DialoguePool dialoguePool;
    /// <summary>
    /// Set by WaitForFinish the first frame the pool reports IsPlaying; it is saved so OnPostLoad
    /// can run a dialogue again that was in progress.
    /// </summary>
    [GameSave]
    protected bool dialogueStarted;
    /// <summary>
    /// Set once the pool stops being active; it is saved, and OnPostLoad returns early when it is
    /// true.
    /// </summary>
    [GameSave]
    protected bool dialogueFinished;
    /// <summary>
    /// Lets the body of Interrupt run at most once per instance; nothing resets it.
    /// </summary>
    private bool beenInterrupted = false;

    /// <summary>
    /// Raised by WaitForFinish after dialogueFinished is set; OnPostLoad adds RemoveEvents to it.
    /// </summary>
    [HideInInspector]
    public OnDialogueFinish onDialogueFinish;

    public delegate void OnDialogueBegin();

    /// <summary>
    /// Raised once, in the frame WaitForFinish first sees the pool playing.
    /// </summary>
    [HideInInspector]
    public OnDialogueBegin onDialogueBegin;


    public delegate void OnDialogueFinish();

    [Inspect(10)]
    [Tooltip("The title of the conversation to play.")]
    [SerializeField]
    private string dialogueTitle = string.Empty;

    [Inspect(10)]
    [Tooltip("Should this dialogue begin to play when the cutscene begins?")]
    [SerializeField]
    private bool startWithCutscene = true;


    /// <summary>
    /// Also exposed as an inspector button. Nothing starts when any entity is dead, and nothing
    /// more is set if StartDialogue returns null.
    /// </summary>
    [Inspect(20)]
    void PlayDialogue() {
        if (AllActorsAlive()) {
            dialoguePool = DialogueSystem.Instance.StartDialogue(dialogueTitle, entities);
            if (dialoguePool != null) {
                dialoguePool.DA = this;
            }
        }
    }

    public override void OnPostLoad() {
        base.OnPostLoad();
        if (DialogueFinished) {
            return;
        }
        // Registering here lets the Interrupt of other DialogueActions treat these entities as
        // busy.
        DialogueSystem.Instance.activeLevelDialogues.Add(this);
        if (!DialogueFinished) {
            //dodgy missing entity check
            for (int i=0; i<entities.Count; i++) {
                // A null slot is only logged, and the loop goes on to the next entity.
                if (entities[i]==null) {
                    Debug.LogError("Dialogue Action \"" + name+"\" is missing an actor", gameObject);
                }
                else if (entities[i].Unit !=null && entities[i].IsAlive) {
                    // Only living entities that have a unit are marked as actors.
                    entities[i].Unit.IsAnActor = true;
                }
            }
            if (DialogueStarted) {
                // A dialogue saved mid-play is run again through DoAction, so any delay from
                // GameAction applies again.
                DoAction();
            }
        }
        // The death handler is attached only when the dialogue had not already finished. RemoveEvents
        // only runs through onDialogueFinish or Interrupt.
        GlobalEventsManager.Instance.onEntityDeath += OnActorDeath;
        //removes events
        onDialogueFinish += RemoveEvents;
    }

    /// <summary>
    /// Undoes the registration made in OnPostLoad; it is reached from Interrupt and through
    /// onDialogueFinish.
    /// </summary>
    void RemoveEvents() {
        GlobalEventsManager.Instance.onEntityDeath -= OnActorDeath;
        DialogueSystem.Instance.activeLevelDialogues.Remove(this);
    }

    protected override void OnAction() {
        PlayDialogue();
    }

    public void SetNewDialogueTitle(string _title) {
        dialogueTitle = _title;
    }

    public void Interrupt() {
        // This flag is reset for each actor, so only actors busy elsewhere get IsInterrupted set
        // to false.
        bool safeToChangeState = true;
        if (!beenInterrupted) {
            for (int a = 0; a < entities.Count; a++) {
                if (entities[a].Unit != null) {
                    safeToChangeState = true;
                    //checks if actor is currently participating in other conversations
                    //if so, they should not be interrupted
                    foreach (Cutscene scene in CutsceneManager.Instance.AllLevelCutscenes) {
                        if (scene.HasActor(entities[a]) && !scene.SceneComplete) {
                            safeToChangeState = false;
                            break;
                        }
                    }
                    //checks if actor is currently participating in other dialogue actions
                    foreach (DialogueAction da in DialogueSystem.Instance.activeLevelDialogues) {
                        // The active list holds this action too when OnPostLoad registered it, so
                        // it is skipped here.
                        if (da != this) {
                            if (da.entities.Contains(entities[a])) {
                                safeToChangeState = false;
                                break;
                            }
                        }
                    }
                    // For example, an actor in an incomplete cutscene gets false, and an actor
                    // found in no other scene or dialogue gets true.
                    entities[a].Unit.IsInterrupted = safeToChangeState;
                }
            }
            if (dialoguePool != null) {
                dialoguePool.Interrupt();
            }
            // Once this is set, later calls from InterruptionTest or OnActorDeath return without
            // doing anything.
            beenInterrupted = true;
            RemoveEvents();
        }
    }

    /// <summary>
    /// Both coroutines run on this component, so they stop if its GameObject is deactivated or it
    /// is destroyed.
    /// </summary>
    public void StartDialogueTests(DialoguePool _pool) {
        dialoguePool = _pool;
        if (dialoguePool != null) {
            StartCoroutine(InterruptionTest(dialoguePool));
            StartCoroutine(WaitForFinish(dialoguePool));
        }
    }

    /// <summary>
    /// Polls once per frame. It ends without calling Interrupt when the dialogue is finished, the
    /// pool is null or the pool already reports itself interrupted. Otherwise it calls Interrupt in
    /// the first frame IsInterrupted turns true.
    /// </summary>
    IEnumerator InterruptionTest(DialoguePool _messagePool) {
        while (!dialogueFinished && _messagePool!=null && !_messagePool.IsInterrupted) {
            if (IsInterrupted) {
                Interrupt();
                break;
            }
            yield return null;
        }
    }

    /// <summary>
    /// The loop ends once the pool stops reporting IsActive, whatever the cause, and the dialogue
    /// then counts as finished.
    /// </summary>
    IEnumerator WaitForFinish(DialoguePool _messagePool) {
        while (_messagePool != null && _messagePool.IsActive) {
            // The dialogueStarted check makes onDialogueBegin fire only once, and not at all after
            // a load that restored the flag as true.
            if (_messagePool.IsPlaying && dialogueStarted == false) {
                if (onDialogueBegin != null) {
                    onDialogueBegin();
                }
                dialogueStarted = true;
            }
            yield return null;
        }
        dialogueFinished = true;
        if (onDialogueFinish != null) {
            onDialogueFinish();
        }
    }

    public DialoguePool DialoguePool {
        get {
            return dialoguePool;
        }
    }

    /// <summary>
    /// True when the pool is interrupted or any participant's unit is flagged; entities without a
    /// unit are skipped.
    /// </summary>
    public bool IsInterrupted {
        get {
            if (dialoguePool != null && dialoguePool.IsInterrupted) {
                return true;
            }
            for (int a = 0; a < entities.Count; a++) {
                if (entities[a].Unit != null) {
                    if (entities[a].Unit.IsInterrupted) {
                        return true;
                    }
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Subscribed in OnPostLoad; it reacts only to the deaths of listed entities.
    /// </summary>
    void OnActorDeath(Entity _ent) {
        if (_ent != null && entities.Contains(_ent)) {
            Interrupt();
            CancelDialogueTriggers();
        }
    }

    void CancelDialogueTriggers() {
        // The true argument includes inactive children. Each trigger's GameObject is deactivated
        // and its component disabled.
        Trigger[] triggers = GetComponentsInChildren<Trigger>(true);
        if (triggers.Length > 0) {
            foreach (Trigger t in triggers) {
                if (t != null) {
                    t.gameObject.SetActive(false);
                    t.enabled = false;
                }
            }
        }
    }

    public bool StartWithCutscene {
        get {
            return startWithCutscene;
        }
    }

    /// <summary>
    /// An empty list counts as all alive.
    /// </summary>
    bool AllActorsAlive() {
        foreach (Entity e in entities) {
            if (!e.IsAlive) {
                return false;
            }
        }
        return true;
    }

    public bool DialogueStarted {
        get {
            return dialogueStarted;
        }
    }

    public bool DialogueFinished {
        get {
            return dialogueFinished;
        }
    }
}
