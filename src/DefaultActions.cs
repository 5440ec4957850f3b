/*
 * Holds the prefab references for the standard actions plus a maintenance action, and exposes the
 * most recently awakened instance through a static property that attack and movement code read.
 */
using Solnelix;
using UnityEngine;

public class DefaultActions : MonoBehaviour
{
	public GameObject move;
	public GameObject attack;

	public GameObject enterHidingSpot;
	public GameObject exitHidingSpot;
	public GameObject enterVent;

	public GameObject investigate;
	public GameObject flee;
	public Game.Actions.EntityMaintenanceAction maintenanceAction;
	public GameObject patrolAction;
	public GameObject groupAttackProxy;

	private static DefaultActions instance;

	public static DefaultActions Instance
	{
		get
		{
			return instance;
		}
	}

	void Awake()
	{
		instance = this;
	}
}
