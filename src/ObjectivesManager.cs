/*
 * Holds the most recently awoken ObjectivesManager as a static instance and provides the coroutine
 * that finishes a panel's spawn. It waits for the spawn animation to stop and marks the objective
 * finished displaying. A frame later it moves the panel under ObjectiveText, restores its scale,
 * shows the main row only if the objective has text, re-sorts the panels, and refreshes the UI.
 */
using System.Collections;
using System.Collections.Generic;

using UnityEngine;

using Solnelix;

public class ObjectivesManager : MonoBehaviour
{
    static ObjectivesManager objectiveManager;

    public static ObjectivesManager Instance { get { return objectiveManager; } }

    public bool updatingObjectives;

    void Awake()
    {
        objectiveManager = this;
        updatingObjectives = false;
    }

    public IEnumerator ObjectiveAnimationEnd(Objective _objective, Animation _animation, RectTransform _rect)
    {
        while (_animation.isPlaying)
        {
            yield return null;
        }
        var OOM = _rect.GetComponent<ObjectiveObjectManager>();
        // True only while FinishDisplaying runs, so code reached from it can tell it is inside
        // this step.
        updatingObjectives = true;
        _objective.FinishDisplaying();
        updatingObjectives = false;

        // One-frame wait before reparenting, and the animation is checked again in case something
        // restarted it.
        yield return null;
        if (!_animation.isPlaying && OOM != null && ObjectiveText.Instance != null)
        {
            _rect.transform.SetParent(ObjectiveText.Instance.transform);
            OOM.gameObject.transform.localScale = Vector3.one;
            OOM.mainUI.gameObject.SetActive(_objective.FinalUIText != string.Empty);

            ObjectiveText.Instance.SortChildren();
            OOM.onUIUpdate.Invoke(_objective);
        }
    }
}
