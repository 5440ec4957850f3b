/*
 * Turns an entity about the vertical axis to face a target, a yaw angle or a direction, using
 * coroutines started on the entity. Every RotateToFace overload passes its input on to the Vector3
 * version. That version chooses snap, lerp, animation or a smart mix of them, and may pan the
 * tracking camera first. Afterwards it refreshes vision and grid objects and runs pending
 * reactions. StartAnimationRotation turns the signed angle into an animator turn value and a
 * multiplier, and UpdateFromUnitAni copies the animated child rotation onto the entity root. Init
 * must run first, because every path reads the stored entity.
 */
using Game;
using Solnelix;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

[Serializable]
public class EntityRotation
{
    Entity user;

    bool aniStarted = false;

    [SerializeField] float rotationSpeed = 360;
    [SerializeField] float animationRotationMultiplier = 1;

    public EntityRotation() { }

    public void Init(Entity _user)
    {
        user = _user;
    }

    public IEnumerator RotateToFace(RotationMethod _method, GameObject _faceThis, float _degressPerSec = 90)
    {
        if (_faceThis == null)
            yield break;

        // The height difference is dropped so the entity only yaws. A target straight above, or on
        // the same spot, leaves a zero vector, and the coroutine ends without turning.
        Vector3 dir = _faceThis.transform.position - user.transform.position;
        dir.y = 0;
        if (dir.magnitude > 0)
        {
            dir.Normalize();
            yield return user.StartCoroutine(RotateToFace(_method, dir, _degressPerSec));
        }
    }

    public IEnumerator RotateToFace( RotationMethod _method, float _eulerY, float _degressPerSec = 90)
    {
        // get the yaw direction
        Quaternion targetRotation = Quaternion.AngleAxis(_eulerY, Vector3.up);
        // Rotating forward by the yaw gives the facing vector: 90 degrees yields Vector3.right and
        // 180 yields Vector3.back.
        Vector3 dir = targetRotation * Vector3.forward;
        yield return user.StartCoroutine(RotateToFace(_method, dir, _degressPerSec));
    }

    public IEnumerator RotateToFace(RotationMethod _method, Vector3 _direction, float _degreesPerSec = 90)
    {
        if (!user.IsAlive)
            yield break;

        if (user.AniConfig == null)
            yield break;

        Vector3 originalRotation = user.transform.forward;
        float maxRotateTime = 5;
        Timer timer = new Timer();
        timer.Start(false);
        // Because the direction is flattened and normalised, a vertical or zero input leaves a
        // zero vector, which the Snap case logs.
        _direction.y = 0;
        _direction.Normalize();

        // Use animations only if user's are visible
        if (!user.IsRendererVisible || (Cutscene.current != null && Cutscene.current.Skipping))
        {
            // Off-screen entities, and any entity during a skipping cutscene, turn at once with no
            // animation or lerp.
            _method = RotationMethod.Snap;
        }
        
        AnimatorController ani = user.AniController;
        aniStarted = false;
        // The config is built before the branch because the camera test reads angleBetween and the
        // Smart case reads aniTurn.
        RotationConfig config = StartAnimationRotation(_direction);

        TrackTarget track = null;
        // The camera only follows a real turn, and never during a cutscene. Rotation waits until
        // the camera has finished panning.
        if (Mathf.Abs(config.angleBetween) >= 0.001f && Cutscene.current == null)
        {
            track = TrackingCam.Instance.BeginTracking(user, user.transform, "Rotation");
            while (TrackingCam.Instance.IsPanning(track))
            {
                yield return null;
            }
        }
        Unit unit = user.GetComponent<Unit>();

        switch (_method)
        {
            // Animation based
            case RotationMethod.Animation:
                
                // SET VALUES FOR ANIMATION
                if (unit != null && ani != null)
                {
                    ani.SetFloat("Turning", config.aniTurn);
                    ani.SetBool("ShouldRotate", true);
                }

                // One frame passes so the animator can take in the parameters before the loop
                // polls Turning.
                yield return null;

                // wait
                while (ani != null && !Mathf.Approximately(ani.GetFloat("Turning"), 0))
                {
                    // Each frame the animated child rotation is moved onto the root and vision is
                    // refreshed, so sight follows the turn.
                    UpdateFromUnitAni();
                    user.Vision.UpdateVision();
                    yield return null;
                }

                // just incase we get anything wrong
                UpdateFromUnitAni();

                // Snap at the end just to make sure we are in the right rotation
                user.transform.rotation = Quaternion.LookRotation(_direction, Vector3.up);

                break;

            // Lerp to direction based
            case RotationMethod.Lerp:
                float t = 0;
                Quaternion start = user.transform.rotation;
                Quaternion end = Quaternion.LookRotation(_direction, Vector3.up);
                float degreesPerSec = _degreesPerSec;

                // Speed is measured in lerp fraction per second. At 90 degrees per second over a
                // 45-degree turn, tSpeed is 2, so the turn takes about half a second. The guard
                // stops a zero or negative speed from stalling the loop.
                float tSpeed = degreesPerSec / Quaternion.Angle(start, end);
                if (tSpeed <= 0)
                    tSpeed = 1;

                while (t < 1)
                {
                    // Rotation is set before t advances, so the last frame may stop short of the
                    // target. The assignment after the loop lands exactly on end.
                    user.transform.rotation = Quaternion.Lerp(start, end, t);
                    t += Time.deltaTime * tSpeed;

                    user.Vision.UpdateVision();
                    yield return null;
                }
                user.transform.rotation = end;
                break;

            // Snap to direction based
            case RotationMethod.Snap:

                // Logs only when flattening left no horizontal direction; the LookRotation below
                // still runs.
                if (_direction == Vector3.up || _direction == Vector3.zero)
                {
                    Debug.Log("WHAT");
                }

                user.transform.rotation = Quaternion.LookRotation(_direction, Vector3.up);
                break;

            // Decide to snap, lerp or animate based on env.
            case RotationMethod.Smart:

                if (!user.IsAlive)
                    break;

                if (ani == null)
                {
                    // With no animator, or one lacking the ShouldRotate parameter, the smart path
                    // lerps at the default 90 degrees per second. Each nested call runs this whole
                    // method again, including the camera, vision, grid and reaction steps.
                    yield return user.StartCoroutine(RotateToFace(RotationMethod.Lerp, _direction));
                }
                else if (!ani.HasBool("ShouldRotate"))
                {
                    yield return user.StartCoroutine(RotateToFace(RotationMethod.Lerp, _direction));
                }
                else if (config.aniTurn == 0)
                {
                    // An aniTurn of 0 means no turn animation fits, so the method lerps and then
                    // clears the animator parameters.
                    yield return user.StartCoroutine(RotateToFace(RotationMethod.Lerp, _direction));

                    // Needed!
                    ani.SetFloat("Turning", 0);
                    ani.SetBool("ShouldRotate", false);
                }
                else
                {

                    // Do animation!
                    
                    // SET VALUES FOR ANIMATION
                    if (unit != null)
                    {
                        ani.SetFloat("Turning", config.aniTurn);
                        ani.SetBool("ShouldRotate", true);
                    }

                    // wait
                    float timeout = 0;
                    // Waits for Turning to return to zero, giving up after 7 seconds of
                    // accumulated frame time or when the entity dies. The multiplier scales each
                    // frame's animated turn to the real angle.
                    while (!Mathf.Approximately(ani.GetFloat("Turning"), 0) && timeout < 7)
                    {
                        if (!user.IsAlive)
                            break;

                        timeout += Time.deltaTime;
                        UpdateFromUnitAni(config.aniRotationMultiplier);
                        if(user.Vision)
                            user.Vision.UpdateVision();
                        yield return null;
                    }

                    // just incase we get anything wrong
                    UpdateFromUnitAni(config.aniRotationMultiplier);

                    if (!user.IsAlive)
                        break;

                    if (user.transform.rotation.eulerAngles != _direction)
                    {
                        // A follow-up lerp at the default speed finishes the turn toward
                        // _direction. The UpdateFromUnitAni after it folds in anything the
                        // animator still moved.
                        yield return user.StartCoroutine(RotateToFace(RotationMethod.Lerp, _direction));
                    }

                    UpdateFromUnitAni();

                }
                break;
        }

        // Only logs a warning when the whole turn took 5 seconds or more; nothing here shortens
        // it.
        if (timer.TimeElapsed >= maxRotateTime)
        {
            Debug.LogError("Got stuck in rotating for " + maxRotateTime + " seconds. Broke out");
        }

        if (user.Vision)
            user.Vision.UpdateVision();

        // After any turn, grid objects are refreshed and camera tracking is released. Queued
        // reactions then run to completion before this coroutine ends.
        user.UpdateGridObjects();

        TrackingCam.Instance.EndTracking(track);

        if (Reactions.Instance.ShouldHandleReactions)
        {
            yield return user.StartCoroutine(Reactions.Instance.HandleReactions());
        }
    }

    /// <summary>
    /// Slerps the root toward the animator child's world rotation, then resets the child's local
    /// rotation. The next call therefore applies only the new animated turn. The multiplier is
    /// clamped to ±1.2, so an animated 90-degree turn applied at 0.56 gives about 50 degrees.
    /// </summary>
    private void UpdateFromUnitAni(float _rotationMultiplier = 1)
    {
        if (user.HasAnimator && user.AniController != null)
        {
            var a = user.transform.rotation;
            var b = user.AniController.transform.rotation;
            user.transform.rotation = Quaternion.SlerpUnclamped(a, b, Mathf.Clamp(_rotationMultiplier, -1.2f, 1.2f));
            user.AniController.transform.localRotation = Quaternion.identity;
        }
    }

    /// <summary>
    /// Holds the results of StartAnimationRotation. angleBetween is signed degrees, closestRot the
    /// angle the animation covers, and extraRotation the remainder. aniTurn is written to the
    /// Turning parameter, and the multiplier scales the animated turn to the real one.
    /// </summary>
    public class RotationConfig
    {
        public float angleBetween = 0;
        public float closestRot = 0;
        public float extraRotation = 0;
        public int aniTurn = 0;
        public float aniRotationMultiplier = 1;
        public float aniRotateMap = 1;
    }

    public enum RotationMethod
    {
        Animation,
        Lerp,
        Snap,
        Smart
    }

    public RotationConfig StartAnimationRotation(Vector3 _direction)
    {

        RotationConfig config = new RotationConfig();

        // we can work that out by getting the ratio of the original roation to the extra one added by the unit

        config.angleBetween = GetAngle(user.transform.forward, _direction);
        // The angle is nudged 0.1 degrees toward zero before it is matched against the candidate
        // angles.
        config.closestRot = MathUtil.GetClosest(Mathf.MoveTowards(config.angleBetween, 0, 0.1f), new float[] { -180, -90, -45, 0, 45, 90, 180 });
        config.extraRotation = config.angleBetween - config.closestRot;
        config.aniRotateMap = animationRotationMultiplier;
        // Candidates of ±45 are promoted to the ±90 animation, with the 45-degree difference moved
        // into extraRotation. Both ±180 map to the -2 animation.
        switch (Mathf.RoundToInt(config.closestRot))
        {
            case -180:
                config.aniTurn = -2;
                break;
            case -90:
                config.aniTurn = -1;
                break;
            case -45:
                config.aniTurn = -1;
                config.closestRot = -90;
                config.extraRotation += 45;
                break;
            case 0:
                config.aniTurn = 0;
                break;
            case 45:
                config.aniTurn = 1;
                config.closestRot = 90;
                config.extraRotation -= 45;
                break;
            case 90:
                config.aniTurn = 1;
                break;
            case 180:
                config.aniTurn = -2;
                // For +180 the serialized multiplier is ignored, so a 170-degree turn gives
                // 170/180, about 0.94.
                config.aniRotateMap = 1;
                break;
        }
        // The ±45 adjustments cancel, so the numerator always equals angleBetween. A 50-degree
        // turn promoted from 45 to 90 gives 50/(90×map), about 0.56 with a map of 1.
        config.aniRotationMultiplier = (config.closestRot + config.extraRotation) / (config.closestRot * config.aniRotateMap);
        return config;
    }

    /// <summary>
    /// Vector3.Angle is unsigned, from 0 to 180. The sign comes from the cross product's y, so
    /// turning from forward to right gives +90 and to left gives -90.
    /// </summary>
    public static float GetAngle(Vector3 v1, Vector3 v2)
    {
        float angle = Vector3.Angle(v1, v2);
        if (Vector3.Cross(v1, v2).y < 0)
            angle = -angle;

        return angle;
    }

    public float RotateSpeed
    {
        get { return rotationSpeed; }
    }

    public float GetNearest90DegreeRotation(float _angle)
    {
        // The % keeps the dividend's sign, and 360 is a candidate, so values just below 360 can
        // resolve to 360, which is the same yaw as 0.
        return MathUtil.GetClosest(_angle % 360, new float[] { 0, 90, 180, 270, 360 });
    }

    /// <summary>
    /// The angle is rounded first. Only multiples of 45 at or above it (positive direction) or at
    /// or below it (negative direction) remain as candidates. An angle already on a multiple keeps
    /// that multiple among them.
    /// </summary>
    public float GetNearest45DegreeRotation(float _angle, bool _posDir)
    {
        _angle = Mathf.RoundToInt( _angle);
        float[] angles = new float[] { 360, 0, 45, 90, 135, 180, 225, 270, 315, 360 };
        List<float> validAngles = new List<float>();
        foreach (float a in angles)
        {
            if (_posDir)
            {
                if (a >= _angle)
                    validAngles.Add(a);
            }
            else
            {
                if (a <= _angle)
                    validAngles.Add(a);
            }
        }

        return MathUtil.GetClosest(_angle, validAngles.ToArray());
    }

    public IEnumerator RotateToNearest45Degrees(bool _positiveDir)
    {
        // The snapped value is used as a yaw for a smart turn at 90 degrees per second.
        yield return user.StartCoroutine(RotateToFace(RotationMethod.Smart, GetNearest45DegreeRotation(user.transform.rotation.eulerAngles.y, _positiveDir), 90));
    }

    public IEnumerator RotateToNearest90Degrees()
    {
        yield return user.StartCoroutine(RotateToFace(RotationMethod.Smart, GetNearest90DegreeRotation(user.transform.rotation.eulerAngles.y), 90));
    }
}
