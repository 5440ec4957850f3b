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

        /// <summary>At the end of a frame: prints each unit whose group attack target changed.</summary>
        public static void Report()
        {
            LifeformManager lifeforms = UnityEngine.Object.FindObjectOfType<LifeformManager>();
            if (lifeforms == null) return;
            foreach (Entity entity in lifeforms.allEntities)
            {
                if (entity == null || entity.MainAttack == null) continue;
                Entity target = entity.MainAttack.GroupAttackTarget;
                lastMarks.TryGetValue(entity, out Entity last);
                if (target == last) continue;
                lastMarks[entity] = target;
                Console.WriteLine("[group] " + entity.name + (target != null ? " marks " + target.name + " for the group attack" : " marks nothing"));
            }
        }
    }
}
