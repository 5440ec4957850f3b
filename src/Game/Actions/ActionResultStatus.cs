/*
 * Reports an action's outcome: success, or the reason it did not complete.
 */
namespace Game.Actions
{
    public enum ActionResultStatus
    {
        Success,
        AP,
        Biomass,
        Cooldown,
        Interupted,
        Died,
        Exiled,
        Fail
    }
}
