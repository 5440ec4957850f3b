using Example;
using Steamworks;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Achievements: killing the guard counts a kill, and the first kill completes the level's achievement.</summary>
    public class AchievementTests : EngineHost
    {
        static KillsAccumulator StartLevel()
        {
            Scenes.RegisterAll();
            Scenes.StartLevel(Scenes.TestLevel);
            EngineLoop.Run(60, 1f / 30f);
            return Singleton.GetSingletonOfType<KillsAccumulator>();
        }

        /// <summary>The lifeform walks up to the guard, hits it and finishes it with its ability.</summary>
        static void KillTheGuard()
        {
            Assert.True(Commands.Run(new[] { "select", "Lifeform" }));
            Assert.True(Commands.Run(new[] { "attack", "Guard" }));
            Assert.True(Commands.Run(new[] { "ability", "1", "Guard" }));
            Assert.False(GameObject.Find("Guard").GetComponent<Entity>().IsAlive);
        }

        [Fact]
        public void SignedInToSteamTheFirstKillUnlocksTheAchievementAndStoresTheKillCount()
        {
            SteamManager.Initialized = true;
            try
            {
                KillsAccumulator kills = StartLevel();
                int before = kills.AccumulatedKills; // the account's count, as Steam gave it

                KillTheGuard();

                Assert.Equal(before + 1, kills.AccumulatedKills);
                Assert.True(SteamUserStats.GetAchievement(AchievementScene.FirstKill, out bool unlocked));
                Assert.True(unlocked);
                Assert.True(SteamUserStats.GetStat(AchievementScene.TotalKills, out int stored));
                Assert.Equal(before + 1, stored);
            }
            finally
            {
                SteamManager.Initialized = false;
            }
        }

        [Fact]
        public void NotSignedInTheGameKeepsTheAchievementAndTheKillCountOnlyInItsLocalCopy()
        {
            Assert.False(SteamManager.Initialized);
            KillsAccumulator kills = StartLevel();

            KillTheGuard();

            // Without Steam the game loads and saves only its PlayerPrefs copy (Steam is never asked).
            Assert.Equal(1, kills.AccumulatedKills);
            Assert.Contains(AchievementScene.FirstKill + ":True", PlayerPrefs.GetString("ACHIEVEMENTS"));
            Assert.Contains(AchievementScene.TotalKills + ":1", PlayerPrefs.GetString("INTSTAT"));
        }
    }
}
