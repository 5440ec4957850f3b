/*
 * Fires when an entity's collider touches this object's child colliders and passes the layer and
 * label filters. Start turns every child collider into a trigger, adds a TriggerEventChild
 * component, and adds a kinematic rigidbody where none exists. OnTrigger takes the touching
 * collider and filters it. It can halt the entity, fires with onUpdate around the firing, and
 * moves listed transforms to the collider. When not repeating, it then deactivates this
 * GameObject.
 */
using UnityEngine;
using System.Collections.Generic;
using AdvancedInspector;
using Solnelix;

[AddComponentMenu("Triggers/Collider Trigger")]
[AdvancedInspector(false, false)]
public class ColliderTrigger : Trigger
{
    [Inspect(-100)]
    public LayerMask mask;
    [Inspect(-100)]
    [SerializeField]
    string label = string.Empty;
    [Inspect(-100)]
    [SerializeField]
    [Tooltip("Entities with any of these labels will not activate this trigger.")]
    List<string> ignoreLabels = new List<string>();
    [Inspect(-100)]
    public bool stopMovementOnTrigger = true;
    [Inspect(-100)]
    [SerializeField]
    public List<Transform> teleportToCollision = new List<Transform>();

    /// <summary>
    /// Adds event child objects to children.
    /// </summary>
    protected override void Start()
    {
        Collider[] cols = GetComponentsInChildren<Collider>();

        foreach (Collider col in cols)
        {
            if (col.GetComponent<TriggerEventChild>() == null)
                col.gameObject.AddComponent(typeof(TriggerEventChild));
            col.isTrigger = true;
            
            Rigidbody rigidbody = col.GetComponent<Rigidbody>();
            if (rigidbody == null)
            {
                // Unity reports trigger contacts only when a rigidbody is involved. Kinematic
                // keeps physics from moving the object.
                rigidbody = col.gameObject.AddComponent(typeof(Rigidbody)) as Rigidbody;
                rigidbody.isKinematic = true;
            }
        }
    }

    /// <summary>
    /// Called from call child objects.
    /// </summary>
    /// <param name="_collider">Colliding object</param>
    public void OnTrigger(Collider _collider)
    {
        if (LoadLevel.LoadingFromSlot)
            return;

        //Exit if not repeating trigger and triggered.
        if(triggered && !repeatingTrigger)
            return;

        //Exit if not the layer.
        if ((mask.value & (1 << _collider.gameObject.layer)) == 0 && mask.value != 0)
            return;

        // Searches upward from the collider, so hitting a child part of an entity still resolves
        // the entity.
        Entity entity = _collider.GetComponentInParent<Entity>();

        //Exit if not an entity.
        if (!entity)
            return;

        //Exit if ignored.
        foreach (string lbl in ignoreLabels)
        {
            if (entity.HasLabel(lbl))
                return;
        }

        //Exit if not the entity label.
        if(!label.ConsistsOfWhiteSpace() && !entity.HasLabel(label))
            return;
        
        // onUpdate is invoked both before and after SetOffTrigger, so its listeners run twice per
        // accepted contact.
        if (onUpdate != null)
            onUpdate.Invoke();

        if (stopMovementOnTrigger)
            entity.Movement.CancelMovement();

        SetOffTrigger();

        if (onUpdate != null)
            onUpdate.Invoke();

        if (teleportToCollision != null && teleportToCollision.Count > 0)
        {
            foreach (Transform tform in teleportToCollision)
                if (tform != null)
                    tform.position = _collider.gameObject.transform.position;
        }

        // Deactivating the object also deactivates its child colliders, so no further contacts
        // arrive.
        if (!repeatingTrigger)
            gameObject.SetActive(false);
    }
}
