using UnityEngine;

// Change the state of an objective using an action.
[AddComponentMenu("Actions/Change Objective State")]
public class ChangeObjectiveStateAction : GameAction
{
	// Objective to change state.
	public Objective objective;

	// The state we want to change the objective to.
	public ObjectiveStatus status;

	protected override void OnAction()
	{
		// With no objective assigned the action does nothing, and statuses missing from the switch
		// are ignored.
		if (objective != null) 
		{
			switch (status) 
			{
			case ObjectiveStatus.Revealed:
				objective.Reveal();
				break;
			case ObjectiveStatus.Completed:
				objective.Complete();
				break;
			case ObjectiveStatus.Failed:
				objective.Fail();
				break;
			case ObjectiveStatus.Hidden:
				objective.Hide();
				break;
			}
		}
	}
}
