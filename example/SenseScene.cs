using System;
using Game;
using Game.Abilities;
using Game.Abilities.Effects;
using Game.Abilities.Triggers;
using Solnelix;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The senses of the test level, as its prefabs and level designer place them: the sound
    /// effect of each range kind that the hearing system shows (and previews), the reactions that
    /// mark a tile to investigate and turn the unit Suspicious (hearing a sound, losing sight of
    /// an enemy), the vision cones' colours, a level trigger that fires when the guard hears a
    /// sound, a window that reveals fog once the tile behind the door is seen, and the door's lock.
    /// </summary>
    public static class SenseScene
    {
        /// <summary>The start of a sound effect's name; the rest is its range kind and radius.</summary>
        public const string SoundPrefix = "Sound ";

        /// <summary>The effect shown for a sound of range kind _kind: a blank quad whose material the hearing system tints.</summary>
        public static GameObject SoundPrefab(HearingSystem.SoundRangeEnum _kind, float _radius)
        {
            if (_radius <= 0f) return null;
            GameObject prefab = EngineLoop.NewPrefab(SoundPrefix + _kind + " (radius " + _radius + ")");
            prefab.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null) { name = "SoundRange" };
            return prefab;
        }

        /// <summary>
        /// The level's part: the door is loud (heard three tiles away), a UnitEventTrigger
        /// (HearsSound) on the guard, whose firing the host prints, the window onto the west wall,
        /// and the door's lock.
        /// </summary>
        public static void Level(Transform _grid)
        {
            foreach (Door door in _grid.GetComponentsInChildren<Door>()) door.soundRangeEnum = HearingSystem.SoundRangeEnum.Door3;
            Entity guard = _grid.Find("Guard").GetComponent<Entity>();
            var trigger = Wire.Add<UnitEventTrigger>("GuardHearsTrigger", _grid)
                .Set("eventType", UnitEventTrigger.EventTypeEnum.HearsSound).Set("unitType", UnitTypeEnum.Specific)
                .Set("entities", new System.Collections.Generic.List<Entity> { guard });
            trigger.repeatingTrigger = true;
            trigger.onTriggered = new UnityEngine.Events.UnityEvent();
            trigger.onTriggered.AddListener(() => Console.WriteLine("[trigger] " + trigger.name + ": the guard heard a sound"));
            Window(_grid);
            DoorLock(_grid);
        }

        /// <summary>
        /// The door's lock: its Locked and Unlocked lights (DoorLockEffects shows the one that
        /// fits), a HidingTrigger that locks it when the lifeform hides, and the switch on tile 0,1
        /// (a TileReachedTrigger) that unlocks it when the lifeform steps there.
        /// </summary>
        static void DoorLock(Transform _grid)
        {
            Door door = _grid.GetComponentInChildren<Door>();
            Scenes.Make("Locked", door.transform, typeof(MeshRenderer)).SetActive(false);
            Scenes.Make("Unlocked", door.transform, typeof(MeshRenderer));

            var hides = Wire.Add<HidingTrigger>("LifeformHides", _grid).Set("entity", _grid.Find("Lifeform").GetComponent<Entity>());
            hides.repeatingTrigger = true;
            hides.onTriggered = new UnityEngine.Events.UnityEvent();
            hides.onTriggered.AddListener(() => Console.WriteLine("[trigger] " + hides.name + ": the lifeform hid, the door locks"));
            hides.onTriggered.AddListener(door.Lock);

            GameObject button = Scenes.Make("DoorSwitch", _grid, typeof(GridObject));
            button.transform.position = new Vector3(0f, 0f, 1f);
            var reached = button.AddComponent<TileReachedTrigger>().Set("label", MissionScene.PlayerLabel);
            reached.onTriggered.AddListener(() => Console.WriteLine("[trigger] " + button.name + ": the lifeform is on the switch, the door unlocks"));
            reached.onTriggered.AddListener(door.Unlock);
        }

        /// <summary>The Master scene's part: the colours the units' vision cones are drawn in (VisionConeRendering).</summary>
        public static void Master(Transform _parent)
        {
            Wire.Add<VisionConeRendering>("VisionConeRendering", _parent);
        }

        /// <summary>
        /// The level's window onto the west wall: a TileVisibleTrigger on the tile behind the door
        /// that, once that tile is seen, switches on a FogRevealArea over tiles 0,1 and 0,2 (its box
        /// lies under the floor, where no click meets it).
        /// </summary>
        static void Window(Transform _grid)
        {
            var area = Wire.Add<FogRevealArea>("WestWallReveal", _grid);
            var box = Wire.Add<BoxCollider>("Area", area.transform);
            box.transform.position = new Vector3(0f, -5f, 1.5f);
            box.size = new Vector3(0.5f, 0.1f, 1.5f);
            var seen = Scenes.Make("BehindTheDoor", _grid, typeof(GridObject));
            seen.transform.position = new Vector3(1f, 0f, 2f);
            var trigger = Wire.Add<TileVisibleTrigger>("BehindTheDoorSeen", _grid)
                .Set("gridObjects", new System.Collections.Generic.List<GridObject> { seen.GetComponent<GridObject>() }).Set("logicType", TileVisibleTrigger.LogicType.Or);
            trigger.onTriggered = new UnityEngine.Events.UnityEvent();
            trigger.onTriggered.AddListener(() => Console.WriteLine("[trigger] " + trigger.name + ": tile 1,2 is seen; " + area.name + " reveals tiles 0,1 and 0,2"));
            trigger.onTriggered.AddListener(area.SwitchOn);
        }

        /// <summary>
        /// A reaction to an enemy leaving the user's sight (OnLeaveSightTrigger): it marks the
        /// tile the enemy was last seen on for investigation and, if calm, turns Suspicious.
        /// </summary>
        public static Ability LoseSight()
        {
            Ability ability = MarksTile("abl_triggered_loseSight", "Lose Sight", OverwritePriority.Sight);
            ability.gameObject.AddComponent<OnLeaveSightTrigger>().Set("targetTypes", new TargetConfig(TargetConfig.EffectTargetTypes.Enemy | TargetConfig.EffectTargetTypes.IsAlive));
            return ability;
        }

        /// <summary>
        /// The guard's hearing reaction: when it hears a sound it marks the sound's tile for
        /// investigation (MarkTileEffect) and, if calm, turns Suspicious (ChangeAlertStateEffect).
        /// </summary>
        public static Ability HearNoise()
        {
            Ability ability = MarksTile("abl_triggered_hearNoise", "Hear Noise", OverwritePriority.Sound);
            ability.gameObject.AddComponent<OnSoundHeardTrigger>();
            return ability;
        }

        /// <summary>A reaction ability that marks its trigger target's tile (MarkTileEffect) and turns the user Suspicious.</summary>
        static Ability MarksTile(string _name, string _displayName, OverwritePriority _priority)
        {
            GameObject prefab = EngineLoop.NewPrefab(_name);
            var ability = prefab.AddComponent<Ability>();
            ability.Set("abilityType", AbilityType.Triggered).Set("displayName", _displayName)
                .Set("displayOnAbilityBar", false).Set("shouldDisplayInPassives", false)
                .Set("isReactionAbility", true).Set("cameraPan", false);
            ability.ReactionConfig.overwritePriority = _priority;
            prefab.AddComponent<MarkTileEffect>().Set("investigatingUnit", TargetType.User)
                .Set("aoeConfig", new AoEConfig(TargetType.TriggerTarget, TargetConfig.EffectTargetTypes.Tile, AoEConfig.AoEArea.Circle, 0f, new IntVector2(1, 1), 0f, true, true));
            prefab.AddComponent<ChangeAlertStateEffect>().Set("stateToChangeTo", Unit.AlertState.Suspicious).Set("usePreviousAoE", false)
                .Set("aoeConfig", new AoEConfig(TargetType.User, TargetConfig.EffectTargetTypes.User, AoEConfig.AoEArea.Circle, 0f, new IntVector2(1, 1), 0f, true, true));
            return ability;
        }
    }
}
