/*
 * Covers campaign progress in the test level. A save made through the pause menu shows the time
 * played, both in its slot info and on its row in the slot list. Reaching the exit within par
 * completes an achievement stored in PlayerPrefs, and the win screen's Next Mission button loads
 * the second mission.
 */
using System.Linq;
using Example;
using Solnelix.Saving;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>The campaign's progress: the time played on saves, and the win screen's Next Mission.</summary>
    public class MissionProgressTests : EngineHost
    {
        const float Frame = 1f / 30f;

        static void Click(string _name)
        {
            Assert.Contains(MenuCommands.Clickables(), g => g.name == _name);
            MenuCommands.Click(_name);
            EngineLoop.Step(Frame);
        }

        static void StartTestLevel()
        {
            Scenes.RegisterAll();
            Scenes.StartLevel(Scenes.TestLevel);
            EngineLoop.Run(60, Frame);
        }

        [Fact]
        public void ASaveShowsTheTimePlayed()
        {
            StartTestLevel();
            // Escape opens the pause menu, and three frames pass before its Save button is
            // clicked.
            Input.Tap(KeyCode.Escape);
            EngineLoop.Run(3, Frame);
            Click("Save");
            Click("NewSave");
            Click("SaveGame");
            SaveLoadCommands.Type("timed");
            Click("AcceptSaveName");

            string slot = SaveManager.lastSlotSaved;
            // A fresh level records zero time, formatted with padded hour and minute fields.
            Assert.Equal("  0h  0m", SaveManager.GetSlotInfo(slot).gameTime);
            // The slot's row is the child of the PrepareSaveSlotButtons object whose name equals
            // the slot name.
            Transform row = Object.FindObjectOfType<PrepareSaveSlotButtons>().transform.Cast<Transform>().First(t => t.name == slot);
            Assert.Equal("[Played   0h  0m]", row.Find("GameTime").GetComponent<TMP_Text>().text);
        }

        [Fact]
        public void WonWithinParTheAchievementIsCompletedAndNextMissionLoadsTheSecondMission()
        {
            StartTestLevel();
            WorldCommands.Select("Lifeform");
            WorldCommands.Tile(MissionScene.Exit.x.ToString(), MissionScene.Exit.y.ToString(), 1);
            // Steps up to 300 frames, ten simulated seconds, while the game is still InProgress.
            for (int i = 0; i < 300 && GameStateManager.Instance.CurrentGameState == GameState.InProgress; i++) EngineLoop.Step(Frame);
            // Achievements are kept in one PlayerPrefs string where each entry reads name:True
            // once completed.
            Assert.Contains(MissionProgressScene.ParAchievement + ":True", PlayerPrefs.GetString("ACHIEVEMENTS"));

            Click("NextMission");
            // Waits until the next level is loaded and initialisation is over, for at most 120
            // frames.
            for (int i = 0; i < 120 && (!SceneManager.GetSceneByName(MissionScene.NextLevel).isLoaded || InitialisationManager.Initialising); i++) EngineLoop.Step(Frame);
            Assert.True(SceneManager.GetSceneByName(MissionScene.NextLevel).isLoaded);
            Assert.Equal(MissionScene.NextLevel, CampaignProgress.Instance.LoadedMission.sceneName);
        }
    }
}
