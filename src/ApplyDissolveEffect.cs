/*
 * On Start, gathers every material from the mesh and skinned mesh renderers under the Entity on
 * this GameObject. It switches them to the Custom/Dissolve shader with noise and ramp textures.
 * After a one-second pause it raises _SliceAmount by frame time until it reaches maxDissolve, then
 * raises onDissolveFinish.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

public class ApplyDissolveEffect : MonoBehaviour
{
    public Entity entity;
    Renderer[] renderers;
    public List<Material> materials = new List<Material>();
    float dissolveValue;
    [SerializeField] UnityEvent onDissolveFinish = new UnityEvent();
    float maxDissolve = 1.5f;
    // Use this for initialization
    void Start()
    {
        // Replaces any inspector value. When no Entity is found, the materials list keeps only
        // what was assigned in the inspector, and the coroutine still runs on it.
        entity = GetComponent<Entity>();
        if (entity != null)
        {
            renderers = entity.GetComponentsInChildren<Renderer>();

            foreach (var gameRenderer in renderers)
            {
                if (gameRenderer is MeshRenderer || gameRenderer is SkinnedMeshRenderer)
                {
                    // Renderer.materials hands back per-renderer instances, so the shader swap
                    // affects this object only.
                    foreach (var material in gameRenderer.materials)
                    {
                        materials.Add(material);
                    }
                }
            }
        }
        StartCoroutine(DissolveUnit());
    }

    private IEnumerator DissolveUnit()
    {
        for (int i = 0; i < materials.Count; i++)
        {
            materials[i].shader = Shader.Find("Custom/Dissolve");
            materials[i].SetTexture("_SliceGuide", Resources.Load("ResourcesNoise") as Texture2D);
            materials[i].SetTexture("_BurnRamp", Resources.Load("ResourcesRamp") as Texture2D);
            materials[i].SetFloat("_SliceAmount", 0f);
        }
        yield return new WaitForSeconds(1f);
        // With maxDissolve 1.5 at 60 fps this takes about 90 frames, and the last value written is
        // just under 1.5.
        while (dissolveValue < maxDissolve)
        {
            for (int i = 0; i < materials.Count; i++)
            {
                materials[i].SetFloat("_SliceAmount", dissolveValue);
            }

            dissolveValue += Time.deltaTime;
            yield return null;
        }
        onDissolveFinish.Invoke();
    }
}
