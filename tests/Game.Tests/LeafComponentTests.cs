/*
 * Builds a scene in code holding a disabled Door and an EnableAfterTime timer set to enable it
 * after 0.5 seconds. The test then steps the engine in 0.1 second frames and checks that the door
 * turns on only after its time has passed.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class LeafComponentTests : EngineHost
    {
        [Fact]
        public void EnableAfterTimeEnablesItsObjectsOnceItsTimeHasPassed()
        {
            GameObject door = null;
            SceneManager.Register("Timer", () =>
            {
                door = new GameObject("Door");
                door.SetActive(false);
                var timer = new GameObject("Timer").AddComponent<EnableAfterTime>();
                timer.time = 0.5f;
                timer.mode = EnableAfterTime.Mode.Enable;
                timer.gameObjects.Add(door);
            });
            SceneManager.LoadScene("Timer");

            // Five steps of 0.1 seconds total 0.5 seconds, and the door is still off.
            EngineLoop.Run(5, 0.1f);
            Assert.False(door.activeSelf);
            // Two more steps bring the total to 0.7 seconds, and by then the door is on.
            EngineLoop.Run(2, 0.1f);
            Assert.True(door.activeSelf);
        }
    }
}
