using UnityEngine;

namespace Example
{
    /// <summary>
    /// The game's achievements as the editor sets them up: Achievements (the achievement and stat
    /// lists, kept on Steam when it is signed in and always in PlayerPrefs) and the kill and biomass
    /// counters that feed its stats, all kept across scenes by the game's Singleton component; and
    /// in the test level, the achievement for a first kill: an AchievementStatTrigger on the kill
    /// count (at least 1) that runs an AchievementCompleteAction.
    /// </summary>
    public static class AchievementScene
    {
        public const string FirstKill = "FIRST_KILL";
        public const string TotalKills = "TOTAL_KILLS";
        public const string TotalBiomass = "TOTAL_BIOMASS";

        /// <summary>Achievements first, so the counters find it when they wake; once (kept across scenes).</summary>
        public static void Singletons()
        {
            if (Singleton.GetSingletonOfType<Achievements>() != null) return;
            var achievements = Kept<Achievements>("Achievements", a =>
            {
                a.achievementSetup = new[] { new Achievements.Achieve { identifier = FirstKill }, new Achievements.Achieve { identifier = MissionProgressScene.ParAchievement } };
                a.intStatSetup = new[] { new Achievements.IntStat { identifier = TotalKills }, new Achievements.IntStat { identifier = TotalBiomass },
                    new Achievements.IntStat { identifier = StatsScene.LastPlayed }, new Achievements.IntStat { identifier = StatsScene.PlayedWithinDay } };
            });
            Kept<KillsAccumulator>("KillsAccumulator", k => k.Set("apiKey", TotalKills));
            Kept<BiomassAccumulator>("BiomassAccumulator", b => b.Set("apiKey", TotalBiomass));
            StatsScene.Persistent(); // the quit event and the last-played stat
        }

        /// <summary>A component on its own object, registered by a Singleton component; it wakes now.</summary>
        static T Kept<T>(string _name, System.Action<T> _setup) where T : MonoBehaviour
        {
            GameObject go = Scenes.Make(_name);
            go.SetActive(false);
            var component = go.AddComponent<T>();
            _setup(component);
            go.AddComponent<Singleton>().Set("singletonType", component);
            go.SetActive(true);
            return component;
        }

        /// <summary>The level's first-kill achievement: the kill count reaching 1 completes it.</summary>
        public static void Level(Transform _parent)
        {
            GameObject go = Scenes.Make("FirstKillAchievement", _parent);
            var trigger = go.AddComponent<AchievementStatTrigger>();
            trigger.Set("valueType", AchievementStatTrigger.AchievementValueType.Kills)
                .Set("operation", StatTrigger.Operator.GreaterOrEqual).Set("targetValue", 1);
            var complete = go.AddComponent<AchievementCompleteAction>().Set("achievementKey", FirstKill);
            trigger.onTriggered.AddListener(complete.DoAction);
        }
    }
}
