// Stand-in for Steamworks.NET (the Steam client's sign-in and stats service): no Steam client runs
// here, so SteamManager.Initialized stays false unless the host sets it; stats and achievements are
// kept in memory, and the answers to requests reach the registered callbacks at the end of the frame.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>Whether the Steam API is up (global, as Steamworks.NET's SteamManager script).</summary>
public static class SteamManager
{
    /// <summary>False unless the host signs in; the game then falls back to its local data.</summary>
    public static bool Initialized { get; set; }
}

namespace Steamworks
{
    public enum EResult
    {
        k_EResultOK = 1
    }

    /// <summary>The answer to SteamUserStats.RequestCurrentStats.</summary>
    public struct UserStatsReceived_t
    {
        public EResult m_eResult;
    }

    /// <summary>The answer to SteamUserStats.StoreStats.</summary>
    public struct UserStatsStored_t
    {
        public EResult m_eResult;
    }

    /// <summary>A handler registered for one kind of Steam answer; it is called for each answer of that kind.</summary>
    public sealed class Callback<T>
    {
        public delegate void DispatchDelegate(T param);

        private readonly DispatchDelegate handler;

        private Callback(DispatchDelegate _handler)
        {
            handler = _handler;
        }

        public static Callback<T> Create(DispatchDelegate func)
        {
            var callback = new Callback<T>(func);
            CallbackQueue.Add(typeof(T), answer => callback.handler((T)answer));
            return callback;
        }
    }

    /// <summary>Holds the answers posted during a frame and hands them to the registered callbacks when the frame ends.</summary>
    internal static class CallbackQueue
    {
        private static readonly List<(System.Type kind, Action<object> call)> callbacks = new List<(System.Type, Action<object>)>();
        private static readonly List<object> pending = new List<object>();
        private static bool hooked;

        internal static void Add(System.Type _kind, Action<object> _call)
        {
            callbacks.Add((_kind, _call));
        }

        internal static void Post(object _answer)
        {
            pending.Add(_answer);
            if (hooked) return;
            hooked = true;
            EngineLoop.FrameEnded += Dispatch;
        }

        private static void Dispatch()
        {
            if (pending.Count == 0) return;
            object[] answers = pending.ToArray();
            pending.Clear();
            foreach (object answer in answers)
            {
                foreach (var c in callbacks.ToArray())
                {
                    if (c.kind == answer.GetType()) c.call(answer);
                }
            }
        }
    }

    /// <summary>The signed-in user's stats and achievements, kept in memory for the session.</summary>
    public static class SteamUserStats
    {
        private static readonly Dictionary<string, bool> achievements = new Dictionary<string, bool>();
        private static readonly Dictionary<string, int> intStats = new Dictionary<string, int>();

        /// <summary>Asks for the user's stats; a UserStatsReceived_t follows at the end of the frame. False when Steam is not up.</summary>
        public static bool RequestCurrentStats()
        {
            if (!SteamManager.Initialized) return false;
            CallbackQueue.Post(new UserStatsReceived_t { m_eResult = EResult.k_EResultOK });
            return true;
        }

        /// <summary>Sends the changed stats; a UserStatsStored_t follows at the end of the frame. False when Steam is not up.</summary>
        public static bool StoreStats()
        {
            if (!SteamManager.Initialized) return false;
            CallbackQueue.Post(new UserStatsStored_t { m_eResult = EResult.k_EResultOK });
            return true;
        }

        /// <summary>Whether the achievement is unlocked; false (and not achieved) for one never set.</summary>
        public static bool GetAchievement(string pchName, out bool pbAchieved)
        {
            pbAchieved = false;
            return SteamManager.Initialized && achievements.TryGetValue(pchName, out pbAchieved);
        }

        public static bool SetAchievement(string pchName)
        {
            if (!SteamManager.Initialized) return false;
            achievements[pchName] = true;
            return true;
        }

        public static bool ClearAchievement(string pchName)
        {
            if (!SteamManager.Initialized) return false;
            achievements[pchName] = false;
            return true;
        }

        /// <summary>The stat's value; false (and 0) for one never set.</summary>
        public static bool GetStat(string pchName, out int pData)
        {
            pData = 0;
            return SteamManager.Initialized && intStats.TryGetValue(pchName, out pData);
        }

        public static bool SetStat(string pchName, int nData)
        {
            if (!SteamManager.Initialized) return false;
            intStats[pchName] = nData;
            return true;
        }
    }
}
