/// <summary>
/// The state of an upgrade.
/// </summary>
public enum UpgradeState
{
    /// <summary>
    /// Locked is value 0, so a new upgrade state starts locked.
    /// </summary>
    Locked,
    Unlocked,
    Purchased
}
