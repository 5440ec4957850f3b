using UnityEngine;

/// <summary>
/// Keeps this object on a target transform (position and rotation) without being its child, e.g.
/// a particle effect that must follow a bone only while it is emitting.
/// </summary>
public class FollowTargetCustom : MonoBehaviour
{
    /// <summary>
    /// The transform to follow.
    /// </summary>
    public Transform target;

    /// <summary>
    /// While true the object is moved onto the target every frame; while false it stays where it
    /// was left.
    /// </summary>
    public bool followTransform = true;

    void LateUpdate()
    {
        if (followTransform)
        {
            UpdateTransform();
        }
    }

    /// <summary>
    /// Moves the object onto the target once, whether following or not. Does nothing without a
    /// target.
    /// </summary>
    public void UpdateTransform()
    {
        if (target == null)
        {
            return;
        }

        transform.position = target.position;
        transform.rotation = target.rotation;
    }
}
