/*
 * When triggered, picks one config entry at random, rotates that entry's entity about the Y axis,
 * and then raises that entry's event.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class RandomRotationAction : GameAction
{
    [Serializable]
    public class RandomRotationConfig
    {
        public RotationMethod rotationMethod;
        public float angle;
        public Entity entity;
        public UnityEvent onAction = new UnityEvent();
    }

    public enum RotationMethod
    {
        Set,
        Add
    }

    public List<RandomRotationConfig> config = new List<RandomRotationConfig>();

    protected override void OnAction()
    {
        base.OnAction();

        if (config.Count > 0)
        {
            // The integer Range excludes its upper bound, so each index from 0 to Count-1 has an
            // equal chance.
            int randomChoice = UnityEngine.Random.Range(0, config.Count);
            if (config[randomChoice] != null)
            {
                if (config[randomChoice].entity != null)
                {
                    switch (config[randomChoice].rotationMethod)
                    {
                        case RotationMethod.Set:
                            // Set replaces the whole local rotation with pure yaw, discarding any
                            // X or Z tilt.
                            config[randomChoice].entity.transform.localRotation = Quaternion.Euler(0, config[randomChoice].angle, 0);
                            break;
                        case RotationMethod.Add:
                            // Add offsets the current yaw, and X and Z are reset to zero; for
                            // example, yaw 350 plus an angle of 20 gives 370, which is the same as
                            // 10.
                            config[randomChoice].entity.transform.localRotation = Quaternion.Euler(0, config[randomChoice].entity.transform.localRotation.eulerAngles.y + config[randomChoice].angle, 0);
                            break;
                        default:
                            break;
                    }
                }
                // The event fires even when the entry has no entity.
                config[randomChoice].onAction.Invoke();
            }
        }
    }
}
