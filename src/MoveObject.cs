/*
 * Moves its GameObject between the positions in movePositions, either instantly or by per-frame
 * interpolation run in coroutines. currentTransform records which list entry the object last
 * arrived at, and CurrentIndex finds that entry's index again by matching GameObjects. Every
 * "next" step is computed from that index and wraps from the last entry back to index 0. Start
 * places the object on entry 0, which gives later calls a current index to work from.
 */
using System;
using System.Collections.Generic;

using UnityEngine.SceneManagement;
using System.Collections;
using UnityEngine.AI;
using Solnelix;
using UnityEngine;

using System.Linq;
using UnityEngine.UI;



using AdvancedInspector;
using TMPro;

public class MoveObject : MonoBehaviour
{
    public List<Transform> movePositions;

    [GameSave]
    private Transform currentTransform;


    /// <summary>
    /// Returns -1 when currentTransform matches no entry; the match compares GameObjects, not
    /// positions, so two entries at the same spot stay distinct.
    /// </summary>
    private int CurrentIndex
    {
        get
        { 
            return movePositions.FindIndex(x => x.gameObject == currentTransform.gameObject); // find where the current transform and current place are the same in the move positions list
        }
    }

    private void Start()
    {
        if(movePositions != null && movePositions.Count > 0 && movePositions[0] != null) // ensure the list is not empty
        {
            currentTransform = movePositions[0]; // teleport to the first in the list by default
            TeleportToIndex(0);
        }
    }

    private void Update()
    {
        
    }

    /// <summary>
    /// Moves and updates currentTransform, so repeated calls advance through the list.
    /// </summary>
    public void TeleportToNextPosition() // teleport to the next point in the list (ordered)
    {
        Transform t = GetNextTransform();
        if(t != null)
        {
            gameObject.transform.position = t.position;
            currentTransform = t;
        }
    }

    /// <summary>
    /// Indices at or past Count are logged as errors and leave the object and currentTransform
    /// unchanged.
    /// </summary>
    public void TeleportToIndex(int _index)
    {
        Transform t = null;
        if(_index < movePositions.Count)
        {
            t = movePositions[_index];
            gameObject.transform.position = t.position;
            currentTransform = t;
        }
        else
        {
            Debug.LogError(this.gameObject.name + " attempted to teleport to an invalid index");
        }
    }

    public void LerpToNextPosition(float _timeToReach)
    {
        Transform t = GetNextTransform();
        if(t != null)
        StartCoroutine(LerpToPosition(_timeToReach, t));
    }

    public void LerpToPositionDirect(int _targetIndex, float _timeToReach)
    {
        if(_targetIndex < movePositions.Count)
        {
            Transform t = movePositions[_targetIndex];
            if(t != null)
                StartCoroutine(LerpToPosition(_timeToReach, t));
        }
        else
        {
            Debug.LogError(this.gameObject.name + " attempted to lerp to an invalid index");
        }
    }
    public void LerpToPositionOrdered(int _targetIndex, float _timePerIndex)
    {
        if(_targetIndex < movePositions.Count)
        {
            StartCoroutine(LerpThroughPoints(_targetIndex, _timePerIndex));
        }
        else
        {
            Debug.LogError(this.gameObject.name + " attempted to lerp to an invalid index");
        }
    }


    /// <summary>
    /// Each frame adds that frame's share of _timeToTake to t, so a 2 second move at 60 frames per
    /// second takes about 120 frames. The last step can push t past 1, so the position is set to
    /// the exact end afterwards. currentTransform changes only on arrival, so next-position queries
    /// made during the move still use the previous entry.
    /// </summary>
    IEnumerator LerpToPosition(float _timeToTake, Transform _nextTransform)
    {
        if(_nextTransform != null) // check for actually a transform in the list
        {
            Vector3 startPosition = gameObject.transform.position;
            Vector3 currentPosition = gameObject.transform.position;
            Vector3 endPosition = _nextTransform.position;

            float t = 0f;
		    while (t < 1f) // LERPing stuff over a set amount of time
		    {
                t += Time.deltaTime / _timeToTake;
			    currentPosition = Vector3.Lerp (startPosition, endPosition, t);
			    gameObject.transform.position = currentPosition;
                yield return null;
            }
			    gameObject.transform.position = endPosition;

            currentTransform = _nextTransform;
        }
    }

    /// <summary>
    /// Walks forward one entry per leg, wrapping at the end, and waits for each leg to finish
    /// before starting the next. With 3 entries, going from index 1 to index 0 moves through 2 and
    /// then 0, each leg taking _timePerIndex. A null entry is passed over without moving but still
    /// counts as a step.
    /// </summary>
    IEnumerator LerpThroughPoints(int _targetIndex, float _timePerIndex)
    {
        int startingIndex = CurrentIndex;
        for(int indexNow = startingIndex; indexNow != _targetIndex; )
        {
            int nextIndex = indexNow + 1;
            if(nextIndex >= movePositions.Count)
                nextIndex = 0;

            Transform lerpTarget = movePositions[nextIndex]; // get the next position we're heading towards

            if(lerpTarget != null)
                yield return StartCoroutine(LerpToPosition(_timePerIndex, lerpTarget));

            indexNow = nextIndex;
        }
    }


    /// <summary>
    /// With 3 entries and the object on index 2, the next index wraps to 0; returns null when the
    /// current entry can't be found.
    /// </summary>
    private Transform GetNextTransform()
    {
        int index = -1;

        index = CurrentIndex;

        if(index != -1)
        {
            int nextIndex = index + 1;
            if(nextIndex >= movePositions.Count)
                nextIndex = 0;

            return movePositions[nextIndex];
        }

        return null;
    }
}
