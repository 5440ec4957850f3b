/*
 * Puts the lift at its top position in Awake. CallLift starts a coroutine that waits one frame,
 * then waits until the PA message list is empty. It queues the assigned cutscene unless it is
 * already queued, waits while any cutscene plays, and then deactivates the path obstructions.
 */
using UnityEngine;
using System.Collections;

public class LiftControl : MonoBehaviour
{
    public Transform lift;
    public Transform liftTop;
    public GameObject pathObstructions;
    public Cutscene cutscene;
    public float liftSpeed = 5.5f;

    void Awake()
    {
        lift.position = liftTop.position;
    }

    private IEnumerator DoCutscene()
    {
        yield return null;

        while (Announcements.Instance.PAMessageList.Count > 0)
            yield return null;

        if (CutsceneManager.Instance.AlreadyInQueue(cutscene))
            yield break;
        if (cutscene != null) CutsceneManager.Instance.QueueCutscene(cutscene);
        while (CutsceneManager.Instance.CutscenePlaying)
            yield return null;

        if (pathObstructions != null) pathObstructions.SetActive(false);
    }

    public void CallLift()
    {
        StartCoroutine(DoCutscene());
    }
}
