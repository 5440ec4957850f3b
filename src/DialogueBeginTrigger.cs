/*
 * Fires when the linked dialogue action begins. It subscribes only if not already triggered at
 * load time, and it ignores begins that happen during slot loading.
 */
using UnityEngine;
using AdvancedInspector;

[AddComponentMenu("Triggers/Dialogue Begin Trigger")]
public class DialogueBeginTrigger : Trigger
{
    [Inspect]
    public DialogueAction dialogueAction;

    public override void OnPostLoad()
    {
        base.OnPostLoad();

        if(!triggered)
            dialogueAction.onDialogueBegin += TriggerBegin;
    }

    private void TriggerBegin()
    {
        if (LoadLevel.LoadingFromSlot)
            return;

        SetOffTrigger();
    }
}
