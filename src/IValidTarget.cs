using UnityEngine;

/// <summary>
/// Callbacks for an object that starts and stops being a valid target for the given effect target
/// types.
/// </summary>
public interface IValidTarget
{
    void OnBecomeValidTarget(TargetConfig.EffectTargetTypes _targetTypes);
    void OnEndValidTarget();
}
