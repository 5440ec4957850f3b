using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Play statistics: the kill total is stored locally and a second start adds to it.</summary>
    public class StatsTests : EngineHost
    {
        static KillsAccumulator StartAndKillTheGuard()
        {
            Scenes.RegisterAll();
            Scenes.StartLevel(Scenes.TestLevel);
            EngineLoop.Run(60, 1f / 30f);
            Assert.True(Commands.Run(new[] { "select", "Lifeform" }));
            Assert.True(Commands.Run(new[] { "attack", "Guard" }));
            Assert.True(Commands.Run(new[] { "ability", "1", "Guard" }));
            return Singleton.GetSingletonOfType<KillsAccumulator>();
        }

        [Fact]
        public void WithoutSteamASecondStartAddsItsKillToTheStoredTotal()
        {
            Assert.Equal(1, StartAndKillTheGuard().AccumulatedKills);

            EngineLoop.Reset(); // the game is started again on the same player's data
            KillsAccumulator kills = StartAndKillTheGuard();

            Assert.Equal(2, kills.AccumulatedKills);
            Assert.Contains(AchievementScene.TotalKills + ":2", PlayerPrefs.GetString("INTSTAT"));
        }
    }
}
