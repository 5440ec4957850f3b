/*
 * Handles the BeginsDialogue event. DialogueCheck passes an entity to the shared default filter
 * once the owning trigger allows firing.
 */
using System.Collections.Generic;

public class UnitEventTriggerDialogueBegins : UnitEventTriggerBase
{

    public override void SetUpTrigger()
    {
        base.SetUpTrigger();

    }
    public override void SetUpTrigger(List<Entity> _entities)
    {
        base.SetUpTrigger(_entities);
    }

    private void DialogueCheck(Entity _ent)
    {
        if (uet.AllowTrigger)
        {
            DefaultSetOffTrigger(_ent);
        }
    }
}
