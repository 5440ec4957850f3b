using UnityEngine;
using Solnelix.Saving;
using AdvancedInspector;

/// <summary>
/// The trigger specifically for the turn start, this trigger will activate at the start of a turn with a given delay
/// </summary>
[AddComponentMenu("Triggers/Turn Start Trigger")]
public class TurnTrigger : Trigger
{
	[Inspect]
	[Tooltip("How many turns will the trigger wait before triggering")]
	public int activationTurnDelay;

	[GameSave]
	public int turnsWaited;

	[Inspect]
	public bool anyTurn = true;

	[Inspect(nameof(IsNotAnyTurn))]
	public TurnManager.TurnType turnType = TurnManager.TurnType.Alien;

	public override void OnPostLoad()
	{
		base.OnPostLoad();

		// If we haven't already trigger OR this trigger can trigger multiple tiems
		if (!Triggered || repeatingTrigger)
		{
			GlobalEventsManager.Instance.onStartTurn += OnTurnStart;
		}
	}

	public void OnTurnStart(TurnManager.TurnType _turnType)
	{
		if (!enabled || !gameObject.activeInHierarchy)
		{
			return;
		}

		if (triggered && !repeatingTrigger)
		{
			// We've already triggered and we're not repeating so we can bail out
			return;
		}

		// Now check the turn is correct
		if (anyTurn || _turnType == turnType)
		{
			// Turn starts matching the filter are counted; with delay 2 it fires on the third
			// matching turn start. turnsWaited is not reset, so a repeating trigger fires on every
			// later matching turn.
			if (turnsWaited >= activationTurnDelay)
			{
				Triggered = true;

				if (!repeatingTrigger)
				{
					GlobalEventsManager.Instance.onStartTurn -= OnTurnStart;
				}

				onTriggered.Invoke();
			}
			else
			{
				turnsWaited++;
			}
		}
	}

	// Proxy to tell the inspector to not show a value
	private bool IsNotAnyTurn()
	{
		return !anyTurn;
	}
}
