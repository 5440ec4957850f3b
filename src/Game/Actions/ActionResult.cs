/*
 * Holds the status an action reports as its result.
 */
namespace Game.Actions
{
    public class ActionResult
    {
        public ActionResultStatus actionResultStatus;
    }
}
