/*
 * Walks the front-end menus by clicking named buttons. The path covers the first-run language
 * screen to the main menu, a new game deployed through the Loading scene into the test level, and
 * the Quit button. Click asserts that a button is clickable, clicks it and steps one frame, so
 * each click's result is visible before the next line runs.
 */
using Example;
using Solnelix.Saving;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>The game's start: the language screen, the main menu, the campaign's mission list, deploy and quit.</summary>
    public class MenuTests : EngineHost
    {
        static void Click(string _name)
        {
            // The test fails here if no clickable has this name.
            Assert.Contains(MenuCommands.Clickables(), g => g.name == _name);
            MenuCommands.Click(_name);
            EngineLoop.Step(1f / 30f);
        }

        [Fact]
        public void TheFirstRunShowsTheLanguageScreenAndConfirmingItOpensTheMainMenu()
        {
            Scenes.RegisterAll();
            // Scenes.First is the scene a first run opens with; the language panel is expected in
            // it.
            SceneManager.LoadScene(Scenes.First);
            EngineLoop.Run(10, 1f / 30f);

            Assert.True(GameObject.Find("LanguagePanel") != null);
            Click("Confirm");
            EngineLoop.Run(10, 1f / 30f);

            Assert.Equal(Scenes.MainMenu, SceneManager.GetActiveScene().name);
            // Confirming stores 1 under the language-chosen PlayerPrefs key.
            Assert.Equal(1, PlayerPrefs.GetInt(LanguageScreenDetect.playerprefID_languageChosen));
            Assert.Contains(MenuCommands.Clickables(), g => g.name == "NewGame");
        }

        [Fact]
        public void ANewGameDeploysToTheTestLevelThroughLoadingAndThePlayersTurnStarts()
        {
            Scenes.RegisterAll();
            SceneManager.LoadScene(Scenes.MainMenu);
            EngineLoop.Step(1f / 30f);
            // The campaign's first mission must point at the test level for the deploy below to
            // land there.
            Assert.Equal(Scenes.TestLevel, CampaignProgress.Instance.FirstMission.sceneName);

            Click("NewGame");
            EngineLoop.Run(10, 1f / 30f); // the menu reloads on the fresh campaign and opens the terminal
            Click("TestMission");
            Click("Deploy");
            bool loadingSeen = false;
            // The loop steps until the test level is loaded, for at most 90 frames. loadingSeen
            // records whether the Loading scene was loaded on any step, since it may have closed
            // again by the end.
            for (int i = 0; i < 90 && !SceneManager.GetSceneByName(Scenes.TestLevel).isLoaded; i++)
            {
                EngineLoop.Step(1f / 30f);
                loadingSeen |= SceneManager.GetSceneByName(Scenes.Loading).isLoaded;
            }

            Assert.Equal(Scenes.TestLevel, LoadLevelManager.sceneToLoad);
            Assert.True(loadingSeen);
            Assert.True(SceneManager.GetSceneByName(Scenes.TestLevel).isLoaded);
            // Same checks that the loaded mission is the very object of the first mission, not an
            // equal copy.
            Assert.Same(CampaignProgress.Instance.FirstMission, CampaignProgress.Instance.LoadedMission);
            Assert.True(CampaignProgress.Instance.FirstMission.Played);

            // The TurnManager may not exist yet right after loading, so the null case keeps the
            // loop stepping for up to 120 frames.
            for (int i = 0; i < 120 && (TurnManager.Instance == null || TurnManager.Instance.TurnCount < 1); i++) EngineLoop.Step(1f / 30f);
            Assert.False(InitialisationManager.Initialising);
            Assert.Equal(TurnManager.TurnType.Alien, TurnManager.Instance.CurrentTurn);
            Assert.Equal(1, TurnManager.Instance.TurnCount);
        }

        [Fact]
        public void QuitQuitsThroughTheMenusQuitButton()
        {
            Scenes.RegisterAll();
            SceneManager.LoadScene(Scenes.MainMenu);
            EngineLoop.Step(1f / 30f);

            Click("Quit");

            // Quitting is observed through Application.hasQuit.
            Assert.True(Application.hasQuit);
        }
    }
}
