using System;
using System.Collections.Generic;
using Game;
using Solnelix;
using UnityEngine;
using UnityEngine.Events;

namespace Example
{
    /// <summary>
    /// The scripted level's systems: the purge of the Hall (its countdown, the doors it locks, the
    /// units it kills and the one it spares, its white-out and the alarm scheme it switches to) and
    /// the lift out of the Lab.
    /// </summary>
    public static partial class ScriptScene
    {
        public const int PurgeSeconds = 5, PurgeWarningSeconds = 3;
        /// <summary>The lift's tile (in the Hall), the switch tile that calls it, and the tile in the Lab it carries a unit to.</summary>
        public static readonly IntVector2 LiftTile = new IntVector2(0, 1), SwitchTile = new IntVector2(1, 0), LiftArrival = new IntVector2(1, 3);

        static GameObject OnTile(string _name, Transform _parent, IntVector2 _tile)
        {
            GameObject go = Scenes.Make(_name, _parent);
            go.transform.position = new Vector3(_tile.x, 0f, _tile.y);
            return go;
        }

        /// <summary>
        /// The lift: a gate (a path obstruction) on its tile until it is called; the switch (a
        /// collider trigger on its tile, which a unit walks over) calls it (LiftEvent: the PA's
        /// final-switch event, then LiftControl, which takes the gate away) and opens its doors;
        /// a unit that steps in is carried up to the Lab (a teleport) and the doors close.
        /// </summary>
        static void Lift(Transform _r, Transform _grid, Entity _lifeform, Objective _takeLift)
        {
            GameObject lift = OnTile("Lift", _grid, LiftTile);
            var control = lift.AddComponent<LiftControl>();
            control.lift = Scenes.Make("Car", lift.transform).transform;
            control.liftTop = Scenes.Make("Top", lift.transform).transform;
            control.liftTop.localPosition = Vector3.up * 4f;
            control.pathObstructions = OnTile("LiftGate", lift.transform, LiftTile);
            control.pathObstructions.AddComponent<GridObject>();
            control.pathObstructions.AddComponent<PathObstruct>();
            var liftEvent = lift.AddComponent<LiftEvent>();
            var doors = lift.AddComponent<LiftDoorControl>();
            doors.upperDoors.Add(Scenes.Make("UpperDoor", lift.transform).transform);
            doors.lowerDoors.Add(Scenes.Make("LowerDoor", lift.transform).transform);
            liftDoors.Add(doors);

            // Its steam and spinning warning light, on while the lift is called.
            GameObject effectsObject = Scenes.Make("LiftEffects", lift.transform);
            effectsObject.SetActive(false);
            var effects = effectsObject.AddComponent<LiftDoorEffects>();
            effects.systems = new List<ParticleSystem> { Wire.Add<ParticleSystem>("Steam", effectsObject.transform) };
            effects.spinLights = new List<Light> { Wire.Add<Light>("WarningLight", effectsObject.transform) };
            effects.spinTransforms = new List<Transform> { effects.spinLights[0].transform };
            effectsObject.SetActive(true);
            liftLights.Add(effects.spinLights[0]);

            var sensor = Trigger<ColliderTrigger>("LiftSwitch", _grid);
            sensor.transform.position = new Vector3(SwitchTile.x, 0f, SwitchTile.y);
            sensor.stopMovementOnTrigger = false;
            Scenes.Make("Plate", sensor.transform, typeof(BoxCollider)).GetComponent<BoxCollider>().size = new Vector3(0.5f, 0.5f, 0.5f);
            
            sensor.onTriggered.AddListener(liftEvent.StartLiftEvent);
            sensor.onTriggered.AddListener(doors.OpenLiftDoors);
            sensor.onTriggered.AddListener(effects.ShowSteam);
            sensor.onTriggered.AddListener(effects.ShowLight);

            var stepIn = Trigger<TileReachedTrigger>("StepIntoLift", lift.transform).Set("label", MissionScene.PlayerLabel);
            stepIn.transform.position = lift.transform.position;
            stepIn.gameObject.AddComponent<GridObject>();
            GameObject arrival = OnTile("LiftArrival", _grid, LiftArrival);
            arrival.transform.rotation = Quaternion.Euler(0f, 135f, 0f); // out of the lift, looking down into the Hall
            var ride = Action<TeleportUnitAction>("RideLift", _r, stepIn.onTriggered).Set("teleportObject", _lifeform.gameObject)
                .Set("position", arrival).Set("positionsPool", new List<GameObject>());
            stepIn.onTriggered.AddListener(doors.CloseLiftDoors);
            stepIn.onTriggered.AddListener(effects.HideSteam);
            stepIn.onTriggered.AddListener(effects.HideLight);

            // The lift is highlighted (its outline pulses) while the objective to take it is open.
            var highlight = lift.AddComponent<ObjectiveHighlight>();
            highlight.isObject = true;
            highlight.objectToHighlight = lift;
            lift.AddComponent<HighlighterController>();
            highlight.objectiveGradient = new Gradient();
            _takeLift.OnObjectiveReveal.AddListener(highlight.TurnOnHighLighting);
            _takeLift.OnObjectiveSuccess.AddListener(highlight.TurnOffHighLighting);
            highlights.Add(lift.GetComponent<HighlighterController>());
        }

        static readonly List<HighlighterController> highlights = new List<HighlighterController>();

        static readonly List<LiftDoorControl> liftDoors = new List<LiftDoorControl>();
        static readonly List<Light> liftLights = new List<Light>();

        static void Systems(Transform _r, Room _hall, UnityEvent _inLab)
        {
            // The countdown: started when the lifeform is in the lab; a warning at 3 seconds left;
            // at 0 the purge begins.
            var timer = Wire.Add<CountdownTimer>("PurgeCountdown", _r);
            var warning = new TimerThresholdTrigger { triggerSeconds = PurgeWarningSeconds };
            Watch(warning.onThresholdTrigger, "[timer] PurgeCountdown: " + PurgeWarningSeconds + " seconds left");
            var finished = Watch(new UnityEvent(), "[timer] PurgeCountdown ran out");
            timer.Set("lengthInSeconds", PurgeSeconds).Set("timerThresholdTriggers", new List<TimerThresholdTrigger> { warning })
                .Set("onCountdownFinished", finished);
            Watch(_inLab, "[timer] PurgeCountdown started: " + PurgeSeconds + " seconds");
            _inLab.AddListener(timer.StartCountdown);

            // The purge of the Hall: it blacks the Hall's tiles out, kills the units on them (not
            // the one with PurgeImmunity), closes and locks the Hall's doors, then its effect
            // object (the white-out and the alarm scheme) goes on.
            var whiteOut = Wire.Add<PurgeWhiteOut>("PurgeWhiteOut", _r);
            whiteOut.whiteOutPanel = Scenes.Make("WhiteOutPanel", whiteOut.transform);
            whiteOut.whiteOutPanel.SetActive(false);
            whiteOut.whiteOutAnimation = whiteOut.gameObject.AddComponent<Animation>();
            GameObject effect = Scenes.Make("PurgeEffect", _r);
            effect.SetActive(false);
            var effectTrigger = effect.AddComponent<global::Trigger>();
            Watch(effectTrigger.onTriggered, "[trigger] PurgeEffect (Trigger)");
            effectTrigger.onTriggered.AddListener(whiteOut.TurnOnWhiteOutPanel);
            Action<PurgeAction>("PurgeHall", _r, finished).Set("purgeParents", new List<GameObject> { _hall.gameObject })
                .Set("effectParent", effect).Set("killDelay", 0.5f).Set("doorLockDelay", 0.5f).Set("effectDelay", 1f);
            Schemes(_r, effectTrigger.onTriggered);
        }

        /// <summary>
        /// The level's schemes (its lighting states): scheme 1 the normal lights, scheme 2 the
        /// alarm lights, each with a sign in the world and a lamp on a prefabbed console.
        /// </summary>
        static void Schemes(Transform _r, UnityEvent _switchToAlarm)
        {
            var manager = Wire.Add<SchemeManager>("SchemeManager", _r);
            var schemes = new List<Scheme>();
            var world = new List<GameObject>();
            Transform lights = Scenes.Make("SchemeObjects", _r).transform;
            foreach (string name in new[] { "Normal", "Alarm" })
            {
                var scheme = new Scheme();
                GameObject lamp = Scenes.Make(name + "Lights", lights);
                scheme.Set("parentObjects", new List<GameObject> { lamp }).Set("resourcesFolderName", name);
                schemes.Add(scheme);
                world.Add(Scenes.Make(name + "Sign", lights));
            }
            manager.Set("schemes", schemes).Set("currentSchemeIndex", 1); // the normal lights, switched on at load
            manager.worldSchemeParentObjects = world;
            var console = Wire.Add<PrefabbedSchemeObjectParent>("Console", _r);
            console.schemeParentObjects = new List<GameObject> { Scenes.Make("ConsoleNormalLamp", console.transform), Scenes.Make("ConsoleAlarmLamp", console.transform) };
            schemeObjects.Clear();
            schemeObjects.AddRange(lights.GetComponentsInChildren<Transform>(true));
            schemeObjects.AddRange(console.GetComponentsInChildren<Transform>(true));
            schemeObjects.RemoveAll(t => t == lights || t == console.transform);
            var alarm = Action<CustomAction>("SwitchToAlarmScheme", _r, _switchToAlarm);
            FieldOf<UnityEvent>(alarm, "action").AddListener(() => manager.StartSchemeChange(2));
        }

        static readonly List<Transform> schemeObjects = new List<Transform>();
    }
}
