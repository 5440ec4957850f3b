using System;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The camera side of the host: holds keys down for a number of frames (the pan bindings read
    /// held keys), turns the mouse wheel (a zoom binding), prints the camera, and reports when the
    /// game's camera starts or stops following a unit or a focus point.
    /// </summary>
    public static class CameraCommands
    {
        const float FrameTime = 1f / 30f;

        static TrackTarget lastTrack;
        static FocusPoint lastFocus;

        /// <summary>Holds _key down for _frames frames, then lets it go.</summary>
        public static bool Hold(string _key, string _frames)
        {
            if (!Enum.TryParse(_key, true, out KeyCode key) || !Enum.IsDefined(typeof(KeyCode), key)) return false;
            int frames = 30;
            if (_frames != null && (!int.TryParse(_frames, out frames) || frames < 1)) return false;
            Input.Press(key);
            EngineLoop.Run(frames, FrameTime);
            Input.Release(key);
            EngineLoop.Step(FrameTime);
            Print();
            return true;
        }

        /// <summary>Turns the mouse wheel one notch a frame, _notches times: "in" is the positive zoom binding, "out" the negative.</summary>
        public static bool Zoom(string _direction, string _notches)
        {
            float sign = _direction == "in" ? 1f : _direction == "out" ? -1f : 0f;
            int notches = 1;
            if (sign == 0f || (_notches != null && (!int.TryParse(_notches, out notches) || notches < 1))) return false;
            for (int i = 0; i < notches; i++)
            {
                // One frame with the wheel turned, one without, so each notch is a new press.
                Input.SetScroll(new Vector2(0f, sign));
                EngineLoop.Run(2, FrameTime);
            }
            EngineLoop.Run(30, FrameTime); // the zoom eases to its target
            Print();
            return true;
        }

        /// <summary>Prints the main camera's position and rotation, the point it looks at, its turn and zoom.</summary>
        public static void Print()
        {
            CameraManager manager = CameraManager.Instance;
            if (manager == null) { Console.WriteLine("[camera] none (not in a level)"); return; }
            Transform t = manager.mainPosition;
            Vector3 euler = t.rotation.eulerAngles + Vector3.zero; // + 0 prints -0 as 0
            string line = "[camera] at " + t.position.ToString("F2") + ", rotation (pitch " + euler.x.ToString("F1") + ", yaw " + euler.y.ToString("F1") + ")";
            LookAtPointCam look = LookAtPointCam.Instance;
            if (look != null)
                line += ", looking at " + look.LookAtPoint.ToString("F2") + ", turning to " + look.TargetAngle.ToString("F0")
                    + ", zoom " + look.CurrentZoom.ToString("F2") + " (to " + look.TargetZoom.ToString("F2") + ")";
            Console.WriteLine(line);
        }

        /// <summary>At the end of a frame: prints when the camera starts or stops following a unit or a focus point.</summary>
        public static void Report()
        {
            TrackingCam tracking = TrackingCam.Instance;
            TrackTarget track = tracking != null ? tracking.CurrentTrackTarget : null;
            if (track != lastTrack)
            {
                lastTrack = track;
                if (track != null) Console.WriteLine("[camera] following " + (track.entity != null ? track.entity.name : "?") + " (" + track.reason.Replace('\n', ' ') + ")");
                else LookingAt("[camera] stops following");
            }
            FocusPointCam focusCam = FocusPointCam.Instance;
            FocusPoint focus = focusCam != null ? focusCam.Current : null;
            if (focus != lastFocus)
            {
                lastFocus = focus;
                if (focus != null) Console.WriteLine("[camera] focusing on " + focus.name);
                else LookingAt("[camera] focus ends");
            }
        }

        static void LookingAt(string _what)
        {
            LookAtPointCam look = LookAtPointCam.Instance;
            Console.WriteLine(_what + (look != null ? ", looking at " + look.LookAtPoint.ToString("F2") : ""));
        }
    }
}
