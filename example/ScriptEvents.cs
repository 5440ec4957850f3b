using System;
using System.Collections;
using System.Collections.Generic;
using Game;
using Game.Abilities;
using Solnelix;
using UnityEngine;
using UnityEngine.Events;

namespace Example
{
    /// <summary>
    /// The scripted level's other script parts: the reinforcements' wave, what happens on its own
    /// as the level plays (the scene's start, a timed event, the room check, the mission's state),
    /// and a unit event trigger for each kind of unit event that play raises.
    /// </summary>
    public static partial class ScriptScene
    {
        /// <summary>The tile the reinforcements' spawn point stands on (in the Hall).</summary>
        public static readonly IntVector2 SpawnTile = new IntVector2(1, 0);

        /// <summary>
        /// The reinforcements: a wave of one guard (a Human unit prefab, labelled "guard") at a
        /// spawn point in the Hall, begun by the script and spawned at the next Human turn's start;
        /// its spawn sets off an EntitySpawnedTrigger, which queues a reaction (ReactionAction).
        /// </summary>
        static void Waves(Transform _r, Transform _grid)
        {
            GameObject prefab = EngineLoop.NewPrefab("Reinforcements");
            Entity guard = TestLevelScene.Lifeform("Guard", Faction.Human, TurnManager.TurnType.Human, Vector3.zero, 180f, prefab.transform);
            guard.Labels.Add("guard");

            var point = Wire.Add<SpawnPoint>("SpawnPoint", _grid);
            point.transform.position = new Vector3(SpawnTile.x, 0f, SpawnTile.y);
            point.transform.rotation = Quaternion.Euler(0f, 270f, 0f);
            var unit = new SpawnUnitConfig { Unit = guard };
            var pointConfig = new SpawnPointConfig();
            pointConfig.SpawnUnitConfigs.Add(unit);
            var turn = new WaveTurn().Set("onTurnTrigger", new UnityEvent());
            turn.SpawnPointsConfig.Add(pointConfig);
            var wave = new Wave { Trigger = Wave.WaveTrigger.GameTrigger };
            wave.Set("waveTurns", new List<WaveTurn> { turn });
            Watch(FieldOf<UnityEvent>(wave, "onWaveSpawn"), "[wave] the reinforcements' wave spawns");
            Watch(wave.onWaveFinish, "[wave] the reinforcements' wave has finished");
            var spawner = Wire.Add<WaveSpawner>("WaveSpawner", _r);
            spawner.Set("spawns", new List<SpawnPoint> { point }).Set("waves", new List<Wave> { wave });
            spawner.Turn = TurnManager.TurnType.Human;

            var spawned = Trigger<EntitySpawnedTrigger>("GuardSpawned", _r).Set("mode", EntitySpawnedTrigger.Mode.Any)
                .Set("requiredNumber", 1).Set("labels", new List<string> { "guard" });
            var reaction = Action<ReactionAction>("AlarmReaction", _r, spawned.onTriggered);
            var onReaction = Watch(FieldOf<UnityEvent>(reaction, "onReaction"), "[reaction] AlarmReaction runs");
            onReaction.AddListener(reaction.StopReaction);
            Watch(FieldOf<UnityEvent>(reaction, "onFinish"), "[reaction] AlarmReaction finished");
        }

        /// <summary>
        /// What runs on its own: at the scene's start (SceneEnterEvent) the camera tracks the
        /// scientist (TrackEntityAction); 2 seconds in, a timed event turns the hazmat worker a
        /// random way (RandomRotationAction) and a CustomAction stops the timed event; a RoomCheckTrigger
        /// (switched on at game start) watches the lifeform in the Lab; and a MissionStateTrigger (the mission not yet
        /// completed) checks that the lifeform has its ability (HasAbilityCondition) and plays the
        /// Lab screen's animation (PlayAnimationAction).
        /// </summary>
        static void Ambient(Transform _r, GameStartTrigger _start, Entity _lifeform, Entity _scientist, Entity _hazmat, Room _lab)
        {
            var enter = Wire.Add<SceneEnterEvent>("OnSceneEnter", _r);
            enter.onEnter = Watch(new UnityEvent(), "[trigger] OnSceneEnter (SceneEnterEvent)");
            var track = Action<TrackEntityAction>("TrackScientist", _r, enter.onEnter).Set("trackEntity", _scientist);
            var arrive = Watch(FieldOf<UnityEvent>(track, "onArrive"), "[camera] TrackScientist: the camera has arrived");
            arrive.AddListener(track.StopTracking);

            var timed = Trigger<TimedEvent>("LookAround", _r);
            timed.minTime = timed.maxTime = 2f;
            var rotate = Action<RandomRotationAction>("TurnHazmat", _r, timed.onTriggered);
            foreach (float angle in new[] { 90f, 270f })
            {
                var config = new RandomRotationAction.RandomRotationConfig { rotationMethod = RandomRotationAction.RotationMethod.Set, angle = angle, entity = _hazmat };
                config.onAction.AddListener(() => Console.WriteLine("[action] TurnHazmat: Hazmat faces " + Mathf.RoundToInt(_hazmat.transform.eulerAngles.y)));
                rotate.config.Add(config);
            }
            var stop = Action<CustomAction>("StopLookingAround", _r, timed.onTriggered);
            FieldOf<UnityEvent>(stop, "action").AddListener(() => timed.enabled = false);

            // Switched on at game start, once the units stand on their tiles.
            GameObject checkObject = Scenes.Make("LifeformInLabCheck", _r);
            checkObject.SetActive(false);
            _start.onTriggered.AddListener(() => checkObject.SetActive(true));
            var check = checkObject.AddComponent<RoomCheckTrigger>();
            check.entityToCheck = _lifeform;
            check.room = _lab;
            check.isInRoomInitial = Watch(new UnityEvent(), "[trigger] LifeformInLabCheck (RoomCheckTrigger): the lifeform starts in the Lab");
            check.notInRoomInitial = Watch(new UnityEvent(), "[trigger] LifeformInLabCheck (RoomCheckTrigger): the lifeform starts outside the Lab");
            check.enteredRoomEvent = Watch(new UnityEvent(), "[trigger] LifeformInLabCheck (RoomCheckTrigger): the lifeform entered the Lab");
            check.leftRoomEvent = Watch(new UnityEvent(), "[trigger] LifeformInLabCheck (RoomCheckTrigger): the lifeform left the Lab");

            // Whether a campaign mission is being played (started with --level, none is: it fails).
            var dependant = Wire.Add<MissionDependantTriggerV2>("CampaignMissionCheck", _r);
            dependant.missionToEvaluate = MainMenuScene.Campaign().missions[0];
            dependant.requirements = MissionDependantTriggerV2.EvaluationEnum.MissionStarted;
            dependant.onPassed = Watch(new UnityEvent(), "[trigger] CampaignMissionCheck (MissionDependantTriggerV2): passed, a campaign mission is being played");
            dependant.onFailed = Watch(new UnityEvent(), "[trigger] CampaignMissionCheck (MissionDependantTriggerV2): failed, no campaign mission is being played");
            _start.onTriggered.AddListener(dependant.DoCheck);

            var mission = EngineLoop.NewPrefab("Mission_Script").AddComponent<Mission>();
            mission.sceneName = Level;
            var state = Trigger<MissionStateTrigger>("MissionNotCompleted", _r).Set("mission", mission).Set("completed", false);
            var spit = ((List<Ability>)FieldOf<object>(_lifeform.GetComponent<EntityAbilities>(), "startingAbilities"))[0];
            var hasSpit = Condition<HasAbilityCondition>("LifeformCanSpit", _r, state.onTriggered).Set("unitType", UnitTypeEnum.Specific)
                .Set("testEnts", new List<Entity> { _lifeform }).Set("labels", new List<string>()).Set("ab", spit);
            var screen = Scenes.Make("LabScreen", _r).AddComponent<Animation>();
            screen.playAutomatically = false;
            screen.clip = new AnimationClip { name = "Welcome", length = 1f };
            screen.AddClip(screen.clip, "Welcome");
            var play = Action<PlayAnimationAction>("PlayLabScreen", _r, Success(hasSpit)).Set("ani", screen).Set("animationName", "Welcome").Set("waitForFinish", true);
            Watch(FieldOf<UnityEvent>(play, "preAnimationStart"), "[animation] LabScreen plays Welcome");
            Watch(FieldOf<UnityEvent>(play, "onAnimationFinished"), "[animation] LabScreen's Welcome has finished");
        }

        /// <summary>
        /// What the player's input sets off: the H key (InputTrigger) and the mouse wheel (AxisTrigger,
        /// the zoom); and, at load, that no mutagen has been spent yet (MutagenSpentTrigger, when
        /// the campaign's mutagens are there).
        /// </summary>
        static void Inputs(Transform _r)
        {
            Trigger<InputTrigger>("HelpKey", _r).Set("buttons", new List<KeyCode> { KeyCode.H }).Set("playerActions", new List<string>());
            Trigger<AxisTrigger>("MouseWheel", _r);
            Trigger<MutagenSpentTrigger>("NoMutagenSpent", _r).Set("spentValue", 0).Set("operation", HealthValueTrigger.Operator.Equal);
        }

        /// <summary>A unit event trigger for each kind of unit event that play raises here; each prints when it fires.</summary>
        static void UnitEvents(Transform _r, Entity _lifeform, Entity _scientist)
        {
            Transform events = Scenes.Make("UnitEvents", _r).transform;
            UnitEvent("LifeformIsSelected", events, UnitEventTrigger.EventTypeEnum.IsSelected, _lifeform);
            UnitEvent("LifeformIsDeselected", events, UnitEventTrigger.EventTypeEnum.IsDeselected, _lifeform);
            UnitEvent("LifeformStartsTurn", events, UnitEventTrigger.EventTypeEnum.StartsTurn, _lifeform);
            UnitEvent("LifeformAttacks", events, UnitEventTrigger.EventTypeEnum.Attacks, _lifeform);
            var uses = UnitEvent("LifeformSpits", events, UnitEventTrigger.EventTypeEnum.UsesAbility, _lifeform);
            Wire.Set(FieldOf<object>(uses, "UETUsesAbility"), "abilities", new List<Ability>((List<Ability>)FieldOf<object>(_lifeform.GetComponent<EntityAbilities>(), "startingAbilities")));
            UnitEvent("ScientistIsHit", events, UnitEventTrigger.EventTypeEnum.IsHit, _scientist);
            UnitEvent("ScientistLosesHealth", events, UnitEventTrigger.EventTypeEnum.LosesHealth, _scientist);
            var alert = UnitEvent("ScientistAlerted", events, UnitEventTrigger.EventTypeEnum.ChangesAlertState, _scientist);
            Wire.Set(FieldOf<object>(alert, "UETChangesAlertState"), "fromState", Unit.AlertState.Calm).Set("toState", Unit.AlertState.Alert);
            UnitEvent("GuardSpawns", events, UnitEventTrigger.EventTypeEnum.Spawns).Set("unitType", UnitTypeEnum.Label).Set("targetLabels", new List<string> { "guard" });
            var sees = UnitEvent("LifeformSeesScientist", events, UnitEventTrigger.EventTypeEnum.Sees, _lifeform);
            Wire.Set(FieldOf<object>(sees, "UETSees"), "canSeeType", UnitTypeEnum.Specific).Set("canSeeEnts", new List<Entity> { _scientist });
            UnitEvent("LifeformHides", events, UnitEventTrigger.EventTypeEnum.EntersHidingSpot, _lifeform);
            UnitEvent("LifeformLeavesHiding", events, UnitEventTrigger.EventTypeEnum.ExitsHidingSpot, _lifeform);
            var gains = UnitEvent("LifeformGainsLash", events, UnitEventTrigger.EventTypeEnum.GainsAbility, _lifeform);
            Wire.Set(FieldOf<object>(gains, "UETGainsAbility"), "ab", GrowthScene.Tree().GetUpgrade(0, 0).unlockAbilities[0]);
            UnitEvent("SomeoneDies", events, UnitEventTrigger.EventTypeEnum.Dies).Set("repeatingTrigger", true).Set("aliveOnly", false);
        }
    }
}
