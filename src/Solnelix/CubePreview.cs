namespace Solnelix
{
    using UnityEngine;

    /// <summary>
    /// Previews a colored cube in the editor.
    /// Useful for determining sizes of the object
    /// that might be easier to see than a wireframe icon.
    /// </summary>
    public class CubePreview : MonoBehaviour, IPreview
    {
        public Color color = Color.white;

        public Vector3 offset = Vector3.zero;

        public Vector3 size = Vector3.one;

        public bool wireframe = true;

        void Start()
        {
        }

        /// <summary>
        /// Draw the preview.
        /// </summary>
        public void OnPreview(Transform _transform)
        {
            Gizmos.color = color;

            // Offset and size are in the previewed transform's local space, so they follow its
            // rotation and scale.
            Gizmos.matrix = _transform.localToWorldMatrix;

            if (wireframe)
            {
                Gizmos.DrawWireCube(offset, size);
            }
            else
            {
                Gizmos.DrawCube(offset, size);
            }
        }
    }
}
