using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using DigitalRuby.LightningBolt;
using Solnelix;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The rest of the test level's effects and props (blank placeholders for their art). On the
    /// units' animator: a Hurt state (the GetHurt trigger) that slows the unit while it plays
    /// (Mec_AlterMoveSpeed), fades in the Injured layer (MecBehaviour_SetLayer), leaves the unit
    /// scared (MecBehaviour_GetScared) and lets its sounds through (AudioAllower); a Die state (the
    /// Die trigger) that leaves a blood pool on the tile (Mec_SpawnBehaviour) and hides the model
    /// when it ends (Mec_ToggleRender). The guard bleeds on a hit (a particle system in its blood
    /// colour that stops after a second: ChangeParticleSystemMaterialColor, TurnOffParticleEffect)
    /// and its death splatter takes its pick box's size (ScaleParticlesFromBound). The lifeform's
    /// head lamp (toggleLight, the Return key); the generator's arc trap, which strikes the tiles
    /// round it when the checkpoint is reached (LightningValues, LightningDamage) and its ring
    /// of arcs (CircleLineRenderer); each floor tile's culling (TileCulling); a tripwire laser cut
    /// short by what stands in it (LineRenderedCollision); a sweeping security camera
    /// (RotationEffects); a test volume at tile 1,0 where Space plays a spark, spawns a puff and
    /// starts a stopped fan (effectPlayVolume, effectSpawnVolume, startPlaying_stopPlaying); and a
    /// shimmer round the HUD's end-turn box (ShimmerBoxEffect).
    /// </summary>
    public static class EffectProps
    {
        /// <summary>The states and their behaviours, added to a unit's controller beside its Movement and Walk states.</summary>
        public static void States(RuntimeAnimatorController _controller, params RuntimeAnimatorController.State[] _from)
        {
            _controller.AddParameter("Die", AnimatorControllerParameterType.Trigger);
            _controller.AddParameter("IsScared", AnimatorControllerParameterType.Bool);
            int injured = _controller.AddLayer("Injured");
            _controller.AddState("Limp", new AnimationClip { name = "Limp", length = 1f, wrapMode = WrapMode.Loop }, injured);
            RuntimeAnimatorController.State hurt = _controller.AddState("Hurt", new AnimationClip { name = "Hurt", length = 0.5f });
            hurt.exitTo = "Movement";
            hurt.AddTransition("Turn", "ShouldRotate");
            hurt.AddTransition("Attack", "Attack");
            hurt.behaviours.Add(ScriptableObject.CreateInstance<Mec_AlterMoveSpeed>().Set("newWalkSpeed", 0.5f).Set("newRunSpeed", 1f));
            hurt.behaviours.Add(ScriptableObject.CreateInstance<MecBehaviour_SetLayer>().Set("layerName", "Injured").Set("setImmediately", false));
            hurt.behaviours.Add(ScriptableObject.CreateInstance<MecBehaviour_GetScared>());
            hurt.behaviours.Add(ScriptableObject.CreateInstance<AudioAllower>());
            RuntimeAnimatorController.State die = _controller.AddState("Die", new AnimationClip { name = "Die", length = 2f });
            die.exitTo = "Dead";
            GameObject pool = EngineLoop.NewPrefab("BloodPool");
            pool.AddComponent<GridObject>();
            pool.AddComponent<MeshRenderer>();
            die.behaviours.Add(ScriptableObject.CreateInstance<Mec_SpawnBehaviour>().Set("spawnObjects", new List<GameObject> { pool }));
            die.behaviours.Add(ScriptableObject.CreateInstance<Mec_ToggleRender>().Set("onState", Mec_ToggleRender.OnWhatState.OnExit).Set("renderValue", false));
            _controller.AddState("Dead");
            foreach (RuntimeAnimatorController.State state in _from.Concat(new[] { hurt }))
                state.AddTransition("Die", "Die");
            foreach (RuntimeAnimatorController.State state in _from)
                state.AddTransition("Hurt", "GetHurt");
        }

        /// <summary>The test level's part.</summary>
        public static void Level(Transform _grid)
        {
            Transform props = _grid.Find("Props");
            // The guard's blood: on a hit, a splash in its colour that stops emitting after a second; on its death, a splatter the size of its pick box.
            GameObject blood = EngineLoop.NewPrefab("Blood");
            blood.AddComponent<ParticleSystem>();
            var bloodColour = blood.AddComponent<ChangeParticleSystemMaterialColor>();
            bloodColour.particleSystemRenderers = new List<ParticleSystemRenderer> { blood.AddComponent<ParticleSystemRenderer>() };
            bloodColour.particleSystemRenderers[0].material = new Material(Shader.Find("Particles/Additive"));
            bloodColour.swarmerBloodColor = new Color(0.6f, 0f, 0f, 1f);
            var stop = blood.AddComponent<TurnOffParticleEffect>();
            stop.particleSystem = blood.GetComponent<ParticleSystem>();
            stop.particleSystemLifetime = 1f;
            GameObject splatter = EngineLoop.NewPrefab("Splatter");
            splatter.AddComponent<ParticleSystem>();
            splatter.AddComponent<ScaleParticlesFromBound>();
            _grid.Find("Guard").GetComponent<EntityAnimationConfig>().Set("bloodOnHit", blood).Set("bloodOnDeath", splatter);

            // The lifeform's head lamp, off until Return is pressed.
            GameObject lamp = Scenes.Make("HeadLamp", _grid.Find("Lifeform"), typeof(Light));
            lamp.SetActive(false);
            _grid.Find("Lifeform").gameObject.AddComponent<toggleLight>().playerLight = lamp;

            // The generator's arc trap: at the checkpoint it strikes the tiles round the generator (2,0, 3,0 and 3,1) for a second, 2 damage over that time.
            GameObject trap = Scenes.Make("ArcTrap", props, typeof(Spektr.LightningRenderer), typeof(LightningValues));
            trap.transform.position = new Vector3(TestLevelScene.Width - 1, 1f, 0f);
            var damage = trap.AddComponent<LightningDamage>();
            damage.damage = 2;
            damage.doDamageOverTime = true;
            foreach (string tile in new[] { "2,0", "3,0", "3,1" })
                damage.areasToDamage.Add(_grid.Find("Room/Tile " + tile).GetComponent<GridObject>());
            trap.GetComponent<Spektr.LightningRenderer>().throttle = 0f;
            _grid.Find("CheckpointTrigger").GetComponent<TileReachedTrigger>().onTriggered.AddListener(() =>
            {
                trap.GetComponent<LightningValues>().SetLightningPower(1f);
                trap.GetComponent<LightningValues>().DisableLightning(1f);
                damage.DoDamage();
            });
            // The ring of arcs round the generator: six nodes, a bolt between each two.
            GameObject ring = Scenes.Make("ArcRing", props, typeof(LineRenderer));
            ring.transform.position = new Vector3(TestLevelScene.Width - 1, 1f, 0f);
            var circle = ring.AddComponent<CircleLineRenderer>();
            circle.segments = 6;
            circle.xradius = circle.yradius = 0.5f;
            circle.sphereObject = Scenes.Make("Node", ring.transform, typeof(MeshRenderer));
            circle.lightningObject = Scenes.Make("Bolt", ring.transform, typeof(LightningBoltScript));

            // Culling on the grid: each tile's floor tells its tile whether a camera sees it.
            Scenes.Make("Floor", _grid.GetComponent<Grid>().tilePrefab.transform, typeof(MeshRenderer), typeof(TileCulling));

            // A tripwire laser along the room at x 1, a metre up, cut short at whatever stands in it (the door's leaf).
            var wire = Scenes.Make("Tripwire", props).AddComponent<LineRenderer>();
            wire.transform.position = new Vector3(1f, 1f, -0.5f);
            wire.useWorldSpace = false;
            wire.SetPosition(1, new Vector3(0f, 0f, TestLevelScene.Depth));
            wire.gameObject.AddComponent<LineRenderedCollision>().lineRenderer = wire;

            // A security camera on the wall that sweeps 45 degrees each way, two seconds a turn.
            var sweep = Scenes.Make("SecurityCamera", props).AddComponent<RotationEffects>();
            sweep.transform.position = new Vector3(-0.5f, 2f, TestLevelScene.Depth - 0.5f);
            sweep.rotationVectors = new List<RotationEffectParams> { new RotationEffectParams { rotationTarget = new Vector3(0f, 45f, 0f), rotateTime = 2f }, new RotationEffectParams { rotationTarget = new Vector3(0f, 135f, 0f), rotateTime = 2f } };
            sweep.doRotations = true;

            // A test volume at tile 1,0, at a unit's head height (out of the floor's and the clicks' way): with a unit in it, Space plays the spark, spawns a puff and starts the fan.
            GameObject volume = Scenes.Make("EffectVolume", props, typeof(BoxCollider), typeof(Rigidbody));
            volume.layer = 2; // Ignore Raycast
            volume.transform.position = new Vector3(1f, 0.9f, 0f);
            volume.GetComponent<BoxCollider>().isTrigger = true;
            volume.GetComponent<BoxCollider>().size = new Vector3(0.5f, 0.1f, 0.5f); // clear of the floor's boxes
            volume.GetComponent<Rigidbody>().isKinematic = true;
            var spark = Scenes.Make("Spark", volume.transform).AddComponent<ParticleSystem>();
            spark.Set("playOnAwakeValue", false).Set("loopValue", false).Set("durationValue", 0.5f).Set("lifetimeValue", 0.5f);
            volume.AddComponent<effectPlayVolume>().effectToPlay = spark;
            volume.AddComponent<effectSpawnVolume>().Set("effectToSpawn", EngineLoop.NewPrefab("Puff").transform).spawnPosition = Vector3.up;
            var fan = Scenes.Make("WallFan", volume.transform, typeof(Animator)).GetComponent<Animator>();
            fan.speed = 0f;
            volume.AddComponent<startPlaying_stopPlaying>().anim = fan;
        }

        /// <summary>The Master scene's part: a shimmer that runs round the end-turn box's four corners.</summary>
        public static void Master(Transform _hud)
        {
            var shimmer = Scenes.Make("EndTurnShimmer", _hud).AddComponent<ShimmerBoxEffect>();
            var corners = new[] { new Vector3(-60f, -20f, 0f), new Vector3(60f, -20f, 0f), new Vector3(60f, 20f, 0f), new Vector3(-60f, 20f, 0f) }
                .Select((p, i) => { GameObject c = Scenes.Make("Corner" + (i + 1), shimmer.transform); c.transform.localPosition = p; return c.transform; }).ToArray();
            shimmer.corner1 = corners[0];
            shimmer.corner2 = corners[1];
            shimmer.corner3 = corners[2];
            shimmer.corner4 = corners[3];
            shimmer.speed = 1f;
        }

        static LightningValues trap;

        /// <summary>The arc trap, also once it has switched itself off.</summary>
        static IEnumerable<LightningValues> Trap()
        {
            if (trap == null) trap = UnityEngine.Object.FindObjectOfType<LightningValues>();
            return trap != null ? new[] { trap } : new LightningValues[0];
        }

        static string F(float _value) { return _value.ToString("0.00", CultureInfo.InvariantCulture); }

        static IEnumerable<Entity> Units() { return UnityEngine.Object.FindObjectsOfType<Entity>().Where(e => e.AniController != null); }

        /// <summary>What each has changed so far.</summary>
        public static void List()
        {
            foreach (Entity unit in Units())
                Console.WriteLine("  " + unit.name + "'s animator: " + Animated(unit));
            foreach (ChangeParticleSystemMaterialColor blood in UnityEngine.Object.FindObjectsOfType<ChangeParticleSystemMaterialColor>())
                Console.WriteLine("  " + blood.name + " on " + blood.transform.parent.name + ": colour " + blood.particleSystemRenderers[0].material.color + ", " + (blood.GetComponent<ParticleSystem>().isEmitting ? "spraying" : "stopped"));
            foreach (ScaleParticlesFromBound splatter in UnityEngine.Object.FindObjectsOfType<ScaleParticlesFromBound>())
                Console.WriteLine("  " + splatter.name + " on " + splatter.transform.parent.name + ": scale " + splatter.transform.localScale);
            foreach (toggleLight lamp in UnityEngine.Object.FindObjectsOfType<toggleLight>())
                Console.WriteLine("  " + lamp.name + "'s head lamp: " + (lamp.playerLight.activeSelf ? "on" : "off"));
            foreach (LightningValues trap in Trap())
                Console.WriteLine("  " + trap.name + ": " + (trap.gameObject.activeSelf ? "armed" : "spent") + ", throttle " + F(trap.GetComponent<Spektr.LightningRenderer>().throttle) + ", duration " + F(trap.LightningDuration));
            foreach (CircleLineRenderer ring in UnityEngine.Object.FindObjectsOfType<CircleLineRenderer>())
                Console.WriteLine("  " + ring.name + ": " + ring.circlePoints.Count + " nodes, " + ring.lightningObjects.Count(b => b.GetComponent<LightningBoltScript>().EndObject != null) + " bolts, turned to " + ring.transform.rotation.eulerAngles.ToString("F0"));
            Tile[] tiles = UnityEngine.Object.FindObjectsOfType<Tile>();
            if (tiles.Length > 0) Console.WriteLine("  tiles in view: " + tiles.Count(t => t.isVisible) + " of " + tiles.Length);
            foreach (LineRenderedCollision wire in UnityEngine.Object.FindObjectsOfType<LineRenderedCollision>())
                Console.WriteLine("  " + wire.name + ": " + F(wire.lineRenderer.GetPosition(1).z) + " units long");
            foreach (RotationEffects sweep in UnityEngine.Object.FindObjectsOfType<RotationEffects>())
                Console.WriteLine("  " + sweep.name + ": turned to " + F(sweep.transform.localEulerAngles.y) + " degrees");
            foreach (effectPlayVolume volume in UnityEngine.Object.FindObjectsOfType<effectPlayVolume>())
                Console.WriteLine("  " + volume.name + ": " + (volume.armed ? "armed" : "empty") + ", spark " + (volume.effectToPlay.isPlaying ? "playing" : "off") + ", fan speed " + F(volume.GetComponent<startPlaying_stopPlaying>().anim.speed)
                    + ", puffs " + UnityEngine.Object.FindObjectsOfType<Transform>().Count(t => t.name == "Puff(Clone)"));
            foreach (ShimmerBoxEffect shimmer in UnityEngine.Object.FindObjectsOfType<ShimmerBoxEffect>())
                Console.WriteLine("  " + shimmer.name + ": trails at " + string.Join(", ", shimmer.trails.Where(t => t != null).Select(t => t.transform.localPosition.ToString("F0"))));
        }

        static string Animated(Entity _unit)
        {
            Animator animator = _unit.AniController.AnimatorComponent;
            int injured = animator.GetLayerIndex("Injured");
            return "walk speed " + F(_unit.Movement.WalkSpeed) + ", run speed " + F(_unit.Movement.RunSpeed)
                + (injured > 0 ? ", Injured layer " + (Mathf.Round(animator.GetLayerWeight(injured) * 2f) / 2f).ToString("0.0", CultureInfo.InvariantCulture) + (animator.GetBool("IsScared") ? ", scared" : "") : "")
                + (animator.gameObject.activeSelf ? "" : ", model hidden");
        }

        static readonly Dictionary<object, string> last = new Dictionary<object, string>();

        /// <summary>Prints the changes that events cause (a first look is not printed).</summary>
        public static void Report()
        {
            foreach (Entity unit in Units())
                Changed(unit, "[props] " + unit.name + ": " + Animated(unit));
            foreach (GridObject pool in UnityEngine.Object.FindObjectsOfType<GridObject>().Where(g => g.name == "BloodPool(Clone)"))
                Changed(pool, "[props] a blood pool at " + pool.transform.position.ToString("F0"), true);
            foreach (ChangeParticleSystemMaterialColor blood in UnityEngine.Object.FindObjectsOfType<ChangeParticleSystemMaterialColor>())
                Changed(blood, "[props] " + blood.transform.parent.name + " bleeds: " + (blood.GetComponent<ParticleSystem>().isEmitting ? "spraying" : "stopped"), true);
            foreach (ScaleParticlesFromBound splatter in UnityEngine.Object.FindObjectsOfType<ScaleParticlesFromBound>())
                Changed(splatter, "[props] " + splatter.transform.parent.name + "'s death splatter scaled to " + splatter.transform.localScale, true);
            foreach (toggleLight lamp in UnityEngine.Object.FindObjectsOfType<toggleLight>())
                Changed(lamp, "[props] " + lamp.name + "'s head lamp " + (lamp.playerLight.activeSelf ? "on" : "off"));
            foreach (LightningValues trap in Trap())
                Changed(trap, "[props] " + trap.name + (trap.gameObject.activeSelf ? " throttle " + F(trap.GetComponent<Spektr.LightningRenderer>().throttle) : " spent"));
            Tile[] tiles = UnityEngine.Object.FindObjectsOfType<Tile>();
            if (tiles.Length > 0) Changed(typeof(Tile), "[props] tiles in view: " + tiles.Count(t => t.isVisible) + " of " + tiles.Length);
            foreach (LineRenderedCollision wire in UnityEngine.Object.FindObjectsOfType<LineRenderedCollision>())
                Changed(wire, "[props] " + wire.name + " reaches " + (Mathf.Max(0f, Mathf.Round(wire.lineRenderer.GetPosition(1).z * 2f) / 2f) + 0f).ToString("0.0", CultureInfo.InvariantCulture) + " units");
            foreach (effectPlayVolume volume in UnityEngine.Object.FindObjectsOfType<effectPlayVolume>())
                Changed(volume, "[props] " + volume.name + (volume.armed ? " armed" : " empty") + (volume.effectToPlay.isPlaying ? ", spark playing" : "") + ", fan speed " + F(volume.GetComponent<startPlaying_stopPlaying>().anim.speed));
        }

        static void Changed(object _key, string _line, bool _first = false)
        {
            bool seen = last.TryGetValue(_key, out string was);
            if (seen && was == _line) return;
            last[_key] = _line;
            if (seen || _first) Console.WriteLine(_line);
        }
    }
}
