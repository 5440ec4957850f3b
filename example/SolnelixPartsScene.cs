using System;
using System.Collections.Generic;
using System.Globalization;
using Solnelix;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The framework's level pieces, as a level designer places them. In the enemy level: an
    /// overview rig of the older kind (CameraControl: its camera, the RotationPoint it turns about,
    /// and its audio listener kept between rig and camera by a TransformLerp) that pans, turns and
    /// zooms with the player's bindings; a debug trigger (DebugTrigger) that a debug button sets
    /// off, which takes the overview camera to a camera point over the exit (CameraPoint, a lerp);
    /// a crate placeholder that the crate prefab replaces as the level wakes (ReplaceWithPrefab),
    /// the crate blocking its tile's links (PathRemoveConnections); the exit's sign, instantiated
    /// under it (InstantiatePrefabs); the workstation's screen, which comes on a moment after the
    /// workstation wakes (LazyLoad); and the lightning asset's demo arc (Tester: holding the left
    /// mouse button bursts it). In the test level: the room's lighting schemes keep whether they
    /// are on in a save (GameObjectSave), and a hatch at the checkpoint corner that opens when the
    /// checkpoint is reached keeps that its clip has played (AnimationSave).
    /// </summary>
    public static class SolnelixPartsScene
    {
        /// <summary>The enemy level's part.</summary>
        public static void Enemies(Transform _grid)
        {
            // The overview rig: pans with the keys only (the host's mouse rests in the screen's corner).
            GameObject rig = Scenes.Make("CameraControl");
            rig.SetActive(false);
            rig.transform.position = new Vector3(2.5f, 0f, 1.5f);
            Scenes.Make("RotationPoint", rig.transform);
            var cam = Wire.Add<Camera>("ControlCamera", rig.transform);
            cam.transform.localPosition = new Vector3(0f, 8f, -5f);
            cam.transform.LookAt(rig.transform.position);
            var listener = Wire.Add<TransformLerp>("ControlListener", rig.transform);
            listener.gameObject.AddComponent<AudioListener>();
            listener.point1 = rig.transform;
            listener.point2 = cam.transform;
            var control = rig.AddComponent<CameraControl>();
            control.cam = cam;
            control.audioListenerLerp = listener;
            control.allowEdgePanning = false;
            control.movementSpeed = 10;
            control.tempCamTransform = Scenes.Make("TempCamTransform").transform;
            rig.SetActive(true);

            // The debug trigger and its button; it takes the overview camera to the point over the exit.
            var point = Scenes.Make("ExitCameraPoint").AddComponent<CameraPoint>();
            point.transform.position = new Vector3(5f, 6f, -2f);
            point.transform.LookAt(new Vector3(5f, 0f, 1f));
            point.transitionType = TransitionType.Lerp;
            point.lerpDuration = 1f;
            var debug = Wire.Add<DebugTrigger>("DebugTrigger", _grid);
            debug.onTriggered = new UnityEvent();
            debug.onUpdate = new UnityEvent();
            debug.onTriggered.AddListener(() =>
            {
                Console.WriteLine("[trigger] " + debug.name + " set off");
                control.UpdateTempCamTransform();
                control.OverrideTransform = control.tempCamTransform;
                point.StartCoroutine(point.DoCameraPoint(control.tempCamTransform));
            });
            Wire.Button("SetOffDebugTrigger", Wire.Add<Canvas>("DebugCanvas").transform).onClick.AddListener(debug.SetOffTrigger);

            // A crate placeholder on tile 0,3, replaced by the crate prefab, which blocks moves onto its tile.
            GameObject crate = EngineLoop.NewPrefab("Crate");
            crate.AddComponent<MeshRenderer>();
            crate.AddComponent<GridObject>();
            crate.AddComponent<PathRemoveConnections>().blockMovement = true;
            GameObject placeholder = Scenes.Make("Crate", _grid.Find("Room"));
            placeholder.SetActive(false);
            placeholder.transform.position = new Vector3(0f, 0f, 3f);
            var replace = placeholder.AddComponent<ReplaceWithPrefab>();
            replace.prefab = crate;
            replace.onSpawn += _instance => Console.WriteLine("[props] " + _instance.name + " placeholder replaced by its prefab");
            placeholder.SetActive(true);

            GameObject sign = EngineLoop.NewPrefab("ExitSign");
            sign.AddComponent<Light>().color = Color.green;
            GameObject mount = Scenes.Make("ExitSignMount", _grid.Find("Exit"));
            mount.SetActive(false);
            mount.AddComponent<InstantiatePrefabs>().prefabs.Add(sign);
            mount.SetActive(true);

            GameObject monitor = Scenes.Make("Monitor", _grid.Find("Workstation"));
            monitor.SetActive(false);
            monitor.AddComponent<LazyLoad>().GO = Wire.Add<MeshRenderer>("Screen", monitor.transform).gameObject;
            monitor.SetActive(true);

            GameObject demo = Scenes.Make("LightningDemo");
            demo.transform.position = new Vector3(5f, 1f, 3f);
            demo.AddComponent<Spektr.LightningRenderer>();
            demo.AddComponent<Tester>();
        }

        /// <summary>The test level's part: saved light schemes, and the checkpoint's hatch.</summary>
        public static void Level(Transform _grid)
        {
            Transform props = Array.Find(_grid.gameObject.scene.GetRootGameObjects(), g => g.name == "Props").transform;
            foreach (string scheme in new[] { "LightManager/Scheme1", "LightManager/Scheme2", "Lamp/LampWhite", "Lamp/LampRed" })
                props.Find(scheme).gameObject.AddComponent<GameObjectSave>();
            GameObject hatch = Scenes.Make("FloorHatch", _grid);
            hatch.transform.position = new Vector3(0f, 0f, TestLevelScene.Depth - 1);
            var animation = hatch.AddComponent<Animation>();
            animation.playAutomatically = false;
            animation.AddClip(new AnimationClip { name = "HatchOpen", length = 1f }, "HatchOpen");
            hatch.AddComponent<AnimationSave>();
            _grid.Find("CheckpointTrigger").GetComponent<TileReachedTrigger>().onTriggered.AddListener(() => animation.Play("HatchOpen"));
        }

        static readonly Dictionary<object, string> last = new Dictionary<object, string>();

        /// <summary>Prints what these pieces change.</summary>
        public static void Report()
        {
            foreach (CameraControl control in UnityEngine.Object.FindObjectsOfType<CameraControl>())
            {
                Transform listener = control.audioListenerLerp.transform;
                Settled(control, "[camera] " + control.name + ": rig at " + V(control.transform.position) + " turned " + F(control.transform.eulerAngles.y)
                    + ", camera at " + V(control.cam.transform.position, "0") + ", zoom " + F(control.zoom) + ", listener at " + V(listener.position, "0") + " (ratio " + F(control.audioListenerLerp.ratio) + ")");
            }
            foreach (PathRemoveConnections blocker in UnityEngine.Object.FindObjectsOfType<PathRemoveConnections>())
            {
                GridObject at = blocker.GetComponent<GridObject>();
                PathNode node = Grid.Instance != null && at != null ? Grid.Instance.GetGridObjectsWithComponent<PathNode>(at.position).First() : null;
                if (node != null)
                    Changed(blocker, "[props] " + blocker.name + " on tile " + at.x + "," + at.z + (blocker.blockMovement ? " blocks movement" : " lets units by") + ": " + node.movementConnections.Count + " move links");
            }
            foreach (InstantiatePrefabs holder in UnityEngine.Object.FindObjectsOfType<InstantiatePrefabs>())
                Changed(holder, "[props] " + holder.name + " holds " + (holder.transform.childCount > 0 ? holder.transform.GetChild(holder.transform.childCount - 1).name : "nothing"));
            foreach (LazyLoad lazy in UnityEngine.Object.FindObjectsOfType<LazyLoad>())
                Changed(lazy, "[props] " + lazy.name + "'s " + lazy.GO.name + (lazy.GO.activeSelf ? " on" : " off"));
            foreach (Tester demo in UnityEngine.Object.FindObjectsOfType<Tester>())
                Changed(demo, "[props] " + demo.name + " throttle " + F(demo.GetComponent<Spektr.LightningRenderer>().throttle));
            foreach (AnimationSave saved in UnityEngine.Object.FindObjectsOfType<AnimationSave>())
            {
                var times = (Dictionary<string, float>)typeof(AnimationSave).GetField("stateTimes", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(saved);
                if (times.Count > 0) Changed(saved, "[props] " + saved.name + " has played " + string.Join(", ", times.Keys) + " (kept in a save)");
            }
        }

        static string F(float _value, string _format = "0.0") { return _value.ToString(_format, CultureInfo.InvariantCulture); }

        static string V(Vector3 _v, string _format = "0.0") { return "(" + F(_v.x, _format) + ", " + F(_v.y, _format) + ", " + F(_v.z, _format) + ")"; }

        static readonly Dictionary<object, string> moving = new Dictionary<object, string>();

        /// <summary>Prints _line once it holds for two frames in a row (where a pan, turn or lerp ends).</summary>
        static void Settled(object _key, string _line)
        {
            bool still = moving.TryGetValue(_key, out string before) && before == _line;
            moving[_key] = _line;
            if (still) Changed(_key, _line);
        }

        static void Changed(object _key, string _line)
        {
            if (last.TryGetValue(_key, out string was) && was == _line) return;
            last[_key] = _line;
            Console.WriteLine(_line);
        }
    }
}
