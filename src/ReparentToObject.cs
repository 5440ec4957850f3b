/*
 * Attaches this object under newParent, or under a descendant of it named childParentName, and
 * does so automatically after a load when reparentOnLoad is set. When resetTransforms is on,
 * position and rotation are matched to the target both in world space before parenting and in
 * local space after it, each only if resetPosition or resetRotation allows.
 */
using Solnelix;
using UnityEngine;

/// <summary>
/// Makes this component's gameobject a child of another.
/// </summary>
public class ReparentToObject : GameBehaviour
{
    /// <summary>The new parent.</summary>
    [SerializeField]
    private Transform newParent;

    [SerializeField]
    private bool resetTransforms;

    [SerializeField]
    private string childParentName = string.Empty;

    [SerializeField]
    private bool resetPosition = true;

    [SerializeField]
    private bool resetRotation = true;

    [SerializeField]
    private bool reparentOnLoad = true;

    public override void OnPostLoad()
    {
        base.OnPostLoad();
        if (reparentOnLoad)
        {
            Reparent();
        }
    }

    public void Reparent()
    {
        if (newParent)
        {
            // Falls back to newParent itself when no transform in its hierarchy has that name, so
            // parentOverride is not null from here on.
            Transform parentOverride = newParent.FindDescendant(childParentName) ?? newParent;

            if (parentOverride != null)
            {
                if (resetTransforms)
                {
                    if (resetPosition)
                    {
                        transform.position = parentOverride.position;
                    }

                    if (resetRotation)
                    {
                        transform.rotation = parentOverride.rotation;
                    }
                }
            }

            // SetParent with one argument keeps the world pose, so the world-space copies made
            // above carry over; the local resets below then set the offset to exactly zero and
            // identity.
            transform.SetParent(parentOverride);

            if (resetTransforms)
            {
                if (resetPosition)
                {
                    transform.localPosition = Vector3.zero;
                }

                if (resetRotation)
                {
                    transform.localRotation = Quaternion.identity;
                }
            }
        }
    }
}
