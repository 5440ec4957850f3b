/*
 * Hides the current speech bubble of each actor named in actorNames, resolved through
 * FindEntityActors, and skips entities that have no UI or Speech component.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;

public class HideBubbleCommand : DialogueCommand
{
    #region Properties
    [GameSave]
    public string actorNames = string.Empty;
    #endregion
    
    #region Invocations
    public override IEnumerator DoCommand()
    {
        EntityVersion();
        yield break;
    }

    void EntityVersion()
    {
        List<Entity> entities = this.FindEntityActors(this.actorNames);
        for (int i = 0; i < entities.Count; i++)
        {
            Entity entity = entities[i];
            
            // Each link is checked, because resolved entities may lack a UI or a speech component.
            if (entity != null && entity.UI != null && entity.UI.Speech != null)
            {
                entity.UI.Speech.HideCurrentBubble();
            }
        }
    }
    #endregion
}
