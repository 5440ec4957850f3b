using Example;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The player's camera in a level: the pan keys move its look-at point, Q/E turn it, Tab pans to the next unit.</summary>
    public class CameraTests : EngineHost
    {
        const float Frame = 1f / 30f;

        static LookAtPointCam StartLevel()
        {
            Scenes.RegisterAll();
            Scenes.StartLevel(Scenes.TestLevel);
            EngineLoop.Run(60, Frame);
            return LookAtPointCam.Instance;
        }

        static void Hold(KeyCode _key, int _frames)
        {
            Input.Press(_key);
            EngineLoop.Run(_frames, Frame);
            Input.Release(_key);
            EngineLoop.Step(Frame);
        }

        [Fact]
        public void PanKeysMoveTheLookAtPointTheWayTheCameraFacesQTurnsItAndTabPansBackToTheUnit()
        {
            LookAtPointCam look = StartLevel();
            Transform camera = CameraManager.Instance.mainPosition;
            Vector3 start = look.LookAtPoint;
            Assert.Equal(0f, camera.rotation.eulerAngles.y, 1);

            // W pans forward (the camera faces +z): 10 units a second for 10 frames.
            Hold(KeyCode.W, 10);
            Vector3 moved = look.LookAtPoint - start;
            Assert.InRange(moved.z, 3f, 3.7f);
            Assert.Equal(0f, moved.x, 2);

            // Q turns the camera clockwise by the rotation interval, around the look-at point.
            Vector3 before = look.LookAtPoint;
            Input.Tap(KeyCode.Q);
            EngineLoop.Run(30, Frame);
            Assert.Equal(look.rotationInterval, look.TargetAngle);
            Assert.Equal(90f, camera.rotation.eulerAngles.y, 1);
            Assert.True(Vector3.Distance(before, look.LookAtPoint) < 0.05f);

            // Now facing +x, the same key pans along +x.
            before = look.LookAtPoint;
            Hold(KeyCode.W, 10);
            moved = look.LookAtPoint - before;
            Assert.InRange(moved.x, 3f, 3.7f);
            Assert.Equal(0f, moved.z, 2);

            // Tab selects the next unit of the player's side and pans to it; again, the other lifeform.
            foreach (string name in new[] { "Lifeform2", "Lifeform" })
            {
                Input.Tap(KeyCode.Tab);
                EngineLoop.Run(30, Frame);
                Vector3 lifeform = GameObject.Find(name).transform.position;
                Assert.Equal(name, Solnelix.FindInteractableObjects.Instance.Selectable.name);
                Assert.True(Vector3.Distance(new Vector3(lifeform.x, 0f, lifeform.z), new Vector3(look.LookAtPoint.x, 0f, look.LookAtPoint.z)) < 0.05f);
            }
        }

        [Fact]
        public void WhileThePauseMenuIsOpenTheKeysLeaveTheCameraStill()
        {
            LookAtPointCam look = StartLevel();
            Assert.True(Commands.Run(new[] { "click", "MenuButton" }));
            EngineLoop.Step(Frame);
            Assert.True(PauseMenu.Instance.IsPauseMenuActive);
            Vector3 start = look.LookAtPoint;

            Hold(KeyCode.W, 10);
            Input.Tap(KeyCode.Q);
            EngineLoop.Run(30, Frame);

            Assert.True(Vector3.Distance(start, look.LookAtPoint) < 0.01f);
            Assert.Equal(0f, look.TargetAngle);
        }
    }
}
