// Stand-in for the VFX pack's EffectSettings, CollisionInfo and AddMaterialOnHit (global namespace,
// as the pack's scripts): a projectile effect that flies to its target and reports the hit, and a
// material added to what was hit. Nothing is drawn.
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>What a projectile effect hit.</summary>
public class CollisionInfo : EventArgs
{
}

public class EffectSettings : MonoBehaviour
{
    /// <summary>What the effect flies to.</summary>
    public GameObject Target;

    /// <summary>Units a second.</summary>
    public float MoveSpeed = 1f;

    /// <summary>The farthest the effect flies; it hits when it gets there even without reaching Target.</summary>
    public float MoveDistance = 20f;

    /// <summary>Radius of the area the hit affects.</summary>
    public float EffectRadius;

    /// <summary>The layers the hit affects.</summary>
    public LayerMask LayerMask = -1;

    /// <summary>Seconds the effect stays after the hit before it is put away.</summary>
    public float DeactivateTimeDelay = 4f;

    /// <summary>Raised once, when the effect reaches Target or has flown MoveDistance.</summary>
    public event EventHandler<CollisionInfo> CollisionEnter;

    private float travelled;
    private bool hit;

    void OnEnable()
    {
        travelled = 0f;
        hit = false;
    }

    void Update()
    {
        if (hit || Target == null || MoveSpeed <= 0f) return;
        Vector3 toTarget = Target.transform.position - transform.position;
        float distance = toTarget.magnitude;
        float step = Mathf.Min(MoveSpeed * Time.deltaTime, MoveDistance - travelled);
        if (step >= distance)
        {
            transform.position = Target.transform.position;
            Hit();
            return;
        }
        transform.position += toTarget / distance * step;
        travelled += step;
        if (travelled >= MoveDistance) Hit();
    }

    private void Hit()
    {
        hit = true;
        CollisionEnter?.Invoke(this, new CollisionInfo());
    }
}

/// <summary>Adds its material to the renderer of what was hit, and takes it away again when destroyed.</summary>
public class AddMaterialOnHit : MonoBehaviour
{
    public Material Material;

    private Renderer target;

    public void UpdateMaterial(Transform _hitTransform)
    {
        if (Material == null || _hitTransform == null) return;
        RemoveMaterial();
        target = _hitTransform.GetComponentInChildren<Renderer>();
        if (target == null) return;
        var materials = new List<Material>(target.sharedMaterials);
        materials.Add(Material);
        target.sharedMaterials = materials.ToArray();
    }

    void OnDestroy()
    {
        RemoveMaterial();
    }

    private void RemoveMaterial()
    {
        if (target == null) return;
        var materials = new List<Material>(target.sharedMaterials);
        materials.Remove(Material);
        target.sharedMaterials = materials.ToArray();
        target = null;
    }
}
