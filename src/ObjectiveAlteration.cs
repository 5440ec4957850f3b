/*
 * Stores text settings and a time value for other code to read, converts that time to seconds in
 * Awake, and exposes a settable Triggered flag.
 */
using UnityEngine;

public class ObjectiveAlteration : MonoBehaviour
{
    public enum TimeVariable
    {
        Seconds,
        Minutes
    }

    public string textToAdd = string.Empty;
    public bool overwriteOriginalText;
    public bool addTextToOrginal = true;
    public bool objectiveHint;
    public int alterationTime = 60;
    [Tooltip("Is the time you input here seconds or minutes? Minutes will be automatically converted to seconds on startup")]
    public TimeVariable MinsOrSeconds;

    private bool triggered;

    private void Awake()
    {
        // The unit is switched to Seconds after converting, so a second Awake would not multiply
        // again; for example, 5 minutes becomes 300 seconds.
        if (MinsOrSeconds == TimeVariable.Minutes)
        {
            MinsOrSeconds = TimeVariable.Seconds;
            alterationTime = alterationTime * 60;
        }
    }

    public bool Triggered
    {
        get
        {
            return triggered;
        }
        set
        {
            triggered = value;
        }
    }
}
