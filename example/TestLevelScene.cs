using Game;
using Solnelix;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The smallest level that lets the jobs run: a 4 x 3 room of tiles under the grid, the tile
    /// prefab the grid spawns, two player lifeforms and one human guard.
    /// </summary>
    public static class TestLevelScene
    {
        public const int Width = 4, Depth = 3;

        public static void Build()
        {
            var grid = Wire.Add<Grid>("Grid");
            grid.scale = Vector2.one;
            grid.tilePrefab = TilePrefab();
            Scenes.Make("Pathfinding", grid.transform, typeof(Pathfinding));
            var room = Wire.Add<Room>("Room", grid.transform);
            for (int x = 0; x < Width; x++)
            {
                for (int z = 0; z < Depth; z++)
                {
                    var marker = Wire.Add<GridObject>("Tile " + x + "," + z, room.transform);
                    marker.tag = "Tile";
                    marker.transform.position = new Vector3(x, 0f, z);
                }
            }
            // The two face each other along the room, each outside the other's 90 degree view.
            Entity lifeform = UnitKit.Alien(Lifeform("Lifeform", Faction.Alien, TurnManager.TurnType.Alien, new Vector3(0f, 0f, 0f), 90f, grid.transform));
            UnitKit.Alien(Lifeform("Lifeform2", Faction.Alien, TurnManager.TurnType.Alien, new Vector3(0f, 0f, 1f), 90f, grid.transform), // a second, for the group attack
                lifeform.GetComponent<EntityAbilities>().StartingAbilities[0]); // with the same Spit prefab (a save links each instance to its prefab by the prefab's name)
            UnitKit.Guard(Lifeform("Guard", Faction.Human, TurnManager.TurnType.Human, new Vector3(Width - 1, 0f, Depth - 1), 180f, grid.transform), grid.transform);
            CombatScene.Level(); // the group-attack ability on both lifeforms
            AbilityKinds.Level(); // the units' passive and triggered abilities
            MissionScene.Level(grid.transform);
            GrowthScene.Level();
            AchievementScene.Level(grid.transform); // the first kill's achievement
            StealthScene.Build(grid.transform); // a locker and two vents in the walls, a door between 1,1 and 1,2
            CheckpointScene.Level(grid.transform); // the checkpoint trigger on tile 0,2 (an autosave)
            MissionProgressScene.ParTurns(grid.transform); // won within par turns: an achievement
            SenseScene.Level(grid.transform); // a loud door, a trigger when the guard hears
            SoundScene.Level(grid.transform); // music, ambience, the units', door's and level's sounds
            StatsScene.Level(grid.transform); // the analytics quit connection, a stat trigger and action
            IntroScene.Level(grid.transform); // the intro after New Game (once)
            VRScene.Level(grid.transform); // the lifeform's VR ability button
            CameraExtrasScene.Level(grid.transform); // the spit shakes the camera
            PropsScene.Level(grid.transform); // lights and props over the room, the units' dissolve on death
            UiEffectsScene.Level(grid.transform); // the objective's fade, flash and status colour; the hologram fades in
            VisualsScene.Level(grid.transform); // tile floor and placeholder, blackout quads, wall screen, terminal, rifle, falling body, head, acid drip
            ScriptScene.MoreEvents(); // consume, group-attack, transform and mission triggers; Dart, the egg, the gloop, Skitter
            SolnelixPartsScene.Level(grid.transform); // the light schemes kept in a save, the checkpoint's hatch
            LevelHelpersScene.Level(grid.transform); // lift, beacon, sign, collar, posters, creatures and the other level helpers
            SaveLoadScene.InstanceCache("I_"); // last: bakes the hashes of the objects above
        }

        public static GameObject TilePrefab()
        {
            GameObject prefab = EngineLoop.NewPrefab("Tile");
            prefab.tag = "Tile";
            prefab.AddComponent<Tile>();
            var fog = prefab.GetComponent<TileFogOfWar>();
            fog.Set("visionRendMesh", Wire.Add<MeshRenderer>("Vision", prefab.transform))
                .Set("coneMesh", Wire.Add<MeshRenderer>("Cone", prefab.transform))
                .Set("highVisionQuad", Wire.Add<MeshRenderer>("HighVision", prefab.transform));
            fog.darkness = Scenes.Make("Darkness", prefab.transform);
            var prediction = prefab.AddComponent<PathPredictionEffect>();
            prediction.tile = prefab.GetComponent<Tile>();
            prediction.effect = Scenes.Make("PathEffect", prefab.transform);
            prediction.line = Scenes.Make("Line", prediction.effect.transform);
            prediction.point = Scenes.Make("Point", prediction.effect.transform);
            prediction.lineSprite = prediction.line.AddComponent<SpriteRenderer>();
            prediction.pointSprite = prediction.point.AddComponent<SpriteRenderer>();
            prediction.apCanvas = Scenes.Make("APCanvas", prediction.effect.transform);
            prediction.apCounter = prediction.apCanvas.AddComponent<APCounter>();
            prediction.apCounter.apValueTest = Wire.Add<TMPro.TextMeshProUGUI>("APValue", prediction.apCanvas.transform).gameObject.AddComponent<APValueText>();
            prefab.AddComponent<TileEffects>().tileSelect = Wire.Add<SpriteRenderer>("TileSelect", prefab.transform); // an ability's pick marker
            prefab.AddComponent<PathNode>();
            prefab.AddComponent<TileHearing>(); // passes a sound on to the units on the tile
            prefab.AddComponent<BoxCollider>();
            VisualsScene.Tile(prefab); // the tile's marker sprite
            return prefab;
        }

        /// <summary>A blank model: an Animator the unit's animation code drives.</summary>
        static GameObject Model(string _name)
        {
            GameObject prefab = EngineLoop.NewPrefab(_name + "Model");
            Scenes.Make("Rig", prefab.transform, typeof(Animator));
            return prefab;
        }

        /// <summary>A unit's animator controller: the idle/movement state and the parameters the unit code sets.</summary>
        static RuntimeAnimatorController Controller()
        {
            var controller = new RuntimeAnimatorController();
            // As a unit's real controller: ShouldRotate enters Turn, which runs the game's StaticTurn (it resets
            // ShouldRotate and Turning when the short clip ends); the Attack trigger enters Attack, whose clip fires
            // the "Attack" event the attack waits for and then ends, back to Movement.
            RuntimeAnimatorController.State movement = controller.AddState("Movement");
            movement.AddTransition("Turn", "ShouldRotate");
            movement.AddTransition("Attack", "Attack");
            RuntimeAnimatorController.State turn = controller.AddState("Turn", new AnimationClip { name = "Turn", length = 0.5f });
            turn.exitTo = "Movement";
            turn.behaviours.Add(ScriptableObject.CreateInstance<StaticTurn>());
            var attack = new AnimationClip { name = "Attack", length = 1f };
            attack.AddEvent(new AnimationEvent { time = 0.4f, functionName = "Mec_LifeformEvent", stringParameter = "Attack" });
            controller.AddState("Attack", attack).exitTo = "Movement";
            // Walking (MoveSpeed above 0.1): a looping clip with a footstep event, and the moving sound (SoundScene).
            movement.AddTransition("Walk", "MoveSpeed");
            RuntimeAnimatorController.State walk = controller.AddState("Walk", SoundScene.WalkClip());
            walk.AddTransition("Turn", "ShouldRotate");
            walk.AddTransition("Attack", "Attack");
            walk.AddTransition("Movement", "MoveSpeed", false);
            walk.behaviours.Add(SoundScene.MovementAudio());
            EffectProps.States(controller, movement, walk); // hurt and death states with their behaviours
            foreach (string name in new[] { "MoveSpeed", "Turning", "PreSpawnType", "InteractAnimation", "HideType", "WeaponType" })
                controller.AddParameter(name, AnimatorControllerParameterType.Float);
            foreach (string name in new[] { "ShouldRotate", "SpecialSpawn", "LookAround", "InOverwatch", "Dead" })
                controller.AddParameter(name, AnimatorControllerParameterType.Bool);
            foreach (string name in new[] { "IdleState", "AlertState" })
                controller.AddParameter(name, AnimatorControllerParameterType.Int);
            foreach (string name in new[] { "GetHurt", "Alerted", "Attack", "AttackComplete", "HideToggle", "Defend", "Stop" })
                controller.AddParameter(name, AnimatorControllerParameterType.Trigger);
            return controller;
        }

        static void Stat(ClampedInt _stat, int _value)
        {
            _stat.Max.BaseValue = _value;
            _stat.Current.BaseValue = _value;
        }

        /// <summary>A unit with the components the game reads on every entity (a unit prefab when _parent is null).</summary>
        public static Entity Lifeform(string _name, Faction _faction, TurnManager.TurnType _turn, Vector3 _position, float _facing, Transform _parent)
        {
            GameObject go = _parent != null ? Scenes.Make(_name, _parent) : EngineLoop.NewPrefab(_name);
            go.transform.position = _position;
            go.transform.rotation = Quaternion.Euler(0f, _facing, 0f);
            go.AddComponent<GridObject>(); // on the unit itself, as the game reads it (a hidden unit leaving its spot is put on the tile through it)
            var entity = go.AddComponent<Entity>();
            entity.Set("faction", _faction).Set("turn", _turn);
            Stat(entity.Health, 3);
            Stat(entity.AP, 6);
            Stat(entity.AttackActions, 1);
            go.AddComponent<Unit>();
            go.AddComponent<EntityActions>();
            go.AddComponent<EntityAbilities>();
            go.AddComponent<EntityCommands>().IsControllable = _faction == Faction.Alien;
            go.AddComponent<UIInfo>();
            go.AddComponent<EntityVision>();
            go.AddComponent<EntityAudio>();
            go.AddComponent<EntityAnimationConfig>().Set("modelPrefab", Model(_name)).Set("animatorController", Controller());
            go.AddComponent<BoxCollider>();
            go.AddComponent<TransformSave>(); // the unit's place and facing, saved and put back on load
            return entity;
        }
    }
}
