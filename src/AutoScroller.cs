/*
 * Once doScrolling is set, a scrollbar moves from one end to the other over scrollTime seconds,
 * using a coroutine that Update starts. Two keys change the speed while it runs, clamped between
 * minSpeed and maxSpeed. When progress reaches 1, onScrollComplete fires and scrolling stops for
 * good, because nothing here clears scrollCompleted.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

public class AutoScroller : MonoBehaviour
{
    // ================================================================================

    public enum ScrollDirection { TopToBottom, BottomToTop, LeftToRight, RightToLeft }

    public Scrollbar verticalScrollBar;

    public Scrollbar horizontalScrollBar;

    public ScrollDirection scrollDirection;

    public bool doScrolling = false;

    [Tooltip("The base time taken by the scroll.")]
    public float scrollTime = 90f;
    /// <summary>
    /// Speed multiplier on progress: 1 makes the scroll last scrollTime seconds, and 2 halves that.
    /// </summary>
    private float currentTimeStep = 1f;
    [Tooltip("The slowest the scroll can be based on time. Default is Half Speed (0.5).")]
    public float minSpeed = 0.5f;
    [Tooltip("The fastest the scroll can be based on time. Default is Triple Speed (3).")]
    public float maxSpeed = 3f;
    [Tooltip("How much the speed changes are altered per button press.")]
    public float speedChange = 0.5f;
    
    /// <summary>
    /// Keeps Update from starting a second coroutine while one is still running.
    /// </summary>
    private bool currentlyScrolling = false;

    public KeyCode increaseSpeedKey = KeyCode.E;
    public KeyCode decreaseSpeedKey = KeyCode.Q;

    private bool scrollCompleted = false;
    /// <summary>
    /// Progress from 0 to 1. It survives pauses, so clearing doScrolling stops the coroutine and
    /// setting it again resumes from the same point.
    /// </summary>
    private float scrollRatio = 0f;


    public UnityEvent onScrollComplete;
    

    // ================================================================================

	void Start ()
    {

	}
	
	void Update ()
    {
        if (doScrolling && !currentlyScrolling && !scrollCompleted)
            StartCoroutine(Scroll());
	}

    IEnumerator Scroll()
    {
        currentlyScrolling = true;

        while (doScrolling && !scrollCompleted)
        {
            SpeedCheck();

            // The last step can push the ratio past 1; Lerp clamps it, and the completion branch
            // runs on the following frame.
            if (scrollRatio < 1f) //scroll is not complete, continue
            {
                // Example: with scrollTime 90 and step 1 at 60 fps, each frame adds about
                // 0.000185, so the scroll reaches 1 after about 90 seconds; at step 3 it takes
                // about 30 seconds.
                scrollRatio += Time.deltaTime * currentTimeStep / scrollTime;
                DoScrollMovement();
            }
            else //scroll is complete, stop coroutine and trigger event
            {
                ScrollingComplete();
            }

            yield return null; //wait for next frame
        }

        currentlyScrolling = false;
    }

    void DoScrollMovement()
    {
        switch (scrollDirection)
        {
            case ScrollDirection.TopToBottom:
                if (verticalScrollBar != null)
                {
                    // Unity's vertical scrollbar value of 1 is the top.
                    verticalScrollBar.value = Mathf.Lerp(1f, 0f, scrollRatio);
                }
                break;

            case ScrollDirection.BottomToTop:
                if (verticalScrollBar != null)
                {
                    verticalScrollBar.value = Mathf.Lerp(0f, 1f, scrollRatio);
                }
                break;

            case ScrollDirection.LeftToRight:
                if (horizontalScrollBar != null)
                {
                    horizontalScrollBar.value = Mathf.Lerp(0f, 1f, scrollRatio);
                }
                break;

            case ScrollDirection.RightToLeft:
                if (horizontalScrollBar != null)
                {
                    horizontalScrollBar.value = Mathf.Lerp(1f, 0f, scrollRatio);
                }
                break;
        }
    }

    void SpeedCheck()
    {
        // Only one key counts per frame, and the increase key wins if both are pressed together.
        if (Input.GetKeyDown(increaseSpeedKey))
        {
            currentTimeStep += speedChange;
        }
        else if (Input.GetKeyDown(decreaseSpeedKey))
        {
            currentTimeStep -= speedChange;
        }

        // Example: starting from 1 with speedChange 0.5, three increase presses give 2.5 and a
        // fourth gives 3; further presses stay at 3.
        currentTimeStep = Mathf.Clamp(currentTimeStep, minSpeed, maxSpeed);

    }

    void ScrollingComplete()
    {
        onScrollComplete.Invoke();
        // Clearing doScrolling lets the while loop exit after this frame's yield.
        doScrolling = false;
        scrollCompleted = true;
    }


    // ================================================================================
    // ----- PROPERTIES -----
    // ================================================================================

    public bool DoScrolling
    {
        // Writing false pauses the scroll, and writing true resumes it, unless the scroll has
        // already completed.
        set { doScrolling = value; }

        get { return doScrolling; }
    }
}
