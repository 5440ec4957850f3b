/*
 * Spawns a prefab on each AoE target and keeps one SpawnEffectInstance per spawn. OnActivate first
 * frees a slot when the instance count is at spawnLimit and replacement is on, waits for the base
 * activation, then creates and applies an instance per live target, capped by effectTargetsLimit
 * and again by spawnLimit. IsUsableWithTargets cancels instances whose spawns are gone before
 * judging the limit. The read-only properties give SpawnEffectInstance.Init the prefab, rotation,
 * attach points and cancel setting.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using Solnelix;

namespace Game.Abilities.Effects
{
    [AddComponentMenu("Ability Effect/Spawn Effect")]
    public class SpawnEffect : AbilityEffect
    {
        [SerializeField]
        int spawnLimit = 999;     //the number of spawns this effect is allowed to create - total number.
        [SerializeField]
        int effectTargetsLimit = 999; //the number of targets this effect is allowed to spawn on - targets per spawn.
        /// <summary>
        /// When true, reaching spawnLimit cancels the most recently added instance instead of
        /// blocking new spawns.
        /// </summary>
        [SerializeField]
        bool replaceOldSpawns = true;
        [SerializeField]
        GameObject prefab;
        [SerializeField]
        RotationMode rotationMode;

        [SerializeField]
        bool clearInstancesOnCancel = false;

        [SerializeField]
        AttachPointPosition userAttach, targetAttach;
        /// <summary>
        /// Handed to instances as their parent-to-attach-point flag.
        /// </summary>
        [SerializeField]
        bool parentToOrigin = false;

        public override IEnumerator OnActivate(Target _target)
        {
            //First handle the replace, because the spawn effect may need to be activated by a reaction or interrupt,
            //and we need to make it a spawn.
            if (replaceOldSpawns && EffectInstances.Count >= spawnLimit)
            {
                // The last entry is the newest instance; its objects are cleared before Cancel so
                // they go even when clearInstancesOnCancel is off.
                int last_one = EffectInstances.Count - 1;
                (EffectInstances[last_one] as SpawnEffectInstance).ClearObjects();
                (EffectInstances[last_one]).Cancel();
            }
    
            yield return StartCoroutine(base.OnActivate(_target));  //wait for animation stuff to do it's thing.

            // A target that is missing or destroyed after the delay ends the activation here.
            if (_target.targetGO == null)
                yield break;
            List<GameObject> effectTargets = AoE.Targets(User, _target.targetGO.transform);
            int our_count = 0;

            foreach (GameObject go in effectTargets)
            {
                if (go == null)
                {
                    continue;
                }

                // Counts only targets that were spawned on; null targets skipped above do not use
                // up the cap.
                if (our_count >= effectTargetsLimit)
                    break;

                // With spawnLimit 2, replaceOldSpawns true and two instances, each further target
                // replaces the newest one, so the count stays at 2.
                if (EffectInstances.Count >= spawnLimit)
                {
                    if (!replaceOldSpawns)
                        break;
                    int last_one = EffectInstances.Count - 1;
                    (EffectInstances[last_one] as SpawnEffectInstance).ClearObjects();
                    (EffectInstances[last_one]).Cancel();
                }

                var spawnInstance = new SpawnEffectInstance();
                // Each target gets its own instance with itself as the Defender, so each spawn can
                // be cleared or cancelled on its own.
                var target = new Target(go, TargetType.Defender);

                AddEffectInstance(spawnInstance, target);
                spawnInstance.ApplyEffect(go);

                our_count++;
            }
        }

        public override bool IsUsableWithTargets(List<Target> _targets = null)
        {
            // Cancels each instance whose spawned objects are all destroyed, inactive or dead; the
            // i-- re-reads the same slot for when Cancel drops the entry from the list.
            for (int i = 0; i < EffectInstances.Count; i++)
            {
                if ((EffectInstances[i] as SpawnEffectInstance).SpawnsExpired)
                {
                    EffectInstances[i].Cancel();
                    i--;
                }
            }
            
            // Usable while under the limit, while any expired instance remains, or whenever
            // replacement is on; otherwise false without asking the base.
            if (EffectInstances.Count < spawnLimit || 
                EffectInstances.Find(x => (x as SpawnEffectInstance).SpawnsExpired) != null || 
                replaceOldSpawns)
            {
                return base.IsUsableWithTargets(_targets);
            }
            return false;
        }

        public override string PlainEnglish
        {
            get
            {
                string final = string.Empty;

                string prefabName = prefab ? prefab.name : "MISSING PREFAB";
                
                // A prefab with a tracer component supplies its own description.
                var tracer = prefab ? prefab.GetComponent<ITracerEffect>() : null;

                if (tracer != null)
                {
                    final += " " + tracer.PlainEnglish(prefab, AoE.PlainEnglish("and"));
                }
                else
                {
                    final += DefaultDelayText + ", the ability spawns a " + prefabName + " at " + AoE.PlainEnglish("and") + ".";
                }

                switch (this.RotationMode)
                {
                    case RotationMode.Unmodified:
                        final += " The " + prefabName + " will spawn with its default rotation.";
                        break;
                    case RotationMode.RandomY:
                        final += " The " + prefabName + " will spawn with a random rotation. THIS HAS NOT BEEN IMPLEMENTED YET.";
                        break;
                    case RotationMode.MatchUser:
                        final += " The " + prefabName + " will spawn matching the user's rotation.";
                        break;
                    case RotationMode.MatchEffectTarget:
                        final += " The " + prefabName + " will spawn matching the target's rotation.";
                        break;
                    case RotationMode.Identity:
                        final += " The " + prefabName + " will spawn with rotation (0, 0, 0).";
                        break;
                }

                // The missing-prefab and no-target-type warnings are appended after the rotation
                // text.
                if(prefab == null)
                {
                    final += "  <warning>Warning: the prefab slot is blank; no prefab will spawn!</warning>";
                }

                if (!AoE.TargetConfig.targettypes.HasAnyFlag())
                {
                    final += "  <warning>Warning: no target types selected, the prefab can't spawn!</warning>";
                }



                return final;
            }
        }
        public GameObject Prefab { get { return prefab; } }
        public RotationMode RotationMode { get { return rotationMode; } }
        public AttachPointPosition UserAttach { get { return userAttach; } }
        public AttachPointPosition TargetAttach { get { return targetAttach; } }
        public bool ParentToOrigin { get { return parentToOrigin; } }
        public bool ClearInstancesOnCancel { get { return clearInstancesOnCancel; } }
    }
}
