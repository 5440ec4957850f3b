/*
 * Serializable plain data: two integer priorities, an overwrite priority and a target type
 * defaulting to TriggerTarget.
 */
using UnityEngine;

namespace Game.Abilities
{
    [System.Serializable]
    public class ReactionConfig
    {
        public int primaryPriority = 0;
        public int secondaryPriority = 0;
        public OverwritePriority overwritePriority;
        public TargetType targetType = TargetType.TriggerTarget;
    }
}
