/*
 * Starts the test level and follows the Loading scene's LoadingBar frame by frame. The test keeps
 * the last fill value seen, then checks that the bar ended full and that initialisation is over.
 */
using Example;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>The Loading scene's bar follows the level's load to the end.</summary>
    public class LoadingTests : EngineHost
    {
        [Fact]
        public void TheLoadingBarFillsWhileTheLevelLoads()
        {
            Scenes.RegisterAll();
            Scenes.StartLevel(Scenes.TestLevel);
            float fill = 0f;
            // The i == 0 clause forces a first step before the Loading scene can report itself
            // loaded. After that, the loop runs while Loading stays loaded, for at most 90 frames.
            for (int i = 0; i < 90 && (i == 0 || SceneManager.GetSceneByName(Scenes.Loading).isLoaded); i++)
            {
                EngineLoop.Step(1f / 30f);
                LoadingBar bar = Object.FindObjectOfType<LoadingBar>();
                // Fill is read as the bar rect's anchorMax.x. The value kept is the last one seen
                // while the bar still existed.
                if (bar != null) fill = bar.rect.anchorMax.x;
            }
            // The third argument compares to two decimal places.
            Assert.Equal(1f, fill, 2);
            Assert.False(InitialisationManager.Initialising);
        }
    }
}
