using UnityEngine;
using System.Collections;
using TMPro;

#pragma warning disable 618 //across unity version support

public class TextScroller : MonoBehaviour {

    //get the objects to use
    RectTransform rectTrans;
    TextMeshProUGUI textMesh;

    //main body of the text scroller
    public bool scrollOnStart = false;
    public ScrollDirection scrollDirection;
    [Tooltip("What percentage of the screen will be travelled per second")]
    public float baseScrollSpeed = 100f; //how many % of the screen will be travelled per second
    [Tooltip("What is the fastest the scroll can be?")]
    public float maxScrollSpeed = 200f;
    float additionalScrollSpeed = 0f;
    [Tooltip("What is the slowest the scroll can be?")]
    public float minScrollSpeed;
    [Tooltip("Will the speed be changed as a percentage or a flat value?")]
    public SpeedChangeType speedChangeType; //change by a % or a raw value
    private SpeedChangeType prevFrameChangeType; //keep the previous speed change type for comparison
    [Tooltip("Alter the speed of the scrolling by this amount.")]
    public float speedChangeVar = 25f;
    Vector3 startingRectPos;

    //time to scroll the text for
    [Tooltip("How long will the scrolling happen for before stopping?")]
    public float maxScrollTime = 30f;
    bool breakScroll = false;

    //control the speed of the scrolling using keyboard input
    float lastFrameSpeed;
    public KeyCode incrementSpeedKey = KeyCode.E;
    public KeyCode decrementSpeedKey = KeyCode.Q;

    //resetting the text scroll back to start
    public TextResetType textResetType = TextResetType.ImmediateReset;
    bool fadeComplete = false;





    void Start () {

        //get the RectTransform from this object
        rectTrans = GetComponent<RectTransform>();

        //get the TextMeshProUGUI component from this object
        textMesh = GetComponent<TextMeshProUGUI>();

        //default to base scroll speed
        lastFrameSpeed = baseScrollSpeed;

        //get a starting position in case of a scroll reset
        if (rectTrans)
        {
            // Store the world position, because the reset writes back to transform.position rather
            // than the anchored position.
            startingRectPos = rectTrans.transform.position;
        }

        //start the text scrolling when the scene opens
        if (scrollOnStart)
        {
            StartScrolling();
        }
    }
    public void StartScrolling()
    {
        StartCoroutine(ScrollText());
    }
    public void ResetScroll()
    {
        StartCoroutine(ResetScrollCo());
    }

    IEnumerator ResetScrollCo()
    {
        switch (textResetType)
        {
            // ImmediateReset and any unknown value both stop the scroll at once with no fade.
            case TextResetType.ImmediateReset:
            default:

                //stop the scroll
                StopScroll();
                break;

            case TextResetType.StopThenFade:

                // In this mode the text is stopped first, then fades out in place before it jumps
                // back.
                StopScroll();
                yield return StartCoroutine(FadeText(TextFadeStatus.FadeOut));
                break;

            case TextResetType.FadeThenStop:

                //fade out
                StartCoroutine(FadeText(TextFadeStatus.FadeOut));

                //keep moving the text until the fade is done
                while (!fadeComplete)
                {
                    // Each movement call yields one frame, so the text keeps moving while the fade
                    // runs beside it.
                    yield return StartCoroutine(TextMovement());
                }

                //stop
                StopScroll();
                break;
        }

        //revert to starting position
        rectTrans.transform.position = startingRectPos;

        yield return null;
    }

    enum TextFadeStatus
    {
        FadeIn,
        FadeOut
    }

    IEnumerator FadeText(TextFadeStatus _fadeType)
    {
        // Clear the flag first so the FadeThenStop loop waits for this fade, not an earlier one.
        fadeComplete = false;

        if (textMesh != null)
        {

            Color startingTextColour = textMesh.color;

            //current starting alpha
            float currentAlpha = startingTextColour.a;
            float targetAlpha = 0f;

            //fade in or fade out?
            if (_fadeType == TextFadeStatus.FadeIn)
            {
                targetAlpha = 255f;
            }
            else
            {
                targetAlpha = 0f;
            }

            float t = 0f;
            // t grows by frame time, so the fade lasts about one second whatever the frame rate.
            while (t < 1f)
            {
                t += Time.deltaTime;
                currentAlpha = Mathf.Lerp(startingTextColour.a, targetAlpha, t);

                textMesh.color = new Color(startingTextColour.r, startingTextColour.g, startingTextColour.b, currentAlpha);
                yield return null;
            }

            // The flag is only set when a text component exists. Without one, FadeThenStop keeps
            // moving the text and never stops.
            fadeComplete = true;
        }
    }
    public void StopScroll()
    {
        // Only sets a flag. The scroll loop ends at its next check rather than at once.
        breakScroll = true;
    }

    #region Additional text Scroll methods

    /// <summary>
    /// Runs one move per frame until StopScroll is called or the time limit triggers a reset.
    /// </summary>
    IEnumerator ScrollText()
    {
        //time the scroll
        float timeScrolling = 0f;

        //readd the breakScroll in case it has been broken elsewhere
        breakScroll = false;

        //reset any additional scroll speed
        additionalScrollSpeed = 0f;

        // StopScroll takes effect here at the next check, after the current frame's movement.
        while (!breakScroll)
        {

            //if the initial scroll is greater than the max scroll time then stop the scrolling after the text reset
            if (timeScrolling > maxScrollTime)
            {
                // Wait for the whole reset, including any fade, before ending the loop. StopScroll
                // makes sure the while condition fails afterwards.
                yield return StartCoroutine(ResetScrollCo());
                StopScroll();
            }

            //if the change in scroll speed is changed between percentage and raw speed then evaluate the delta speed
            if (prevFrameChangeType != speedChangeType)
            {
                ChangeBetweenScrollTypes();
            }

            //run the text movement method
            yield return StartCoroutine(TextMovement());

            //keep a track of last frame scroll type
            prevFrameChangeType = speedChangeType;

            //assign the amount of time scrolled for
            timeScrolling += Time.deltaTime;
        }
    }

    IEnumerator TextMovement()
    {
        float scrollDelta = 0f;

        scrollDelta = TextSpeed();
        // Clamp the step again so movement never leaves the min and max limits, even when the
        // fallback speed lies outside them.
        scrollDelta = Mathf.Clamp(scrollDelta, minScrollSpeed, maxScrollSpeed);
        rectTrans.transform.position += DirectionToScroll(scrollDelta);

        yield return null;
    }

    /// <summary>
    /// Returns this frame's offset in pixels, scaled by screen size and frame time.
    /// </summary>
    Vector3 DirectionToScroll(float _scrollDelta)
    {
        Vector3 deltaScrollVec = Vector3.zero;

        switch (scrollDirection)
        {
            case ScrollDirection.Up:
                // Speed is a percentage of the screen per second. For example, 100 on a 1080 pixel
                // high screen moves 1080 pixels a second, or about 18 pixels a frame at 60 fps.
                deltaScrollVec.y += (_scrollDelta / 100) * Screen.height * Time.deltaTime;
                break;
            case ScrollDirection.Down:
                deltaScrollVec.y += -(_scrollDelta / 100) * Screen.height * Time.deltaTime;
                break;
            case ScrollDirection.Left:
                deltaScrollVec.x += -(_scrollDelta / 100) * Screen.width * Time.deltaTime;
                break;
            case ScrollDirection.Right:
                deltaScrollVec.x += (_scrollDelta / 100) * Screen.width * Time.deltaTime;
                break;
        }
        return deltaScrollVec;
    }
    float TextSpeed()
    {
        //last frame speed to be returned if outside min and max scroll speeds
        float deltaScroll = lastFrameSpeed;
        float scrollSpeedAdd = 0f;

        //raw speed or percentage. 
        #region speed update
        if (Input.GetKeyDown(incrementSpeedKey))
        {
            scrollSpeedAdd += speedChangeVar;
        }
        if (Input.GetKeyDown(decrementSpeedKey))
        {
            scrollSpeedAdd -= speedChangeVar;
        }

        //if percentage speed change is used then scale the value down from a percentage
        if (scrollSpeedAdd != 0 && speedChangeType == SpeedChangeType.Percentage)
        {
            // A change of 25 becomes 0.25 so it adds to the fraction used in percentage mode.
            scrollSpeedAdd /= 100f;
        }

        //calculate the possible new scroll speed
        float thisFrameSpeed = 0f;
        switch (speedChangeType)
        {
            case SpeedChangeType.Percentage:
                // In percentage mode the extra speed is a fraction of the base speed. A base of
                // 100 with 0.25 extra gives 125.
                thisFrameSpeed = baseScrollSpeed * (1f + additionalScrollSpeed + scrollSpeedAdd);
                break;
            case SpeedChangeType.Value:
                // In value mode the extra speed is a flat amount. A base of 100 with 25 extra
                // gives 125.
                thisFrameSpeed = baseScrollSpeed + additionalScrollSpeed + scrollSpeedAdd;
                break;
        }

        //is it between min and max?
        if (thisFrameSpeed >= minScrollSpeed && thisFrameSpeed <= maxScrollSpeed)
        {
            additionalScrollSpeed += scrollSpeedAdd;
            deltaScroll = thisFrameSpeed;
        }
        #endregion

        return deltaScroll;
    }
    /// <summary>
    /// Rescale the stored extra speed when the mode switches, so 25 in value mode becomes 0.25 in
    /// percentage mode and back again.
    /// </summary>
    void ChangeBetweenScrollTypes()
    {
        switch (speedChangeType)
        {
            case SpeedChangeType.Percentage:
                additionalScrollSpeed /= 100f;
                break;
            case SpeedChangeType.Value:
                additionalScrollSpeed *= 100f;
                break;
        }
    }
    #endregion

    #region Additional properties and enums

    public enum ScrollDirection
    {
        Up,
        Down,
        Left,
        Right
    }
    public enum SpeedChangeType
    {
        Percentage,
        Value
    }

    public enum TextResetType
    {
        ImmediateReset,
        StopThenFade,
        FadeThenStop
    }
    #endregion
}
