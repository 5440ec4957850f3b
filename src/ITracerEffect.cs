using UnityEngine;

/// <summary>
/// An interface that requires the class to produce a string to
/// describe it in plain English.
/// </summary>
public interface ITracerEffect
{
    /// <summary>
    /// Set the initial transforms for when this object is activated.
    /// </summary>
    /// <param name="_startTransform">The starting transform.</param>
    /// <param name="_targetTransform">The target transform.</param>
    void SetEffectPositions(Transform _startTransform, Transform _targetTransform);
    /// <summary>
    /// Produces a string that describes what this effect does.
    /// </summary>
    /// <param name="_prefab">The prefab this effect belongs to for reference.</param>
    /// <param name="_aoePlainEnglish">The aoe tooltip, because this should be the first line in the resulting string.</param>
    /// <returns>The plain english describing the effect.</returns>
    string PlainEnglish(GameObject _prefab, string _aoePlainEnglish);
}
