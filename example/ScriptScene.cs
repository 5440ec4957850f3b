using System;
using System.Collections.Generic;
using Game;
using Solnelix;
using UnityEngine;
using UnityEngine.Events;

namespace Example
{
    /// <summary>
    /// The scripted level ("Level_Script", started with --level Level_Script), as a level designer
    /// wires one: two rooms of 4 x 2 tiles, the Hall (rows 0-1) and the Lab (rows 2-3), with a door
    /// between tiles 1,1 and 1,2 and a lift from the Hall (tile 0,1) up to the Lab (tile 1,3); the
    /// lifeform in the Hall's corner (a locker in the wall behind it), a scientist and a
    /// hazmat-suited worker (Human units with no AI) across the Hall; and the level's script:
    /// triggers that watch the game, conditions that gate them and actions that change it, the
    /// objectives they drive (a main one with a child, two optional ones), and the level systems
    /// (the lift, the purge's countdown, the purge, the schemes, a wave of reinforcements).
    /// Report prints what the script does that the other reports do not: each trigger that fires,
    /// each condition's verdict, each action run, and their effects.
    /// </summary>
    public static partial class ScriptScene
    {
        public const string Level = "Level_Script";
        public const int Width = 4, HallDepth = 2, Depth = 4;

        public static void Build()
        {
            // What Report watches, from this copy of the level on.
            liftDoors.Clear();
            liftLights.Clear();
            highlights.Clear();
            lastState.Clear();
            var grid = Wire.Add<Grid>("Grid");
            grid.scale = Vector2.one;
            grid.tilePrefab = TestLevelScene.TilePrefab();
            Scenes.Make("Pathfinding", grid.transform, typeof(Pathfinding));
            Room hall = Room("Hall", grid.transform, 0, HallDepth);
            Room lab = Room("Lab", grid.transform, HallDepth, Depth);
            Entity lifeform = UnitKit.Alien(TestLevelScene.Lifeform("Lifeform", Faction.Alien, TurnManager.TurnType.Alien, new Vector3(0f, 0f, 0f), 45f, grid.transform)); // it sees the Hall and the lift tile
            lifeform.Labels.Add(MissionScene.PlayerLabel);
            lifeform.gameObject.AddComponent<EntityUpgrades>().Set("upgradeTrees", new List<BiomassUpgradeTree> { GrowthScene.Tree() }); // the test level's upgrades
            // A Human unit with no AI: it stands where it is put, an attack's target.
            Entity scientist = TestLevelScene.Lifeform("Scientist", Faction.Human, TurnManager.TurnType.Human, new Vector3(3f, 0f, 1f), 180f, grid.transform);
            scientist.Labels.Add("scientist");
            scientist.Armour.Current.BaseValue = 1; // a vest as the guard's: the lifeform's attack wounds it, Spit (piercing) finishes it
            // A Human unit in a hazmat suit: the purge spares it.
            TestLevelScene.Lifeform("Hazmat", Faction.Human, TurnManager.TurnType.Human, new Vector3(2f, 0f, 1f), 180f, grid.transform).gameObject.AddComponent<PurgeImmunity>();
            // A locker in the Hall's south wall, entered from the lifeform's tile.
            StealthScene.Spot("Locker", HidingSpotType.Locker, new Vector3(0f, 0f, -0.7f), Vector3.zero, Vector3.back, grid.transform);
            // The door stands in the Hall, which the purge covers (it locks the door).
            StealthScene.Door("LabDoor", new IntVector2(1, 1), new IntVector2(1, 2), hall.transform);
            Script(grid.transform, hall, lab, lifeform, scientist);
            SaveLoadScene.InstanceCache("L_"); // last: bakes the hashes of the objects above
        }

        /// <summary>A room of tile markers over rows _fromZ to _toZ (exclusive), the full width.</summary>
        static Room Room(string _name, Transform _grid, int _fromZ, int _toZ)
        {
            var room = Wire.Add<Room>(_name, _grid);
            for (int x = 0; x < Width; x++)
            {
                for (int z = _fromZ; z < _toZ; z++)
                {
                    var marker = Wire.Add<GridObject>("Tile " + x + "," + z, room.transform);
                    marker.tag = "Tile";
                    marker.transform.position = new Vector3(x, 0f, z);
                }
            }
            return room;
        }

        #region Wiring helpers
        /// <summary>A trigger (or any script component) on its own object under _parent; a fired trigger is printed.</summary>
        static T Trigger<T>(string _name, Transform _parent) where T : Component
        {
            T trigger = Wire.Add<T>(_name, _parent);
            if (trigger is Trigger t) Watch(t.onTriggered, "[trigger] " + _name + " (" + typeof(T).Name + ")");
            return trigger;
        }

        /// <summary>Prints _line whenever _event is raised (added before the script's listeners, so it is printed first).</summary>
        static UnityEvent Watch(UnityEvent _event, string _line)
        {
            _event.AddListener(() => Console.WriteLine(_line));
            return _event;
        }

        /// <summary>An action under _parent that _event runs (DoAction), printed when it runs.</summary>
        static T Action<T>(string _name, Transform _parent, UnityEvent _event) where T : GameAction
        {
            T action = Wire.Add<T>(_name, _parent);
            Watch(_event, "[action] " + _name + " (" + typeof(T).Name + ")");
            _event.AddListener(action.DoAction);
            return action;
        }

        /// <summary>A condition under _parent that _event checks; its verdict is printed, and _success runs when it holds.</summary>
        static T Condition<T>(string _name, Transform _parent, UnityEvent _event) where T : Condition
        {
            T condition = Wire.Add<T>(_name, _parent);
            var success = Watch(new UnityEvent(), "[condition] " + _name + " (" + typeof(T).Name + ") holds");
            var failure = Watch(new UnityEvent(), "[condition] " + _name + " (" + typeof(T).Name + ") does not hold: held back");
            condition.Set("onConditionSuccessful", success).Set("onConditionFailure", failure);
            _event.AddListener(condition.CheckConditions);
            return condition;
        }

        static UnityEvent Success(Condition _condition)
        {
            return (UnityEvent)typeof(Condition).GetField("onConditionSuccessful", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).GetValue(_condition);
        }

        static Objective Objective(string _name, Transform _parent, string _id, string _text, ObjectiveType _priority = ObjectiveType.Main)
        {
            var objective = Wire.Add<Objective>(_name, _parent);
            objective.uniqueID = _id;
            objective.ObjectiveUIText = _text;
            objective.objectivePriority = _priority;
            return objective;
        }

        static ChangeObjectiveStateAction ObjectiveAction(string _name, Transform _parent, UnityEvent _event, Objective _objective, ObjectiveStatus _status)
        {
            var action = Action<ChangeObjectiveStateAction>(_name, _parent, _event);
            action.objective = _objective;
            action.status = _status;
            return action;
        }

        static UnitEventTrigger UnitEvent(string _name, Transform _parent, UnitEventTrigger.EventTypeEnum _event, params Entity[] _entities)
        {
            var trigger = Trigger<UnitEventTrigger>(_name, _parent);
            trigger.Set("eventType", _event).Set("unitType", _entities.Length > 0 ? UnitTypeEnum.Specific : UnitTypeEnum.Any)
                .Set("entities", new List<Entity>(_entities)).Set("targetLabels", new List<string>());
            // The handler of the event kind: its lists empty, and any unit on the other side (the attacker, defender, seen...).
            foreach (var f in typeof(UnitEventTrigger).GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic))
            {
                if (!typeof(UnitEventTriggerBase).IsAssignableFrom(f.FieldType)) continue;
                object handler = f.GetValue(trigger);
                foreach (var h in f.FieldType.GetFields(System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.DeclaredOnly))
                {
                    if (h.FieldType == typeof(UnitTypeEnum)) h.SetValue(handler, UnitTypeEnum.Any);
                    else if (h.FieldType.IsGenericType && h.FieldType.GetGenericTypeDefinition() == typeof(List<>) && h.GetValue(handler) == null) h.SetValue(handler, Activator.CreateInstance(h.FieldType));
                }
            }
            return trigger;
        }
        #endregion

        /// <summary>The level's script: each trigger, condition and action kind in its plainest form.</summary>
        static void Script(Transform _grid, Room _hall, Room _lab, Entity _lifeform, Entity _scientist)
        {
            Transform r = Scenes.Make("Script").transform;

            // Objectives: the main one with a child revealed later and an optional child (open when
            // the main one completes, it fails), and a second optional one further down.
            Transform objectives = Scenes.Make("Objectives", r).transform;
            Objective escape = Objective("Escape", objectives, "escape", "objectives/script/escape");
            Objective takeLift = Objective("TakeLift", escape.transform, "take_lift", "objectives/script/take_lift"); // a child: under its parent
            Objective wound = Objective("Wound", escape.transform, "wound", "objectives/script/wound", ObjectiveType.Optional);

            var start = Trigger<GameStartTrigger>("OnGameStart", r);
            ObjectiveAction("RevealEscape", r, start.onTriggered, escape, ObjectiveStatus.Revealed);
            ObjectiveAction("RevealWound", r, start.onTriggered, wound, ObjectiveStatus.Revealed);

            // Selecting the lifeform the first time adds 5 biomass.
            var selected = Trigger<GameObjectSelectedTrigger>("LifeformSelected", r).Set("selectable", _lifeform.gameObject);
            Action<BiomassAction>("AddBiomass", r, selected.onTriggered).Set("amount", 5);

            // Walking two tiles in a turn gives the lifeform 2 AP back.
            var moved = UnitEvent("LifeformMovedTwo", r, UnitEventTrigger.EventTypeEnum.MovedTiles, _lifeform);
            Wire.Set(FieldOf<UnitEventTriggerBase>(moved, "UETMovedTiles"), "targetTiles", 2).Set("op", HealthValueTrigger.Operator.GreaterOrEqual);
            Action<GiveAPAction>("GiveAP", r, moved.onTriggered).Set("amount", 2).Set("entity", _lifeform);

            // The scientist at half health or less completes the optional objective.
            var health = Trigger<HealthValueTrigger>("ScientistHurt", r).Set("entity", _scientist)
                .Set("operation", HealthValueTrigger.Operator.LessOrEqual).Set("percentage", 50f);
            ObjectiveAction("CompleteWound", r, health.onTriggered, wound, ObjectiveStatus.Completed);

            // At the start of each Alien turn after the first: a condition that the optional
            // objective is done reveals the child objective (until then it holds the trigger back).
            var turn = Trigger<TurnTrigger>("AlienTurn", r).Set("anyTurn", false).Set("turnType", TurnManager.TurnType.Alien).Set("activationTurnDelay", 1).Set("repeatingTrigger", true);
            var woundDone = Condition<ObjectiveStateCondition>("WoundDone", r, turn.onTriggered)
                .Set("objectives", new List<Objective> { wound }).Set("checkStatus", ObjectiveStatus.Completed);
            ObjectiveAction("RevealTakeLift", r, Success(woundDone), takeLift, ObjectiveStatus.Revealed);

            // Entering the lab (by the lift): the lifeform in the lab (checked) completes the child,
            // then the main objective, and starts the purge's countdown.
            var enter = Trigger<EnterRoomTrigger>("EnterLab", r).Set("room", _lab);
            var inLab = Condition<InRoomCondition>("LifeformInLab", r, enter.onTriggered).Set("unitType", UnitTypeEnum.Specific)
                .Set("testEnts", new List<Entity> { _lifeform }).Set("rooms", new List<Room> { _lab });
            ObjectiveAction("CompleteTakeLift", r, Success(inLab), takeLift, ObjectiveStatus.Completed);
            ObjectiveAction("CompleteEscape", r, Success(inLab), escape, ObjectiveStatus.Completed);
            Lift(r, _grid, _lifeform, takeLift);
            Systems(r, _hall, Success(inLab));

            // The scientist killed by the lifeform from the other room completes a second optional objective.
            Objective remote = Objective("KillFromLab", objectives, "kill_from_lab", "objectives/script/kill_from_lab", ObjectiveType.Optional);
            ObjectiveAction("RevealKillFromLab", r, start.onTriggered, remote, ObjectiveStatus.Revealed);
            var dies = UnitEvent("ScientistDies", r, UnitEventTrigger.EventTypeEnum.Dies, _scientist).Set("aliveOnly", false); // it is dead when it fires
            Wire.Set(dies.DiesTrigger, "unitType", UnitTypeEnum.Specific).Set("attackingEnts", new List<Entity> { _lifeform }); // killed by the lifeform
            var apart = Condition<DifferentRoomsCondition>("KilledFromAnotherRoom", r, dies.onTriggered)
                .Set("firstEntityEventTrigger", dies).Set("secondEntityEventTrigger", dies);
            ObjectiveAction("CompleteKillFromLab", r, Success(apart), remote, ObjectiveStatus.Completed);

            // The main objective's hint, shown after 10 seconds on screen (ObjectiveUpdater with an
            // ObjectiveAlteration of the hint kind). It goes to the objective UI that ObjectiveText
            // points at: the editor sets that reference; here the objective's UI is made when it
            // shows, so the level points ObjectiveText at it then.
            var updater = escape.gameObject.AddComponent<ObjectiveUpdater>();
            updater.objectiveToUpdate = escape;
            var hint = Wire.Add<ObjectiveAlteration>("LiftHint", escape.transform);
            hint.textToAdd = "The lift is in the Hall's corner";
            hint.alterationTime = HintSeconds;
            hint.addTextToOrginal = false;
            hint.objectiveHint = true;
            updater.objectiveAlterations.Add(hint);
            escape.OnObjectiveReveal.AddListener(() => ObjectiveText.Instance.objectiveToUpdate = escape.ui.gameObject);

            Turns(r, _scientist);
            Waves(r, _grid);
            Ambient(r, start, _lifeform, _scientist, GameObject.Find("Hazmat").GetComponent<Entity>(), _lab);
            UnitEvents(r, _lifeform, _scientist);
            Inputs(r);
        }

        public const int HintSeconds = 10;

        /// <summary>
        /// Turns: each end of the Alien turn is counted (a TurnChangeTrigger drives a CountTrigger);
        /// at two the reinforcements' wave begins (a CustomAction runs WaveSpawner.Begin).
        /// </summary>
        static void Turns(Transform _r, Entity _scientist)
        {
            var turnEnd = Trigger<TurnChangeTrigger>("AlienTurnEnds", _r).Set("triggeredOn", OnTurnChangedTrigger.TriggerTime.TurnEnd)
                .Set("turnType", TurnManager.TurnType.Alien).Set("repeatingTrigger", true);
            var count = Trigger<CountTrigger>("TwoTurnsEnded", _r).Set("startValue", 0).Set("targetValue", 2).Set("updateWithEvent", turnEnd);
            Watch(count.onUpdate, "[count] TwoTurnsEnded: an Alien turn has ended");
            Type countEvent = typeof(CountTrigger).GetNestedType("CountEvent", System.Reflection.BindingFlags.NonPublic);
            var countEvents = (System.Collections.IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(countEvent));
            count.Set("countEvents", countEvents);
            var begin = Action<CustomAction>("BeginWave", _r, count.onTriggered);
            FieldOf<UnityEvent>(begin, "action").AddListener(() => UnityEngine.Object.FindObjectOfType<WaveSpawner>().Begin(0));
        }


        static T FieldOf<T>(object _target, string _field)
        {
            return (T)_target.GetType().GetField(_field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public).GetValue(_target);
        }

        #region Report
        /// <summary>At the end of a frame: the effects the script's actions have that the other reports do not print.</summary>
        public static void Report()
        {
            foreach (Door door in UnityEngine.Object.FindObjectsOfType<Door>())
                Changed(door.name + " locked", door.IsLocked, "[door] " + door.name + (door.IsLocked ? " locked" : " unlocked"));
            foreach (PurgeWhiteOut whiteOut in UnityEngine.Object.FindObjectsOfType<PurgeWhiteOut>())
                Changed("white-out", whiteOut.whiteOutPanel.activeSelf, "[purge] white-out panel " + (whiteOut.whiteOutPanel.activeSelf ? "shown" : "hidden"));
            foreach (LiftDoorControl doors in liftDoors)
            {
                if (doors == null) continue;
                bool open = FieldOf<bool>(doors, "opened");
                Changed("lift doors", open, "[lift] doors " + (open ? "open" : "closed"));
                GameObject gate = doors.GetComponent<LiftControl>().pathObstructions;
                Changed("lift gate", gate.activeSelf, "[lift] gate " + (gate.activeSelf ? "shut" : "open: the lift is here"));
            }
            foreach (ObjectiveUI row in UnityEngine.Object.FindObjectsOfType<ObjectiveUI>())
            {
                var box = FieldOf<CheckboxUI>(row, "checkbox");
                if (box == null) continue;
                string text = FieldOf<TMPro.TextMeshProUGUI>(row, "mainTextTMP").text;
                Changed("tick " + row.GetInstanceID(), FieldOf<GameObject>(box, "tick").activeInHierarchy, "[objective] \"" + text + "\" ticked");
                Changed("cross " + row.GetInstanceID(), FieldOf<GameObject>(box, "cross").activeInHierarchy, "[objective] \"" + text + "\" crossed");
            }
            foreach (HighlighterController h in highlights)
                if (h != null) Changed("highlight " + h.name, h.IsObjectiveGradientHighlight, "[highlight] " + h.name + (h.IsObjectiveGradientHighlight ? " highlighted for its objective" : " no longer highlighted"));
            foreach (Light light in liftLights)
                if (light != null) Changed("lift light", light.enabled, "[lift] warning light " + (light.enabled ? "on, spinning" : "off"));
            foreach (Transform t in schemeObjects)
                if (t != null) Changed(t.name, t.gameObject.activeSelf, "[scheme] " + t.name + (t.gameObject.activeSelf ? " on" : " off"));
        }

        static readonly Dictionary<string, bool> lastState = new Dictionary<string, bool>();

        /// <summary>Prints _line when _value differs from the value last seen under _key (the first value seen is taken silently).</summary>
        static void Changed(string _key, bool _value, string _line)
        {
            bool seen = lastState.TryGetValue(_key, out bool last);
            lastState[_key] = _value;
            if (seen && last != _value) Console.WriteLine(_line);
        }
        #endregion
    }
}
