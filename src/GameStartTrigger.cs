/*
 * Fires at game start: on every start when repeatingTrigger is set, and once otherwise.
 * repeatingTrigger is read in Awake, so changing it later does not move the subscription.
 */
using UnityEngine;
using AdvancedInspector;

[AddComponentMenu("Triggers/Game Start Trigger")]
public class GameStartTrigger : Trigger
{
    protected override void Awake()
    {
        base.Awake();

        if (repeatingTrigger)
            InitialisationManager.Instance.onGameStartEvery += OnGameStart;
        else
            InitialisationManager.Instance.onGameStartOnce += OnGameStart;
    }

    private void OnGameStart()
    {
        if(!Triggered || repeatingTrigger)
            SetOffTrigger();
    }
}
