/// <summary>
/// Different options in the Editor for specifying which factions/classes a GameObject Ability
/// should target.
/// </summary>
public enum UnitTypeEnum
{
    Specific,
    /// <summary>
    /// Will perform this ability on a squadmember with ALL applicable labels.
    /// 
    /// Example: CombatID.Label.Spy && CombatID.Label.Mystery
    /// </summary>
    Label,
    /// <summary>
    /// AnyFriendly and AnyEnemy limit targets to one side, while Any allows both.
    /// </summary>
    AnyFriendly,
    AnyEnemy,
    Any
}
