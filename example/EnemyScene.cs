using System;
using System.Collections.Generic;
using Game;
using Game.Abilities;
using Game.Abilities.Effects;
using Game.Abilities.Triggers;
using Solnelix;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// "Level_Enemies": a 6 x 4 room with every other kind of enemy, as a level designer places
    /// them, each with what its AI reads. The lifeform starts at 0,1 facing east. A civilian
    /// (CivEntityAI) at 2,1 faces south: seeing it, it turns alert and on its turn flees
    /// (EntityFleeAction) to the exit tile at 5,1, where it escapes (an EscapedTrigger counts it).
    /// A worker (CivEntityAI with a point of interest) works its workstation at 4,2
    /// (EntityMaintenanceAction). A Motivatio (MotivatioEntityAI) only walks its patrol in the
    /// north row and escapes when it stands on the exit at 5,3 (AttemptEscapeEffect). A Blitzit
    /// (BlitzitEntityAI) patrols the south-east corner. A mech (MechEntityAI, a guard) at 3,2,
    /// facing west, sees the lifeform from the start; when the lifeform leaves its sight, or when
    /// it hears a sound, it marks the tile, turns its upper half to face it (MechRotationEffect)
    /// and turns Suspicious.
    /// </summary>
    public static class EnemyScene
    {
        public const string Name = "Level_Enemies";
        public const int Width = 6, Depth = 4;

        public static void Build()
        {
            var grid = Wire.Add<Grid>("Grid");
            grid.scale = Vector2.one;
            grid.tilePrefab = TestLevelScene.TilePrefab();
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
            Transform t = grid.transform;
            UnitKit.Alien(Enemy("Lifeform", Faction.Alien, 0, 1, 90f, t));

            Entity civilian = Enemy("Civilian", Faction.Human, 2, 1, 180f, t);
            Exit("Exit", 5, 1, t);
            UnitKit.StartingAbilities(civilian, AI<CivEntityAI>("civAI"), UnitKit.SpotEnemy());
            var escaped = Wire.Add<EscapedTrigger>("CivilianEscaped", t).Set("targetEntities", new List<Entity> { civilian }).Set("requiredEscapes", 1);
            escaped.onTriggered = new UnityEngine.Events.UnityEvent();
            escaped.onUpdate = new UnityEngine.Events.UnityEvent();
            escaped.onTriggered.AddListener(() => Console.WriteLine("[trigger] " + escaped.name + ": " + escaped.CurrentEscapes + " of " + escaped.RequiredEscapes + " escaped"));

            Entity worker = Enemy("Worker", Faction.Human, 4, 2, 0f, t);
            var station = Wire.Add<InterestPoint>("Workstation", t);
            station.transform.position = new Vector3(4f, 0f, 2f);
            station.interestPointAnimations.Add(new InterestAniConfig());
            station.focusPoint = Scenes.Make("Focus", station.transform);
            station.focusPoint.transform.position = new Vector3(4f, 0f, 2.6f);
            worker.GetComponent<Game.Unit>().pointsOfInterest.Add(station);
            worker.GetComponent<Game.Unit>().randomiseInterestNavigation = false; // its one station, again after an interruption
            UnitKit.StartingAbilities(worker, AI<CivEntityAI>("workerAI"));
            WorkerInteract.State(worker); // its interact state, which binds it to the interest point at its tile

            Entity motivatio = Enemy("Motivatio", Faction.Human, 2, 3, 90f, t);
            Exit("NorthExit", 5, 3, t);
            motivatio.GetComponent<Game.Unit>().patrolRoute = UnitKit.PatrolRoute(t, new Vector3(2f, 0f, 3f), new Vector3(5f, 0f, 3f));
            UnitKit.StartingAbilities(motivatio, AI<MotivatioEntityAI>("motivatioAI"), EscapeOnExit());
            UiEffectsScene.Enemies(motivatio); // its model fades out as it leaves

            Entity blitzit = Enemy("Blitzit", Faction.Human, 5, 0, 90f, t);
            UnitKit.Attack(blitzit, 1);
            blitzit.GetComponent<Game.Unit>().patrolRoute = UnitKit.PatrolRoute(t, new Vector3(5f, 0f, 0f), new Vector3(4f, 0f, 0f));
            UnitKit.StartingAbilities(blitzit, AI<BlitzitEntityAI>("blitzitAI"), UnitKit.SpotEnemy());

            Entity mech = Enemy("Mech", Faction.Human, 3, 2, 270f, t);
            UnitKit.Attack(mech, 1);
            mech.GetComponent<Game.Unit>().showInvestigateTile = true;
            UnitKit.StartingAbilities(mech, AI<MechEntityAI>("mechAI"), UnitKit.SpotEnemy(),
                TurnTo(SenseScene.HearNoise(), "abl_triggered_mechHearNoise"), TurnTo(SenseScene.LoseSight(), "abl_triggered_mechLoseSight"));
            SolnelixPartsScene.Enemies(t); // an overview camera rig, a debug trigger, a crate, the exit's sign, the workstation's screen, a lightning demo
            LevelHelpersScene.Enemies(t); // the group of civilian and Motivatio, the Blitzit's damage
        }

        static readonly Dictionary<Entity, string> lastShown = new Dictionary<Entity, string>();
        static readonly Dictionary<Entity, float> lastTurn = new Dictionary<Entity, float>();

        /// <summary>Prints where the mech's upper half has turned to, and the worker's turns of work left at its station, as they change.</summary>
        public static void Report()
        {
            foreach (AnimatorController animator in UnityEngine.Object.FindObjectsOfType<AnimatorController>())
            {
                Entity entity = animator.GetComponentInParent<Entity>();
                if (entity == null || entity.Unit == null || entity.Faction == Faction.Alien) continue;
                string shown = "";
                if (entity.GetComponentInChildren<MechEntityAI>() != null)
                {
                    float turn = animator.GetFloat("MechRotation");
                    bool turning = lastTurn.TryGetValue(entity, out float before) && before != turn;
                    lastTurn[entity] = turn;
                    if (turning) continue;
                    shown = "upper half turned " + Mathf.RoundToInt(turn) + " degrees";
                }
                else if (entity.Unit.CivInterestPoint != null)
                    shown = animator.GetInteger("TurnsToFix") > 0 ? "works at " + entity.Unit.CivInterestPoint.name + ", " + animator.GetInteger("TurnsToFix") + " turns of work left" : "not working";
                if (shown.Length == 0 || (lastShown.TryGetValue(entity, out string last) && last == shown)) continue;
                lastShown[entity] = shown;
                Console.WriteLine("[" + entity.name.ToLowerInvariant() + "] " + shown);
            }
        }

        /// <summary>A human unit of the test level's kind, whose animator also has the parameters these AIs set.</summary>
        static Entity Enemy(string _name, Faction _faction, int _x, int _z, float _facing, Transform _grid)
        {
            Entity entity = TestLevelScene.Lifeform(_name, _faction, _faction == Faction.Alien ? TurnManager.TurnType.Alien : TurnManager.TurnType.Human, new Vector3(_x, 0f, _z), _facing, _grid);
            var config = entity.GetComponent<EntityAnimationConfig>();
            var controller = (RuntimeAnimatorController)typeof(EntityAnimationConfig).GetField("animatorController", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(config);
            controller.AddParameter("MechRotation", AnimatorControllerParameterType.Float); // the mech's upper half, in degrees
            controller.AddParameter("InteractVariation", AnimatorControllerParameterType.Float);
            controller.AddParameter("TurnsToFix", AnimatorControllerParameterType.Int); // a worker's turns left at its station
            if (_faction != Faction.Alien) entity.GetComponent<EntityVision>().Set("revealFog", false); // only the player's side lifts the fog
            return entity;
        }

        /// <summary>An exit tile marker (ExitTile on a grid object) on tile _x,_z.</summary>
        static void Exit(string _name, int _x, int _z, Transform _grid)
        {
            GameObject exit = Scenes.Make(_name, _grid, typeof(GridObject), typeof(ExitTile));
            exit.transform.position = new Vector3(_x, 0f, _z);
        }

        /// <summary>A unit's AI: a passive ability whose effect is the AI of kind T.</summary>
        static Ability AI<T>(string _name) where T : EntityAI
        {
            GameObject prefab = EngineLoop.NewPrefab("abl_passive_" + _name);
            prefab.AddComponent<Ability>().Set("abilityType", AbilityType.Passive).Set("displayName", _name)
                .Set("displayOnAbilityBar", false).Set("shouldDisplayInPassives", false);
            prefab.AddComponent<T>();
            return prefab.GetComponent<Ability>();
        }

        /// <summary>
        /// A reaction that fires when the user reaches a patrol point: it attempts to
        /// escape the level (AttemptEscapeEffect: it does, if an exit is on that tile).
        /// </summary>
        static Ability EscapeOnExit()
        {
            GameObject prefab = EngineLoop.NewPrefab("abl_triggered_escape");
            var ability = prefab.AddComponent<Ability>();
            ability.Set("abilityType", AbilityType.Triggered).Set("displayName", "Escape")
                .Set("displayOnAbilityBar", false).Set("shouldDisplayInPassives", false).Set("cameraPan", false);
            var trigger = prefab.AddComponent<OnAIEventTrigger>().Set("triggerRestrictions", new List<AbilityTriggerRestrictions>());
            UnitKit.SetEnum(trigger, "triggeredOn", (int)OnAIEventTrigger.TriggerEvent.OnReachedPatrolPoint);
            prefab.AddComponent<AttemptEscapeEffect>().Set("aoeConfig", OnUser());
            return ability;
        }

        /// <summary>
        /// A mech's reaction that marks a tile to investigate (a sound's, or where it lost sight
        /// of an enemy): it also turns its upper half to face the tile (MechRotationEffect, FaceSound).
        /// </summary>
        static Ability TurnTo(Ability _marksTile, string _name)
        {
            Ability ability = _marksTile;
            ability.gameObject.name = _name;
            var rotate = ability.gameObject.AddComponent<MechRotationEffect>().Set("usePreviousAoE", false).Set("aoeConfig", OnUser());
            rotate.rotTarget = MechRotationEffect.RotateTarget.FaceSound;
            return ability;
        }

        static AoEConfig OnUser()
        {
            return new AoEConfig(TargetType.User, TargetConfig.EffectTargetTypes.User, AoEConfig.AoEArea.Circle, 0f, new IntVector2(1, 1), 0f, true, true);
        }
    }
}
