/*
 * Raises the global PA announcement delegate with the chosen message type and chance, which
 * defaults to 100; with no subscribers nothing happens.
 */
using UnityEngine;

[AddComponentMenu("Actions/PA Announcement")]
public class PAMessageAction : GameAction {
    public DialogueSystem.TriggerEvents messageType;
    public int chance = 100;

    protected override void OnAction() {
        if (GlobalEventsManager.Instance.onPAEventTrigger != null) {
            GlobalEventsManager.Instance.onPAEventTrigger(messageType, chance);
        }
    }
}
