/*
 * Draws the listed mesh renderers as gizmo wireframes or solid meshes in color, placed relative to
 * a given transform, by passing them to Preview.DrawMeshRenderers with this object as the prefab
 * root.
 */
namespace Solnelix
{
    using UnityEngine;
    using System.Collections.Generic;

    public class MeshRenderPreview : MonoBehaviour, IPreview
    {

        public List<MeshRenderer> meshRenderers;
        public Color color = Color.white;
        public bool wireframe = true;

        // Use this for initialization
        void Start()
        {
        }

        public void OnPreview(Transform _transform)
        {
            Gizmos.color = color;

            Preview.DrawMeshRenderers(meshRenderers.ToArray(), _transform, transform, wireframe);
        }
    }
}
