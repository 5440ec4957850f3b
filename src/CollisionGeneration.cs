/*
 * Adds and removes MeshColliders on wall meshes found under a grid and an optional renderers
 * parent. The MeshRenderers property gathers every transform named exactly "Walls" beneath either
 * root and collects the MeshRenderers under them. AddMeshColliders runs when InitialisationManager
 * raises its initialise event. It filters those renderers by name substrings, moves them to the
 * Vision layer and gives each a collider, made convex when the name matches convexNames.
 * RemoveMeshColliders destroys the colliders found on the same renderer set.
 */
using System.Collections.Generic;
using UnityEngine;
using Solnelix;



[AdvancedInspector.AdvancedInspector(false, false)]
public class CollisionGeneration : MonoBehaviour
{
    [AdvancedInspector.Inspect]
    public GameObject grid;
    [AdvancedInspector.Inspect]
    public GameObject renderersParent;
    [AdvancedInspector.Inspect]
    public List<string> excludeNames = new List<string>();
    [AdvancedInspector.Inspect]
    public List<string> convexNames = new List<string>();

    [AdvancedInspector.Inspect]
    public void AddMeshColliders()
    {
        if (grid != null)
        {
            Debug.Log("Generating MeshColliders...");
            float startTime = Time.realtimeSinceStartup;
            List<MeshRenderer> meshes = MeshRenderers;
            // Renderers whose name contains any excludeNames entry get neither the layer change
            // nor a collider.
            meshes = meshes.FindAll(x => !HasName(x.name, excludeNames));
            foreach (MeshRenderer mesh in meshes)
            {
                mesh.gameObject.layer = LayerMask.NameToLayer("Vision");

                // Each call adds another MeshCollider whether or not one is already on the object.
                MeshCollider meshCollider = mesh.gameObject.AddComponent(typeof(MeshCollider)) as MeshCollider;
                if (HasName(mesh.name, convexNames))
                {
                    meshCollider.convex = true;
                }
            }
            Debug.Log("Generation Complete: " + (Time.realtimeSinceStartup - startTime) + "s");
        }
    }
    [AdvancedInspector.Inspect]
    public void RemoveMeshColliders()
    {
        if (grid != null)
        {
            Debug.Log("Removing MeshColliders...");
            float startTime = Time.realtimeSinceStartup;
            List<MeshRenderer> meshes = MeshRenderers;
            List<MeshCollider> meshColliders = new List<MeshCollider>();
            // SwitchComponent fills meshColliders from the renderers; null entries are dropped
            // before destroying.
            meshes.SwitchComponent(meshColliders);
            meshColliders = meshColliders.FindAll(x => x != null);
            foreach (MeshCollider meshCollider in meshColliders)
            {
                // DestroyImmediate removes the component at once instead of at the end of the
                // frame.
                DestroyImmediate(meshCollider);
            }
            Debug.Log("Removal Complete: " + (Time.realtimeSinceStartup - startTime) + "s");
        }
    }

    /// <summary>
    /// Case-sensitive substring match against each entry, stopping at the first hit; an empty list
    /// gives false. With convexNames holding "Pillar", a mesh named "Pillar_02" matches.
    /// </summary>
    public bool HasName(string _name, List<string> _namesList)
    {
        for (int i = 0; i < _namesList.Count; i++)
        {
            if (_name.Contains(_namesList[i]))
            {
                return true;
            }
        }

        return false;
    }

    private List<MeshRenderer> MeshRenderers
    {
        get
        {
            if (grid != null)
            {
                List<MeshRenderer> meshes = new List<MeshRenderer>();

                List<Transform> transformToSearch = new List<Transform>();
                List<Transform> children = new List<Transform>();

                // The List overload of GetComponentsInChildren clears and refills children, so its
                // contents are copied out with AddRange before the list is reused; the root itself
                // is included in the results.
                grid.transform.GetComponentsInChildren(children);
                transformToSearch.AddRange(children);

                if (renderersParent != null)
                {
                    renderersParent.GetComponentsInChildren(children);
                    transformToSearch.AddRange(children);
                }
                else
                {
                    Debug.LogWarning("Renderers parent has not been passed in!", gameObject);
                }

                // Only transforms named exactly "Walls" are kept; their MeshRenderers at any depth
                // are returned.
                transformToSearch = transformToSearch.FindAll(x => x.name == "Walls");

                foreach (Transform t in transformToSearch)
                {
                    meshes.AddRange(t.GetComponentsInChildren<MeshRenderer>());
                }

                return meshes;
            }
            return new List<MeshRenderer>();
        }
    }

    void Awake()
    {
        InitialisationManager.Instance.onManagerInitialise += OnInit;
    }

    void OnInit()
    {
        AddMeshColliders();
    }
}
