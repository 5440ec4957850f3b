/*
 * When the linked EffectSettings raises CollisionEnter, each collider within EffectRadius on
 * LayerMask gets its own copy of Effect, attached under the first Renderer found on that
 * collider's object or its children and told to update its material for that collider.
 */
using UnityEngine;

public class DebuffOnEnemyFromCollision : MonoBehaviour
{
    public EffectSettings EffectSettings;
    public GameObject Effect;
    void Start()
    {
        EffectSettings.CollisionEnter += EffectSettings_CollisionEnter;
    }

    void EffectSettings_CollisionEnter(object sender, CollisionInfo e)
    {
        if (Effect == null) return;
        var cols = Physics.OverlapSphere(transform.position, EffectSettings.EffectRadius, EffectSettings.LayerMask);
        foreach (var col in cols)
        {
            Transform _transform = col.transform;
            Renderer rend = _transform.GetComponentInChildren<Renderer>();
            GameObject obj = Instantiate(Effect);
            // The copy sits at the renderer's origin, so it follows that renderer.
            obj.transform.parent = rend.transform;
            obj.transform.localPosition = Vector3.zero;
            obj.GetComponent<AddMaterialOnHit>().UpdateMaterial(col.transform);
        }
    }

    void Update()
    {

    }
}
