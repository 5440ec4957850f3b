/*
 * Invokes every listener wired to the serialized UnityEvent when the action runs.
 */
using UnityEngine;

public class CustomAction : GameAction 
{
	[SerializeField]
	private UnityEngine.Events.UnityEvent action = new UnityEngine.Events.UnityEvent();

	protected override void OnAction()
	{
		action.Invoke();
	}
}
