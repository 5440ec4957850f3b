/*
 * Attacks the guard and records every clip that plays on an audio source parented under the Guard
 * object. The listener samples the playing sources at each frame end through
 * EngineLoop.FrameEnded, so short clips are caught.
 */
using System.Collections.Generic;
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>Sound: a hit makes the struck unit cry out and sound the impact, through its EntityAudio's libraries.</summary>
    public class SoundTests : EngineHost
    {
        [Fact]
        public void HittingTheGuardPlaysItsHurtAndImpactSoundsAtTheGuard()
        {
            Scenes.RegisterAll();
            Scenes.StartLevel(Scenes.TestLevel);
            EngineLoop.Run(60, 1f / 30f);
            var heard = new List<string>();
            System.Action listen = () =>
            {
                foreach (AudioSource source in Object.FindObjectsOfType<AudioSource>())
                    if (source.isPlaying && source.transform.parent != null && source.transform.parent.name == "Guard") heard.Add(source.clip.name);
            };
            EngineLoop.FrameEnded += listen;
            try
            {
                Assert.True(Commands.Run(new[] { "select", "Lifeform" }));
                Assert.True(Commands.Run(new[] { "attack", "Guard" }));
            }
            finally
            {
                EngineLoop.FrameEnded -= listen;
            }
            Assert.Contains("guard_hurt", heard);
            Assert.Contains("guard_impact", heard);
            Assert.DoesNotContain("guard_death", heard);
        }
    }
}
