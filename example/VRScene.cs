using System;
using System.Collections.Generic;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The VR rig as the editor sets it up, used when the engine starts with a headset ("--vr"
    /// sets VRSettings.enabled before the first scene, as the engine does): VRManager on the main
    /// camera turns VR on (its camera control, reticule and 96 degree view); the line-of-sight and
    /// UI cameras follow the main camera's view (VRFOV); the player's seat (ChangeVRView: the game
    /// pose, and the cutscene pose while one plays) holds the two touch controllers
    /// (TouchController); the HUD's VR pause menu shows while the game is paused (VRPauseMenu); and
    /// each lifeform carries an ability button that shows over it while it is selected
    /// (AbilityButtonVR). The touch controllers are a device (InControl's "Oculus Touch") whose
    /// stick and poses the host feeds: "vr turn X" holds the right stick, "vr hand L|R X Y Z" moves
    /// a hand.
    /// </summary>
    public static class VRScene
    {
        static readonly InControl.InputDevice touch = new InControl.InputDevice("Oculus Touch");

        /// <summary>Master's part: the VR cameras, the seat with the hands, the VR pause menu.</summary>
        public static void Master()
        {
            GameObject camera = GameObject.Find("Main Camera");
            var vr = camera.GetComponent<VRManager>();
            // The VR control comes last among the camera's controllers, so its turn is the one that stays.
            UnityEngine.Object.DestroyImmediate(vr.vrCamControl);
            vr.vrCamControl = camera.AddComponent<VRCameraControl>();
            vr.vrCamControl.eyeTrans = camera.transform;
            vr.vrCamControl.rotationOffset = new Vector2(60f, 0f); // the seated player's view: looking down on the room from the rig's height
            vr.vrCamControl.minMaxHeight = new Vector2(2f, 10f);
            vr.LOSCam = FollowingCamera("LOSCamera", camera);
            vr.UICam = FollowingCamera("UICamera", camera);

            Transform rig = camera.transform.parent;
            GameObject seat = Scenes.Make("VRView", rig);
            seat.SetActive(false);
            var view = seat.AddComponent<ChangeVRView>();
            view.tempTransform = Scenes.Make("GameSeat", rig).transform;
            view.originalTransform = Scenes.Make("CutsceneSeat", rig).transform;
            view.originalTransform.position = new Vector3(0f, 2f, -3f);
            Wire.Add<TouchController>("LeftHand", seat.transform).controller = OVRInput.Controller.LTouch;
            Wire.Add<TouchController>("RightHand", seat.transform).controller = OVRInput.Controller.RTouch;
            seat.SetActive(true);

            Transform hud = GameObject.Find("HUD Canvas").transform;
            // The ability bar reads, in VR, whether each ability button can be pressed from the Button on its root.
            var buttonPrefab = (GameObject)typeof(AbilityBar).GetField("entityButtonPrefab", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).GetValue(hud.GetComponentInChildren<AbilityBar>(true));
            if (UnityEngine.VR.VRSettings.enabled && buttonPrefab.GetComponent<UnityEngine.UI.Button>() == null) buttonPrefab.AddComponent<UnityEngine.UI.Button>();
            GameObject menu = Scenes.Make("VRPauseMenuPanel", hud);
            menu.SetActive(false);
            Wire.Add<VRPauseMenu>("VRPauseMenu", hud).vrPauseMenu = menu;
        }

        /// <summary>A camera under the main one whose field of view follows it.</summary>
        static Camera FollowingCamera(string _name, GameObject _main)
        {
            GameObject go = Scenes.Make(_name, _main.transform);
            go.SetActive(false);
            var camera = go.AddComponent<Camera>();
            go.AddComponent<VRFOV>().camToMatch = _main.GetComponent<Camera>();
            go.SetActive(true);
            return camera;
        }

        /// <summary>The level's part: each unit's VR ability button (a lifeform keeps it; a human's removes itself).</summary>
        public static void Level(Transform _grid)
        {
            foreach (Entity unit in _grid.GetComponentsInChildren<Entity>())
            {
                var button = Wire.Add<AbilityButtonVR>("AbilityButtonVR", unit.transform);
                button.entity = unit;
                button.abilityImage = Scenes.Make("AbilityImage", button.transform);
                button.abilityImage.AddComponent<UnityEngine.UI.Image>().material = new Material(Shader.Find("Custom/GrayScale")); // the ability bar shows the chosen ability's icon on it
            }
        }

        /// <summary>"vr turn X [N]": holds the touch's right stick at X for N frames (default 10); "vr hand L|R X Y Z": puts a hand there.</summary>
        public static bool Command(string[] _words)
        {
            if (_words.Length > 2 && _words[1] == "turn" && float.TryParse(_words[2], out float x))
            {
                InControl.InputManager.AttachDevice(touch);
                touch.RightStickX = x;
                EngineLoop.Run(_words.Length > 3 ? int.Parse(_words[3]) : 10, 1f / 30f);
                touch.RightStickX = 0f;
                CameraCommands.Print();
                return true;
            }
            if (_words.Length > 5 && _words[1] == "hand")
            {
                var hand = _words[2].ToUpperInvariant() == "L" ? OVRInput.Controller.LTouch : OVRInput.Controller.RTouch;
                InControl.InputManager.AttachDevice(touch);
                OVRInput.SetLocalControllerPose(hand, new Vector3(float.Parse(_words[3]), float.Parse(_words[4]), float.Parse(_words[5])), Quaternion.identity);
                return true;
            }
            return false;
        }

        static string last = "";

        /// <summary>Prints VR turning on, the hands' places, the VR pause menu and the lifeforms' VR ability buttons, as they change.</summary>
        public static void Report()
        {
            VRManager vr = VRManager.Instance;
            if (vr == null || !vr.vrEnabled) return;
            var parts = new List<string> { "[vr] on, field of view " + vr.mainCam.fieldOfView + " (line of sight " + vr.LOSCam.fieldOfView + ", UI " + vr.UICam.fieldOfView + ")" };
            foreach (TouchController hand in UnityEngine.Object.FindObjectsOfType<TouchController>())
                parts.Add("[vr] " + hand.name + " at " + hand.transform.localPosition);
            foreach (VRPauseMenu menu in UnityEngine.Object.FindObjectsOfType<VRPauseMenu>())
                parts.Add("[vr] pause menu " + (menu.vrPauseMenu.activeSelf ? "shown" : "hidden"));
            foreach (AbilityButtonVR button in UnityEngine.Object.FindObjectsOfType<AbilityButtonVR>())
                parts.Add("[vr] ability button over " + button.entity.name + " " + (button.abilityImage.activeSelf ? "shown" : "hidden"));
            string now = string.Join("\n", parts);
            if (now == last) return;
            foreach (string part in parts)
                if (!last.Contains(part)) Console.WriteLine(part);
            last = now;
        }
    }
}
