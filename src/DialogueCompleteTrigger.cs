/*
 * Fires when the linked dialogue action finishes. The handler is attached only if this trigger has
 * not already fired by load time.
 */
using UnityEngine;
using AdvancedInspector;

[AddComponentMenu("Triggers/Dialogue Complete Trigger")]
public class DialogueCompleteTrigger : Trigger
{
    [Inspect]
    public DialogueAction dialogueAction;
    
    public override void OnPostLoad()
    {
        base.OnPostLoad();

        if(!triggered)
            dialogueAction.onDialogueFinish += OnDialogueComplete;
    }

    private void OnDialogueComplete()
    {
        SetOffTrigger();
    }
}
