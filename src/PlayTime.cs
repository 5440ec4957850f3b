/*
 * Holds total play time in seconds, in a field marked for game saves, and derives whole minutes,
 * hours, the minutes left within the current hour, and days.
 */
using UnityEngine;

[GameSavePrefab]
public sealed class PlayTime : MonoBehaviour
{
    // Values
    [GameSave] private float secondsPlayed;

    // Properties
    public float SecondsPlayed { get { return secondsPlayed; } set { secondsPlayed = value; } }
    public int MinutesPlayed { get { return Mathf.FloorToInt(SecondsPlayed / 60); } }
    public int HoursPlayed { get { return Mathf.FloorToInt(MinutesPlayed / 60); } }
    /// <summary>
    /// For 3,725 seconds this gives 62 minutes, 1 hour and 2 leftover minutes.
    /// </summary>
    public int HourMinutesPlayed { get { return Mathf.FloorToInt(MinutesPlayed % 60); } }
    public int DaysPlayed { get { return Mathf.FloorToInt(HoursPlayed / 24); } }
}
