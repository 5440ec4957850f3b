/*
 * Cycles selection through living, selectable alien units when the cycle-units binding is
 * released, and pans the look-at point to the chosen unit. While the pan coroutine's handle is
 * set, DoMovement returns the coroutine's interpolated position instead of the incoming point, and
 * IsOverriding reports true.
 */
using System.Collections;
using UnityEngine;
using System.Collections.Generic;
using System;
using Game;
using Solnelix;

//[DisallowMultipleComponent]
public class CycleUnitsCam : CameraControlBase, ILookAtPointController
{
	public KeyCode cycleUnitsKey;
	public LookAtPointCam lookAtPointCam;
	public float tabCycleTime;//duration it takes pan to the next Entity

	private static CycleUnitsCam instance;

	/// <summary>
	/// Handle of the running pan, null when idle.
	/// </summary>
	private IEnumerator panToUnit = null;

	public float moveSpeed = 10f;
	public float startTurnCycleTime = 0.7f;
	Vector3 position = Vector3.zero;

	protected override void Awake()
	{
		base.Awake();
		instance = this;
	}

	#region ICameraController implementation

	public Vector3 DoMovement(Vector3 _old, Vector3 _current)
	{
		if (panToUnit != null)
		{
			return position;
		}

		return _current;
	}

	public override void OnUpdate(CameraData _data)
	{
		base.OnUpdate(_data);
		// Acts on release, and never during a cutscene.
		if (PlayerBindings.Instance.PlayerActions.cycleUnits.WasReleased && Cutscene.current == null)
		{
			CycleUnit();
		}
	}

	public bool IsOverriding()
	{
		return panToUnit != null;
	}

	#endregion

	void CycleUnit()
	{
		if (GameStateManager.Instance.CurrentGameState != GameState.InProgress || TurnManager.Instance.CurrentTurn != TurnManager.TurnType.Alien)
		{
			return;
		}

		if (TurnManager.IsSomeoneDoingSomething)
			return;

		//This bit finds all entities and puts them into a list
		List<Entity> entities = LifeformManager.Instance.allEntities.FindAll(x =>
		{
			return x != null && x.IsAlive && x.Faction == Faction.Alien && x.UI && x.UI.CanBeSelected;
		});

		//then gets the first entity in the list
		Entity currentEntity = null;
		if (entities.Count > 0)
		{
			currentEntity = entities[0];
		}

		// if an interactable object is selected, get its entity
		if (FindInteractableObjects.Instance.Selectable != null)
		{
			Entity e = entities.Find(x => x != null && x.gameObject == FindInteractableObjects.Instance.Selectable);
			if (e == null)
			{
				HidingSpot spot = FindInteractableObjects.Instance.Selectable.GetComponent<HidingSpot>();
				if (spot != null)
				{
					e = spot.Occupier;
				}
			}

			//and if the selectable is an entity, use that.
			if (e != null)
			{
				currentEntity = e;
			}
		}
		// Steps to the unit after the chosen one, wrapping: with three units and the third chosen,
		// i becomes 3 and wraps to 0.
		if (entities.Count > 1)
		{
			int i = entities.IndexOf(x => x == currentEntity);
			i++;//go to next entity
			if (i >= entities.Count)
				i = 0;
			currentEntity = entities[i];//get that entity
		}
		if (currentEntity != null)
		{
			GameObject selectable = currentEntity.gameObject;
			// A hidden unit is selected and panned to through its hiding spot.
			if (currentEntity.HidingSpot != null)
			{
				selectable = currentEntity.HidingSpot.gameObject;
			}

			//finally we can select the unit and pan to it
			FindInteractableObjects.Instance.Select(selectable);
			PanCameraToPointTime(selectable.transform.position, tabCycleTime);

		}
	}


	public void PanCameraToPointTime(Vector3 _point, float _time)
	{
		// Stopping the earlier pan first keeps one coroutine writing position.
		if (panToUnit != null)
		{
			StopCoroutine(panToUnit);
			panToUnit = null;
		}

		panToUnit = PanCameraToPointTimeCo(_point, tabCycleTime);
		StartCoroutine(panToUnit);
	}

	IEnumerator PanCameraToPointTimeCo(Vector3 _point, float _time)
	{
		float t = 0f;
		float distance = Vector3.Distance(_point, lookAtPointCam.LookAtPoint);
		// Speed is distance over time: 10 units in 0.5 s gives 20 units/s. A near-zero time makes
		// the pan end in one frame, and zero distance gives speed 0, so the loop is skipped.
		float speed = _time < 0.0001f ? 100000f : distance / _time;
		Vector3 startPosition = lookAtPointCam.LookAtPoint;
		// t counts distance covered; t/distance can pass 1 on the last step, which Vector3.Lerp
		// clamps.
		while (t < distance && speed > 0f)
		{
			t += Time.deltaTime * speed;
			position = Vector3.Lerp(startPosition, _point, t / distance);
			yield return null;
		}

		// Holds the exact point for one more frame before clearing the handle and handing movement
		// back.
		position = _point;
		yield return null;
		panToUnit = null;
	}

	#region ILookAtPointController implementation

	public float ExtraZoom()
	{
		return 0f;
	}

	#endregion

	public static CycleUnitsCam Instance { get { return instance; } }
}
