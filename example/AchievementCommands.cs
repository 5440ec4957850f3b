using System;
using Steamworks;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The achievements side of the host: lists the achievements and stats as the game keeps them
    /// (its PlayerPrefs copy and its counters) and as the Steam stand-in holds them when signed in,
    /// and reports each change the game stores.
    /// </summary>
    public static class AchievementCommands
    {
        // The PlayerPrefs keys Achievements writes its local copy under.
        const string AchievementsKey = "ACHIEVEMENTS", StatsKey = "INTSTAT";

        static string lastAchievements, lastStats;

        /// <summary>Prints each achievement and stat: the game's local copy, and Steam's when signed in.</summary>
        public static void List()
        {
            Achievements achievements = Achievements.Instance;
            if (achievements == null) { Console.WriteLine("[achievements] none"); return; }
            Console.WriteLine("[achievements] Steam " + (SteamManager.Initialized ? "signed in" : "not signed in"));
            foreach (Achievements.Achieve a in achievements.achievementSetup)
            {
                bool local = PlayerPrefs.GetString(AchievementsKey).Contains(a.identifier + ":True");
                Console.WriteLine("  " + a.identifier + ": " + (local ? "completed" : "not completed") + Steam(SteamUserStats.GetAchievement(a.identifier, out bool done), done ? "completed" : "not completed"));
            }
            foreach (Achievements.IntStat s in achievements.intStatSetup)
                Console.WriteLine("  " + s.identifier + " = " + achievements.GetIntStat(s.identifier) + Steam(SteamUserStats.GetStat(s.identifier, out int value), value.ToString()));
        }

        static string Steam(bool _known, string _value)
        {
            if (!SteamManager.Initialized) return "";
            return _known ? " (on Steam: " + _value + ")" : " (not on Steam)";
        }

        /// <summary>At the end of a frame: prints the achievements and stats whose stored value changed.</summary>
        public static void Report()
        {
            Changed(AchievementsKey, ref lastAchievements, "[achievement] ");
            Changed(StatsKey, ref lastStats, "[stat] ");
        }

        static void Changed(string _key, ref string _last, string _label)
        {
            string now = PlayerPrefs.GetString(_key);
            if (now == _last) return;
            if (_last == null) { _last = now; return; } // the player's data as the run found it
            string[] before = _last.Split('\n');
            _last = now;
            foreach (string entry in now.Split('\n'))
            {
                if (entry.Length == 0 || Array.IndexOf(before, entry) >= 0) continue;
                Console.WriteLine(_label + entry.Replace(":", " = ") + (SteamManager.Initialized ? " (Steam signed in)" : " (Steam not signed in: kept only locally)"));
            }
        }
    }
}
