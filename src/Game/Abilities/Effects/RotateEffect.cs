/*
 * Turns entities during an ability. OnActivate waits for the base activation, gathers the AoE
 * targets around the target object and runs Rotate on each entity in turn, each coroutine running
 * on the entity itself. Rotate picks a facing direction from faceTargetMethod (toward the target,
 * an offset from the current forward, a patrol point's forward or an offset from the parent's
 * forward) and hands it to the entity's rotation component with the method from rotateType at
 * degPerSec. PlainEnglish builds the editor description.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace Game.Abilities.Effects
{
    /// <summary>
    /// Rotate the entity towards a world location.
    /// Used as an effect on an animation clip.
    /// </summary>
    [AddComponentMenu("Ability Effect/Rotate Effect")]
    public class RotateEffect : AbilityEffect
    {
        public enum RotateTargetType
        {
            RotateToFace,
            Additive,
            CurrentPatrolPoint,
            ClosestPatrolToRotation,
            LocalRotation
        }

        public enum RotateType
        {
            Smart,
            Lerp,
            Snap
        }

        public RotateType rotateType = RotateType.Smart;
        /// <summary>
        /// Chooses how Rotate derives the direction to face.
        /// </summary>
        public RotateTargetType faceTargetMethod;
        /// <summary>
        /// Degrees about the Y axis, read only by Additive and LocalRotation.
        /// </summary>
        public float angle;
        /// <summary>
        /// Turn speed handed to RotateToFace.
        /// </summary>
        public float degPerSec = 90;

        public override IEnumerator OnActivate(Target _target)
        {
            //wait for other things to happen, if applicable
            yield return StartCoroutine(base.OnActivate(_target));
            
            // Nothing rotates when the target or its object is gone after the base delay.
            if (_target != null && _target.targetGO)
            {
                List<GameObject> effectTargets = AoE.Targets(User, _target.targetGO.transform);
                foreach (GameObject effectTargetGO in effectTargets)
                {
                    if (effectTargetGO == null)
                        continue;

                    var ent = effectTargetGO.GetComponent<Entity>();
					if (ent)
					{
                        // Yielding on the entity's coroutine makes each target finish turning
                        // before the next one starts.
                        yield return ent.StartCoroutine(Rotate(ent, _target.targetGO));
                    }
                }
            }
        }

        IEnumerator Rotate(Entity _ent, GameObject _target) {
            // A zero direction means no rotation; it stays zero when a patrol mode finds no route,
            // EPA or matching point.
            Vector3 dirToFace = Vector3.zero;
            switch (faceTargetMethod)
            {
                case RotateTargetType.Additive:
                    // Rotates the entity's own forward by angle about Y; with angle 90 a forward
                    // of (0,0,1) becomes (1,0,0).
                    dirToFace = Quaternion.Euler(0, angle, 0) * _ent.transform.forward;
                    break;
                case RotateTargetType.RotateToFace:
                    // Aims at the target object itself, not at the AoE target being rotated.
                    dirToFace = _target.transform.position - _ent.transform.position;
                    break;
                case RotateTargetType.CurrentPatrolPoint:
                    // The patrol modes read the user's unit and position, not the entity being
                    // rotated.
                    if (User.Unit.patrolRoute != null && User.Unit.EPA != null)
                    {
                        dirToFace = User.Unit.EPA.CurrentPoint.transform.forward;
                    }
                    break;
                case RotateTargetType.ClosestPatrolToRotation:
                    if (User.Unit.patrolRoute != null && User.Unit.EPA != null)
                    {
                        Tile me = User.CurrentTile;
                        // Only patrol points standing on the user's current tile are candidates.
                        List<PatrolPoint> our_available = new List<PatrolPoint>();
                        foreach (var route in User.Unit.patrolRoute.route)
                        {
                            if (route != null && route.CurrentTile == me)
                            {
                                our_available.Add(route);
                            }
                        }

                        if (our_available.Count > 0)
                        {
                            PatrolPoint our_target = null;
                            // Starts above any Vector3.Angle result, so the first candidate always
                            // becomes the best so far.
                            float best_angle = 999f;
                            if (our_available.Count == 1)
                            {
                                our_target = our_available[0];
                            }
                            else
                            {
                                foreach (var pt in our_available)
                                {
                                    // Picks the point whose forward is closest to the user's
                                    // present forward; points at 30 and 120 degrees give the
                                    // 30-degree one.
                                    float our_angle = Vector3.Angle(User.transform.forward, pt.transform.forward);

                                    if (our_angle > 180)
                                    {
                                        our_angle = 360 - our_angle;
                                    }

                                    if (our_angle < best_angle)
                                    {
                                        best_angle = our_angle;
                                        our_target = pt;
                                    }
                                }
                            }

                            if (our_target != null)
                            {
                                dirToFace = our_target.transform.forward;
                            }
                        }
                    }
                    break;
                case RotateTargetType.LocalRotation:
                    // With no parent the offset is taken from world forward.
                    Vector3 our_forward = Vector3.forward;
                    if (_ent.transform.parent != null)
                    {
                        our_forward = _ent.transform.parent.forward;
                    }
                    dirToFace = Quaternion.Euler(0f, angle, 0f) * our_forward;
                    break;
            }

            if (dirToFace != Vector3.zero)
            {
                //we're on a turn based timer, so only rotate based on a linear rotation
                yield return StartCoroutine(_ent.Rotation.RotateToFace(TypeOfRotation(),
                                                                        dirToFace,
                                                                        degPerSec));
            }
        }

        /// <summary>
        /// Returns true - this ability effect will perform the rotation 
        /// </summary>
        public override bool HasManualCameraPan
        {
            get
            {
                return true;
            }
        }

        public override string PlainEnglish
        {
            get
            {
                string final = string.Empty ;

                // Only RotateToFace, Additive and CurrentPatrolPoint add text; the other modes
                // return an empty string.
                switch (faceTargetMethod)
                {
                    case RotateTargetType.RotateToFace:
                        final += DefaultDelayText + ", " + AoE.PlainEnglish("and") + " will rotate to face the " + AoE.AoEOrigin;
                        break;

                    case RotateTargetType.Additive:
                        final += DefaultDelayText + ", " + AoE.PlainEnglish("and") + " will rotate " + angle + " degrees clockwise.";
                        break;

                    case RotateTargetType.CurrentPatrolPoint:
                        final += DefaultDelayText + ", " + AoE.PlainEnglish("and") + " will rotate to face the forward of the user's current patrol point";
                        break;
                }

                return final;
            }
        }
        /// <summary>
        /// Maps the inspector setting one-to-one onto EntityRotation's methods, with Smart as the
        /// fallback.
        /// </summary>
        EntityRotation.RotationMethod TypeOfRotation()
        {
            switch (rotateType)
            {
                case RotateType.Smart:
                    return EntityRotation.RotationMethod.Smart;

                case RotateType.Lerp:
                    return EntityRotation.RotationMethod.Lerp;

                case RotateType.Snap:
                    return EntityRotation.RotationMethod.Snap;
            }

            return EntityRotation.RotationMethod.Smart;
        }
    }
}
