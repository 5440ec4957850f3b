/*
 * Contract for an object that can override how the look-at point moves and can add extra zoom.
 */
using UnityEngine;

public interface ILookAtPointController
{
    bool IsOverriding();
    Vector3 DoMovement(Vector3 _old, Vector3 _current);
    float ExtraZoom();
}
