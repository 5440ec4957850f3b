/*
 * Starts the test level and checks its initial state: every tile is built, three entities exist,
 * and the game is on the Alien turn, turn 1. The test then ends that turn and steps until the
 * Human side's AI turn has played out and the turn count reaches 3.
 */
using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class LevelTests : EngineHost
    {
        [Fact]
        public void TheTestLevelStartsOnTheAlienTurnAndEndingItRunsTheHumanTurn()
        {
            Scenes.RegisterAll();
            Scenes.StartLevel(Scenes.TestLevel);
            EngineLoop.Run(60, 1f / 30f);

            Assert.False(InitialisationManager.Initialising);
            // One Tile exists per grid cell, so the count is Width times Depth.
            Assert.Equal(TestLevelScene.Width * TestLevelScene.Depth, Object.FindObjectsOfType<Tile>().Length);
            Assert.Equal(3, LifeformManager.Instance.allEntities.Count); // two lifeforms and the guard
            Assert.Equal(TurnManager.TurnType.Alien, TurnManager.Instance.CurrentTurn);
            Assert.Equal(1, TurnManager.Instance.TurnCount);

            Input.Tap(KeyCode.Return);
            bool humanTurnSeen = false;
            // The cap is 1200 frames, forty simulated seconds. humanTurnSeen is checked on every
            // frame because the Human turn is already over by the time the loop exits on turn 3.
            for (int i = 0; i < 1200 && TurnManager.Instance.TurnCount < 3; i++) // the guard's AI turn plays out
            {
                EngineLoop.Step(1f / 30f);
                humanTurnSeen |= TurnManager.Instance.CurrentTurn == TurnManager.TurnType.Human;
            }
            Assert.True(humanTurnSeen);
            // Turn 1 is Alien, turn 2 is Human, and turn 3 returns control to the Alien side.
            Assert.Equal(TurnManager.TurnType.Alien, TurnManager.Instance.CurrentTurn);
            Assert.Equal(3, TurnManager.Instance.TurnCount);
        }
    }
}
