/*
 * Applies a timed list of text alterations to one objective while its status is Revealed. Elapsed
 * time grows only during Revealed frames. When it passes the queued alteration's alterationTime,
 * that alteration is marked triggered and applied, and the next one is queued, so alterations fire
 * in list order with at most one per frame. Each one either appends a hint line to the remembered
 * original text, replaces the displayed main text, or shows a hint in the panel found through
 * ObjectiveText.Instance.objectiveToUpdate.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ObjectiveUpdater : MonoBehaviour
{
    public Objective objectiveToUpdate;
    [Tooltip("How often (in seconds) should the objective update")]
    public int updateTimer = 60;
    [Tooltip("What text should be added to the objective after each update")]
    public List<ObjectiveAlteration> objectiveAlterations = new List<ObjectiveAlteration>();
    string originalText = string.Empty;
    /// <summary>
    /// Never reset between alterations, so each alterationTime counts from the first Revealed
    /// frame. Times 10 and 30 fire at 10 and 30 seconds of revealed time.
    /// </summary>
    float currentTimeValue = 0;
    int index = 0;

    ObjectiveAlteration queuedAlteration;

    void Start()
    {
        if (objectiveToUpdate != null)
        {
            // Captured once. Appended hints are always built on this base.
            originalText = objectiveToUpdate.ObjectiveUIText;
        }
        if (objectiveAlterations.Count > 0)
        {
            queuedAlteration = objectiveAlterations[0];
        }
    }

    void Update()
    {
        if (enabled && objectiveToUpdate != null &&
            objectiveToUpdate.CurrentStatus == ObjectiveStatus.Revealed)
        {
            currentTimeValue += Time.deltaTime;
            if (queuedAlteration != null &&
                !queuedAlteration.Triggered &&
                currentTimeValue > queuedAlteration.alterationTime)
            {
                // Marked before applying, so the same alteration cannot fire again if it is queued
                // again.
                queuedAlteration.Triggered = true;

                objectiveToUpdate.OnUpdate();
                UpdateObjectiveText();
                GetNextAlteration();
            }
        }
    }

    void UpdateObjectiveText()
    {
        string alteration = string.Empty;

        // The flags are checked in order append, overwrite, hint, and the first one set wins.
        // Because appending starts from originalText, a second appended hint replaces the first
        // rather than stacking. "Find key" plus "upstairs" becomes "Find key\n [Hint]: upstairs".
        if (queuedAlteration.addTextToOrginal)
        {
            alteration = originalText + "\n [Hint]: " + queuedAlteration.textToAdd;
            objectiveToUpdate.ObjectiveUIText = alteration;
            objectiveToUpdate.OnUpdate();

            return;
        }

        if (queuedAlteration.overwriteOriginalText)
        {
            alteration = queuedAlteration.textToAdd;
            // Overwriting also replaces originalText, so later append alterations build on the new
            // text. It sets the panel's TMP text directly, not ObjectiveUIText.
            originalText = alteration;
            UpdateText(alteration);

            return;
        }

        if (queuedAlteration.objectiveHint)
        {
            alteration = "- " + queuedAlteration.textToAdd;

            if (ObjectiveText.Instance.objectiveToUpdate != null)
            {
                var uiMgr = ObjectiveText.Instance.objectiveToUpdate.GetComponentInParent<ObjectiveObjectManager>();

                if (uiMgr != null && uiMgr.mainUI.HintUI.HintText != null && uiMgr.hintObject != null)
                {
                    uiMgr.hintObject.SetActive(true);
                    uiMgr.mainUI.HintUI.HintText = alteration;
                    // Forces a canvas rebuild now so the new hint is laid out, then waits three
                    // frames without doing anything further.
                    StartCoroutine(UpdateCanvasData());
                }
            }
        }
    }

    IEnumerator UpdateCanvasData()
    {
        Canvas.ForceUpdateCanvases();
        yield return 0;
        yield return 0;
        yield return 0;
    }

    void UpdateText(string _text)
    {
        ObjectiveObjectManager uiMgr = null;

        if (ObjectiveText.Instance == null)
        {
            return;
        }

        if (ObjectiveText.Instance.objectiveToUpdate == null)
        {
            return;
        }

        uiMgr = ObjectiveText.Instance.objectiveToUpdate.GetComponentInParent<ObjectiveObjectManager>();

        if (uiMgr != null)
        {
            uiMgr.mainUI.MainText.text = _text;
        }
    }

    void GetNextAlteration()
    {
        index++;
        if (index < objectiveAlterations.Count)
        {
            queuedAlteration = objectiveAlterations[index];
        }
        else
        {
            // Once the list is exhausted, the null queue stops Update from applying anything more.
            queuedAlteration = null;
        }
    }

    public void ResetToOriginalText()
    {
        if (objectiveToUpdate != null)
        {
            // Restores ObjectiveUIText only. Main text written through UpdateText is left as it
            // is.
            objectiveToUpdate.ObjectiveUIText = originalText;
        }
    }
}
