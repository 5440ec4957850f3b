/*
 * Base class for scene actions. Callers invoke DoAction, which runs OnAction at once or after a
 * coroutine has counted delay seconds in scaled or unscaled time. The progress and the started
 * flag are saved, and OnPostLoad restarts an unfinished delay through InitialisationManager's
 * onGameStartEvery so that it resumes from the saved progress.
 */
using System.Collections;
using UnityEngine;

public class GameAction : GameBehaviour {
    public float delay;
    public bool useRealTime;

    [GameSave]
    protected float delayProgress;
    [GameSave]
    protected bool delayStarted;

    public override void OnPostLoad() {
        base.OnPostLoad();
        if (delayStarted) {
            InitialisationManager.Instance.onGameStartEvery += DelayedAction;
        }
    }

    public virtual void DoAction() {
        if (delay > 0) {
            // A DoAction during a running delay is ignored, not queued.
            if (!delayStarted) {
                DelayedAction();
            }
        }
        else {
            OnAction();
        }
    }

    void DelayedAction() {
        delayStarted = true;
        StartCoroutine(DelayedActionCo());
    }

    IEnumerator DelayedActionCo() {
        // delayProgress is reset once the delay has run, so a second DoAction waits the whole
        // delay again.
        while (delayProgress < delay) {
            if (useRealTime) {
                delayProgress += Time.unscaledDeltaTime;
            }
            else {
                delayProgress += Time.deltaTime;
            }
            yield return null;
        }
        delayStarted = false;
        delayProgress = 0f;
        OnAction();
    }

    protected virtual void OnAction() {
    }

}
