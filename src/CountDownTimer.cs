/*
 * Runs a countdown from lengthInSeconds while active. Each frame it subtracts unscaled time and
 * raises onCountdownUpdate. It fires each threshold trigger once when the whole-second remaining
 * time reaches that trigger's mark, then fires onCountdownFinished at zero and stops.
 * StartCountdown resets the time, while Pause and Resume only toggle the active flag. The minute
 * and second properties all derive from the ceiling of the remaining time.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class CountdownTimer : MonoBehaviour
{
    [SerializeField]
    int lengthInSeconds;

    [GameSave]
    [SerializeField]
    List<TimerThresholdTrigger> timerThresholdTriggers;

    [SerializeField]
    UnityEvent onCountdownUpdate = new UnityEvent();
    [SerializeField]
    UnityEvent onCountdownFinished = new UnityEvent();

    [GameSave]
    bool countdownActive = false;

    [GameSave]
    float currentTime;

    /// <summary>
    /// Holds whichever instance ran Awake most recently; a later Awake on another instance replaces
    /// it.
    /// </summary>
    static CountdownTimer egxInstance;
    public static CountdownTimer EGXInstance { get { return egxInstance; } }

    private void Awake()
    {
        egxInstance = this;
        currentTime = lengthInSeconds;
    }

    public void StartCountdown()
    {
        countdownActive = true;
        currentTime = lengthInSeconds;
    }

    public void Pause()
    {
        countdownActive = false;
    }

    public void Resume()
    {
        countdownActive = true;
    }

    // Update is called once per frame
    void Update()
    {
        if (countdownActive)
        {
            // Unscaled delta keeps the countdown running even while Time.timeScale is 0.
            currentTime -= Time.unscaledDeltaTime;
            onCountdownUpdate.Invoke();

            //begin thresholds, during normal gameplay
            foreach (TimerThresholdTrigger trigger in timerThresholdTriggers)
            {
                // Since RemainingSeconds is a ceiling, a trigger at 10 fires once currentTime is
                // at or below 10.0; for example, 9.99 rounds up to 10 and fires.
                if (!trigger.hasTriggered && RemainingSeconds <= trigger.triggerSeconds)
                {
                    trigger.onThresholdTrigger.Invoke();
                    trigger.hasTriggered = true;
                }
            }

            // currentTime can end slightly below zero by the last frame's delta; it is not
            // clamped.
            if (currentTime <= 0)
            {
                onCountdownFinished.Invoke();
                countdownActive = false;
            }
        }
    }

    public int RemainingSeconds
    {
        get
        {
            // Rounds up so the display reads 1 until the time is fully spent, for example 0.2
            // gives 1.
            return Mathf.CeilToInt(currentTime);
        }

        set
        {
            // Writes the value straight into currentTime, so setting it does not restart the
            // countdown or reset triggers.
            currentTime = value;
        }
    }

    //Return the minutes remaining:
    public int Minutes
    {
        get
        {
            // Example: 75 remaining seconds gives FloorToInt(1.25) = 1.
            return Mathf.FloorToInt(RemainingSeconds / 60f);
        }
    }

    //Return the the seconds remaining, (eg: if 75 seconds totals to 15 seconds, and 1 minute)
    public int Seconds
    {
        get
        {
            return RemainingSeconds % 60;
        }
    }

    public string MinutesString
    {
        get
        {
            // Pads single digits with a leading zero, for example 5 becomes "05" and 12 stays
            // "12".
            return Minutes >= 10 ? "" + Minutes : "0" + Minutes;
        }
    }

    public string SecondsString
    {
        get
        {
            return Seconds >= 10 ? "" + Seconds : "0" + Seconds;
        }
    }
}
