using UnityEngine;

/// <summary>
/// Puts the Avatar Part assets into a list and calls their loaded method.
/// </summary>
public interface IAvatarPart
{
    /// <summary>
    /// Called after the part's avatar assets are loaded.
    /// </summary>
    void OnAssetsLoaded();
}
