namespace Solnelix
{
    using UnityEngine;

    /// <summary>
    /// A component that draws an editor preview of itself. @ref Preview.DrawPreviews calls this
    /// on every enabled IPreview of a prefab.
    /// </summary>
    public interface IPreview
    {
        /// <summary>
        /// Draw the preview as if the object were placed at _transform.
        /// </summary>
        void OnPreview(Transform _transform);
    }
}
