/*
 * Pairs a GameObject with a target type; the constructor stores both in public fields.
 */
using UnityEngine;

namespace Game.Abilities
{
    public class Target
    {
        public GameObject targetGO;
        public TargetType targetType;

        public Target(GameObject _target, TargetType _targetConfig)
        {
            targetGO = _target;
            targetType = _targetConfig;
        }
    }
}
