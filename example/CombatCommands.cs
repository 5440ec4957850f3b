using System;
using System.Collections.Generic;
using Solnelix;
using UnityEngine;

namespace Example
{
    /// <summary>
    /// The group attack side of the host: marks an enemy for the selected unit's group attack (a
    /// right-click with the group-attack key, Ctrl, held), and reports the marks as they change.
    /// </summary>
    public static class CombatCommands
    {
        static readonly Dictionary<Entity, Entity> lastMarks = new Dictionary<Entity, Entity>();
        static readonly Dictionary<Entity, string> lastStats = new Dictionary<Entity, string>();
        static GlobalEventsManager listened;
        static readonly System.Reflection.FieldInfo OverwatchTile = typeof(UIInfo).GetField("overwatchTile", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic);

        /// <summary>Holds Ctrl and right-clicks the unit named _name: the selected unit marks it as its group attack target.</summary>
        public static bool Mark(string _name)
        {
            Input.Press(KeyCode.LeftControl);
            EngineLoop.Step(1f / 30f);
            bool found = WorldCommands.Select(_name, 1);
            Input.Release(KeyCode.LeftControl);
            UnitCommands.Settle();
            return found;
        }

        /// <summary>
        /// At the end of a frame: prints each unit whose group attack target or fighting stats
        /// changed (what ability effects change), and, as they happen, the abilities that fire.
        /// </summary>
        public static void Report()
        {
            LifeformManager lifeforms = UnityEngine.Object.FindObjectOfType<LifeformManager>();
            if (lifeforms == null) return;
            GlobalEventsManager events = UnityEngine.Object.FindObjectOfType<GlobalEventsManager>();
            if (events != null && events != listened)
            {
                listened = events;
                events.onAbilityActivate.AddListener((prefab, ability, user) => Console.WriteLine("[ability] " + user.name + ": " + ability.DisplayName));
            }
            foreach (Entity entity in lifeforms.allEntities)
            {
                if (entity == null || entity.Abilities.Instances.Count == 0) continue; // not started yet
                string stats = "armour " + entity.Armour.Current.Value + ", vision " + entity.Vision.Range.Value + ", max AP " + entity.AP.Max.Value
                    + ", attacks " + entity.AttackActions.Current.Value + "/" + entity.AttackActions.Max.Value
                    + (entity.MainAttack != null ? ", damage " + entity.MainAttack.Damage + (entity.MainAttack.DamageBonus != 0 ? " + " + entity.MainAttack.DamageBonus : "") : "")
                    + (entity.MainAttack != null && entity.MainAttack.pierceArmour ? ", pierces armour" : "") + (entity.Movement.IsImmobilized ? ", immobilised" : "")
                    + (entity.GetComponentInChildren<EffectSettings>() is EffectSettings carried ? ", carries " + carried.name : "")
                    + (entity.UI != null && OverwatchTile.GetValue(entity.UI) is GameObject watched && watched != null ? ", watches " + watched.transform.position : "") + (entity.IsExiled ? ", exiled" : "")
                    + ", abilities " + string.Join("/", entity.Abilities.Instances.ConvertAll(a => a.DisplayName));
                if (!lastStats.TryGetValue(entity, out string old) || old != stats) Console.WriteLine("[stats] " + entity.name + ": " + stats);
                lastStats[entity] = stats;
                if (entity.MainAttack == null) continue;
                Entity target = entity.MainAttack.GroupAttackTarget;
                lastMarks.TryGetValue(entity, out Entity last);
                if (target == last) continue;
                lastMarks[entity] = target;
                Console.WriteLine("[group] " + entity.name + (target != null ? " marks " + target.name + " for the group attack" : " marks nothing"));
            }
        }
    }
}
