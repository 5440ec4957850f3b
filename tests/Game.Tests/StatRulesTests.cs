using System.Collections.Generic;
using Solnelix;
using Solnelix.Saving;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The clamped stats (ClampedInt over DataWrapper) that health, armour, AP and attack actions are.</summary>
    public class StatRulesTests : EngineHost
    {
        [Fact]
        public void WhileTheGameInitialisesAStatLoadsUnclampedThenEachChangeIsClampedAndHeardClamped()
        {
            var saved = new ClampedInt();
            saved.Max.BaseValue = 10;
            saved.Current.BaseValue = 7;
            string json = saved.ToJSON().Print();

            // A level's initialisation: the saved value is read in before its bounds, and is kept.
            Assert.NotNull(InitialisationManager.Instance);
            Assert.True(InitialisationManager.Initialising);
            var stat = new ClampedInt();
            stat.FromJSON(new JSONObject(json));
            Assert.Equal((7, 10), (stat.Current.Value, stat.Max.Value));

            for (int i = 0; i < 30 && InitialisationManager.Initialising; i++) EngineLoop.Step(1f / 30f);
            Assert.False(InitialisationManager.Initialising);
            var heard = new List<(int, int)>();
            stat.Current.onValueChanged += (o, n) => heard.Add((o, n));

            stat.Current.Value = 15;
            Assert.Equal(10, stat.Current.Value);
            stat.Current.Subtract(12);
            Assert.Equal(0, stat.Current.Value);
            stat.Current.Value = 8;
            stat.Max.Value = 5; // lowering a bound clamps the value too, silently
            Assert.Equal(5, stat.Current.Value);

            Assert.Equal(new List<(int, int)> { (7, 10), (10, 0), (0, 8) }, heard);
        }
    }
}
