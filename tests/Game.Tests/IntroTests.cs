/*
 * Runs the main menu's flows frame by frame. Going through New Game to deployment must play the
 * intro movie once in the first level and leave it off when that level starts again. Credits must
 * scroll down and then hand back to the menu.
 */
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The intro: New Game plays it in the first level once; the level's next start goes without it.</summary>
    public class IntroTests : EngineHost
    {
        static Transform Intro()
        {
            // Goes through Grid with transform.Find, which, unlike GameObject.Find, also returns
            // an inactive child, so the hidden intro can still be checked.
            return GameObject.Find("Grid").transform.Find("Intro");
        }

        [Fact]
        public void NewGamePlaysTheIntroInTheFirstLevelAndTheLevelsNextStartDoesNot()
        {
            Scenes.RegisterAll();
            SceneManager.LoadScene(Scenes.MainMenu);
            EngineLoop.Step(1f / 30f);
            foreach (string button in new[] { "NewGame", "TestMission", "Deploy" })
            {
                MenuCommands.Click(button);
                EngineLoop.Run(10, 1f / 30f); // New Game reloads the menu
            }
            EngineLoop.Run(30, 1f / 30f);

            Assert.True(Intro().gameObject.activeSelf);
            var movie = (MovieTexture)Intro().GetComponentInChildren<VideoPlayer>().GetComponent<Image>().material.mainTexture;
            Assert.True(movie.isPlaying);
            // 150 frames of 1/30 s is five seconds, by which point the movie has finished.
            EngineLoop.Run(150, 1f / 30f);
            Assert.False(movie.isPlaying);
            Assert.Equal(IntroScene.HunterCaption, Intro().Find("HunterCaption").GetComponent<Text>().text);

            Scenes.StartLevel(Scenes.TestLevel);
            EngineLoop.Run(60, 1f / 30f);

            Assert.False(Intro().gameObject.activeSelf);
            Assert.Null(Object.FindObjectOfType<VideoPlayer>());
        }

        [Fact]
        public void TheCreditsScrollFromTheTopDownAndThenTheMenuLoadsAgain()
        {
            Scenes.RegisterAll();
            SceneManager.LoadScene(Scenes.MainMenu);
            EngineLoop.Step(1f / 30f);
            MenuCommands.Click("Credits");
            Scrollbar bar = GameObject.Find("CreditsScrollbar").GetComponent<Scrollbar>();

            // Top to bottom: a vertical scrollbar's 1 is the top.
            EngineLoop.Run(30, 1f / 30f);
            // A value between 0.6 and 0.9 after one second shows the bar has moved down from the
            // top but not reached the bottom.
            Assert.InRange(bar.value, 0.6f, 0.9f);
            EngineLoop.Run(120, 1f / 30f);
            // The null check covers a scrollbar destroyed along with the credits, which Unity's
            // equality reports as null.
            Assert.False(bar != null && bar.gameObject.activeInHierarchy); // the menu has loaded again
        }
    }
}
