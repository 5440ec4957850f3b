/*
 * Inspector attribute holding asset paths, a zoom factor and optional filter properties; the
 * constructor replaces the default single-entry path array.
 */
using UnityEngine;


public class ObjectPickerAttribute : PropertyAttribute
{
    public string[] assetPaths = new string[] { string.Empty };
    public float zoom = 1;
    public string[] filterProperties;

    public ObjectPickerAttribute(string[] _assetPath, float _zoom = 1, string[] _filterProperties = null)
    {
        assetPaths = _assetPath;
        zoom = _zoom;
        filterProperties = _filterProperties;
    }
}
