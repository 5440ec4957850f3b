using Example;
using Solnelix.Saving;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>The main menu after a win: Continue onto the campaign's autosave in a new run, and New Game.</summary>
    public class CampaignMenuTests : EngineHost
    {
        const float Frame = 1f / 30f;

        static void Click(string _name)
        {
            Assert.Contains(MenuCommands.Clickables(), g => g.name == _name);
            MenuCommands.Click(_name);
            EngineLoop.Step(Frame);
        }

        static void RunWhile(System.Func<bool> _condition, int _frames)
        {
            for (int i = 0; i < _frames && _condition(); i++) EngineLoop.Step(Frame);
        }

        [Fact]
        public void InANewRunContinueOntoTheMenuAutosaveOpensTheTerminalAndNewGameStartsAFreshCampaign()
        {
            // Win the test mission and go back to the menu, which autosaves the campaign.
            Scenes.RegisterAll();
            Scenes.StartLevel(Scenes.TestLevel);
            EngineLoop.Run(60, Frame);
            WorldCommands.Select("Lifeform");
            WorldCommands.Tile(MissionScene.Exit.x.ToString(), MissionScene.Exit.y.ToString(), 1);
            RunWhile(() => GameStateManager.Instance.CurrentGameState == GameState.InProgress, 300);
            Click("Continue");
            RunWhile(() => SceneManager.GetActiveScene().name != Scenes.MainMenu, 90);
            EngineLoop.Run(5, Frame);
            string autosave = SaveManager.MostRecentSaveSlot;
            Assert.True(SaveManager.GetSlotInfo(autosave).isAutosave);

            // A new run on the same data: the start menu, then Continue loads the menu's autosave.
            EngineLoop.Reset();
            Scenes.RegisterAll();
            SceneManager.LoadScene(Scenes.MainMenu);
            EngineLoop.Step(Frame);
            Assert.False(GameObject.Find("CampaignMenu") != null);
            Click("Continue");
            RunWhile(() => SaveManager.lastSlotLoaded != autosave || SceneManager.GetSceneByName(Scenes.Loading).isLoaded, 120);
            EngineLoop.Run(5, Frame);
            Assert.True(GameObject.Find("CampaignMenu") != null);
            Mission first = CampaignProgress.Instance.FirstMission;
            Assert.Same(first.unlockedMissions[0], CampaignProgress.Instance.CurrentMission);

            // New Game: the menu reloads on a fresh campaign, onto the terminal.
            Click("MainMenuBack");
            Click("NewGame");
            EngineLoop.Run(10, Frame);
            Assert.Same(first, CampaignProgress.Instance.CurrentMission);
            Click("TestMission");
            Assert.Contains(MenuCommands.Clickables(), g => g.name == "Deploy");
        }
    }
}
