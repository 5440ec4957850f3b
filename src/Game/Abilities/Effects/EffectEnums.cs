/*
 * Enums used by ability effects; EntAttribute and RotationMode set explicit values that are not in
 * declared order, so each member is identified by its number, not its position.
 */
namespace Game.Abilities.Effects
{
    public enum EntAttribute
    {
        ArmourPiercing = 0,
        Faction = 50,
        HidingSpots = 70
    }

    public enum MecanimActionType
    {
        Bool,
        Int,
        Float,
        Trigger,
        State
    }

    public enum RemovalAmount
    {
        One,
        All
    }

    public enum RotationMode
    {
        Identity = 0,
        Unmodified = 4,
        MatchUser = 1,
        MatchEffectTarget = 2,
        RandomY = 3
    }
}
