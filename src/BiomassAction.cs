/*
 * Adds the serialized amount to the biomass total each time the action runs.
 */
using UnityEngine;

public class BiomassAction : GameAction 
{
	[SerializeField]
	private int amount = 0;
	
	protected override void OnAction()
	{
		BiomassManager.Instance.Biomass.Add(amount);
	}
}
