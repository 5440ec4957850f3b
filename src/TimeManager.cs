/*
 * Sets Time.timeScale every frame from currentTime, a pause flag and cutscene-skip or debug
 * overrides, and provides coroutines that ease currentTime toward a target. Pause and UnPause also
 * mute or unmute audio through AudioListener.pause and raise onPause or onResume.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public class TimeManager : MonoBehaviour
{
    public bool paused;

    float standardTime = 1.0f; // Setting to 1 should mean 'normal' speed.
    float currentTime  = 1.0f;

    public UnityEvent onPause  = new UnityEvent();
    public UnityEvent onResume = new UnityEvent();

    private static TimeManager instance;
    public static TimeManager Instance
    {
        get
        {
            return instance;
        }
    }

    void Awake()
    {
        instance       = this;
        standardTime   = 1.0f;
        currentTime    = 1.0f;

        // Clear the "mute" flag used by Pause() and UnPause().
        AudioListener.pause = false;
    }

    void Update()
    {
        // Priority: a fast-skipping cutscene wins even over pause, then pause forces zero, then
        // the debug fast-time option, then currentTime.
        if (Cutscene.current != null && Cutscene.current.FastSkip)
        {
            Time.timeScale = Cutscene.current.SkipTimeSpeed;
        }
        else if (!paused)
        {
            // Debug time controls.
            if (SROptions.Current.DebugControlsEnabled)
            {
                if (SROptions.Current.IsFastTime)
                    Time.timeScale = SROptions.Current.FastTime;
                else
                    Time.timeScale = currentTime;
            }
            else
            {
                Time.timeScale = currentTime;
            }
        }
        else
        {
            Time.timeScale = 0f;
        }
    }

    public void Pause()
    {
        // Time.timeScale only drops to zero on the next Update, while listeners and audio react at
        // once.
        paused = true;

        // Register the time manager as paused.
        onPause.Invoke();

        // Silences all sound while paused.
        AudioListener.pause = true;
    }

    public void UnPause()
    {
        paused = false;

        // Register the time manager as continuing.
        onResume.Invoke();

        // Restore sound after pausing.
        AudioListener.pause = false;
    }

    /// <summary>
    /// StandardTime is only ever set to 1 here, so this jumps straight back to normal speed with no
    /// easing.
    /// </summary>
    public void ResetTimeInstant()
    {
        Instance.CurrentTime = Instance.StandardTime;
    }

    public IEnumerator ResetTimeOverTime(float timeToReset)
    {
        // The step comes from the first frame's unscaled delta, so with 0.02 s frames and
        // timeToReset 0.5 the step is 0.04 and the ease takes 25 frames.
        float resetSpeed = Time.unscaledDeltaTime / timeToReset;

        float t = 0;
        float startingTimeScale = currentTime;
        while (t < 1)
        {
            t += resetSpeed;
            currentTime = Mathf.Lerp(startingTimeScale, standardTime, t);
            yield return null;
        }

        currentTime = standardTime;
    }

    public void SlowMo(float _timeToSlowDown, float _wantedTimescale)
    {
        // Earlier SlowMo or reset coroutines are not stopped, so one still running keeps writing
        // currentTime each frame alongside this one.
        StartCoroutine(SlowMoCO(_timeToSlowDown, _wantedTimescale));
    }

    public IEnumerator SlowMoCO(float timeToSlowdown, float wantedDelta)
    {

        float resetSpeed = Time.unscaledDeltaTime / timeToSlowdown;

        float t = 0;
        float startingTimeScale = currentTime;
        while (t < 1)
        {
            t += resetSpeed;
            currentTime = Mathf.Lerp(startingTimeScale, wantedDelta, t);
            yield return null;
        }

        currentTime = wantedDelta;
    }

    public float StandardTime
    {
        get
        {
            return standardTime;
        }
    }

    public float CurrentTime
    {
        get
        {
            return currentTime;
        }

        set
        {
            currentTime = value;
        }
    }
}
