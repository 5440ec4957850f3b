using System;
using System.Collections.Generic;
using System.Globalization;
using TMPro;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The test level's effects and props, as a level designer places them (blank placeholders for
    /// their art): over the room a flickering strip light (FlickeringLight, sine wave, with its
    /// bulb's emission) and a lamp whose intensity drifts (PerlinLightFlicker); a ceiling fan
    /// (SpinMeRightRoundBaby), a bobbing hologram (SinTranslate), a scrolling monitor (ScrollTex)
    /// and an arcing generator (LightningBolt) whose housing shakes once the checkpoint is reached
    /// (VibrateObjects); a scanner whose rays cut holes in its laser (ScannerIntersectionRays);
    /// crates that burst when the guard dies (ExplodeObjects); the room's lighting schemes, which
    /// turn to emergency once the checkpoint is reached, the room light dimming first (LightManager,
    /// PrefabbedLight, LightEffects); the mission's title, which fades out
    /// (FadeOverTime); and on each unit its death's dissolve (ApplyDissolveEffect, switched on by
    /// the unit's death event); the spit's glob, thrown in an arc, and its stream, a beam to the
    /// target (SpawnEffects with a ThrowGrenade and a LaserBeamTrail tracer). In the story level, the room's roof, which the opening cutscene
    /// takes off and puts back (Roof, through CutsceneEvents). "props" prints what each changes.
    /// </summary>
    public static class PropsScene
    {
        /// <summary>The test level's part.</summary>
        public static void Level(Transform _grid)
        {
            GameObject props = Scenes.Make("Props");
            var strip = Prop("StripLight", props.transform, new Vector3(1f, 3f, 1f));
            var stripLight = strip.AddComponent<Light>();
            stripLight.intensity = 3f;
            strip.GetComponent<MeshRenderer>().material.SetColor("_EmissionColor", Color.white);
            var flicker = strip.AddComponent<FlickeringLight>();
            flicker.lightToFlicker = stripLight;
            flicker.timeToFlickerOut = 3600f;
            flicker.amplitude = 0.3f;
            flicker.offset = 1f;
            flicker.frequency = 0.5f;

            var lamp = Prop("Lamp", props.transform, new Vector3(3f, 3f, 0f)).AddComponent<Light>();
            lamp.gameObject.AddComponent<PerlinLightFlicker>().light = lamp;

            Prop("CeilingFan", props.transform, new Vector3(2f, 3f, 1f)).AddComponent<SpinMeRightRoundBaby>().Set("rotateYAxis", true).Set("rotationSpeed", new Vector3(0f, 90f, 0f));
            var hologram = Prop("Hologram", props.transform, new Vector3(0f, 1f, 2f)).AddComponent<SinTranslate>();
            hologram.direction = new Vector3(0f, 0.5f, 0f);
            hologram.speed = 0.25f;
            Prop("Monitor", props.transform, new Vector3(3f, 1f, 2f)).AddComponent<ScrollTex>().Set("scroll", true);
            Prop("GeneratorArc", props.transform, new Vector3(TestLevelScene.Width - 1, 1f, 0f)).AddComponent<LightningBolt>();
            // The generator's housing shakes once the lifeform reaches the checkpoint corner.
            var housing = Prop("GeneratorHousing", props.transform, new Vector3(TestLevelScene.Width - 1, 0.5f, 0f)).AddComponent<VibrateObjects>();
            housing.x = housing.z = 0.05f;
            housing.y = 0f;
            _grid.Find("CheckpointTrigger").GetComponent<TileReachedTrigger>().onTriggered.AddListener(housing.StartVibrate);
            // The room's lighting schemes: the normal lights, and the emergency ones that the checkpoint
            // corner switches to (LightManager; the lamp, a prefabbed light, has its own two).
            var lights = Scenes.Make("LightManager", props.transform).AddComponent<LightManager>();
            GameObject normal = Scenes.Make("Scheme1", lights.transform), emergency = Scenes.Make("Scheme2", lights.transform);
            var roomLight = Wire.Add<Light>("RoomLight", normal.transform);
            roomLight.intensity = 1f;
            // The room light dims before the switch (LightEffects: down by 0.8 over half a second).
            var dim = roomLight.gameObject.AddComponent<LightEffects>().Set("allowIntensityChange", true).Set("intensityChangeValue", 0.8f).Set("lerpTime", 0.5f);
            SetEnum(dim, "intensityChangeType", 2); // DecreaseByIntensity
            SetEnum(dim, "intensityChangeSpeed", 1); // LerpOverTime
            Wire.Add<Light>("EmergencyLight", emergency.transform).color = Color.red;
            emergency.SetActive(false);
            lights.Set("scheme1Parent", normal).Set("scheme2Parent", emergency);
            var prefabbed = lamp.gameObject.AddComponent<PrefabbedLight>();
            prefabbed.scheme1Parent = Scenes.Make("LampWhite", lamp.transform);
            prefabbed.scheme2Parent = Scenes.Make("LampRed", lamp.transform);
            prefabbed.scheme2Parent.SetActive(false);
            _grid.Find("CheckpointTrigger").GetComponent<TileReachedTrigger>().onTriggered.AddListener(() => { dim.AlterIntensity(); lights.InvokeScheme2Change(0.5f); });
            // A scanner over the room: three rays down onto the floor cut holes in its laser sheet.
            var scanner = Prop("Scanner", props.transform, new Vector3(1f, 2.5f, 2f)).AddComponent<ScannerIntersectionRays>();
            scanner.laserRenderer = scanner.GetComponent<Renderer>();
            scanner.RayPoint1 = RayPoint("RayPoint1", scanner.transform, new Vector3(0f, 2.5f, 0f));
            scanner.RayPoint2 = RayPoint("RayPoint2", scanner.transform, new Vector3(1f, 2.5f, 1f));
            scanner.RayPoint3 = RayPoint("RayPoint3", scanner.transform, new Vector3(2f, 2.5f, 2f));
            // Crates by the guard's post that burst apart when the guard dies.
            var crates = Scenes.Make("Crates", props.transform).AddComponent<ExplodeObjects>();
            crates.transform.position = new Vector3(TestLevelScene.Width - 1, 0.5f, TestLevelScene.Depth - 1);
            crates.gameObjects = new List<GameObject>();
            for (int i = 0; i < 2; i++)
            {
                GameObject crate = Prop("Crate" + i, crates.transform, crates.transform.position + new Vector3(0.3f * i, 0f, 0.4f));
                crate.AddComponent<Rigidbody>().isKinematic = false;
                crates.gameObjects.Add(crate);
            }
            crates.fade = false;

            _grid.Find("Guard").GetComponent<Entity>().Events.onDeath.AddListener(crates.ExplodeRadius);
            foreach (Entity unit in _grid.GetComponentsInChildren<Entity>())
            {
                foreach (Game.Abilities.Ability ability in unit.GetComponent<EntityAbilities>().StartingAbilities)
                    if (ability.DisplayName == "Spit" && ability.GetComponent<Game.Abilities.Effects.SpawnEffect>() == null) { Glob(ability); Stream(ability); }
                Prop("Body", unit.transform, unit.transform.position + Vector3.up * 0.5f);
                var dissolve = unit.gameObject.AddComponent<ApplyDissolveEffect>();
                dissolve.enabled = false;
                unit.Events.onDeath.AddListener(() => dissolve.enabled = true);
            }
            EffectProps.Level(_grid);
        }

        /// <summary>
        /// The spit's glob, thrown in an arc at the target: a SpawnEffect whose prefab is a
        /// ThrowGrenade tracer, which launches its projectile (a body that goes after its flight time).
        /// </summary>
        static void Glob(Game.Abilities.Ability _ability)
        {
            GameObject glob = EngineLoop.NewPrefab("Glob");
            glob.AddComponent<Rigidbody>();
            glob.AddComponent<DestroyEffectAfterTime>();
            GameObject thrower = EngineLoop.NewPrefab("SpitThrow");
            var grenade = thrower.AddComponent<ThrowGrenade>();
            grenade.grenadeObject = glob;
            grenade.speed = 4f;
            _ability.gameObject.AddComponent<Game.Abilities.Effects.SpawnEffect>().Set("prefab", thrower)
                .Set("aoeConfig", new AoEConfig(Game.Abilities.TargetType.PickTarget, TargetConfig.EffectTargetTypes.Enemy | TargetConfig.EffectTargetTypes.IsAlive | TargetConfig.EffectTargetTypes.IsDead, AoEConfig.AoEArea.Circle, 0f, new Solnelix.IntVector2(1, 1), 0f, false, false));
        }

        /// <summary>
        /// The spit's stream: a second SpawnEffect whose prefab is a LaserBeamTrail tracer, a beam
        /// from the lifeform to the target that grows, holds for half a second and withdraws.
        /// </summary>
        static void Stream(Game.Abilities.Ability _ability)
        {
            GameObject stream = EngineLoop.NewPrefab("SpitStream");
            var beam = stream.AddComponent<LaserBeamTrail>();
            beam.LineRenderers = new[] { Wire.Add<LineRenderer>("Line", stream.transform) };
            beam.EffectOnHitObject = EngineLoop.NewPrefab("Splash");
            beam.startPointEffect = Scenes.Make("Mouth", stream.transform);
            beam.trail = Scenes.Make("Trail", stream.transform);
            beam.lightningStartPoint = Scenes.Make("BeamStart", stream.transform).transform;
            beam.lightningEndPoint = Scenes.Make("BeamEnd", stream.transform).transform;
            beam.duration = 0.5f;
            _ability.gameObject.AddComponent<Game.Abilities.Effects.SpawnEffect>().Set("prefab", stream)
                .Set("aoeConfig", new AoEConfig(Game.Abilities.TargetType.PickTarget, TargetConfig.EffectTargetTypes.Enemy | TargetConfig.EffectTargetTypes.IsAlive | TargetConfig.EffectTargetTypes.IsDead, AoEConfig.AoEArea.Circle, 0f, new Solnelix.IntVector2(1, 1), 0f, false, false));
        }

        /// <summary>The mission title on the HUD: shown at the start, faded out after three seconds.</summary>
        public static void Master(Transform _hud)
        {
            var title = Wire.Text("MissionTitle", _hud, "Deck three");
            var fade = title.gameObject.AddComponent<FadeOverTime>();
            fade.timer = 3f;
            fade.duration = 1f;
            fade.texts.Add(title);
            EffectProps.Master(_hud);
        }

        /// <summary>The story level's part: the roof over the room, taken off as the cutscene starts and put back as it ends.</summary>
        public static void Story(Cutscene _cutscene)
        {
            GameObject roof = Scenes.Make("Roof", _cutscene.transform.parent);
            roof.AddComponent<Roof>().Set("roofRoot", Scenes.Make("RoofModels", roof.transform));
            AnimationClip clip = _cutscene.GetComponentInChildren<Animator>().runtimeAnimatorController.animationClips[0];
            clip.AddEvent(new AnimationEvent { time = 0.05f, functionName = "DisableRoof" });
            clip.AddEvent(new AnimationEvent { time = clip.length - 0.05f, functionName = "EnableRoof" });
        }

        /// <summary>A point a scanner ray starts from (its position is read as a world one), looking down.</summary>
        static GameObject RayPoint(string _name, Transform _parent, Vector3 _at)
        {
            GameObject go = Scenes.Make(_name, _parent);
            go.transform.localPosition = _at;
            go.transform.rotation = Quaternion.Euler(90f, 0f, 0f);
            return go;
        }

        /// <summary>Sets an enum field whose type is private to its class, by its value.</summary>
        static void SetEnum(object _target, string _field, int _value)
        {
            var f = _target.GetType().GetField(_field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);
            f.SetValue(_target, Enum.ToObject(f.FieldType, _value));
        }

        /// <summary>A blank placeholder: a mesh renderer with its own material.</summary>
        static GameObject Prop(string _name, Transform _parent, Vector3 _position)
        {
            GameObject go = Scenes.Make(_name, _parent);
            go.transform.position = _position;
            go.AddComponent<MeshRenderer>().material = new Material(Shader.Find("Standard"));
            return go;
        }

        static string F(float _value) { return _value.ToString("0.00", CultureInfo.InvariantCulture); }

        /// <summary>Prints what each effect and prop has changed so far.</summary>
        public static void List()
        {
            foreach (FlickeringLight light in UnityEngine.Object.FindObjectsOfType<FlickeringLight>())
                Console.WriteLine("  " + light.name + ": intensity " + F(light.lightToFlicker.intensity) + ", bulb " + (light.lightBulb != null ? light.lightBulb.GetColor("_EmissionColor").ToString() : "none"));
            foreach (PerlinLightFlicker light in UnityEngine.Object.FindObjectsOfType<PerlinLightFlicker>())
                Console.WriteLine("  " + light.name + ": intensity " + F(light.light.intensity));
            foreach (SpinMeRightRoundBaby fan in UnityEngine.Object.FindObjectsOfType<SpinMeRightRoundBaby>())
                Console.WriteLine("  " + fan.name + ": turned to " + F(fan.transform.rotation.eulerAngles.y) + " degrees");
            foreach (SinTranslate hologram in UnityEngine.Object.FindObjectsOfType<SinTranslate>())
                Console.WriteLine("  " + hologram.name + ": height " + F(hologram.transform.position.y));
            foreach (VibrateObjects housing in UnityEngine.Object.FindObjectsOfType<VibrateObjects>())
                Console.WriteLine("  " + housing.name + ": at " + housing.transform.localPosition.ToString("F2"));
            foreach (ScannerIntersectionRays scanner in UnityEngine.Object.FindObjectsOfType<ScannerIntersectionRays>())
                Console.WriteLine("  " + scanner.name + ": holes at " + scanner.laserRenderer.material.GetVector("_Hole1Pos") + ", " + scanner.laserRenderer.material.GetVector("_Hole2Pos") + ", " + scanner.laserRenderer.material.GetVector("_Hole3Pos"));
            foreach (ExplodeObjects crates in UnityEngine.Object.FindObjectsOfType<ExplodeObjects>())
                foreach (GameObject crate in crates.gameObjects)
                    Console.WriteLine("  " + crate.name + ": velocity " + crate.GetComponent<Rigidbody>().velocity);
            foreach (LightEffects light in UnityEngine.Object.FindObjectsOfType<LightEffects>())
                Console.WriteLine("  " + light.name + ": intensity " + F(light.GetComponent<Light>().intensity));
            foreach (ScrollTex monitor in UnityEngine.Object.FindObjectsOfType<ScrollTex>())
                Console.WriteLine("  " + monitor.name + ": texture offset " + monitor.GetComponent<Renderer>().material.mainTextureOffset);
            foreach (LightningBolt bolt in UnityEngine.Object.FindObjectsOfType<LightningBolt>())
                Console.WriteLine("  " + bolt.name + ": seed " + F(bolt.GetComponent<Renderer>().material.GetFloat("_StartSeed")));
            foreach (FadeOverTime fade in UnityEngine.Object.FindObjectsOfType<FadeOverTime>())
                Console.WriteLine("  " + fade.name + ": alpha " + F(fade.texts[0].color.a));
            foreach (Roof roof in UnityEngine.Object.FindObjectsOfType<Roof>())
                Console.WriteLine("  " + roof.name + ": " + (roof.transform.GetChild(0).gameObject.activeSelf ? "on" : "off"));
            foreach (ApplyDissolveEffect dissolve in UnityEngine.Object.FindObjectsOfType<ApplyDissolveEffect>())
                Console.WriteLine("  " + dissolve.name + "'s dissolve: " + (dissolve.enabled ? "slice " + F(dissolve.materials.Count > 0 ? dissolve.materials[0].GetFloat("_SliceAmount") : 0f) : "off"));
            EffectProps.List();
        }

        static readonly Dictionary<object, string> last = new Dictionary<object, string>();

        /// <summary>Prints the changes that events cause: the roof coming off and back, a dead unit dissolving (in steps of half), the title fading.</summary>
        public static void Report()
        {
            foreach (Roof roof in UnityEngine.Object.FindObjectsOfType<Roof>())
                Changed(roof, "[props] roof " + (roof.transform.GetChild(0).gameObject.activeSelf ? "on" : "off"));
            foreach (ApplyDissolveEffect dissolve in UnityEngine.Object.FindObjectsOfType<ApplyDissolveEffect>())
                if (dissolve.enabled && dissolve.materials.Count > 0)
                    Changed(dissolve, "[props] " + dissolve.name + " dissolving: slice " + (Mathf.Floor(dissolve.materials[0].GetFloat("_SliceAmount") * 2f) / 2f).ToString("0.0", CultureInfo.InvariantCulture));
            foreach (ThrowGrenade thrown in UnityEngine.Object.FindObjectsOfType<ThrowGrenade>())
                Changed(thrown, "[props] " + thrown.name + ": thrown " + F(thrown.distance) + " units, landing in " + F(thrown.timeToReachGoal) + " s");
            foreach (LaserBeamTrail beam in UnityEngine.Object.FindObjectsOfType<LaserBeamTrail>())
                Changed(beam, "[props] " + beam.name + " beam reaches " + (Mathf.Round(beam.LineRenderers[0].GetPosition(0).z * 2f) / 2f).ToString("0.0", CultureInfo.InvariantCulture) + " units" + (beam.effectRayFiring ? "" : ", withdrawing"));
            foreach (Rigidbody body in UnityEngine.Object.FindObjectsOfType<Rigidbody>())
                if (body.velocity != Vector3.zero) Changed(body, "[props] " + body.name + " launched at " + body.velocity);
            foreach (VibrateObjects housing in UnityEngine.Object.FindObjectsOfType<VibrateObjects>())
                Changed(housing, "[props] " + housing.name + (housing.transform.localPosition != housing.transform.parent.InverseTransformPoint(new Vector3(TestLevelScene.Width - 1, 0.5f, 0f)) ? " shaking" : " still"));
            foreach (LightManager lights in UnityEngine.Object.FindObjectsOfType<LightManager>())
                Changed(lights, "[props] room lights: " + (lights.transform.Find("Scheme2").gameObject.activeSelf ? "emergency (scheme 2), lamp " : "normal (scheme 1), lamp ")
                    + (lights.prefabbedLights.Count > 0 && lights.prefabbedLights[0].scheme2Parent.activeSelf ? "red" : "white"));
            foreach (FadeOverTime fade in UnityEngine.Object.FindObjectsOfType<FadeOverTime>())
                Changed(fade, "[props] " + fade.name + (fade.texts[0].color.a > 0.5f ? " shown" : " faded out"));
            EffectProps.Report();
        }

        static void Changed(object _key, string _line)
        {
            if (last.TryGetValue(_key, out string was) && was == _line) return;
            last[_key] = _line;
            Console.WriteLine(_line);
        }
    }
}
