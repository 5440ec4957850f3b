/*
 * Plays the Animation component's default clip once a set delay has passed, counting scaled frame
 * time in a coroutine that Start launches.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class DelayAnimation : MonoBehaviour {

    Animation delayedAnim;

    public float timeToWait = 0;

    // Use this for initialization
    void Start () {
        delayedAnim = GetComponent<Animation>();
        StartCoroutine(Wait(timeToWait));
	}

    IEnumerator Wait(float _waitTime)
    {
        float timerStart = 0;
        // With timeToWait of zero or less the loop is skipped, and the clip starts in the same
        // frame the coroutine begins.
        while (timerStart < _waitTime)
        {
            timerStart += Time.deltaTime;
            yield return null;
        }

        StartAnimation();
    }

    void StartAnimation()
    {
        // Nothing plays if the object has no Animation component or that component has no clip.
        if(delayedAnim != null && delayedAnim.clip != null)
        {
            delayedAnim.Play();
        }
    }
}
