/*
 * Draws editor gizmos for prefabs that have not been instantiated. DrawPreviews calls OnPreview on
 * each enabled IPreview behaviour of a prefab. The mesh helpers redraw every MeshFilter on a
 * renderer at a target transform, using a matrix built from the target, the prefab root and the
 * filter's own ancestry.
 */
namespace Solnelix
{
    using System.Collections.Generic;
    using UnityEngine;

    /** @brief Functions for drawing useful gizmos in the editor. */
    public class Preview
    {
        /// <summary>
        /// Scratch list reused by DrawMeshFilter, which clears it on every call; as static state it
        /// is shared by all callers.
        /// </summary>
        private static List<Transform> order = new List<Transform>();

        /** @brief Finds and draws all @ref IPreview subclasses on a @ref GameObjectExtensions "GameObject".*/
        public static void DrawPreviews(GameObject _prefab, Transform _transform)
        {
            if (_prefab != null)
            {
                List<IPreview> previews = new List<IPreview>();
                _prefab.GetInterface(previews);

                for (int i = 0, iL = previews.Count; i < iL; ++i)
                {
                    // Previews that are not implemented by a MonoBehaviour are skipped, and so are
                    // disabled ones.
                    MonoBehaviour mb = previews[i] as MonoBehaviour;

                    if (mb != null && mb.enabled)
                    {
                        previews[i].OnPreview(_transform);
                    }
                }
            }
        }

        public static void DrawMeshRenderers(MeshRenderer[] _renderers, Transform _worldTransform, Transform _prefabRoot, bool _wireframe)
        {
            for (int i = 0, iL = _renderers.Length; i < iL; ++i)
            {
                DrawMeshRenderer(_renderers[i], _worldTransform, _prefabRoot, _wireframe);
            }
        }

        public static void DrawMeshRenderer(MeshRenderer _renderer, Transform _worldTransform, Transform _prefabRoot, bool _wireframe)
        {
            // Gets every MeshFilter on the renderer's GameObject, and the null check below skips
            // missing entries.
            MeshFilter[] filters = _renderer.GetComponents<MeshFilter>();

            for (int i = 0; i < filters.Length; ++i)
            {
                if (filters[i] != null)
                {
                    DrawMeshFilter(filters[i], _worldTransform, _prefabRoot, _wireframe, _renderer.sharedMaterial);
                }
            }
        }
        
        public static void DrawMeshFilter(MeshFilter _filter, Transform _worldTransform, Transform _prefabRoot, bool _wireframe, Material _mat = null)
        {
            Matrix4x4 matrix = _worldTransform.localToWorldMatrix;

            // The matrix starts from the target's world matrix. It then multiplies in the inverse
            // of the root's full local TRS and re-applies only the root's scale. After that, the
            // ancestry loop multiplies in every local TRS from the topmost ancestor down to the
            // filter.
            matrix *= Matrix4x4.TRS(_prefabRoot.localPosition, _prefabRoot.localRotation, _prefabRoot.localScale).inverse;

            matrix *= Matrix4x4.TRS(Vector3.zero, Quaternion.identity, _prefabRoot.localScale);

            // Stop MeshFilter from rotating.
            Transform t = _filter.transform;
            order.Clear();
            
            while (t != null)
            {
                order.Add(t);
                t = t.parent;
            }

            // Reversing the list puts the topmost ancestor first, so matrices are multiplied
            // parent before child, in the same order Unity uses to compose world matrices.
            order.Reverse();

            for (int i = 0; i < order.Count; ++i)
            {
                // Example: for a filter with one parent, the result is the base matrix times the
                // parent TRS times the filter TRS.
                matrix *= Matrix4x4.TRS(order[i].localPosition, order[i].localRotation, order[i].localScale);
            }

            Gizmos.matrix = matrix;

            // Uses the filter's shared mesh, so previewing does not create a per-object mesh copy.
            if (_wireframe)
            {
                Gizmos.DrawWireMesh(_filter.sharedMesh);
            } else
            {
                Gizmos.DrawMesh(_filter.sharedMesh);
            }
        }
    }
}
