using System.Collections.Generic;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The player's camera in a level, as the rig in "Master" holds it: CameraManager drives the
    /// controllers on its main camera each LateUpdate. LookAtPointCam keeps the camera at an offset
    /// from a point on the ground and turns and zooms it; the look-at controllers on the same
    /// object move that point in their order, each later one taking precedence:
    /// LookAtPointInputCam (the player's pan, rotate and zoom bindings), CycleUnitsCam (the
    /// switch-units key pans to the next unit), FocusPointCam (a mission's focus points) and
    /// TrackingCam (follows a unit while it acts).
    /// </summary>
    public static class CameraScene
    {
        /// <summary>
        /// The player's input controller, added right after the look-at camera so that the
        /// controllers added after it override its movement; with the turn and pan speeds the rig
        /// sets (degrees and units per second).
        /// </summary>
        public static void PlayerInput(GameObject _camera, LookAtPointCam _look)
        {
            _look.rotationSpeed = 180f;
            _look.movementSpeed = 10f;
            var input = _camera.AddComponent<LookAtPointInputCam>();
            input.lookAtPointCam = _look;
            input.ignoreInput = new List<CameraControlBase>();
        }

        /// <summary>The switch-units pan: half a second to the next unit.</summary>
        public static void Controllers(GameObject _camera)
        {
            _camera.GetComponent<CycleUnitsCam>().tabCycleTime = 0.5f;
        }
    }
}
