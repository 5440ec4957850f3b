/*
 * Keeps a camera look-at point inside a set of flat box regions taken from a level-bounds
 * hierarchy. Awake gathers and prepares the box colliders, drops the disabled ones, then hides the
 * whole bounds object. DoMovement returns the point unchanged when any box contains it in the
 * horizontal plane. Otherwise it returns the nearest clamped point across all boxes, with height
 * zeroed. Editor gizmos can draw the boxes when requested.
 */
using System.Collections.Generic;
using UnityEngine;

public class CameraBoundsLimiter : CameraControlBase, ILookAtPointController {

    private List<BoxCollider> colliders = new List<BoxCollider>();

    [SerializeField] private bool showGizmos = false;
    [SerializeField] private Transform levelBounds;

    protected override void Awake() {
        base.Awake();

        if (levelBounds != null) {
            // Includes inactive children and fills the existing list in place.
            levelBounds.GetComponentsInChildren<BoxCollider>(true, colliders);

            foreach (BoxCollider collider in colliders) {
                // Height is forced to 1 and the box is made a trigger; the containment and
                // clamping below read only x and z, so height does not affect them.
                Vector3 newSize = collider.size;
                newSize.y = 1f;
                collider.size = newSize;
                collider.gameObject.layer = LayerMask.NameToLayer("Greybox");
                collider.isTrigger = true;
            }

            // Filtering must happen before the root is deactivated on the next step, because
            // afterwards every child would report inactive and the list would be emptied.
            colliders.RemoveAll((x) => !x.gameObject.activeInHierarchy || !x.enabled);

            // The boxes stay referenced after hiding, and transform maths on them still works
            // while they are inactive.
            levelBounds.gameObject.SetActive(false);

            if (colliders.Count == 0) {
                Debug.LogError("Couldn't find any level bound colliders in the root object: the camera will not be constrained by any level bounds.");
            }
        }
        else {
            Debug.LogError("Couldn't find the level bound root object: the camera will not be constrained by any level bounds.");
            enabled = false;
        }
    }

    public Vector3 DoMovement(Vector3 _old, Vector3 _lookAtPoint) {
        // First pass: if any box already contains the point, no clamping is needed and the first
        // match wins.
        foreach (BoxCollider collider in colliders) {
            if (PointInOABB(_lookAtPoint, collider))
                return _lookAtPoint;
        }

        Vector3 closestPoint = Vector3.zero;
        // -1 means no candidate yet; with an empty list it stays negative and the input is
        // returned unchanged at the end.
        float closestDistance = -1f;

        foreach (BoxCollider collider in colliders) {
            // Distance is measured in 3D against a point with height zero. Example: an unrotated,
            // unscaled box at the origin of size (10,1,4) and the point (8,3,1) clamp to (5,0,1),
            // about 4.24 away.
            Vector3 point = ClosestPoint(collider, _lookAtPoint);
            float distance = Vector3.Distance(point, _lookAtPoint);

            if (closestDistance < 0f || distance < closestDistance) {
                closestDistance = distance;
                closestPoint = point;
            }
        }

        if (closestDistance >= 0f) {
            closestPoint.y = 0f;
            return closestPoint;
        }

        return _lookAtPoint;
    }

    public bool IsOverriding() {
        return true;
    }

    public float ExtraZoom() {
        return 0f;
    }
    
    /// <summary>
    /// Clamps around the box's collider center, in the box's local space, as PointInOABB tests it.
    /// </summary>
    private Vector3 ClosestPoint(BoxCollider _box, Vector3 _lookAtPoint) {
        // Local space includes the transform's rotation and scale, so the collider's size and
        // center can be used directly in its own units.
        _lookAtPoint = _box.transform.InverseTransformPoint(_lookAtPoint);

        float x = _box.size.x * 0.5f;
        float z = _box.size.z * 0.5f;

        _lookAtPoint.x = Mathf.Clamp(_lookAtPoint.x, _box.center.x - x, _box.center.x + x);
        _lookAtPoint.z = Mathf.Clamp(_lookAtPoint.z, _box.center.z - z, _box.center.z + z);

        _lookAtPoint = _box.transform.TransformPoint(_lookAtPoint);
        // Local y was left untouched so that a tilted box maps back correctly; only the world
        // height is flattened to zero.
        _lookAtPoint.y = 0;
        return _lookAtPoint;
    }

    private bool PointInOABB(Vector3 point, BoxCollider box) {
        // Subtracting the center makes the box symmetric around zero so the half sizes act as
        // plain bounds; edges count as inside and height is ignored.
        point = box.transform.InverseTransformPoint(point) - box.center;

        float x = box.size.x * 0.5f;
        float z = box.size.z * 0.5f;

        if (point.x <= x && point.x >= -x &&
            point.z <= z && point.z >= -z) {
            return true;
        }

        return false;
    }

    private void OnDrawGizmos() {
        if (showGizmos && levelBounds != null) {
            foreach (Transform t in levelBounds) {
                BoxCollider col = t.GetComponent<BoxCollider>();

                Gizmos.color = Color.red;
                // Only direct children are drawn, each at its own pose with unit scale, unlike
                // Awake, which collects all descendants.
                Gizmos.matrix = Matrix4x4.TRS(t.position, t.rotation, Vector3.one);
                Gizmos.DrawWireCube(Vector3.zero, col.size);
            }
        }
    }
}
