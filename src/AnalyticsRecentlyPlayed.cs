using System;
using UnityEngine;
using System.Collections.Generic;

public class AnalyticsRecentlyPlayed : MonoBehaviour
{
    /// <summary>
    /// Used for tracking players who play regularly and checking specific steam achievements
    /// </summary>
    [SerializeField]
    private bool checkOnStart = true;
    [SerializeField]
    List<HoursSteamStat> hoursToCheck = new List<HoursSteamStat>();

    // Use this for initialization
    private void Start()
    {
        if (checkOnStart)
        {
            CheckPlayedTimes();
        }
    }

    /// <summary>
    /// Unlocks every stat whose hour window covers the time since the last play, then stores the
    /// current time.
    /// </summary>
    private void CheckPlayedTimes()
    {
        var last_played_hours = Achievements.Instance.GetIntStat("LAST_PLAYED_TIME");

        //getting days and hours since the last play through
        var time_in_hours = (int)new TimeSpan(DateTime.Now.Ticks).TotalHours;

        //hours elapsed
        var hours_elapsed = time_in_hours - last_played_hours;

        //don't check  on first play through, just set the stat
        if (last_played_hours > 0)
        {
            //found a match for the hours elapsed, unlock the achievement
            foreach (HoursSteamStat item in hoursToCheck)
            {
                // Any window at least as long as the gap unlocks; a gap of 20 hours unlocks both
                // the 24 and 48 hour stats.
                if (hours_elapsed <= item.hours)
                {
                    Achievements.Instance.UpdateBoolStat(item.apiKey, true);
                }
            }
        }

        //set the stat to the hours, for next checking
        Achievements.Instance.UpdateStat("LAST_PLAYED_TIME", time_in_hours);
    }
}

[Serializable]
public class HoursSteamStat
{
    public int hours;
    public string apiKey;
}
