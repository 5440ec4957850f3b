using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The game's play statistics as the editor sets them up. Kept across scenes (by the game's
    /// Singleton component): AnalyticsOnQuit,
    /// whose event the Quit buttons raise, and AnalyticsRecentlyPlayed, which stores the hour of
    /// this play (LAST_PLAYED_TIME) and marks a return within a day (PLAYED_WITHIN_DAY). In the
    /// test level: an AnalyticsQuitConnection (its own event joined to the quit event at game
    /// start), and a StatTrigger on the guard's health that runs a StatAction (a wounded guard
    /// is stunned: its AP set to 0). There is no analytics service here: what the events record
    /// is printed.
    /// </summary>
    public static class StatsScene
    {
        public const string LastPlayed = "LAST_PLAYED_TIME", PlayedWithinDay = "PLAYED_WITHIN_DAY";

        /// <summary>After Achievements: the quit event and the last-played check, once.</summary>
        public static void Persistent()
        {
            if (UnityEngine.Object.FindObjectOfType<AnalyticsOnQuit>() != null) return;
            GameObject go = Scenes.Make("Analytics");
            var quit = go.AddComponent<AnalyticsOnQuit>();
            go.AddComponent<Singleton>().Set("singletonType", quit); // kept across scenes
            quit.onQuit.AddListener(() => Console.WriteLine("[analytics] quit from " + UnityEngine.SceneManagement.SceneManager.GetActiveScene().name));
            go.AddComponent<AnalyticsRecentlyPlayed>().Set("hoursToCheck", new List<HoursSteamStat> { new HoursSteamStat { hours = 24, apiKey = PlayedWithinDay } });
        }

        /// <summary>The editor's wiring of a Quit button: its click raises the analytics quit event first.</summary>
        public static void Quit(Transform _menu)
        {
            foreach (Button button in _menu.GetComponentsInChildren<Button>(true))
                if (button.name == "Quit") button.onClick.AddListener(() => AnalyticsOnQuit.Instance.TriggerEvent());
        }

        /// <summary>The level's part: the quit connection, and the guard's health trigger that stuns it.</summary>
        public static void Level(Transform _grid)
        {
            GameObject go = Scenes.Make("Analytics", _grid);
            var connection = go.AddComponent<AnalyticsQuitConnection>();
            var onQuit = new UnityEngine.Events.UnityEvent();
            onQuit.AddListener(() => Console.WriteLine("[analytics] left the level at turn " + TurnManager.Instance.TurnCount));
            connection.Set("onQuit", onQuit);

            GameObject reward = Scenes.Make("WoundedGuardStunned", _grid);
            reward.SetActive(false);
            var trigger = reward.AddComponent<StatTrigger>().Set("entities", new List<Entity> { _grid.Find("Guard").GetComponent<Entity>() })
                .Set("valueType", StatTrigger.ValueType.Health).Set("operation", StatTrigger.Operator.LessOrEqual).Set("targetValue", 1);
            var action = reward.AddComponent<StatAction>().Set("amount", 0).Set("valueType", StatTrigger.ValueType.AP)
                .Set("entities", new List<Entity> { _grid.Find("Guard").GetComponent<Entity>() });
            SetTo(action);
            trigger.onTriggered.AddListener(action.DoAction);
            reward.SetActive(true);
        }

        /// <summary>The action's operation is SetTo (its enum is private to StatAction).</summary>
        static void SetTo(StatAction _action)
        {
            var f = typeof(StatAction).GetField("statOperation", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            f.SetValue(_action, Enum.Parse(f.FieldType, "SetTo"));
        }
    }
}
