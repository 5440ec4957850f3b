/*
 * Runs the test level through three paths. The pause menu freezes time and blocks the end-turn key
 * until it is closed. The debug panel's InfiniteAP cheat leaves a moved lifeform at full AP. A key
 * binding saved in PlayerPrefs before the level starts replaces the default end-turn key.
 */
using System.Linq;
using Example;
using SRDebugger.Internal;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    public class PauseAndDebugTests : EngineHost
    {
        const float Frame = 1f / 30f;

        static void StartTestLevel()
        {
            Scenes.RegisterAll();
            Scenes.StartLevel(Scenes.TestLevel);
            EngineLoop.Run(60, Frame);
        }

        [Fact]
        public void ThePauseMenuStopsTheTurnAndThePauseKeyResumes()
        {
            StartTestLevel();
            Input.Tap(KeyCode.Escape);
            EngineLoop.Run(5, Frame);
            Assert.True(PauseMenu.Instance.IsPauseMenuActive);
            Assert.True(TimeManager.Instance.paused);
            // Pausing sets Time.timeScale to 0 along with the TimeManager's paused flag.
            Assert.Equal(0f, Time.timeScale);

            // The end-turn key does nothing while paused.
            Input.Tap(KeyCode.Return);
            EngineLoop.Run(30, Frame);
            // Thirty frames after Return, the turn and its count are unchanged.
            Assert.Equal(TurnManager.TurnType.Alien, TurnManager.Instance.CurrentTurn);
            Assert.Equal(1, TurnManager.Instance.TurnCount);

            Input.Tap(KeyCode.Escape);
            EngineLoop.Run(5, Frame);
            Assert.False(PauseMenu.Instance.IsPauseMenuActive);
            Assert.False(TimeManager.Instance.paused);
            // Resuming sets timeScale back to 1, and the same Return tap then ends the Alien turn.
            Assert.Equal(1f, Time.timeScale);
            Input.Tap(KeyCode.Return);
            EngineLoop.Run(30, Frame);
            Assert.Equal(TurnManager.TurnType.Human, TurnManager.Instance.CurrentTurn);
        }

        [Fact]
        public void InfiniteAPSetThroughTheDebugPanelKeepsTheLifeformsAPAfterAMove()
        {
            StartTestLevel();
            SRDebug.Instance.ShowDebugPanel();
            // Single fails unless exactly one debug option is named InfiniteAP.
            OptionDefinition infiniteAP = SRDebug.Instance.Options.Single(o => o.Name == "InfiniteAP");
            Assert.Equal("Cheats", infiniteAP.Category);
            // The finally block sets the option back to false and hides the panel, even when an
            // assertion fails.
            infiniteAP.Value = "true";
            try
            {
                WorldCommands.Select("Lifeform");
                WorldCommands.Tile("2", "0", 1);
                EngineLoop.Run(60, Frame);
                Entity lifeform = LifeformManager.Instance.allEntities.Single(e => e.name == "Lifeform");
                // The move to tile 2,0 completed, yet the next assertion finds AP still at its
                // maximum.
                Assert.Equal(2, lifeform.CurrentTile.gridObject.x);
                Assert.Equal(lifeform.AP.Max.Value, lifeform.AP.Current.Value);
            }
            finally
            {
                infiniteAP.Value = false;
                SRDebug.Instance.HideDebugPanel();
            }
        }

        [Fact]
        public void ASavedBindingToANonDefaultKeyEndsTheTurn()
        {
            // The bindings are written before the level starts so they are in place when it loads.
            // The entry pairs the action name and the key, separated by a tab.
            PlayerPrefs.SetString("Bindings", "End Turn\tKey:Space\n");
            StartTestLevel();
            // Return, the key used elsewhere to end the turn, leaves the Alien turn in place under
            // the saved binding.
            Input.Tap(KeyCode.Return);
            EngineLoop.Run(10, Frame);
            Assert.Equal(TurnManager.TurnType.Alien, TurnManager.Instance.CurrentTurn);
            // Space, the bound key, ends the Alien turn.
            Input.Tap(KeyCode.Space);
            EngineLoop.Run(10, Frame);
            Assert.Equal(TurnManager.TurnType.Human, TurnManager.Instance.CurrentTurn);
        }
    }
}
