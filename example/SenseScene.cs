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
    /// effect of each range kind that the hearing system shows (and previews), the guard's
    /// hearing reaction (OnSoundHeardTrigger: it marks the sound's tile to investigate and turns
    /// Suspicious), and a level trigger that fires when the guard hears a sound.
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
        /// The level's part: the door is loud (heard three tiles away), and a UnitEventTrigger
        /// (HearsSound) on the guard, whose firing the host prints.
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
        }

        /// <summary>
        /// The guard's hearing reaction: when it hears a sound it marks the sound's tile for
        /// investigation (MarkTileEffect) and, if calm, turns Suspicious (ChangeAlertStateEffect).
        /// </summary>
        public static Ability HearNoise()
        {
            GameObject prefab = EngineLoop.NewPrefab("abl_triggered_hearNoise");
            var ability = prefab.AddComponent<Ability>();
            ability.Set("abilityType", AbilityType.Triggered).Set("displayName", "Hear Noise")
                .Set("displayOnAbilityBar", false).Set("shouldDisplayInPassives", false)
                .Set("isReactionAbility", true).Set("cameraPan", false);
            ability.ReactionConfig.overwritePriority = OverwritePriority.Sound;
            prefab.AddComponent<OnSoundHeardTrigger>();
            prefab.AddComponent<MarkTileEffect>().Set("investigatingUnit", TargetType.User)
                .Set("aoeConfig", new AoEConfig(TargetType.TriggerTarget, TargetConfig.EffectTargetTypes.Tile, AoEConfig.AoEArea.Circle, 0f, new IntVector2(1, 1), 0f, true, true));
            prefab.AddComponent<ChangeAlertStateEffect>().Set("stateToChangeTo", Unit.AlertState.Suspicious).Set("usePreviousAoE", false)
                .Set("aoeConfig", new AoEConfig(TargetType.User, TargetConfig.EffectTargetTypes.User, AoEConfig.AoEArea.Circle, 0f, new IntVector2(1, 1), 0f, true, true));
            return ability;
        }
    }
}
