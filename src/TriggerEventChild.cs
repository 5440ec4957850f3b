using UnityEngine;

/// <summary>
/// Passes physics trigger entries on a child collider up to the nearest ColliderTrigger in its
/// parents.
/// </summary>
public class TriggerEventChild : MonoBehaviour
{
    // message if any object is in the trigger
    void OnTriggerEnter(Collider _collider)
    {
        ColliderTrigger atrigger =  GetComponentInParent<ColliderTrigger>();
        if (atrigger != null && _collider != null)
            atrigger.OnTrigger(_collider);
    }
}
