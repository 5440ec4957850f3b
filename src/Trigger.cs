using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using AdvancedInspector;

/// <summary>
/// Base for all triggers: tracks whether it has fired and runs onTriggered at once or after
/// triggerDelay seconds.
/// </summary>
[AdvancedInspector.AdvancedInspector]
[GameSaveAttribute]
public class Trigger :GameBehaviour
{
	//-----------------------------------------------------------------------
	// SAVEABLE VARIABLES


	protected bool triggered;				/// If this trigger has already been fired

	//-----------------------------------------------------------------------
	// INSPECTOR


	// -- PUBLIC VARIABLES --
	[Inspect(100)][Tooltip("Will this trigger occur every time the condition is met?")] public bool repeatingTrigger;

	/// <summary>
	/// In seconds of scaled game time, counted with Time.deltaTime.
	/// </summary>
	[Inspect (100)] public float triggerDelay;

	[Inspect(100)] public bool canTriggerAfterLoad;

	[Inspect(100)] public UnityEvent onTriggered;		/// Fired when this trigger is called and has not already been fired
	[Inspect(100)] public UnityEvent onUpdate;

	/// <summary>
	/// Saved with delayStarted so a delay that was under way at save time continues after load from
	/// the progress it had reached.
	/// </summary>
	[GameSave]protected float triggerDelayProgress;
	[GameSave] protected bool delayStarted;

	// -- PROPERTIES --
	[Inspect("IsPlaying", -100)][ReadOnly][GameSave] public bool Triggered { get { return triggered; } set { triggered = value; } }
	
	//-----------------------------------------------------------------------
	// PUBLIC METHODS


    public override void OnPostLoad()
    {
        base.OnPostLoad();
        if (delayStarted)
        {
            // The coroutine is restarted on game start rather than here, and triggerDelayProgress
            // is not reset, so only the remaining time is waited.
            InitialisationManager.Instance.onGameStartEvery += DelayedTrigger;
        }
    }


	// Triggers the action
	[Inspect]public void SetOffTrigger()
	{
		if(CanTrigger)
        {
			// Set before the delay runs, so a second call during the delay is blocked unless
			// repeatingTrigger is set.
			triggered = true;
			if(triggerDelay > 0)
            {
				// A repeated firing resets progress; a second firing while a delay is under way
				// starts another coroutine that shares this counter.
				triggerDelayProgress = 0;
				DelayedTrigger();
			}
			else
            {
				onTriggered.Invoke();
            }
			
		}
	}

	private void DelayedTrigger()
    {
		StartCoroutine(DelayedTriggerCo());
	}

	IEnumerator DelayedTriggerCo()
    { 
			// Set while the wait is running so a save taken during the delay is resumed by
			// OnPostLoad.
			delayStarted = true;
			while (triggerDelayProgress < triggerDelay)
			{
				triggerDelayProgress += Time.deltaTime;
				yield return null;
			}
			delayStarted = false;
			onTriggered.Invoke();
		
	}

	// -----------------------------------------------------------------------
	// WHEN CAN WE TRIGGER


	// Returns whether this trigger can fire the event
	protected virtual bool CanTrigger
	{
		get
		{
			// Can't trigger while loading from a save unless allowed
			if(!canTriggerAfterLoad && LoadLevel.LoadingFromSlot)
			{
				return false;
			}

			// Check this gameObject is active
			if(!gameObject.activeInHierarchy)
			{
				return false;
			}

			//Can't trigger if component is disabled
			if(!enabled)
            {
				return false;
            }

			// Checks if this trigger has already fired off
			if (Triggered && !repeatingTrigger)
			{
				return false;
			}
				
			return true;
		}
	}

	// Returns if this script can run as the game is playing
	protected bool IsPlaying() { return Application.isPlaying; }
}
