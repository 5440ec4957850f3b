/*
 * Enums that describe ability kinds and targeting; Restrictions and TriggerTargetTypes are bit
 * flags, so one value can combine several trigger target groups.
 */
namespace Game.Abilities
{
    public enum AbilityType
    {
        Passive,
        Activated,
        Triggered
    }

    [System.Flags]
    public enum Restrictions
    {
        EnemyNotInVision = 1 << 0
    }

    public enum TargetType
    {
        User,
        PickTarget,
        Attacker,
        Defender,
        TriggerTarget,
        CursorTile
    }

    [System.Flags]
    public enum TriggerTargetTypes
    {
        User = 1 << 0,
        Ally = 1 << 1,
        Enemy = 1 << 2
    }
}
