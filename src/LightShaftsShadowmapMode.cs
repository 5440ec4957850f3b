/// <summary>
/// Light Shaft shadowmap mode.
/// </summary>
public enum LightShaftsShadowmapMode
{
    /// <summary>
    /// Shaft occlusion changes dynamically when light source or occluding objects are moving.
    /// </summary>
    Dynamic,
    /// <summary>
    /// Shadowmap is only calculated once. This can only be used when light and occluding objects are static. It allows optimization by using static batching.
    /// </summary>
    Static
}
