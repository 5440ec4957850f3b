/*
 * Polls input every frame and fires the trigger when any listed player action or raw key is in the
 * chosen state: pressed this frame, released this frame, held, or not held. Polling stops once
 * triggered unless the trigger repeats. It also stops while the game is paused, unless
 * allowTriggerDuringPause is set or no TimeManager exists. Named player actions are checked first,
 * then raw key codes, and each match calls SetOffTrigger.
 */
using UnityEngine;
using System.Collections.Generic;
using AdvancedInspector;

[AddComponentMenu("Triggers/Input Trigger")]
public class InputTrigger : Trigger
{
    [Inspect, SerializeField]
    List<KeyCode> buttons;
    [Inspect, SerializeField]
    List<string> playerActions;
    [Inspect, SerializeField]
    KeyUpDown keyUpDown;
    [Inspect, SerializeField]
    bool allowTriggerDuringPause;

    public enum KeyUpDown
    {
        OnDown,
        OnUp,
        Pressed,
        Released
    }

    protected void Update()
    {
        if (repeatingTrigger || !Triggered)
        {
            // A missing TimeManager instance is treated as not paused.
            if (allowTriggerDuringPause || TimeManager.Instance == null || !TimeManager.Instance.paused)
            {
                foreach (string name in playerActions)
                {
                    // Stops at the first name with no matching action, so later names in the list
                    // are not checked either. The key list below still runs.
                    if (PlayerBindings.Instance.PlayerActions.GetPlayerActionByName(name).IsNull)
                    {
                        break;
                    }
                    switch (keyUpDown)
                    {
                        case KeyUpDown.OnDown:
                            if (PlayerBindings.Instance.PlayerActions.GetPlayerActionByName(name).WasPressed)
                            {
                                SetOffTrigger();
                            }
                            break;
                        case KeyUpDown.OnUp:
                            if (PlayerBindings.Instance.PlayerActions.GetPlayerActionByName(name).WasReleased)
                            {
                                SetOffTrigger();
                            }
                            break;
                        case KeyUpDown.Pressed:
                            if (PlayerBindings.Instance.PlayerActions.GetPlayerActionByName(name).IsPressed)
                            {
                                SetOffTrigger();
                            }
                            break;
                        case KeyUpDown.Released:
                            // Released matches on every frame the action is not held, unlike OnUp,
                            // which matches only on the frame of release.
                            if (!PlayerBindings.Instance.PlayerActions.GetPlayerActionByName(name).IsPressed)
                            {
                                SetOffTrigger();
                            }
                            break;
                        default:
                            break;
                    }

                }
                // Raw key codes are checked even when an action has already called SetOffTrigger
                // this frame.
                foreach (KeyCode button in buttons)
                {
                    switch (keyUpDown)
                    {
                        case KeyUpDown.OnDown:
                            if (Input.GetKeyDown(button))
                            {
                                SetOffTrigger();
                            }
                            break;
                        case KeyUpDown.OnUp:
                            if (Input.GetKeyUp(button))
                            {
                                SetOffTrigger();
                            }
                            break;
                        case KeyUpDown.Pressed:
                            if (Input.GetKey(button))
                            {
                                SetOffTrigger();
                            }
                            break;
                        case KeyUpDown.Released:
                            if (!Input.GetKey(button))
                            {
                                SetOffTrigger();
                            }
                            break;
                        default:
                            break;
                    }
                }
            }
        }
    }
}
